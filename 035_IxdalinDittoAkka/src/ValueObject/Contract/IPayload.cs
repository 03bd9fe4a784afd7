/*
 * Generic contract for value objects that produce a payload of type T.
 */
namespace Ixdalin.Ditto.Akka.ValueObject.Contract
{
    internal interface IPayload<T>
    {
        T CreatePayload();
    }
}
