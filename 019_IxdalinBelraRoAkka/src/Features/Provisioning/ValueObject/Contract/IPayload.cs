/*
 * Lets a type build a payload of type T.
 */
namespace Ixdalin.BelraRo.Akka.Features.Provisioning.ValueObject.Contract;

internal interface IPayload<T>
{
    T CreatePayload();
}
