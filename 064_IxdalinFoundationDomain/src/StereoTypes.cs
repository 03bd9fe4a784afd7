/*
 * Stereotype names as string constants; nameof makes each value equal its own name, so Entity is
 * "Entity".
 */
namespace Ixdalin.Foundation.Domain;

public struct StereoTypes
{
    public const string AggregateRoot = nameof(AggregateRoot);
    public const string Entity = nameof(Entity);
    public const string ValueObject = nameof(ValueObject);
}
