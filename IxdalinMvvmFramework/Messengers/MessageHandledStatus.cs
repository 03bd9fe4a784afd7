/*
 * Whether a message has been handled; NotHandled, the first value, is the default.
 */
namespace IxdalinMvvmFramework.Messengers
{
    public enum MessageHandledStatus
    {
        NotHandled,
        Handled
    }
}
