// Stand-in for the Vcs.RcpPlus camera-protocol SDK (not served here): the header of an answer, which the scan callback
// receives and 054 does not read.
namespace Vcs.RcpPlus;

public class RcpHeader
{
}
