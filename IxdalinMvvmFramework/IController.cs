using IxdalinMvvmFramework.Messengers;

namespace IxdalinMvvmFramework
{
    /// <summary>
    /// A controller owns the messenger through which its view models receive messages.
    /// </summary>
    public interface IController
    {
        Messenger Messenger { get; }
    }
}
