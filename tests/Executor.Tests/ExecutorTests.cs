/*
 * Runs the Executor program as a child process and joins its cluster as a second member of the
 * SystemManagement system, through the seed address in the configuration below. The test waits
 * until both members are Up and until the executor's ProcessSequence subscription shows in the
 * mediator, then publishes one three-command sequence and reads the single ProcessSequenceExecuted
 * reply. Dispose kills the child's process tree before the test kit shuts its own system down.
 */
using System.Diagnostics;
using Akka.Actor;
using Akka.Cluster;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Configuration;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Akka.Events;

namespace Executor.Tests;

/// <summary>
/// Starts the Executor program and joins its cluster as a second node, as the Installation Commander does.
/// </summary>
public class ExecutorTests : Akka.TestKit.Xunit2.TestKit
{
    /// <summary>
    /// Hyperion is bound to System.Object so that messages crossing between the two processes
    /// serialize the same way on each side; port 0 lets this node take any free port.
    /// </summary>
    private static readonly Config NodeConfig = ConfigurationFactory.ParseString(@"
        akka.actor.provider = cluster
        akka.actor.serializers.hyperion = ""Akka.Serialization.HyperionSerializer, Akka.Serialization.Hyperion""
        akka.actor.serialization-bindings { ""System.Object"" = hyperion }
        akka.remote.dot-netty.tcp { hostname = localhost, port = 0 }
        akka.cluster.seed-nodes = [""akka.tcp://SystemManagement@localhost:5374""]");

    private readonly Process _executor;

    /// <summary>
    /// The system name must match the one in the seed address, or the join is refused.
    /// </summary>
    public ExecutorTests() : base(NodeConfig, "SystemManagement")
    {
        _executor = Process.Start(new ProcessStartInfo("dotnet", "SelreDor.Executor.dll")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardOutput = true,
        })!;
        // An empty handler with BeginOutputReadLine keeps draining the redirected stdout, so the
        // child never blocks on a full pipe.
        _executor.OutputDataReceived += (_, _) => { };
        _executor.BeginOutputReadLine();
    }

    [Fact]
    public void A_sequence_published_from_another_node_comes_back_with_each_command_outcome()
    {
        var cluster = Cluster.Get(Sys);
        AwaitCondition(() => cluster.State.Members.Count(m => m.Status == MemberStatus.Up) == 2,
            TimeSpan.FromSeconds(40));
        var mediator = DistributedPubSub.Get(Sys).Mediator;
        mediator.Tell(new Subscribe("ProcessSequenceExecuted", TestActor));
        ExpectMsg<SubscribeAck>();
        // A publish sent before the executor has subscribed reaches no one, so the topic list is
        // polled first.
        AwaitCondition(() => mediator.Ask<CurrentTopics>(GetTopics.Instance).Result.Topics.Contains("ProcessSequence"),
            TimeSpan.FromSeconds(20));

        mediator.Tell(new Publish("ProcessSequence", new ProcessSequence(new ProcessCommand[]
        {
            new StartProcess("/bin/sh", "-c \"echo executed\"", waitForExit: true, redirectStandardOutput: true,
                timeout: TimeSpan.FromSeconds(10)),
            new StartProcess("/bin/sh", "-c \"sleep 10\"", waitForExit: true, timeout: TimeSpan.FromMilliseconds(500)),
            // More output than the pipe holds: the child must not wait for a reader until the timeout.
            new StartProcess("/bin/sh", "-c \"yes | head -c 200000\"", waitForExit: true, redirectStandardOutput: true,
                timeout: TimeSpan.FromSeconds(5)),
        })));

        var executed = ExpectMsg<ProcessSequenceExecuted>(TimeSpan.FromSeconds(20));
        Assert.Equal(3, executed.Events.Count);
        Assert.Equal("executed", executed.Events[0].Ok.StandardOut);
        Assert.True(executed.Events[1].IsError);
        Assert.Contains("Timeout Expired", executed.Events[1].Error.Message);
        // 200000 bytes of "y\n" are 100000 lines, and the lines come back joined without line
        // breaks.
        Assert.Equal(new string('y', 100000), executed.Events[2].Ok.StandardOut);
    }

    protected override void Dispose(bool disposing)
    {
        // Passing true kills the shells and other children started by the executor as well.
        _executor.Kill(true);
        _executor.WaitForExit();
        _executor.Dispose();
        base.Dispose(disposing);
    }
}
