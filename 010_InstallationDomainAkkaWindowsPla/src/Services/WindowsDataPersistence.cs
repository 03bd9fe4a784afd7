/*
 * Stores installation progress on the machine so it can be read back later. The ongoing operation,
 * the commands still to run and the commands already executed are each kept as indented JSON in
 * their own registry value. Each is cleared by overwriting that value with an empty string. Each
 * TryGet method turns failures, including a missing or blank value, into a false result with null
 * outputs instead of an exception. Reading the ongoing operation first checks a machine-level
 * environment variable, which takes precedence over the registry and is cleared together with it.
 */
using Akka.Util.Internal;
using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.Features.Installation;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Services.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Versioning;
using static InstallationDomain.Akka.WindowsPlatform.WindowsEnvironmentVariables;
using static InstallationDomain.Akka.WindowsPlatform.WindowsRegistryKeys;

namespace InstallationDomain.Akka.WindowsPlatform.Services
{
    public class WindowsDataPersistence: IDataPersistance
    {
        #region [ IDataPersistence Implementation ]

        /// <summary>
        /// Serialization shape shared by the remaining-commands and executed-commands values. Its
        /// constructor parameters match the property names, so Json.NET can rebuild it through that
        /// constructor when reading back.
        /// </summary>
        private class RemainingCommandsDetails
        {
            public RemainingCommandsDetails(SelreDorCommand mainCommand, IEnumerable<SelreDorCommand> remainingCommands)
            {
                MainCommand = mainCommand;
                RemainingCommands = remainingCommands;
            }

            public SelreDorCommand MainCommand { get; init; }

            public IEnumerable<SelreDorCommand> RemainingCommands { get; init; } 
        }

        #region [ OnGoingOperation ]

        [SupportedOSPlatform("windows")]
        public void SaveOnGoingOperation(OperationDetails operation)
        {
            var operationAsJson = JsonConvert.SerializeObject(operation, Formatting.Indented);

            // SetValue with a full key name creates the key path if it is missing and overwrites
            // any earlier value, so only the latest operation is kept.
            Microsoft.Win32.Registry.SetValue(OnGoingOperation.PATH, OnGoingOperation.KEY, operationAsJson);
        }

        [SupportedOSPlatform("windows")]
        public bool TryGetOnGoingOperation(out OperationDetails operation, out bool fromRegistry)
        {
            try
            {
                // Defaults to the registry as the source; only the environment-variable branch
                // switches it to false.
                fromRegistry = true;

                // When the machine-level variable exists, it wins. Its JSON is read key by key
                // through ConverToOperationDetails rather than deserialized, and the registry is
                // not consulted.
                var envCommand = Environment.GetEnvironmentVariable(LAST_OPERATION_PENDENT, EnvironmentVariableTarget.Machine);

                if (envCommand is not null)
                {
                    JObject json = JObject.Parse(envCommand);
                    operation = ConverToOperationDetails(json);
                    fromRegistry = false;
                    return true;
                }

                // GetValue returns null when the key path does not exist, and the empty-string
                // default when the key exists but the value does not. Both cases, like the blank
                // value left by CleanOnGoingOperation, reach the catch and give false.
                var commandJson = Microsoft.Win32.Registry.GetValue(OnGoingOperation.PATH, OnGoingOperation.KEY, string.Empty) ?? throw new NullReferenceException("Null Value");

                if (string.IsNullOrWhiteSpace(commandJson.ToString()))
                {
                    throw new NullReferenceException("Null or Whitespace");
                }

                var deserializedData = JsonConvert.DeserializeObject<OperationDetails>(commandJson.ToString());

                operation = deserializedData;
            }
            catch
            {
                // Every failure, including a malformed environment variable, reports a null
                // operation with fromRegistry true.
                operation = null;
                fromRegistry = true;
                return false;
            }

            return true;
        }

        [SupportedOSPlatform("windows")]
        public void CleanOnGoingOperation()
        {
            // Clears both sources that TryGetOnGoingOperation reads; setting a machine variable to
            // null deletes it.
            Environment.SetEnvironmentVariable(LAST_OPERATION_PENDENT, null, EnvironmentVariableTarget.Machine);
            Microsoft.Win32.Registry.SetValue(OnGoingOperation.PATH, OnGoingOperation.KEY, string.Empty);
        }

        /// <summary>
        /// Builds an operation from the environment-variable JSON using the names in
        /// Installation.Key. requestId must parse as a Guid, and correlationId, component and
        /// version must be present. Otherwise indexing returns null and ToString throws, which ends
        /// in the caller's catch.
        /// </summary>
        private OperationDetails ConverToOperationDetails(JObject json)
        {
            var requestId = System.Guid.Parse(json[Installation.Key.RequestId].ToString());
            var correlationId = json[Installation.Key.CorrelationId].ToString();
            var component = json[Installation.Key.Component].ToString();
            var version = json[Installation.Key.Version].ToString();
            // A missing command key falls back to info. A present but unparseable name leaves the
            // parsed object null, and the unboxing cast then throws.
            var commandType = SelreDorCommandType.info;
            if (json[Installation.Key.Command] is not null)
            {
                var commandTypeAsString = json[Installation.Key.Command].ToString();
                Enum.TryParse(typeof(SelreDorCommandType), commandTypeAsString, out var commandTypeAsObject);
                commandType = (SelreDorCommandType)commandTypeAsObject;
            }

            var operation = new OperationDetails(requestId, correlationId, commandType, new ComponentElement(component, version));

            return operation;
        }

        #endregion

        #region [ RemainingCommands ]

        [SupportedOSPlatform("windows")]
        public void SaveRemainingCommandsToExecute(SelreDorCommand mainCommand, IEnumerable<SelreDorCommand> remainingCommands)
        {
            // The main command and the rest go into one value, so they are always read back as a
            // pair.
            var remainingCommandAsJson = JsonConvert.SerializeObject(new RemainingCommandsDetails(mainCommand, remainingCommands), Formatting.Indented);

            Microsoft.Win32.Registry.SetValue(RemainingCommands.PATH, RemainingCommands.KEY, remainingCommandAsJson);
        }

        [SupportedOSPlatform("windows")]
        public bool TryGetRemainingCommandsToExecute(out SelreDorCommand mainCommand, out IEnumerable<SelreDorCommand> remainingCommands)
        {
            try
            {
                // First attempt reads the value in the RemainingCommandsDetails shape; any failure
                // here falls through to the second shape below.
                var remainingCommandAsJson = Microsoft.Win32.Registry.GetValue(RemainingCommands.PATH, RemainingCommands.KEY, string.Empty);

                if (remainingCommandAsJson is null)
                {
                    throw new NullReferenceException("Null Value");
                }

                if (string.IsNullOrWhiteSpace(remainingCommandAsJson.ToString()))
                {
                    throw new NullReferenceException("Null or Whitespace");
                }

                var deserializedData = JsonConvert.DeserializeObject<RemainingCommandsDetails>(remainingCommandAsJson.ToString());

                mainCommand = deserializedData.MainCommand;
                remainingCommands = deserializedData.RemainingCommands;
            }
            catch
            {
                // Reads the same value again as RemainingCommandsDetailsv210 and casts each
                // command to SelreDorCommand. If this attempt also fails, both outputs are null
                // and the result is false.
                try
                {
                    var remainingCommandAsJson = Microsoft.Win32.Registry.GetValue(RemainingCommands.PATH, RemainingCommands.KEY, string.Empty);

                    if (remainingCommandAsJson is null)
                    {
                        throw new NullReferenceException("Null Value");
                    }

                    if (string.IsNullOrWhiteSpace(remainingCommandAsJson.ToString()))
                    {
                        throw new NullReferenceException("Null or Whitespace");
                    }

                    var deserializedData = JsonConvert.DeserializeObject<RemainingCommandsDetailsv210>(remainingCommandAsJson.ToString());

                    mainCommand = (SelreDorCommand)deserializedData.MainCommand;

                    var remainingCommads = new List<SelreDorCommand>();
                    // ForEach here is the Akka.Util.Internal extension over IEnumerable. It adds
                    // the commands in their enumeration order, so the order of the list is kept.
                    deserializedData.RemainingCommands.ForEach(commandv210 => { SelreDorCommand command = (SelreDorCommand)commandv210; remainingCommads.Add(command); });

                    remainingCommands = remainingCommads;
                }
                catch
                {
                    mainCommand = null;
                    remainingCommands = null;
                    return false;
                }
            }
            return true;
        }

        [SupportedOSPlatform("windows")]
        public void CleanRemainingCommandsToExecute()
        {
            // Writes an empty string instead of deleting the value; the reader treats blank as
            // absent and returns false.
            Microsoft.Win32.Registry.SetValue(RemainingCommands.PATH, RemainingCommands.KEY, string.Empty);
        }

        #endregion

        #region [ CleanFolder ]

        [SupportedOSPlatform("windows")]
        public void CleanFolder(string folder)
        {
            // A blank path or a directory that does not exist is a silent no-op.
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
            {
                return;
            }

            var di = new DirectoryInfo(folder);

            // Removes the top-level files, then each subdirectory recursively, and keeps the
            // folder itself. A Delete that throws, for example on a read-only or locked file,
            // stops the loop and leaves the remaining entries in place.
            foreach (var file in di.GetFiles())
            {
                file.Delete();
            }
            foreach (var dir in di.GetDirectories())
            {
                dir.Delete(true);
            }
        }

        #endregion

        #region [ ExecutedCommands ]

        [SupportedOSPlatform("windows")]
        public void SaveExecutedCommands(SelreDorCommand mainCommand, IEnumerable<SelreDorCommand> remainingCommands)
        {
            // Same shape and serialization as SaveRemainingCommandsToExecute, but written under
            // the ExecutedCommands value name, so the executed and pending lists never overwrite
            // each other.
            var remainingCommandAsJson = JsonConvert.SerializeObject(new RemainingCommandsDetails(mainCommand, remainingCommands), Formatting.Indented);

            Microsoft.Win32.Registry.SetValue(ExecutedCommands.PATH, ExecutedCommands.KEY, remainingCommandAsJson);
        }

        /// <summary>
        /// Unlike the remaining-commands reader, this has no second shape to fall back on: only
        /// RemainingCommandsDetails JSON loads, and anything else returns false with null outputs.
        /// </summary>
        [SupportedOSPlatform("windows")]
        public bool TryGetExecutedCommands(out SelreDorCommand mainCommand, out IEnumerable<SelreDorCommand> remainingCommands)
        {
            try
            {
                var remainingCommandAsJson = Microsoft.Win32.Registry.GetValue(ExecutedCommands.PATH, ExecutedCommands.KEY, string.Empty);

                if (remainingCommandAsJson is null)
                {
                    throw new NullReferenceException("Null Value");
                }

                if (string.IsNullOrWhiteSpace(remainingCommandAsJson.ToString()))
                {
                    throw new NullReferenceException("Null or Whitespace");
                }

                var deserializedData = JsonConvert.DeserializeObject<RemainingCommandsDetails>(remainingCommandAsJson.ToString());

                mainCommand = deserializedData.MainCommand;
                remainingCommands = deserializedData.RemainingCommands;
            }
            catch
            {
                mainCommand = null;
                remainingCommands = null;
                return false;
            }
            return true;
        }

        [SupportedOSPlatform("windows")]
        public void CleanExecutedCommands()
        {
            Microsoft.Win32.Registry.SetValue(ExecutedCommands.PATH, ExecutedCommands.KEY, string.Empty);
        }

        #endregion

        #endregion
    }
}
