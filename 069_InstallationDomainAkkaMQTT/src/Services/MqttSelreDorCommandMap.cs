/*
 * Validates a digital-twin operation result and builds a SelreDorCommand from it, returning every
 * failure as an error Result rather than throwing. The command type comes from the path segment
 * after "/messages/". The timeout string is parsed with a fallback that accepts hour, minute or
 * second fields beyond their usual range.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Foundation;
using SharedDomain;
using SharedDomain.Messages.Commands;
using System.Text.RegularExpressions;

namespace InstallationDomain.Akka.MQTT.Services;

public class MqttSelreDorCommandMap : IMqttSelreDorCommandMap
{
    public Result<SelreDorCommand, Exception> MapMqttToCommand(ISoftwareUpdatableOperationResult digitalTwinInfo)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(digitalTwinInfo.Path))
            {
                return Result.Error<SelreDorCommand>(new Exception("Command not recognized"));
            }

            var mqttPath = digitalTwinInfo.Path.ToString().Trim(); // Path = "/features/SoftwareUpdatable/inbox/messages/DownloadAndInstall"
            
            if (!mqttPath.Contains("SoftwareUpdatable"))  
            {
                return Result.Error<SelreDorCommand>(new Exception("Command not for SelreDor"));
            }
            
            if (string.IsNullOrWhiteSpace(digitalTwinInfo.CorrelactionId))
            {
                return Result.Error<SelreDorCommand>(new Exception("CorrelactionId: does not exist."));
            }

            //Path = "features/SoftwareUpdatable/inbox/messages/GetPreparedInstalled"
            var strType = mqttPath.Split("/messages/")[1].ToLower();

            // Enum.TryParse accepts numeric strings such as "3", so purely numeric segments are
            // rejected first.
            if (Int32.TryParse(strType, out _))
            {
                throw new InvalidCastException("Command Type not recognized");
            }

            if (!Enum.TryParse(typeof(CommandType), strType, out var typeValue))
            {
                throw new InvalidCastException("Command Type not recognized");
            }

            // TryParse also accepts comma-separated names that combine values; IsDefined rejects
            // any result that is not a single declared member.
            if (!Enum.IsDefined(typeof(CommandType), typeValue))
            {
                throw new InvalidCastException("Command Type not recognized");
            }

            // A new Guid per call, so mapping the same message twice yields two distinct command
            // ids.
            var commandId = Guid.NewGuid();
            var correlactionId = digitalTwinInfo.CorrelactionId?.Trim();
            var name = digitalTwinInfo.Name?.Trim();
            var version = digitalTwinInfo.Version?.Trim();
            var url = digitalTwinInfo.Url?.Trim();
            var timeout = TimeSpan.Zero;

            if (digitalTwinInfo.Timeout != null) // GetPreparedInstalled may not have Timeout
            {
                var sTime = digitalTwinInfo.Timeout.Trim();
                // Standard forms like "01:30:00" parse here; any other value leaves timeout at
                // zero unless the fallback below applies.
                if (!TimeSpan.TryParse(sTime, out timeout))
                {
                    timeout = TimeSpan.Zero;
                    // The regex admits fields TryParse rejects, e.g. "25:00:00" becomes 1 day 1
                    // hour and "00:90:00" becomes 1 hour 30 minutes; any string that matches
                    // neither format gives zero.
                    if (IsValidTime(sTime))
                    {
                        string[] splitTime = sTime.Split(':');
                        int hours = Int32.Parse(splitTime[0]);
                        int minutes = Int32.Parse(splitTime[1]);
                        int seconds = Int32.Parse(splitTime[2]);
                        timeout = new TimeSpan(hours, minutes, seconds);
                    }
                }
            }

            var command = new SelreDorCommand(commandId, (CommandType)typeValue, name!, version!,
                new Timeout(timeout), url!, correlactionId);

            return Result.Ok(command);
        }
        catch (Exception e)
        {
            return Result.Error<SelreDorCommand>(e);
        }
    }

    private bool IsValidTime(string thetime)
    {
        // At most two digits per field, so the Int32.Parse calls after a match cannot overflow.
        Regex checktime = new Regex(@"^([0-9]?[0-9]:[0-9]?[0-9]:[0-9]?[0-9])$");
        return checktime.IsMatch(thetime); 
    }
}
