namespace IxdalinMvvmFramework
{
    /// <summary>
    /// Keeps the controller and the view of a view model. A view handed in gets the view model as
    /// its data context.
    /// </summary>
    public class BaseViewModel
    {
        public IController Controller { get; }

        public IView View { get; }

        public BaseViewModel(IController controller, IView view)
        {
            Controller = controller;
            View = view;

            if (view != null)
                view.DataContext = this;
        }

        protected BaseViewModel()
        { }
    }
}
