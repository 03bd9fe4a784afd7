/*
 * Finds every file matching a name pattern under a directory and all its subdirectories, using the
 * file system abstraction. A scan failure becomes a logged error and an empty result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixdalin.Foundation;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SelreDor.UI.Akka.Services.Contract;
using System.IO.Abstractions;

namespace SelreDor.UI.Akka.Services
{
    public sealed class FileScanningService : IFileScanningService
    {
        private readonly ILogger<FileScanningService> _logger;

        public FileScanningService(ILogger<FileScanningService> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Without a logger, a NullLogger discards the scan error messages.
        /// </summary>
        public FileScanningService() : this(new NullLogger<FileScanningService>())
        {
        }

        /// <summary>
        /// Throws for a null file name or directory. Otherwise it never returns null and gives an
        /// empty sequence when nothing matches or the scan fails.
        /// </summary>
        public IEnumerable<IFileInfo> ScanFiles(string fileName, IDirectoryInfo directoryInfo)
        {
            fileName.ThrowIfNull(nameof(fileName));
            directoryInfo.ThrowIfNull(nameof(directoryInfo));

            IEnumerable<IFileInfo> packageFiles = Array.Empty<IFileInfo>();

            var scannedFiles = ScanDirectoryRecursive(directoryInfo, fileName);

            if (scannedFiles == null || !scannedFiles.Any())
            {
                return packageFiles;
            }

            packageFiles = packageFiles.Concat(scannedFiles);

            return packageFiles;
        }

        private IFileInfo[] ScanDirectoryRecursive(IDirectoryInfo directoryInfo, string fileName)
        {
            // IgnoreInaccessible skips folders that cannot be read instead of aborting the whole
            // scan; RecurseSubdirectories walks the full tree.
            EnumerationOptions enumOptions = new()
            {
                IgnoreInaccessible = true,
                RecurseSubdirectories = true
            };
            try
            {
                return directoryInfo.GetFiles(fileName, enumOptions);
            }
            catch (Exception exception)
            {
                // Any other failure is logged with the searched pattern and yields no files.
                _logger.LogError(
                    exception,
                    "Error during file scanning, returning empty list of files for {FileName}",
                    fileName);

                return Array.Empty<IFileInfo>();
            }
        }
    }
}
