/*
 * Reboot request: a target path plus a delay in seconds, capped at 65535.
 */
using Ixdalin.Ditto.Akka.DTOs.Contract;

namespace Ixdalin.Ditto.Akka.Features.Thing.DTOs;

public record RebootCommand(string Path, ushort SecondsDelay) : IDittoData;
