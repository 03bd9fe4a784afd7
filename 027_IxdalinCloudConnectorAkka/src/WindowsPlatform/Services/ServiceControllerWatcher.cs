using System.ServiceProcess;

namespace Ixdalin.CloudConnector.Akka.WindowsPlatform.Services;

public class ServiceControllerWatcher : ServiceController, IDisposable
{
    private CancellationTokenSource _token;

    public event EventHandler OnStart;

    public event EventHandler OnStop;

    public ServiceControllerWatcher(string name) : base(name)
    {
        _token = new();

        Initialize(_token);
    }

    public ServiceControllerWatcher(string name, string machineName) : base(name, machineName)
    {
        _token = new();

        Initialize(_token);
    }

    /// <summary>
    /// Running and Stopped states start a wait; pending states wait, without raising, until settled; paused states raise nothing.
    /// Each wait blocks a pool thread until the opposite state is reached, raises its event on that
    /// thread, then re-arms with a new token, so OnStop and OnStart alternate.
    /// </summary>
    private void Initialize(CancellationTokenSource cancellationTokenSource)
    {
        if (Status == ServiceControllerStatus.Running)
        {
            Task.Run(() =>
            {
                WaitForStatus(ServiceControllerStatus.Stopped);

                cancellationTokenSource.Cancel();

                OnStop?.Invoke(this, null);

                _token = new();

                Initialize(_token);
            }, cancellationTokenSource.Token);
        }
        if (Status == ServiceControllerStatus.Stopped)
        {
            Task.Run(() =>
            {
                WaitForStatus(ServiceControllerStatus.Running);

                cancellationTokenSource.Cancel();

                OnStart?.Invoke(this, null);

                _token = new();

                Initialize(_token);
            }, cancellationTokenSource.Token);
        }
        if (Status == ServiceControllerStatus.StartPending || Status == ServiceControllerStatus.StopPending)
        {
            Task.Run(() =>
            {
                // A failed start settles on Stopped rather than Running, so the wait ends on
                // whichever state follows the pending one.
                while (Status is ServiceControllerStatus.StartPending or ServiceControllerStatus.StopPending)
                {
                    Thread.Sleep(250);
                    Refresh();
                }

                Initialize(cancellationTokenSource);
            }, cancellationTokenSource.Token);
        }
    }

    public void Dispose()
    {
        _token.Cancel();
    }
}
