using Akka.Actor;
using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands.Contract;
using Ixdalin.WindowsPlatform.Akka.Services;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using System;
using System.Collections.Generic;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Commands
{
    /// <summary>
    /// Command that represents a system call to the operating system.
    /// </summary>
    public record ProcessSystemCall : ProcessCommand
    {
        /// <summary>
        /// Creates an instance of <seealso cref="ProcessSystemCall"/> for instructing to create an "Cmd" process.
        /// </summary>
        /// <param name="correlationId">The Operation identifier.</param>
        /// <param name="command">The command that will be executed.</param>
        /// <param name="timeOut">The timeout that the command has to finish.</param>
        public static ProcessSystemCall CreateCmd(Guid correlationId, string command, TimeSpan timeOut) =>
            new(correlationId, timeOut)
            {
                ContextService = context => new CallCmdService(context),
                CommandName = "Cmd",
                Command = command
            };

        /// <summary>
        /// Creates an instance of <seealso cref="ProcessSystemCall"/> for instructing to create an "PowerShell" process.
        /// </summary>
        /// <param name="correlationId">The Operation identifier.</param>
        /// <param name="command">The command that will be executed.</param>
        /// <param name="timeOut">The timeout that the command has to finish.</param>
        public static ProcessSystemCall CreatePowerShell(Guid correlationId, string command, TimeSpan timeOut) =>
            new(correlationId, timeOut)
            {
                ContextService = context => new CallPowerShellService(context),
                CommandName = "PowerShell",
                Command = command
            };

        /// <summary>
        /// Creates an instance of <seealso cref="ProcessSystemCall"/> for instructing to create an "PowerShellScript" process.
        /// </summary>
        /// <param name="correlationId">The Operation identifier.</param>
        /// <param name="script">The script that will be executed.</param>
        /// <param name="timeOut">The timeout that the command has to finish.</param>
        public static ProcessSystemCall CreatePowerShellScript(Guid correlationId, string script, TimeSpan timeOut) =>
            new(correlationId, timeOut)
            {
                ContextService = context => new CallPowerShellScriptService(context),
                CommandName = "PowerShellScript",
                Command = script
            };

        /// <summary>
        /// Creates an instance of <seealso cref="ProcessSystemCall"/> for instructing to create an "Bash" process.
        /// </summary>
        /// <param name="correlationId">The Operation identifier.</param>
        /// <param name="command">The command that will be executed.</param>
        /// <param name="timeOut">The timeout that the command has to finish.</param>
        public static ProcessSystemCall CreateBash(Guid correlationId, string command, TimeSpan timeOut) =>
            new(correlationId, timeOut)
            {
                ContextService = context => new CallBashService(context),
                CommandName = "Bash",
                Command = command
            };

        /// <summary>
        /// Creates an instance of <seealso cref="ProcessSystemCall"/> for instructing to create an "DevCon" process.
        /// </summary>
        /// <param name="correlationId">The Operation identifier.</param>
        /// <param name="command">The command that will be executed.</param>
        /// <param name="timeOut">The timeout that the command has to finish.</param>
        public static ProcessSystemCall CreateDevCon(Guid correlationId, string command, TimeSpan timeOut) =>
            new(correlationId, timeOut)
            {
                ContextService = context => new CallDevConService(context),
                CommandName = "DevCon",
                Command = command
            };

        /// <summary>
        /// Creates an instance of <seealso cref="ProcessSystemCall"/> for instructing to create an "Netsh" process.
        /// </summary>
        /// <param name="correlationId">The Operation identifier.</param>
        /// <param name="command">The command that will be executed.</param>
        /// <param name="timeOut">The timeout that the command has to finish.</param>
        public static ProcessSystemCall CreateNetsh(Guid correlationId, string command, TimeSpan timeOut) =>
            new(correlationId, timeOut)
            {
                ContextService = context => new CallNetshService(context),
                CommandName = "Netsh",
                Command = command
            };

        /// <summary>
        /// Creates an instance of <seealso cref="ProcessSystemCall"/> for instructing to create an "Cmd" process.
        /// </summary>
        /// <param name="correlationId">The Operation identifier.</param>
        /// <param name="command">The command that will be executed.</param>
        public static ProcessSystemCall CreateCmd(Guid correlationId, string command) =>
            new(correlationId, TimeSpan.FromMilliseconds(1000))
            {
                ContextService = context => new CallCmdService(context),
                CommandName = "Cmd",
                Command = command
            };

        /// <summary>
        /// Creates an instance of <seealso cref="ProcessSystemCall"/> for instructing to create an "PowerShell" process.
        /// </summary>
        /// <param name="correlationId">The Operation identifier.</param>
        /// <param name="command">The command that will be executed.</param>
        public static ProcessSystemCall CreatePowerShell(Guid correlationId, string command) =>
            new(correlationId, TimeSpan.FromMilliseconds(1000))
            {
                ContextService = context => new CallPowerShellService(context),
                CommandName = "PowerShell",
                Command = command
            };

        /// <summary>
        /// Creates an instance of <seealso cref="ProcessSystemCall"/> for instructing to create an "PowerShellScript" process.
        /// </summary>
        /// <param name="correlationId">The Operation identifier.</param>
        /// <param name="script">The script that will be executed.</param>
        public static ProcessSystemCall CreatePowerShellScript(Guid correlationId, string script) =>
            new(correlationId, TimeSpan.FromMilliseconds(1000))
            {
                ContextService = context => new CallPowerShellScriptService(context),
                CommandName = "PowerShellScript",
                Command = script
            };

        /// <summary>
        /// Creates an instance of <seealso cref="ProcessSystemCall"/> for instructing to create an "Bash" process.
        /// </summary>
        /// <param name="correlationId">The Operation identifier.</param>
        /// <param name="command">The command that will be executed.</param>
        public static ProcessSystemCall CreateBash(Guid correlationId, string command) =>
            new(correlationId, TimeSpan.FromMilliseconds(1000))
            {
                ContextService = context => new CallBashService(context),
                CommandName = "Bash",
                Command = command
            };

        /// <summary>
        /// Creates an instance of <seealso cref="ProcessSystemCall"/> for instructing to create an "DevCon" process.
        /// </summary>
        /// <param name="correlationId">The Operation identifier.</param>
        /// <param name="command">The command that will be executed.</param>
        public static ProcessSystemCall CreateDevCon(Guid correlationId, string command) =>
            new(correlationId, TimeSpan.FromMilliseconds(1000))
            {
                ContextService = context => new CallDevConService(context),
                CommandName = "DevCon",
                Command = command
            };

        /// <summary>
        /// Creates an instance of <seealso cref="ProcessSystemCall"/> for instructing to create an "Netsh" process.
        /// </summary>
        /// <param name="correlationId">The Operation identifier.</param>
        /// <param name="command">The command that will be executed.</param>
        public static ProcessSystemCall CreateNetsh(Guid correlationId, string command) =>
            new(correlationId, TimeSpan.FromMilliseconds(1000))
            {
                ContextService = context => new CallNetshService(context),
                CommandName = "Netsh",
                Command = command
            };

        /// <summary>
        /// Protected, so instances come only from the factory methods above. The timeout is stored
        /// through SetTimeout as milliseconds. For example, TimeSpan.FromSeconds(30) becomes 30000
        /// and then a 30 second Timeout. The overloads without a timeout pass 1000 ms.
        /// </summary>
        protected ProcessSystemCall(Guid correlationId, TimeSpan timeOut)
            : base(correlationId) =>
            SetTimeout(timeOut.TotalMilliseconds);

        /// <summary>
        /// Gets the service that will be used to create the process context.
        /// </summary>
        public Func<IUntypedActorContext, ICallService> ContextService { get; private init; }

        /// <summary>
        /// Gets the type of the command.
        /// </summary>
        public string CommandName { get; private init; }

        /// <summary>
        /// Gets the command that will be executed.
        /// </summary>
        public string Command { get; private set; }

        /// <summary>
        /// Gets the command arguments (only for the .net executable).
        /// </summary>
        public IList<object> Arguments { get; private set; }

        /// <summary>
        /// Gets the command parameters (only for the powershell, powershell script or devcon).
        /// </summary>
        public IList<CallParameter> Parameters { get; private set; }

        /// <summary>
        /// Gets if the call must be performed elevated as administrator.
        /// </summary>
        public bool AdministratorRights { get; private set; }

        /// <summary>
        /// Gets if the window should be shown for this process.
        /// </summary>
        public bool CreateWindow { get; private set; }

        /// <summary>
        /// Adds one argument to the .net executable command line.
        /// </summary>
        /// <param name="argument">The argument passed to the execution.</param>
        public ProcessSystemCall AddArgument(string argument)
        {
            // The list is created on the first add, so Arguments stays null, not empty, until an
            // argument is added, and readers must allow for null. Order and duplicates are kept. A
            // record copy made with a 'with' expression refers to this same list.
            Arguments ??= new List<object>();
            Arguments.Add(argument);
            // Returns ProcessSystemCall so calls can be chained. Call the base setters
            // (SetTimeout, SetRetries, the With...Output methods) last, since they return
            // ProcessCommand and end access to these methods without a cast.
            return this;
        }

        /// <summary>
        /// Adds the arguments to the .net executable command line.
        /// </summary>
        /// <param name="arguments">The arguments passed to the execution.</param>
        public ProcessSystemCall AddArguments(params string[] arguments)
        {
            // With no arguments the params array is empty, so nothing is added and Arguments stays
            // null. A null array throws at the foreach.
            foreach (var argument in arguments)
            {
                AddArgument(argument);
            }
            return this;
        }

        /// <summary>
        /// Adds one parameter to the command line (only for the powershell, powershell script or devcon).
        /// </summary>
        /// <param name="callParameter">The argument passed to the execution.</param>
        public ProcessSystemCall AddParameter(CallParameter callParameter)
        {
            // Same rule as Arguments: null until the first parameter, duplicates kept in insertion
            // order, and the list is shared with any 'with' copy.
            Parameters ??= new List<CallParameter>();
            Parameters.Add(callParameter);
            return this;
        }

        /// <summary>
        /// Adds the parameters to the command line.
        /// </summary>
        /// <param name="callParameter">The parameters passed to the execution.</param>
        public ProcessSystemCall AddParameters(params CallParameter[] callParameter)
        {
            // An empty call leaves Parameters null, and a null array throws here.
            foreach (var parameter in callParameter)
            {
                AddParameter(parameter);
            }
            return this;
        }

        /// <summary>
        /// Marks the process to be executed with administrator rights.
        /// </summary>
        public ProcessSystemCall WithAdministratorRights()
        {
            // One-way switch, since no method clears it once set.
            AdministratorRights = true;
            return this;
        }

        /// <summary>
        /// Marks the process to create (show) a window.
        /// </summary>
        public ProcessSystemCall WithWindow()
        {
            // Also one-way. No window is requested unless this is called.
            CreateWindow = true;
            return this;
        }

    }
}
