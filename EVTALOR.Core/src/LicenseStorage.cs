/*
 * Stores the login result as plain JSON in an EVTALOR folder under the user's roaming application
 * data. It also reads and removes that file for AuthManager. Save and load swallow every error. A
 * failed write therefore leaves no license, and an unreadable or corrupt file reads as no license,
 * which sends the user back to the login window.
 */
using Newtonsoft.Json;
using EVTALOR.Core.DTOs;
using System;
using System.IO;

namespace EVTALOR.Core
{
    public class LocalLicenseData
    {
        public string Email { get; set; }
        public string HardwareId { get; set; }
        public string Token { get; set; }
        public DateTime ExpirationDate { get; set; }
    }

    public static class LicenseStorage
    {
        private static string LicenseFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EVTALOR");
        private static string LicenseFile => Path.Combine(LicenseFolder, "license.dat");

        public static void SaveLicense(LoginResponse data, string email, string hwId)
        {
            try
            {
                if (!Directory.Exists(LicenseFolder)) Directory.CreateDirectory(LicenseFolder);

                var localData = new LocalLicenseData
                {
                    Email = email,
                    HardwareId = hwId,
                    Token = data.Token,
                    // Tratamento para Nullable DateTime -> DateTime
                    ExpirationDate = data.ExpirationDate.HasValue ? data.ExpirationDate.Value : DateTime.Now.AddDays(1)
                };

                string json = JsonConvert.SerializeObject(localData);
                // Overwrites any earlier license, so only one account is kept per Windows user.
                File.WriteAllText(LicenseFile, json);
            }
            catch { /* Falha silenciosa */ }
        }

        public static LocalLicenseData LoadLicense()
        {
            try
            {
                if (!File.Exists(LicenseFile)) return null;
                string json = File.ReadAllText(LicenseFile);
                // A file holding "{}" deserializes with the default ExpirationDate,
                // DateTime.MinValue, so AuthManager treats it as expired and deletes it.
                return JsonConvert.DeserializeObject<LocalLicenseData>(json);
            }
            catch { return null; }
        }

        public static void DeleteLicense()
        {
            // Unlike save and load, this is not wrapped in a try block, so an IO error such as a
            // locked file reaches AuthManager.CheckAccess.
            if (File.Exists(LicenseFile)) File.Delete(LicenseFile);
        }
    }
}
