using System.Windows;
using System.Windows.Controls;

namespace ZalviTro
{
    /// <summary>
    /// Shows the licence text of its LicenseDialogViewModel and hands the user's answer to it.
    /// </summary>
    public partial class LicenseControl : UserControl
    {
        public LicenseControl()
        {
            InitializeComponent();
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as LicenseDialogViewModel)?.Close(true);
        }

        private void DeclineButton_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as LicenseDialogViewModel)?.Close(false);
        }
    }
}
