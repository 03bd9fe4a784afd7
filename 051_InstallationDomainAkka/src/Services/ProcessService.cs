/*
 * Turns component command sequences into ProcessSequence objects of StartProcess commands built by
 * StartProcessFactory. The main path splits the overall timeout across components. For each
 * component it then builds kill commands for its executables followed by its own commands,
 * rescales those to share the component's timeout, and appends an install or self-update
 * validation step. Other entry points wrap a plain command sequence, a no-wait sequence, a single
 * PowerShell start or a reboot. Every public method returns an empty sequence rather than null
 * when its input is missing or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Collections.Generic;
using SharedDomain;
using SharedDomain.Messages.Commands;
using SharedDomain.Services;

namespace InstallationDomain.Akka.Services;

public class ProcessService : IProcessService
{
    private readonly StartProcessFactory _startProcessFactory = new();

    public ProcessSequence CreateCommandSequence(Guid requestid, Timeout timeout, IEnumerable<ComponentSequenceInfo> sequenceComponents, TimeSpan startServiceTimeout)
    {
        if (sequenceComponents is null || !sequenceComponents.Any())
        {
            return new ProcessSequence(Enumerable.Empty<ProcessCommand>());
        }

        var commands = new List<ProcessCommand>();
        // Each component gets the share of the whole timeout for the number of components.
        // DivideTimeoutSequenceCommands later splits that share again across the component's own
        // commands.
        var dividedTimeout = timeout.DivideBySequenceSize(sequenceComponents.Count());

        sequenceComponents.ForEach(
                         s =>
                         {
                             // Self-updating components take the path that can append a validation
                             // step, which is given the service name and the start timeout.
                             if (s.SelfUpdate)
                             {
                                 commands.AddRange(CreateSelfUpdateCommands(requestid, s.Commands, dividedTimeout, s.Executables, s.Service, s.Component, s.CurrentVersion, startServiceTimeout));
                             }
                             else
                             {
                                 commands.AddRange(CreateInstallationCommands(requestid, s.Commands, dividedTimeout, s.Executables, s.Component, s.IsInstall, s.CurrentVersion));
                             }
                         });

        return new ProcessSequence(commands);
    }

    public ProcessSequence CreateCommandSequence(Guid requestId, Sequence<ComponentCommand> sequence, Timeout timeout)
    {
        if (sequence is null || !sequence.Messages.Any())
        {
            return new ProcessSequence(Enumerable.Empty<ProcessCommand>());
        }

        return new ProcessSequence(CreateCommands(requestId, sequence, timeout));
    }

    public ProcessSequence CreateCommandSequenceNoWait(Guid requestId, Sequence<ComponentCommand> sequence, Timeout timeout)
    {
        if (sequence is null || !sequence.Messages.Any())
        {
            return new ProcessSequence(Enumerable.Empty<ProcessCommand>());
        }

        // Uses the no-wait factory method, so these processes are started without waiting for them
        // to exit.
        return new ProcessSequence(sequence.Messages.Select(command => _startProcessFactory.CreateComponentStartProcessWithoutWait(requestId, command, timeout)).OfType<ProcessCommand>());
    }

    public ProcessSequence CreateStartSequence(Guid requestid, Timeout timeout, string executable)
    {
        if (string.IsNullOrWhiteSpace(executable))
        {
            return new ProcessSequence(Enumerable.Empty<ProcessCommand>());
        }

        // The executable string becomes the PowerShell argument line, not a file name.
        var startKillTaskProcess = _startProcessFactory.CreateStartProcessWithoutOuput(timeout, executable);

        return new ProcessSequence(new ProcessCommand[] { startKillTaskProcess });
    }

    public ProcessSequence CreateRebootSequence(TimeSpan delay)
    {
        // The delay serves both as the command's timeout and as the shutdown countdown that the
        // factory builds.
        var startKillTaskProcess = _startProcessFactory.CreateRebootProcess(new Timeout(delay));

        return new ProcessSequence(new ProcessCommand[] { startKillTaskProcess });
    }

    private IEnumerable<ProcessCommand> CreateCommands(Guid requestId, Sequence<ComponentCommand> sequence, Timeout timeout)
    {
        if (sequence is null || !sequence.Messages.Any())
        {
            return Enumerable.Empty<ProcessCommand>();
        }

        return sequence.Messages.Select(c => _startProcessFactory.CreateComponentStartProcess(requestId, c, timeout)).OfType<ProcessCommand>();
    }

    private IEnumerable<ProcessCommand> CreateInstallationCommands(Guid requestId, Sequence<ComponentCommand> sequence, Timeout timeout, string[] executables, string componentName, bool isInstall, string oldVersion)
    {
        // An empty sequence yields no commands at all, so no kill or validation step is created
        // for that component either.
        if (sequence is null || !sequence.Messages.Any())
        {
            return Enumerable.Empty<ProcessCommand>();
        }

        var commands = CreateCommands(requestId, sequence, timeout);

        // Walking the executables backwards while inserting each kill at the head keeps the kills
        // in their original order. For ["a.exe", "b.exe"], b goes in first and a lands ahead of
        // it, giving a, b, then the component's commands.
        executables.Reverse().ForEach(
            executable =>
            {
                var startKillTaskProcess = _startProcessFactory.CreateKillProcessByImageName(timeout, executable);
                if (startKillTaskProcess != null)
                {
                    commands = commands.InsertHead(startKillTaskProcess);
                }
            });

        // Division runs after the kills are added, so they share the component's timeout too. It
        // runs before validation is appended, so the validation command keeps the timeout the
        // factory gave it.
        commands = DivideTimeoutSequenceCommands(commands, timeout);

        var installCommandValidation = _startProcessFactory.CreateInstallValidationCommand(componentName, isInstall, oldVersion);
        if (installCommandValidation != null)
        {
            commands = commands.Concat(installCommandValidation);
        }

        return commands;
    }

    private IEnumerable<ProcessCommand> CreateSelfUpdateCommands(Guid requestid, Sequence<ComponentCommand> sequence, Timeout timeout, string[] executables, string service, string componentName, string oldVersion, TimeSpan startServiceTimeout)
    {
        IEnumerable<ProcessCommand> processCommands;

        // With no current version the component is treated as a fresh install and gets only the
        // install validation, without the self-update check.
        if (string.IsNullOrWhiteSpace(oldVersion))
        {
            processCommands = CreateInstallationCommands(requestid, sequence, timeout, executables, componentName, true, oldVersion);
        }
        else
        {
            processCommands = CreateInstallationCommands(requestid, sequence, timeout, executables, componentName, false, oldVersion);

            var installCommandValidation = _startProcessFactory.CreateSelfUpdateValidationCommand(componentName, service, oldVersion, startServiceTimeout);

            if (installCommandValidation != null)
            {
                processCommands = processCommands.Concat(installCommandValidation);
            }
        }

        return processCommands;
    }

    private static IEnumerable<ProcessCommand> DivideTimeoutSequenceCommands(IEnumerable<ProcessCommand> commands, Timeout timeout)
    {
        IList<ProcessCommand> processCommands = new List<ProcessCommand>();
        var newTimeout = timeout.DivideBySequenceSize(commands.Count());
        foreach (var process in commands)
        {
            // Every command here must be a StartProcess; each one is rebuilt with the same
            // settings and only its timeout replaced.
            var command = (StartProcess)process;
            processCommands.Add(new StartProcess(
                                     process.Id,
                                     command.FileName,
                                     command.Arguments,
                                     command.CreateNoWindow,
                                     command.UseShellExecute,
                                     command.WaitForExit,
                                     command.RedirectStandardOutput,
                                     command.RedirectStandardError,
                                     newTimeout));
        }

        return processCommands;
    }
}
