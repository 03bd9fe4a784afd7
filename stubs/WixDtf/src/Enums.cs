// Stand-in for DTF's ActionResult, InstallMessage and MessageIcon, with the members the custom actions use and the
// values Windows Installer gives them (a message type is OR-ed with an icon flag).
namespace Microsoft.Deployment.WindowsInstaller
{
    public enum ActionResult
    {
        Success,
        UserExit,
        Failure,
    }

    public enum InstallMessage
    {
        Error = 0x01000000,
    }

    public enum MessageIcon
    {
        Error = 0x00000010,
    }
}
