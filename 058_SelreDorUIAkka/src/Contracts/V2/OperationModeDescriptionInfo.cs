/*
 * Dependencies key for V2 operation mode descriptions; the only public key struct here.
 */
namespace SelreDor.UI.Akka.Contracts.V2
{
    public struct OperationModeDescriptionInfo
    {
        public struct Key
        {
            public const string DEPENDENCIES = "Dependencies";
        }
    }
}
