using System.Windows.Controls;

namespace IxdalinMvvmFramework
{
    /// <summary>
    /// A WPF user control that can be bound to a view model.
    /// </summary>
    public class BaseView : UserControl, IView
    {
    }
}
