using System.Windows;

namespace ZalviTro
{
    /// <summary>
    /// The window a ContainerView is shown in.
    /// </summary>
    public class ViewWindow : Window
    {
    }
}
