/*
 * Plain data classes with no logic: per-family metadata, an index that maps keys to that metadata
 * and records when it was built, and user settings with their default values.
 */
namespace EVTALOR.CalteLin.Models;

using System;
using System.Collections.Generic;

public class FamilyMetadata
{
    public string RelativePath { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string RevitVersion { get; set; } = string.Empty;
    public string Author { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Tags { get; set; } = string.Empty;
    public DateTime LastWriteTime { get; set; }
}

public class LibraryIndexRoot
{
    /// <summary>
    /// Defaults to the UTC time at construction.
    /// </summary>
    public DateTime LastIndexed { get; set; } = DateTime.UtcNow;
    public Dictionary<string, FamilyMetadata> Families { get; set; } = new();
}

public class UserSettings
{
    public string RootFolderPath { get; set; } = @"C:\BIBLIOTECAS";
    public string LastFolderPath { get; set; } = @"C:\BIBLIOTECAS";
    public double LastZoomValue { get; set; } = 4.0;
    public List<string> FavoriteFamilies { get; set; } = new();
}
