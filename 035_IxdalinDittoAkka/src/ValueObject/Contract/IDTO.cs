/*
 * Generic contract for value objects that produce a DTO of type T.
 */
namespace Ixdalin.Ditto.Akka.ValueObject.Contract
{
    internal interface IDTO<T>
    {
        T CreateDTO();
    }
}
