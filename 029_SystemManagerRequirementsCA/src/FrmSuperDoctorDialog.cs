using System.Windows.Forms;

namespace SystemManager.Requirements.CA
{
    /// <summary>
    /// Asks the user, during setup on a Super Micro DIP, to confirm that SuperDoctor is installed with it; OK goes on,
    /// Cancel (or closing the dialog) ends setup.
    /// </summary>
    public partial class FrmSuperDoctorDialog : Form
    {
        public FrmSuperDoctorDialog()
        {
            InitializeComponent();
        }
    }
}
