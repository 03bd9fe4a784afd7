/*
 * Saves and restores two pieces of resume state as JSON strings in registry values under one fixed
 * machine key: the operation in progress, and a main command with the commands still to run. Each
 * Persist and TryGet pair round-trips through Json.NET. The Clean methods write an empty string,
 * which the TryGet methods treat as nothing stored. Reading the operation first checks a
 * machine-level environment variable; when it is set, its JSON is parsed field by field instead of
 * reading the registry, and an out flag reports which source was used.
 */
using System;
using System.Collections.Generic;
using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.DTO.Interface;
using InstallationDomain.Akka.Services.Contract;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharedDomain.Messages.Commands;

namespace InstallationDomain.Akka.Services;

public class InstallationPersistance : IInstallationPersistance
{
    /// <summary>
    /// Root of every value written or read here; Registry.GetValue returns null when this key is
    /// absent.
    /// </summary>
    private const string SELREDOR_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";
    private const string ON_GOING_OPERATION_KEY = "OnGoingOperation";
    private const string REMAINING_COMMANDS_KEY = "RemainingCommands";

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public void PersistOnGoingOperation(IOperationDetails operation)
    {
        var objectToPersist = JsonConvert.SerializeObject(operation, Formatting.Indented);

        Registry.SetValue(SELREDOR_PATH, ON_GOING_OPERATION_KEY, objectToPersist);
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public bool TryGetOnGoingOperationPersisted(out IOperationDetails operation, out bool fromRegistry)
    {
        operation = null;
        // Stays true for every registry-path result, including failures; only a successful read of
        // the environment variable sets it to false.
        fromRegistry = true;

        // Once the variable exists the registry is not consulted, even if parsing the variable
        // fails.
        if (Environment.GetEnvironmentVariable("LastOperationPendent", EnvironmentVariableTarget.Machine) != null)
        {
            try
            {
                // Text that is not JSON, a missing field or an unparsable GUID throws here and is
                // reported as false, not propagated.
                var operationPersisted = JObject.Parse(Environment.GetEnvironmentVariable("LastOperationPendent", EnvironmentVariableTarget.Machine));
                operation = ConverToOperationDetails(operationPersisted);
                fromRegistry = false;
                return true;
            }
            catch
            {
                operation = null;
                return false;
            }
        }
        else
        {
            // The string.Empty default covers a key that exists without this value, which the
            // whitespace check below turns into false.
            var objectPersisted = Registry.GetValue(SELREDOR_PATH, ON_GOING_OPERATION_KEY, string.Empty);

            if (objectPersisted is null)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(objectPersisted.ToString()))
            {
                return false;
            }

            try
            {
                // Deserializes into the concrete OperationDetails, since the interface type cannot
                // be instantiated.
                operation = JsonConvert.DeserializeObject<OperationDetails>(objectPersisted.ToString());
            }
            catch
            {
                operation = null;
                return false;
            }

            return true;
        }
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public void CleanOnGoingOperationPersistance()
    {
        Environment.SetEnvironmentVariable("LastOperationPendent", null, EnvironmentVariableTarget.Machine);
        // Clears both sources so the next TryGetOnGoingOperationPersisted call finds nothing
        // pending in either.
        Registry.SetValue(SELREDOR_PATH, ON_GOING_OPERATION_KEY, string.Empty);
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public void PersistRemainingCommandsToExecute(SelreDorCommand mainCommand, IEnumerable<SelreDorCommand> remainingCommands)
    {
        // Wraps both parts in the private holder so they are stored together as a single JSON
        // value.
        var details = new RemainingComamndsDetails(mainCommand, remainingCommands);

        var objectToPersist = JsonConvert.SerializeObject(details, Formatting.Indented);

        Registry.SetValue(SELREDOR_PATH, REMAINING_COMMANDS_KEY, objectToPersist);
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public bool TryGetRemainingCommandsToExecutePersisted(out SelreDorCommand mainCommand, out IEnumerable<SelreDorCommand> remainingCommands)
    {
        mainCommand = null;
        remainingCommands = null;

        var objectPersisted = Registry.GetValue(SELREDOR_PATH, REMAINING_COMMANDS_KEY, string.Empty);

        if (objectPersisted is null)
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(objectPersisted.ToString()))
        {
            return false;
        }

        RemainingComamndsDetails details;

        try
        {
            // Json.NET builds the holder through its constructor, matching JSON property names to
            // the constructor parameters.
            details = JsonConvert.DeserializeObject<RemainingComamndsDetails>(objectPersisted.ToString());
        }
        catch
        {
            mainCommand = null;
            remainingCommands = null;
            return false;
        }

        mainCommand = details.MainCommand;
        remainingCommands = details.RemainingCommands;

        return true;
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public void CleanRemainingCommandsToExecutePersistance()
    {
        Registry.SetValue(SELREDOR_PATH, REMAINING_COMMANDS_KEY, string.Empty);
    }

    private IOperationDetails ConverToOperationDetails(JObject json)
    {
        // The environment-variable format uses these lower-case property names.
        var requestId = Guid.Parse((json["requestId"]).ToString());

        string correlationId = (json["correlationId"]).ToString();

        CommandType type;
        // A missing commandType defaults to install.
        if (null == json["commandType"])
        {
            type = CommandType.install;
        }
        else
        {
            string typeString = (json["commandType"]).ToString();

            System.Enum.TryParse(typeof(CommandType), typeString, out var parsedValue);
            // An unrecognised name leaves parsedValue null, so this cast throws and the caller
            // returns false. The later cast to SelreDorCommandType maps by underlying numeric
            // value, not by name.
            type = (CommandType)parsedValue;
        }

        string componentName = (json["component"]).ToString();

        string componentVersion = (json["version"]).ToString();

        return new OperationDetails(requestId, correlationId, (Features.Installation.SelreDorCommandType)type, new ComponentElement(componentName, componentVersion));
    }

    /// <summary>
    /// Serialized shape of the remaining-commands value; its init-only properties are set through
    /// the constructor both when persisting and when reading back.
    /// </summary>
    private class RemainingComamndsDetails
    {
        public RemainingComamndsDetails(SelreDorCommand mainCommand, IEnumerable<SelreDorCommand> remainingCommands)
        {
            MainCommand = mainCommand;
            RemainingCommands = remainingCommands;
        }

        public SelreDorCommand MainCommand { get; init; }

        public IEnumerable<SelreDorCommand> RemainingCommands { get; init; }
    }
}
