/*
 * Checks ProcessActor against real programs on this machine. Each test sends a sequence through
 * Run and inspects the single ProcessSequenceExecuted reply, whose events follow the order of the
 * commands.
 */
using System.Diagnostics;
using Akka.TestKit.Xunit2;
using Ixdalin.Foundation.Akka.Actors;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Akka.Events;

namespace Ixdalin.Foundation.Tests;

public class ProcessActorTests : TestKit
{
    private ProcessSequenceExecuted Run(params ProcessCommand[] commands)
    {
        // Each call makes a fresh actor, with TestActor as sender, so the reply arrives here
        // within 20 seconds.
        var actor = Sys.ActorOf(ProcessActor.Props);
        actor.Tell(new ProcessSequence(commands), TestActor);
        return ExpectMsg<ProcessSequenceExecuted>(TimeSpan.FromSeconds(20));
    }

    [Fact]
    public void A_sequence_runs_each_command_on_this_machine_and_reports_each_result()
    {
        using var sleeper = Process.Start("sleep", "30");

        var executed = Run(
            new StartProcess("sh", "-c \"echo hello\"", waitForExit: true, redirectStandardOutput: true,
                timeout: TimeSpan.FromSeconds(10)),
            new StartProcess("/no/such/program"),
            new KillProcessById(sleeper.Id, TimeSpan.FromSeconds(5)));

        // The error from the missing program does not stop the sequence, because the kill after it
        // still runs. The expected output has no trailing newline.
        Assert.Equal(3, executed.Events.Count);
        var started = Assert.IsType<StartProcessExecuted>(executed.Events[0].Ok);
        Assert.Equal("hello", started.StandardOut);
        Assert.Equal(0, started.ExitCode);
        Assert.True(executed.Events[1].IsError);
        Assert.IsType<ProcessNameError>(executed.Events[1].Error);
        Assert.True(executed.Events[2].IsOk);
        Assert.IsType<KillProcessByIdExecuted>(executed.Events[2].Ok);
        Assert.True(sleeper.WaitForExit(5000));
    }

    [Fact]
    public void A_process_past_its_timeout_is_killed_and_retried_then_reported_as_error()
    {
        var watch = Stopwatch.StartNew();

        var executed = Run(new StartProcessWithRetry("sleep", 1, "10", waitForExit: true,
            timeout: TimeSpan.FromMilliseconds(300)));

        var error = Assert.Single(executed.Events);
        Assert.True(error.IsError);
        Assert.Contains("Timeout Expired", error.Error.Message);
        // At least 600 ms means two 300 ms attempts, the first run and one retry, each killed long
        // before sleep 10 would end.
        Assert.InRange(watch.Elapsed, TimeSpan.FromMilliseconds(600), TimeSpan.FromSeconds(8));
    }

    [Fact]
    public void Killing_a_process_that_does_not_run_reports_an_error_and_an_empty_sequence_reports_nothing()
    {
        using var gone = Process.Start("true")!;
        gone.WaitForExit();

        // The process has already exited, so its id no longer runs and the kill reports
        // ProcessIdError.
        var executed = Run(new KillProcessById(gone.Id, TimeSpan.FromSeconds(1)));
        Assert.IsType<ProcessIdError>(Assert.Single(executed.Events).Error);

        Assert.Empty(Run().Events);
    }
}
