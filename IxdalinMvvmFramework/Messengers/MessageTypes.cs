/*
 * The keys under which the messenger files registered actions; it has a single value.
 */
namespace IxdalinMvvmFramework.Messengers
{
    public enum MessageTypes
    {
        ShowSideMenu
    }
}
