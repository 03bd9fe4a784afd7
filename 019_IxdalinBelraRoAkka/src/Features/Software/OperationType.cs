/*
 * Member names are lowercase, so ToString gives install or reboot.
 */
namespace Ixdalin.BelraRo.Akka.Features.Software;

public enum OperationType
{
    install,
    reboot
}
