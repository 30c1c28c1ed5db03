namespace EVTALOR.CalteLin.Core;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using EVTALOR.CalteLin.Models;
using Newtonsoft.Json;

/// <summary>
/// Índice da biblioteca (_index.json na pasta raiz) e leitura dos arquivos de família.
/// Names starting with "_" belong to the library itself (the index, _Texturas) and are not listed.
/// </summary>
public static class LibraryIndexManager
{
    private const string IndexFileName = "_index.json";
    private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

    // Revit grava a versão em UTF-16LE; cada byte lido em Latin1 vira um caractere
    private static readonly Regex VersionPattern = new(
        "(?:" + string.Join("|", new[] { "Format: ", "Autodesk Revit " }.Select(m => Regex.Escape(Encoding.Latin1.GetString(Encoding.Unicode.GetBytes(m))))) + ")((?:[0-9]\0){4})");

    public static LibraryIndexRoot LoadIndex(string root)
    {
        try
        {
            return JsonConvert.DeserializeObject<LibraryIndexRoot>(File.ReadAllText(Path.Combine(root, IndexFileName))) ?? new LibraryIndexRoot();
        }
        catch
        {
            return new LibraryIndexRoot();
        }
    }

    public static void SaveIndex(string root, LibraryIndexRoot index)
    {
        index.LastIndexed = DateTime.UtcNow;
        try
        {
            File.WriteAllText(Path.Combine(root, IndexFileName), JsonConvert.SerializeObject(index, Formatting.Indented));
        }
        catch { } // Falha ao gravar o índice não impede a navegação
    }

    /// <summary>
    /// Subfolders first, then the .rfa and .rvt files, each by name.
    /// </summary>
    public static List<FamilyItem> GetFolderItems(string root, string folder, UserSettings settings)
    {
        if (!Directory.Exists(folder)) return new List<FamilyItem>();

        var items = Directory.GetDirectories(folder).Where(IsListed).OrderBy(Path.GetFileName)
            .Select(dir => new FamilyItem { Name = Path.GetFileName(dir), FilePath = dir, IsFolder = true })
            .ToList();
        var files = Directory.GetFiles(folder)
            .Where(f => IsListed(f) && (f.EndsWith(".rfa", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".rvt", StringComparison.OrdinalIgnoreCase)))
            .OrderBy(Path.GetFileName);
        items.AddRange(GetFamilies(root, files, settings));
        return items;
    }

    /// <summary>
    /// The given files with their index entries; an entry is made, or read again when the file's
    /// write time differs, keeping author, description and tags.
    /// </summary>
    public static List<FamilyItem> GetFamilies(string root, IEnumerable<string> files, UserSettings settings)
    {
        var index = LoadIndex(root);
        bool changed = false;
        var items = new List<FamilyItem>();

        foreach (string file in files)
        {
            string key = Path.GetRelativePath(root, file);
            DateTime lastWrite = File.GetLastWriteTimeUtc(file);
            if (!index.Families.TryGetValue(key, out var meta) || meta.LastWriteTime != lastWrite)
            {
                meta ??= index.Families[key] = new FamilyMetadata { RelativePath = key };
                meta.Name = Path.GetFileNameWithoutExtension(file);
                meta.LastWriteTime = lastWrite;
                meta.RevitVersion = ReadRevitVersion(file);
                changed = true;
            }

            items.Add(new FamilyItem
            {
                Name = Path.GetFileNameWithoutExtension(file),
                FilePath = file,
                IsFavorite = settings.FavoriteFamilies.Contains(file),
                RevitVersion = meta.RevitVersion,
                Author = meta.Author,
                Description = meta.Description,
                Tags = meta.Tags
            });
        }

        if (changed) SaveIndex(root, index);
        return items;
    }

    /// <summary>
    /// Grava autor e descrição editados na entrada do item.
    /// </summary>
    public static void SaveDetails(string root, FamilyItem item)
    {
        var index = LoadIndex(root);
        string key = Path.GetRelativePath(root, item.FilePath);
        if (!index.Families.TryGetValue(key, out var meta))
            meta = index.Families[key] = new FamilyMetadata { RelativePath = key, Name = item.Name, RevitVersion = item.RevitVersion };
        meta.Author = item.Author;
        meta.Description = item.Description;
        SaveIndex(root, index);
    }

    /// <summary>
    /// The four digits after the first "Format: " or "Autodesk Revit " found; empty when none.
    /// </summary>
    public static string ReadRevitVersion(string file)
    {
        Match match = VersionPattern.Match(Encoding.Latin1.GetString(File.ReadAllBytes(file)));
        return match.Success ? match.Groups[1].Value.Replace("\0", "") : string.Empty;
    }

    /// <summary>
    /// The PNG preview kept in the file, from its signature to the end of its IEND chunk; null when none.
    /// </summary>
    public static byte[]? ReadPreview(string file)
    {
        byte[] data = File.ReadAllBytes(file);
        int start = data.AsSpan().IndexOf(PngSignature);
        int end = start < 0 ? -1 : data.AsSpan(start).IndexOf("IEND"u8);
        return end < 0 ? null : data[start..Math.Min(start + end + 8, data.Length)];
    }

    private static bool IsListed(string path) => !Path.GetFileName(path).StartsWith("_");
}
