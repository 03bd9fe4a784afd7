/*
 * Download-finished event holding a Result of either the downloaded files or the exception that
 * ended the download, read through Info.
 */
using System;
using System.Collections.Generic;
using Ixdalin.Foundation;
using SelreDor.UI.Akka.ValueObject;
using SelreDor.UI.Akka.ValueObject.Contract;

namespace SelreDor.UI.Akka.Messages.Event
{
    public record DownloadCompleted
    {
        /// <summary>
        /// Although this is a private field, it still takes part in the record's generated value
        /// equality, so two events compare by their results.
        /// </summary>
        private readonly Result<IEnumerable<IFileToDownload>, Exception> _filesDownloaded;

        public DownloadCompleted(IEnumerable<IFileToDownload> filesDownloaded) => _filesDownloaded = Result.Ok<IEnumerable<IFileToDownload>, Exception>(filesDownloaded);

        public DownloadCompleted(Exception error) => _filesDownloaded = Result.Error<IEnumerable<IFileToDownload>, Exception>(error);

        public Result<IEnumerable<IFileToDownload>, Exception> Info => _filesDownloaded;
    }
}
