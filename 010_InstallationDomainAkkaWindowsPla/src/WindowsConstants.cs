/*
 * Names the registry locations, the environment variable and the JSON keys used by the Windows
 * persistence. The three registry entries share one HKEY_LOCAL_MACHINE key path and differ only in
 * value name, so each kind of saved state is a separate value under the same key.
 */
using System;

namespace InstallationDomain.Akka.WindowsPlatform
{
    internal struct WindowsRegistryKeys
    {
        public struct OnGoingOperation
        {
            public const string PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";

            public const string KEY = "OnGoingOperation";
        }
        public struct RemainingCommands
        {
            public const string PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";

            public const string KEY = "RemainingCommands";
        }
        public struct ExecutedCommands
        {
            public const string PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";

            public const string KEY = "ExecutedCommands";
        }
    }

    internal struct WindowsEnvironmentVariables
    {
        public const string LAST_OPERATION_PENDENT = "LastOperationPendent";
    }

    public struct Installation
    {
        /// <summary>
        /// Property names expected in the environment-variable JSON; the lookups match these
        /// strings exactly.
        /// </summary>
        public struct Key
        {
            public const string RequestId = "requestId";

            public const string CorrelationId = "correlationId";

            /// <summary>
            /// The command is read from the commandType property; when that property is absent, the
            /// reader falls back to info.
            /// </summary>
            public const string Command = "commandType";

            public const string Component = "component";

            public const string Version = "version";
        }
    }
}
