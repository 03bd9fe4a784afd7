/*
 * Turns the raw bytes of a software update operation message into a SoftwareUpdatableCommand.
 * CreateDTO decodes the bytes as text and deserializes them into a DittoPayload wrapping
 * SoftwareUpdatableOperationPayload, then passes its path, correlation id and modules on.
 * CreateModules and CreateArtifacts are lazy iterators that run only when their results are turned
 * into lists.
 */
using Ixdalin.Ditto.Akka.ValueObject.Contract;
using Newtonsoft.Json;
using System.Text;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Payloads;
using Ixdalin.Ditto.Akka.Payloads;

namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.ValueObject
{
    public class SoftwareUpdatableOperation : IDTO<SoftwareUpdatableCommand>
    {
        public SoftwareUpdatableOperation(byte[] content)
        {
            ArgumentNullException.ThrowIfNull(content, nameof(content));

            Content = content;
        }

        public byte[] Content { get; set; }

        public SoftwareUpdatableCommand CreateDTO()
        {
            DittoPayload<SoftwareUpdatableOperationPayload>? payload =
                JsonConvert.DeserializeObject<DittoPayload<SoftwareUpdatableOperationPayload>>(Encoding.Default.GetString(Content));

            SoftwareUpdatableOperationPayload operation = payload.Value;

            // Nothing is converted yet: the ToList below runs the iterators, so errors from module
            // or artifact data are thrown from that line.
            IEnumerable<SoftwareUpdatableModule> modules = CreateModules(operation.SoftwareModules);

            return new SoftwareUpdatableCommand(payload.Path,
                operation.CorrelationId,
                modules.ToList().AsReadOnly());
        }

        private static IEnumerable<SoftwareUpdatableModule> CreateModules(
            SoftwareModulesPayload[] modules)
        {
            foreach (SoftwareModulesPayload module in modules)
            {
                IEnumerable<SoftwareUpdatableModuleArtifact> artifacts =
                    CreateArtifacts(module.Artifacts);

                // Metadata and its timeout may be missing, and the trimmed text is parsed. For
                // example, "00:05:00" gives five minutes and a bare "5" gives five days, while
                // null or unparsable text falls back to zero.
                bool timeoutParsed = TimeSpan.TryParse(module.Metadata?.Timeout?.Trim(), out TimeSpan timeout);

                if (!timeoutParsed)
                {
                    timeout = TimeSpan.Zero;
                }

                yield return new SoftwareUpdatableModule(
                    module.SoftwareModule.Name,
                    module.SoftwareModule.Version,
                    artifacts.ToList().AsReadOnly(),
                    timeout);
            }
        }

        private static IEnumerable<SoftwareUpdatableModuleArtifact> CreateArtifacts(
            SoftwareModuleArtifact[] artifacts)
        {
            foreach (SoftwareModuleArtifact artifact in artifacts)
            {
                // Only the URL of each download entry is kept, under its original key.
                Dictionary<string, string> downloadInfo =
                    artifact.Download.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.URL);

                SoftwareUpdatableModuleArtifact artifactResult = new(
                    artifact.Filename,
                    downloadInfo,
                    artifact.Checksum.SHA256);

                yield return artifactResult;
            }
        }
    }
}
