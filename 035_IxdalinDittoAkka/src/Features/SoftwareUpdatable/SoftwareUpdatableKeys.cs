/*
 * JSON keys for the SoftwareUpdatable feature, which is identified by the Eclipse hawkBit
 * SoftwareUpdatable 2.0.0 definition string. The structs group keys by the object they describe:
 * dependency descriptions for installed and context dependencies, software modules with their
 * artifacts and metadata, the install operation request, and the operation status that is reported
 * back.
 */
namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable
{
    internal struct SoftwareUpdatableKeys
    {
        public const string Definition = "org.eclipse.hawkbit.swupdatable:SoftwareUpdatable:2.0.0";
        public const string SoftwareModuleType = "softwareModuleType";
        public const string InstalledDependencies = "installedDependencies";
        public const string ContextDependencies = "contextDependencies";

        public struct DependencyDescription
        {
            public const string Name = "name";
            public const string Version = "version";
            public const string Group = "group";
            public const string Type = "type";
            public const string Patch = "patch";
        }

        public struct SoftwareModules
        {
            public const string SoftwareModule = "softwareModule";
            public const string Artifacts = "artifacts";
            public const string Metadata = "metadata";
        }

        public struct SoftwareModule
        {
            public const string Name = "name";
            public const string Version = "version";
        }

        public struct Artifact
        {
            public const string Filename = "filename";
            public const string Download = "download";
            public const string Size = "size";
            /// <summary>
            /// HTTP, HTTPS and SHA256 are upper-case wire keys, unlike the camel-case keys around
            /// them, and must be kept exactly as written.
            /// </summary>
            public const string HTTP = "HTTP";
            public const string HTTPS = "HTTPS";
            public const string URL = "url";
            public const string Checksums = "checksums";
            public const string SHA256 = "SHA256";
        }

        public struct Metadata
        {
            public const string Timeout = "timeout";
        }

        public struct Operation
        {
            /// <summary>
            /// Operation and OperationStatus both carry correlationId, which ties a status report
            /// to the install request it answers.
            /// </summary>
            public const string CorrelactionId = "correlationId";
            public const string SoftwareModules = "softwareModules";
        }

        public struct OperationStatus
        {
            public const string CorrelactionId = "correlationId";
            public const string Status = "status";
            public const string Message = "message";
            public const string StatusCode = "statusCode";
            public const string SoftwareModule = "softwareModule";
            public const string Progress = "progress";
        }
    }
}
