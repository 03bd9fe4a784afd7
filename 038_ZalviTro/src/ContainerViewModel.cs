/*
 * Turns framework messenger messages of the ShowSideMenu type into an ordinary .NET event. The
 * two-argument constructor subscribes through the controller's messenger. Each message it receives
 * is marked handled and raised again as ShowSideMenuEvent, with its payload read as a bool.
 */
using System;
using IxdalinMvvmFramework;

namespace ZalviTro
{
    public class ContainerViewModel : BaseViewModel
    {
        #region Events

        public event EventHandler<SideMenuEventArgs> ShowSideMenuEvent;

        #endregion

        #region Constructor

        public ContainerViewModel(IController controller)
            :this(controller, null)
        { }

        public ContainerViewModel(IController controller, IView view)
            : base(controller, view)
        {
            controller.Messenger.Register<IxdalinMvvmFramework.Messengers.Message>(IxdalinMvvmFramework.Messengers.MessageTypes.ShowSideMenu, message => HandleShowSideMenuMessage(message));
        }
    	
		/// <summary>
		/// The protected parameterless path never registers with the messenger, so an instance
		/// built this way never raises ShowSideMenuEvent.
		/// </summary>
		protected ContainerViewModel()
            :base()
		{	}
		
		#endregion

        #region Private Methods

        private void HandleShowSideMenuMessage(IxdalinMvvmFramework.Messengers.Message message)
        {
            // The message is marked handled before subscribers are checked, so it counts as
            // handled even when nobody listens.
            message.HandledStatus = IxdalinMvvmFramework.Messengers.MessageHandledStatus.Handled;
            // Copying the delegate to a local keeps the null check and the call on the same
            // delegate, even if handlers detach in between.
            var handler = this.ShowSideMenuEvent;

            // The unboxing cast throws if Payload is not a boxed bool.
            if (handler != null)
                handler(this, new SideMenuEventArgs((bool)message.Payload));
        }

        #endregion
    }
}
