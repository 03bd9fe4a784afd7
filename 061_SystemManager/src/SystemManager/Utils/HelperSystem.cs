/*
 * File-system cleanup and hardware lookup helpers for installer custom actions, logging through
 * the session. GetWMIClassProperty runs the fixed system-information query from ConstantsUtils and
 * returns one named property. RemoveFolder and DeleteDirectory both delete a tree bottom-up. They
 * clear attributes so read-only entries can go, and they remove directory links without entering
 * them. DeleteFolder wraps DeleteDirectory and turns exceptions into a false result.
 * DeleteFilesFromDirectory removes files from one folder level, optionally filtered by name.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;
using System.Management;

namespace SystemManager.Utils
{
    public static class HelperSystem
    {
        public static string GetWMIClassProperty(Session session, string propertyName)
        {
            // Stays empty when the query returns no instances. With several instances the last
            // value wins, and a property whose value is null yields null.
            string propertyValue = string.Empty;

            var searcher = new ManagementObjectSearcher(ConstantsUtils.System.Search.SCOPE, ConstantsUtils.System.Search.SYSTEM_INFO);

            foreach (ManagementObject mo in searcher.Get())
            {
                try
                {
                    // An unknown property name throws inside the indexer; the error is logged and
                    // the previous value is kept.
                    propertyValue = mo[propertyName]?.ToString();
                }
                catch (Exception ex)
                {
                    session.Log($"Error: getting property {propertyName} on MS_SystemInformation raised an exception: {ex}");
                }
            }

            return propertyValue;
        }

        public static void RemoveFolder(Session session, string targetDir)
        {
            if (!Directory.Exists(targetDir))
            {
                session.Log("{0} doesn't exist!", targetDir);
                return;
            }

            string[] files = Directory.GetFiles(targetDir);
            string[] dirs = Directory.GetDirectories(targetDir);

            foreach (string file in files)
            {
                // Clearing attributes first lets read-only or hidden files be deleted.
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DirectoryInfo dirInfo = new DirectoryInfo(dir);
                // Directory links are removed as entries without recursing, so the content they
                // point to stays in place.
                if (dirInfo.Attributes.HasFlag(FileAttributes.ReparsePoint))
                {
                    dirInfo.Attributes = FileAttributes.Normal;
                    Directory.Delete(dir, false);
                    session.Log("{0} removed!", dir);
                    continue;
                }

                RemoveFolder(session, dir);
            }

            // A non-recursive delete succeeds only once all children above are gone; an error from
            // any step propagates to the caller.
            Directory.Delete(targetDir, false);

            session.Log("{0} removed!", targetDir);
        }

        public static void RemoveFile(Session session, string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
                session.Log("{0} removed!", path);
                return;
            }

            session.Log("{0} doesn't exist!", path);
        }

        public static bool DeleteFolder(Session session, string path)
        {
            try
            {
                // The ?. lets this log call run with a null session.
                session?.Log($"Deleting git:{path}");
                if (Directory.Exists(path))
                {
                    DeleteDirectory(session, path);
                }

                return true;
            }
            catch (Exception ex)
            {
                session.Log("Delete Folder Git Error: " + path + ". Exception: " + ex?.ToString());
                return false;
            }
        }

        public static void DeleteDirectory(Session session, string target_dir)
        {
            if (!Directory.Exists(target_dir))
            {
                return;
            }

            DirectoryInfo info = new DirectoryInfo(target_dir);
            // Checked before recursing, so a linked directory is unlinked instead of having its
            // target's contents deleted.
            if (info.Attributes.HasFlag(FileAttributes.ReparsePoint))
            {
                session.Log("is a Windows directory link");
                info.Attributes = FileAttributes.Normal;
                Directory.Delete(target_dir);
                return;
            }

            var directories = Directory.EnumerateDirectories(target_dir);

            // Subdirectories are emptied and removed first, then this level's files, then the
            // folder itself.
            foreach (string directory in directories)
                DeleteDirectory(session, directory);

            foreach (string file in Directory.EnumerateFiles(target_dir))
            {
                FileInfo fileInfo = new FileInfo(file);
                fileInfo.Attributes = FileAttributes.Normal;
                fileInfo.Delete();
            }

            Directory.Delete(target_dir);
        }

        public static void DeleteFilesFromDirectory(Session session, string path, string pattern)
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            // Only the top level is scanned; subfolders and their files are untouched.
            var files = Directory.EnumerateFiles(path);

            foreach (string file in files)
            {
                var fileInfo = new FileInfo(file);

                // A null, empty or whitespace pattern deletes every file. Otherwise the pattern is
                // a case-sensitive substring of the file name; for example, ".log" matches
                // "app.log.old".
                if (string.IsNullOrWhiteSpace(pattern))
                {
                    fileInfo.Attributes = FileAttributes.Normal;
                    fileInfo.Delete();
                }
                else if (fileInfo.Name.Contains(pattern))
                {
                    fileInfo.Attributes = FileAttributes.Normal;
                    fileInfo.Delete();
                }
            }
        }
    }
}
