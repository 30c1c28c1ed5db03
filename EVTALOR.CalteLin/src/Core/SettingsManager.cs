/*
 * Reads and writes the user's preferences as indented JSON in a per-user folder under the roaming
 * application data; that folder also holds the sign-in session that SupabaseManager writes.
 */
namespace EVTALOR.CalteLin.Core;

using System;
using System.IO;
using EVTALOR.CalteLin.Models;
using Newtonsoft.Json;

/// <summary>
/// Preferências do usuário em %AppData%\EVTALOR\CalteLin\settings.json.
/// </summary>
public static class SettingsManager
{
    public static string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EVTALOR", "CalteLin");
    private static string SettingsFile => Path.Combine(Folder, "settings.json");

    /// <summary>
    /// A missing or unreadable file gives the defaults.
    /// </summary>
    public static UserSettings LoadSettings()
    {
        try
        {
            return JsonConvert.DeserializeObject<UserSettings>(File.ReadAllText(SettingsFile)) ?? new UserSettings();
        }
        catch
        {
            return new UserSettings();
        }
    }

    public static void SaveSettings(UserSettings settings)
    {
        // WriteAllText needs the folder to exist, so it is created first; unlike loading, write
        // errors reach the caller.
        Directory.CreateDirectory(Folder);
        File.WriteAllText(SettingsFile, JsonConvert.SerializeObject(settings, Formatting.Indented));
    }
}
