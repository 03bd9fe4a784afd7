namespace ZalviTro
{
    /// <summary>
    /// The application frame: a header panel on top, a side menu panel on the left and the stage
    /// (stage control with the stage panel above it) filling the rest.
    /// </summary>
    public partial class ContainerView : IxdalinBaseView
    {
        public ContainerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Makes this view the window's content; the window is shown only when show is true.
        /// </summary>
        public void ShowInWindow(bool show, ViewWindow window)
        {
            window.Content = this;

            if (show)
                window.Show();
        }
    }
}
