/*
 * Wraps the details of one software operation and turns them into a status report object or its
 * JSON. The constructor copies the fields once from OperationDetails. CreatePayloadObject and
 * TryCreatePayloadObject both check that correlation id, status and message are present. Only then
 * does BuildPayloadObject nest name and version into a SoftwareModule. CreatePayload serializes
 * that result with null values ignored.
 */
using Ixdalin.Ditto.Akka.ValueObject.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Payloads;
using Ixdalin.Ditto.Akka.Payloads.Contract;

namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.ValueObject
{
    internal sealed class OperationStatus
        : IPayload<JObject>
        , IPayloadObject<OperationStatusData>
    {
        public OperationStatus(OperationDetails operationDetails)
        {
            ArgumentNullException.ThrowIfNull(operationDetails, nameof(operationDetails));

            CorrelationId = operationDetails.CorrelationId;
            Status = operationDetails.Status;
            Message = operationDetails.Message;
            StatusCode = operationDetails.StatusCode;
            SoftwareName = operationDetails.SoftwareName;
            SoftwareVersion = operationDetails.SoftwareVersion;
            Progress = operationDetails.Progress;
        }

        public string CorrelationId { get; }

        public string Status { get; }

        public string Message { get; }

        public string StatusCode { get; }

        public string SoftwareName { get; }

        public string SoftwareVersion { get; }

        public int Progress { get; }

        public JObject CreatePayload()
        {
            return CreatePayloadObject().ToJObject(NullValueHandling.Ignore);
        }

        public OperationStatusData CreatePayloadObject()
        {
            // If any of the three required fields is missing, the caller gets null rather than an
            // exception.
            if (OperationIsValid())
            {
                return BuildPayloadObject();
            }

            return null;
        }

        public bool TryCreatePayloadObject(out OperationStatusData payloadObject)
        {
            // Set before the try so the out value is null on every false return, including one
            // caused by a thrown exception.
            payloadObject = null;

            try
            {
                if (!OperationIsValid())
                {
                    return false;
                }

                payloadObject = BuildPayloadObject();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool OperationIsValid()
        {
            // StatusCode, SoftwareName and SoftwareVersion may be null; only these three fields
            // decide validity. For example, a null message fails the check even when a status code
            // is set.
            return CorrelationId != null &&
                   Status != null &&
                   Message != null;
        }

        private OperationStatusData BuildPayloadObject()
        {
            // A SoftwareModule is built even when name and version are both null.
            return new OperationStatusData
            {
                CorrelationId = CorrelationId,
                Status = Status,
                Message = Message,
                SoftwareModule = new SoftwareModule
                {
                    Name = SoftwareName,
                    Version = SoftwareVersion
                },
                StatusCode = StatusCode,
                Progress = Progress
            };
        }
    }
}
