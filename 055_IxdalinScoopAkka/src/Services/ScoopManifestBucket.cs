/*
 * Locates the local Scoop manifest bucket and checks its contents. The Scoop root comes from the
 * user SCOOP variable or, failing that, the machine SCOOP_GLOBAL variable. The bucket path is
 * joined to that root, and validation inspects only the directory's top-level files.
 */
using System;
using System.IO;
using System.Linq;
using Ixdalin.Scoop.Akka.Features.Manifest;
using Ixdalin.Scoop.Akka.Services.Contract;

namespace Ixdalin.Scoop.Akka.Services
{
    public class ScoopManifestBucket : IManifestsRepository
    {
        public virtual string GetLocalManifestPath(string manifestBucket)
        {
            var scoopPath = GetScoopPath();

            // A null bucket falls back to the default relative path; an empty string is kept and
            // then rejected below.
            var localManifestPath = manifestBucket ?? @"\buckets\ixdalin";

            if (string.IsNullOrEmpty(localManifestPath))
                throw new ArgumentNullException(nameof(localManifestPath));

            // A leading backslash is dropped so exactly one separator joins root and bucket: root
            // R with \buckets\x or with buckets\x both give R\buckets\x.
            if (localManifestPath[0] != '\\') return scoopPath + @"\" + localManifestPath;

            return scoopPath + @"\" + localManifestPath.Substring(1, localManifestPath.Length - 1);
        }

        public virtual ScoopBucketStatus ValidateManifestBucket(string manifestBucket)
        {
            try
            {
                // Checks run in order, so a missing directory is reported before an empty one, and
                // an empty one before a non-.json file. The extension must equal .json exactly,
                // case included.
                if (string.IsNullOrEmpty(manifestBucket) || !Directory.Exists(manifestBucket))
                    return ScoopBucketStatus.PATH_DONT_EXISTS;

                var files = GetFiles(manifestBucket);

                if (files.Length.Equals(0))
                    return ScoopBucketStatus.EMPTY;

                if (files.Any(f => !f.Extension.Equals(".json")))
                    return ScoopBucketStatus.CONTENT_CORRUPTED;

                return ScoopBucketStatus.OK;
            }
            catch
            {
                // Any exception thrown during the checks is reported as UNKNOWN instead of being
                // passed on.
                return ScoopBucketStatus.UNKNOWN;
            }
        }

        private string GetScoopPath()
        {
            var path = Environment.GetEnvironmentVariable("SCOOP", EnvironmentVariableTarget.User);
            if (string.IsNullOrEmpty(path))
            {
                path = Environment.GetEnvironmentVariable("SCOOP_GLOBAL", EnvironmentVariableTarget.Machine);
                if (string.IsNullOrEmpty(path))
                    throw new ArgumentNullException(nameof(path));
            }

            return path;
        }

        private FileInfo[] GetFiles(string path)
        {
            var directory = new DirectoryInfo(path);

            if (!directory.Exists)
                return Array.Empty<FileInfo>();

            return directory.GetFiles();
        }
    }
}
