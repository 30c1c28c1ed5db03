/*
 * Derives a machine identifier by querying WMI for the processor ID and the baseboard serial. The
 * two values are joined and hashed with SHA-256 into 64 lowercase hex characters. A missing value
 * is replaced by a fixed placeholder, so a hash still forms on machines that hide either one. The
 * same function feeds the login request, the saved license and the access check, so all three must
 * stay in step.
 */
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace EVTALOR.Core
{
    public static class HardwareInfo
    {
        public static string GetHardwareId()
        {
            try
            {
                string cpu = GetWmiProperty("Win32_Processor", "ProcessorId");
                string board = GetWmiProperty("Win32_BaseBoard", "SerialNumber");

                if (string.IsNullOrEmpty(cpu)) cpu = "UNKNOWN_CPU";
                if (string.IsNullOrEmpty(board)) board = "UNKNOWN_BOARD";

                string rawId = cpu + board;
                return ComputeSha256Hash(rawId);
            }
            catch
            {
                return "ERROR_GETTING_HWID";
            }
        }

        private static string GetWmiProperty(string table, string property)
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT {property} FROM {table}");
                foreach (ManagementObject obj in searcher.Get())
                {
                    // Only the first instance returned is read, so on a machine with several
                    // processors the first one decides the ID. A null property value is caught by
                    // the placeholder checks in GetHardwareId.
                    return obj[property]?.ToString();
                }
            }
            catch { }
            // A failed query, or one that returns no instances, gives an empty string, which
            // GetHardwareId replaces with a placeholder.
            return string.Empty;
        }

        private static string ComputeSha256Hash(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    // The "x2" format gives two lowercase hex digits per byte, so the 32-byte hash
                    // becomes a 64-character string.
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
