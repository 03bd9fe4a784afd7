/*
 * Key string for the data schema number, kept outside the V1 and V2 namespaces.
 */
namespace SelreDor.UI.Akka.Contracts
{
    internal struct OperationModeDescriptionInfo
    {
        public struct Key
        {
            public const string DataSchemaNumber = "DataSchemaNumber";
        }
    }
}
