/*
 * Groups string constants under nested structs, so callers write
 * InstallationInfo.Operation.Key.<name>; none of the structs has instance fields.
 */
namespace InstallationDomain.Akka
{
    public struct InstallationInfo
    {
        public struct Operation
        {
            // Chaves usadas no "System.Environment.SetEnvironmentVariable()" para setar uma variável de ambiente.
            public struct Key
            {
                public const string ENVIRONMENT_VARIABLE = "LastOperationPendent";
                public const string RequestId = "requestId";
                public const string CorrelationId = "correlationId";
                public const string Command = "commandType";
                public const string Component = "component";
                public const string Version = "version";
            }
        }
    }
}
