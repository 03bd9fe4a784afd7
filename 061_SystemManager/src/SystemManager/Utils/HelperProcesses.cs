/*
 * Stops every running process with a given name for an installer custom action. Each process is
 * re-found by id, then killed, then waited on up to the timeout. Any exception is logged and makes
 * the whole call return false.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Diagnostics;
using System.Linq;

namespace SystemManager.Utils
{
    public static class HelperProcesses
    {
        public static bool KillProcess(Session session, string processName, TimeSpan timeout)
        {
            try
            {
                var result = true;
                // Names are given without the .exe extension. An empty result leaves result true,
                // so finding no process counts as success.
                Process[] processes = Process.GetProcessesByName(processName);
                session.Log($"processName:{processName} number of found processes: {processes.Length}");
                foreach (var process in processes)
                {
                    // The lookup by id skips processes that exited between the name search and
                    // this point.
                    if (TryGetProcessById(process.Id, out Process processToKill))
                    {
                        session.Log($"Killing the process: {processToKill.ProcessName}");
                        processToKill.Kill();
                        processToKill.WaitForExit((int)timeout.TotalMilliseconds);
                        session.Log($"Killing the process executed, exite code: {processToKill.ExitCode}");
                        // Each pass overwrites result, so the returned value reports the last
                        // process handled.
                        result = processToKill.HasExited;
                    }
                }
                
                return result;
            }
            catch (Exception ex)
            {
                session.Log($"The service {processName} not found : {ex.Message}");
                return false;
            }
        }

        public static bool TryGetProcessById(int processId, out Process process)
        {
            // Scans a fresh snapshot of all processes; returns false and a null process when no id
            // matches.
            process = (from p in Process.GetProcesses() where p.Id == processId select p).FirstOrDefault();
            return process != null;
        }
    }
}
