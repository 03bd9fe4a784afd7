/*
 * Schema version numbers, with V1 fixed at 1 and V2 at 2.
 */
namespace SelreDor.UI.Akka.Contracts
{
    public enum DataSchemaNumber
    {
        V1 = 1,
        V2 = 2
    }
}
