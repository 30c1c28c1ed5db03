/*
 * Tests SettingsManager and LibraryIndexManager on a new temporary folder for each test. The tests
 * cover settings that are saved and read back and that fall back when the file is broken. They
 * also cover folder listings with version, preview and favourite flag. The last test checks the
 * per-folder index, which keeps user-entered details when a family file changes. WriteFamily
 * builds small fake family files, so each test controls what the version and preview readers find.
 */
namespace EVTALOR.Tests;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EVTALOR.CalteLin.Core;
using EVTALOR.CalteLin.Models;
using Xunit;

public class LibraryTests
{
    /// <summary>
    /// WriteFamily embeds these bytes, and ReadPreview is expected to return them unchanged.
    /// </summary>
    private static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 0, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 };
    private readonly string _library = TestEnvironment.NewFolder();

    private string WriteFamily(string name, string versionText)
    {
        string path = Path.Combine(_library, name);
        // The layout is two leading bytes, the version text in UTF-16 little-endian, the Png
        // bytes, then one trailing byte. For example, "Format: 2023" has 12 characters and takes
        // 24 bytes, so the file is 2 + 24 + 20 + 1 = 47 bytes.
        File.WriteAllBytes(path, new byte[] { 1, 2 }.Concat(Encoding.Unicode.GetBytes(versionText)).Concat(Png).Concat(new byte[] { 9 }).ToArray());
        return path;
    }

    [Fact]
    public void SettingsAreSavedAndLoadedAgain()
    {
        var settings = new UserSettings { RootFolderPath = _library, LastFolderPath = Path.Combine(_library, "Portas"), LastZoomValue = 6.5 };
        settings.FavoriteFamilies.Add(Path.Combine(_library, "Porta.rfa"));
        SettingsManager.SaveSettings(settings);

        var loaded = SettingsManager.LoadSettings();

        Assert.Equal(settings.RootFolderPath, loaded.RootFolderPath);
        Assert.Equal(settings.LastFolderPath, loaded.LastFolderPath);
        Assert.Equal(6.5, loaded.LastZoomValue);
        Assert.Equal(settings.FavoriteFamilies, loaded.FavoriteFamilies);

        // After the file is overwritten with invalid JSON, LoadSettings falls back to defaults,
        // whose zoom is 4.0 rather than the 6.5 just saved.
        File.WriteAllText(Path.Combine(SettingsManager.Folder, "settings.json"), "{ quebrado");
        Assert.Equal(4.0, SettingsManager.LoadSettings().LastZoomValue);
    }

    [Fact]
    public void FolderListsSubfoldersThenFamiliesWithVersionPreviewAndFavourite()
    {
        Directory.CreateDirectory(Path.Combine(_library, "Portas"));
        // _Texturas and notas.txt must not appear in the listing. Only Portas and Janela come
        // back, folders first, and family names lose their .rfa extension.
        Directory.CreateDirectory(Path.Combine(_library, "_Texturas"));
        // The text holds two numbers; the expected version is the one after "Format:", not the
        // Build value.
        string family = WriteFamily("Janela.rfa", "Build: 20230308 Format: 2024");
        File.WriteAllText(Path.Combine(_library, "notas.txt"), "");
        var settings = new UserSettings { RootFolderPath = _library, FavoriteFamilies = new List<string> { family } };

        var items = LibraryIndexManager.GetFolderItems(_library, _library, settings);

        Assert.Equal(new[] { "Portas", "Janela" }, items.Select(i => i.Name));
        Assert.True(items[0].IsFolder);
        Assert.Equal("2024", items[1].RevitVersion);
        Assert.True(items[1].IsFavorite);
        Assert.Equal(Png, LibraryIndexManager.ReadPreview(family));
        // A file without embedded preview bytes yields null.
        Assert.Null(LibraryIndexManager.ReadPreview(Path.Combine(_library, "notas.txt")));
    }

    [Fact]
    public void OlderFilesGiveTheirVersionAndNoMarkerGivesNone()
    {
        // Older files carry "Autodesk Revit 2019" instead of a Format marker. In the second case
        // "Format:" is followed by only two digits, which yields an empty string rather than null.
        Assert.Equal("2019", LibraryIndexManager.ReadRevitVersion(WriteFamily("Velha.rfa", "Autodesk Revit 2019 (Build")));
        Assert.Equal("", LibraryIndexManager.ReadRevitVersion(WriteFamily("Sem.rfa", "Format: 20")));
    }

    [Fact]
    public void AuthorStaysWhenTheFileChangesAndItsVersionIsReadAgain()
    {
        string family = WriteFamily("Mesa.rfa", "Format: 2023");
        var settings = new UserSettings { RootFolderPath = _library };
        var item = LibraryIndexManager.GetFolderItems(_library, _library, settings).Single();
        item.Author = "Ana";
        // SaveDetails stores the author in the folder's index, keyed by file name (Mesa.rfa).
        LibraryIndexManager.SaveDetails(_library, item);
        Assert.Equal("Ana", LibraryIndexManager.LoadIndex(_library).Families["Mesa.rfa"].Author);

        WriteFamily("Mesa.rfa", "Format: 2025");
        // Moving the write time a minute ahead marks the rewritten file as changed, even if both
        // writes fell within the same timestamp tick. The version is then read again, while the
        // saved author is kept.
        File.SetLastWriteTimeUtc(family, DateTime.UtcNow.AddMinutes(1));
        item = LibraryIndexManager.GetFolderItems(_library, _library, settings).Single();

        Assert.Equal("2025", item.RevitVersion);
        Assert.Equal("Ana", item.Author);
    }
}
