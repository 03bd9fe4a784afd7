// Stand-in for DTF's Record, as the custom actions use it: the text of a message.
namespace Microsoft.Deployment.WindowsInstaller
{
    public class Record
    {
        public string FormatString { get; set; }

        public override string ToString() => FormatString ?? string.Empty;
    }
}
