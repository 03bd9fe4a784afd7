/*
 * Reads and deletes keys and values under HKEY_LOCAL_MACHINE through the 64-bit registry view, so
 * a 32-bit installer process reaches the native hive rather than the redirected one. Each method
 * opens the base key and checks that the target path exists. When it does not, the method logs to
 * the installer session and returns. GetRegistryValue converts the stored value to bool, int or
 * string; any other type argument comes back as its default.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace SystemManager.Utils
{
    public static class HelperRegistry
    {
        public static void RemoveRegistryTree(Session session, string path)
        {
            var localMachineRegistry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            // Opened writable only to test existence; the delete below goes through the base key
            // with the full path.
            var isKeyOpen = localMachineRegistry.OpenSubKey(path, true);
            if (isKeyOpen == null)
            {
                session.Log("Registry tree {0} not found!", path);
                return;
            }

            // throwOnMissingSubKey is false, so a tree that vanishes after the check raises no
            // error.
            localMachineRegistry.DeleteSubKeyTree(path, false);

            session.Log("{0} key removed!", path);
        }

        public static void RemoveRegistryTreeSubKey(Session session, string path, string name)
        {
            var localMachineRegistry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            var brokerKey = localMachineRegistry.OpenSubKey(path, true);
            if (brokerKey == null)
            {
                session.Log("Registry tree {0} not found!", path);
                return;
            }

            // name is relative to path; the whole tree under it is deleted, and a missing name is
            // ignored.
            brokerKey.DeleteSubKeyTree(name, false);

            session.Log("{0} key removed!", path);
        }

        public static void RemoveRegistryValue(Session session, string path, string value)
        {
            var localMachineRegistry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            var isKeyOpen = localMachineRegistry.OpenSubKey(path, true);
            if (isKeyOpen == null)
            {
                session.Log("Value {0} not found on path {1}!", value, path);
                return;
            }

            // DeleteValue throws when the value is absent, so it is called only after the value is
            // found.
            if (isKeyOpen.GetValue(value) != null)
            {
                isKeyOpen.DeleteValue(value);
            }

            session.Log("{0} value from {1} key removed!", value, path);
        }

        public static T GetRegistryValue<T>(Session session, string path, string value)
        {
            var localMachineRegistry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            // Opened read-only because this method only reads.
            var targetKey = localMachineRegistry.OpenSubKey(path, false);
            var result = default(T);

            if (targetKey == null)
            {
                session.Log("Value {0} not found on path {1}!", value, path);
                return default;
            }

            if (targetKey.GetValue(value) != null)
            {
                var rawValue = targetKey.GetValue(value).ToString();
                try
                {
                    var type = typeof(T);
                    if (type != null)
                    {
                        if (type == typeof(bool))
                        {
                            // bool accepts "1" or "true" in any case. For example, a DWORD 1
                            // stringifies to "1" and gives true, while "0", "false" or "yes" give
                            // false.
                            result = (T)(object)(rawValue.Equals("1") || rawValue.Equals("true", System.StringComparison.OrdinalIgnoreCase));
                        }
                        else if (type == typeof(int))
                        {
                            // Conversion failures, such as a non-numeric string, land in the catch
                            // and return the default, 0.
                            result = (T)(object)System.Convert.ToInt32(targetKey.GetValue(value));
                        }
                        else if (type == typeof(string))
                        {
                            result = (T)(object)System.Convert.ToString(targetKey.GetValue(value));
                        }
                    }
                }
                catch (System.Exception)
                {
                    return default;
                }
            }

            session.Log("{0} value from {1} key obtained!", value, path);
            return result;
        }
    }
}
