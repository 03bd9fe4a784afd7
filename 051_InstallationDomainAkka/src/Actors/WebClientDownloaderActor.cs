/*
 * Downloads one file to a local path on request and replies with a Result that is Ok(Success),
 * Ok(Cancelled) or Error(exception). The WebClient is created once and its completion event is
 * wired in the constructor. Each download therefore reports through Client_DownloadFileCompleted
 * to the sender stored when DownloadFile arrived.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using System.ComponentModel;
using System.Net;
using InstallationDomain.Akka.Messages.Commands;
using Ixdalin.Foundation.Akka.Actors;

namespace InstallationDomain.Akka.Actors
{
    using Ixdalin.Foundation.Akka.LogHandler;

    /// <summary>
    /// Wraps one WebClient, so a single requester is tracked at a time. The result is sent from the
    /// completion event, not from the returned task.
    /// </summary>
    public class WebClientDownloaderActor : ReceiveActor
    {
        public const string Name = nameof(WebClientDownloaderActor);
        private readonly ILogging _log;
        private readonly WebClient _webClient;
        /// <summary>
        /// Overwritten by each DownloadFile; the completion reply always goes to the most recent
        /// requester.
        /// </summary>
        private IActorRef _sender;

        public WebClientDownloaderActor()
        {
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _webClient = WebClientFactory.GetClient();
            _webClient.DownloadFileCompleted += Client_DownloadFileCompleted;
            Become(Ready);
        }

        public static Props CreateProps() => Props.Create(() => new WebClientDownloaderActor());

        protected override void Unhandled(object message)
            => _log.Debug(message.GetType().Name, "Message Unhandle");

        protected override void PreStart()
        {
            _log.Debug("Started.");
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            base.PostStop();
        }

        private void Ready()
        {
            Receive<DownloadFile>(msg =>
            {
                _log.Info(nameof(DownloadFile), $"URL: {msg.RepositoryUrl} - Filename: {msg.Filename}");
                _sender = Sender;
                // The continuation runs only on a fault and just reads the exception, so the
                // task's failure counts as observed.
                _webClient.DownloadFileTaskAsync(msg.RepositoryUrl, msg.Filename)
                    .ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
            });
            Receive<CancelDownload>(_ =>
            {
                _log.Info(nameof(CancelDownload), string.Empty);
                // A cancelled download still raises the completion event, which reports it as
                // Ok(Cancelled), not as an error.
                _webClient.CancelAsync();
            });
        }

        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            Result<DownloadStatus, Exception> downloadStatus;

            // Success needs both no error and no cancellation; Cancelled is checked before Error,
            // so a cancelled download is never reported as a failure.
            if ((e.Error == null) && !e.Cancelled)
            {
                downloadStatus = Result.Ok<DownloadStatus>(DownloadStatus.Success);
            }
            else if (e.Cancelled)
            {
                downloadStatus = Result.Ok<DownloadStatus>(DownloadStatus.Cancelled);
            }
            else
            {
                downloadStatus = Result.Error<DownloadStatus, Exception>(e.Error);
            }

            // The event is raised outside the actor's message handling, where Sender cannot be
            // relied on, so the stored _sender is used.
            _sender.Tell(downloadStatus);
        }
    }
}
