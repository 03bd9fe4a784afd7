/*
 * Contract for producing a payload object of type T, either directly or through a Try variant that
 * reports success and returns the object through an out parameter.
 */
namespace Ixdalin.Ditto.Akka.ValueObject.Contract
{
    internal interface IPayloadObject<T>
    {
        T CreatePayloadObject();

        bool TryCreatePayloadObject(out T payloadObject);
    }
}
