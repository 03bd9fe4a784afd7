/*
 * Builds ProcessSequence objects, the ordered lists of process commands that run, kill, validate
 * or reboot components. StartProcessFactory turns each single command into a StartProcess, and
 * this class decides the order and timeouts around those commands. For an installation run, the
 * overall timeout is split evenly across components and then across each component's commands;
 * kill commands are placed in front and validation commands are appended at the end. Null or empty
 * input gives an empty sequence rather than an error.
 */
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Collections.Generic;

using InstallationDomain.Akka.Features.Binaries.Actors;
using InstallationDomain.Akka.Features.Installation.DTO;
using InstallationDomain.Akka.Features.Installation.Services.Contract;
using InstallationDomain.Akka.Features.Start.Actors;

namespace InstallationDomain.Akka.Features.Installation.Services;

public class ProcessService : IProcessService
{
    private readonly StartProcessFactory _startProcessFactory = new StartProcessFactory();

    public ProcessSequence CreateCommandSequence(Guid correlationId, IEnumerable<ComponentSequenceInfo> sequenceComponents, TimeSpan timeout, TimeSpan startServiceTimeout)
    {
        if (sequenceComponents == null || !sequenceComponents.Any())
        {
            return new ProcessSequence(Array.Empty<ProcessCommand>());
        }

        List<ProcessCommand> commands = [];
        // Even split across components: for example, 90 s for 3 components gives each 30 s, which
        // is split again over that component's commands.
        TimeSpan dividedTimeout = timeout.Divide(sequenceComponents.Count());
        sequenceComponents.ForEach(s =>
        {
            // Self-updating components go through CreateSelfUpdateCommands, which may append a
            // service-start check; all others take the plain installation path with their own
            // IsInstall flag.
            if (s.SelfUpdate)
            {
                // Self update version of component
                commands.AddRange(CreateSelfUpdateCommands(correlationId, s.Commands, dividedTimeout, s.Executables, s.Service, s.Component, s.CurrentVersion, startServiceTimeout));
            }
            else
            {
                commands.AddRange(CreateInstallationCommands(correlationId, s.Commands, dividedTimeout, s.Executables, s.Component, s.IsInstall, s.CurrentVersion));
            }
        });

        return new ProcessSequence(commands);
    }

    /// <summary>
    /// Every command is built with the full timeout; unlike the component path, nothing is divided
    /// here.
    /// </summary>
    public ProcessSequence CreateCommandSequence(Guid correlationId, Sequence<ComponentCommand> sequence, TimeSpan timeout)
    {
        if (sequence == null || !sequence.Messages.Any())
        {
            return new ProcessSequence(Array.Empty<ProcessCommand>());
        }

        return new ProcessSequence(CreateCommands(correlationId, sequence, timeout));
    }

    public ProcessSequence CreateCommandSequenceNoWait(Guid correlationId, Sequence<ComponentCommand> sequence, TimeSpan timeout)
    {
        if (sequence == null || !sequence.Messages.Any())
        {
            return new ProcessSequence(Array.Empty<ProcessCommand>());
        }

        // Same as CreateCommandSequence, but uses the factory's no-wait variant; OfType drops any
        // null the factory returns.
        return new ProcessSequence(sequence.Messages.Select(command => _startProcessFactory.CreateComponentStartProcessWithoutWait(correlationId, command, timeout)).OfType<ProcessCommand>());
    }

    public ProcessSequence CreateStartSequence(Guid correlationId, TimeSpan timeout, string executable)
    {
        if (string.IsNullOrWhiteSpace(executable))
        {
            return new ProcessSequence(Array.Empty<ProcessCommand>());
        }

        StartProcess process = _startProcessFactory.CreateStartProcessWithoutOuput(
                    timeout, executable);

        return new ProcessSequence(new ProcessCommand[] { process });
    }

    /// <summary>
    /// Always a single-command sequence; the delay is handed to the factory's reboot command.
    /// </summary>
    public ProcessSequence CreateRebootSequence(TimeSpan delay)
    {
        StartProcess process = _startProcessFactory.CreateRebootProcess(
                    delay);

        return new ProcessSequence(new ProcessCommand[] { process });
    }

    private IEnumerable<ProcessCommand> CreateCommands(Guid correlationId, Sequence<ComponentCommand> sequence, TimeSpan timeout)
    {
        if (sequence == null || !sequence.Messages.Any())
        {
            return Array.Empty<ProcessCommand>();
        }

        // OfType<ProcessCommand> filters out null results from the factory, so a command the
        // factory cannot build is skipped rather than raising an error.
        return sequence.Messages.Select(command => _startProcessFactory.CreateComponentStartProcess(correlationId, command, timeout)).OfType<ProcessCommand>();
    }

    private IEnumerable<ProcessCommand> CreateInstallationCommands(Guid correlationId, Sequence<ComponentCommand> sequence, TimeSpan timeout, string[] executables, string componentName, bool isInstall, string oldVersion)
    {
        // An empty command list yields nothing for this component: no kill commands and no
        // validation command are added.
        if (sequence == null || !sequence.Messages.Any())
        {
            return Array.Empty<ProcessCommand>();
        }

        IEnumerable<ProcessCommand> commands = CreateCommands(correlationId, sequence, timeout);
        // Executables are walked in reverse and each kill is inserted at the head, so the kills
        // end up in the executables' original order ahead of the install commands; for example,
        // [a, b] becomes kill a, kill b, then the commands. When the factory returns null for an
        // executable, no kill is added for it.
        executables.Reverse().ForEach(executable =>
        {
            // Add Process Kills at the beginning in case they might still run, if present in executables
            StartProcess process = _startProcessFactory.CreateKillProcessByImageName(timeout, executable);
            if (process != null)
            {
                commands = commands.InsertHead(process);
            }
        });

        // update timeout per process; the timeout for the whole sequence must workout
        commands = DivideTimeoutSequenceCommands(commands, timeout);

        // after installations of new version, run validation command if any
        StartProcess validationCommand = _startProcessFactory.CreateInstallValidationCommand(componentName, isInstall, oldVersion);
        // The validation command is appended after the timeout division, so it keeps the timeout
        // the factory gave it and does not shrink the other commands' shares.
        if (validationCommand != null)
        {
            commands = commands.Concat(validationCommand);
        }

        return commands;
    }

    private IEnumerable<ProcessCommand> CreateSelfUpdateCommands(Guid correlationId, Sequence<ComponentCommand> sequence, TimeSpan timeout, string[] executables, string service, string componentName, string oldVersion, TimeSpan startServiceTimeout)
    {
        IEnumerable<ProcessCommand> commands;
        // A blank oldVersion is handled as a fresh install (isInstall true), and no service-start
        // validation is appended.
        if (string.IsNullOrWhiteSpace(oldVersion))
        {
            commands = CreateInstallationCommands(correlationId, sequence, timeout, executables, componentName, isInstall: true, oldVersion);
        }
        else
        {
            commands = CreateInstallationCommands(correlationId, sequence, timeout, executables, componentName, isInstall: false, oldVersion);

            // after installations of new version, run validation command (start service) if any
            StartProcess validationCommand = _startProcessFactory.CreateSelfUpdateValidationCommand(componentName, service, oldVersion, startServiceTimeout);
            // When present, the service-start check follows the install validation command and
            // uses startServiceTimeout, not the divided timeout.
            if (validationCommand != null)
            {
                commands = commands.Concat(validationCommand);
            }
        }

        return commands;
    }

    /// <summary>
    /// Rebuilds every command with an equal share of the timeout; for example, 30 s over 2 kills
    /// and 4 install commands gives 5 s each. The Id and all other StartProcess settings are copied
    /// unchanged.
    /// </summary>
    private static IEnumerable<ProcessCommand> DivideTimeoutSequenceCommands(IEnumerable<ProcessCommand> commands, TimeSpan timeout)
    {
        IList<ProcessCommand> dividedTimeoutCommands = [];
        TimeSpan dividedTimeout = timeout.Divide(commands.Count());
        foreach (ProcessCommand command in commands)
        {
            // Each command must be a StartProcess; any other ProcessCommand makes this cast throw
            // InvalidCastException.
            var startProcess = (StartProcess)command;
            dividedTimeoutCommands
            .Add(new StartProcess(command.Id, startProcess.FileName, startProcess.Arguments, startProcess.CreateNoWindow, startProcess.UseShellExecute, startProcess.WaitForExit, startProcess.RedirectStandardOutput, startProcess.RedirectStandardError, dividedTimeout));
        }
        return dividedTimeoutCommands;
    }
}
