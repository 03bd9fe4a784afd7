/*
 * Supplies a fixed set of JSON key names used for software-update operations. The six leaf keys
 * come first, followed by eight parent keys, all joined into one sequence. Each call builds new
 * lists, so no instance is shared between callers.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ixdalin.Ditto.Akka
{
    internal static class DigitalTwinInfoPayloadMap
    {
        public static IEnumerable<string> SoftwareUpdatableOperationKeys()
        {
            // Concat keeps the order of both lists, so enumeration yields the six leaf keys and
            // then the eight parents, fourteen entries in all.
            return SoftwareUpdatableOperationKeysList().Concat(SoftwareUpdatableOperationKeyParentsList());
        }

        private static IEnumerable<string> SoftwareUpdatableOperationKeysList()
        {
            return new List<string>()
            {
                "path",
                "correlationId",
                "name",
                "version",
                "timeout",
                "url"
            };
        }

        private static IEnumerable<string> SoftwareUpdatableOperationKeyParentsList()
        {
            return new List<string>()
            {
                "value",
                "softwareModules",
                "softwareModule",
                "artifacts",
                "download",
                "HTTP",
                "HTTPS",
                "metadata"
            };
        }
    }
}
