/*
 * Writes named string values under a fixed subkey of the current user's registry hive, creating
 * that subkey when it does not yet exist.
 */
using Microsoft.Win32;

namespace PrideVik.LIB.Classes
{
    public static class RegistryHelper
    {
        public static string MainKeyName = "ACTATCP";
        public static void SetKeyValue(string name, string value)
        {
            RegistryKey key = GetKey(MainKeyName);


            if (key == null)
            {
                RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(MainKeyName);
            }

            System.Threading.Thread.Sleep(200);
            // The handle returned by CreateSubKey is not kept, so the new subkey is reopened for
            // writing here.
            if (key == null)
                key = GetKey(MainKeyName);

            key.SetValue(name, value);
            key.Close();
        }

        public static RegistryKey GetKey(string key)
        {
            // Opens the subkey writable, or returns null when it does not exist.
            return Registry.CurrentUser.OpenSubKey(key, true);
        }
    }
}
