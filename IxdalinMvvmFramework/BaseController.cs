using IxdalinMvvmFramework.Messengers;

namespace IxdalinMvvmFramework
{
    /// <summary>
    /// Gives each controller its own messenger.
    /// </summary>
    public class BaseController : IController
    {
        public Messenger Messenger { get; } = new Messenger();
    }
}
