/*
 * Lists one library folder at a time, subfolders first and then families with preview images, and
 * lets the user open folders, step up, keep favorites, edit details and insert a family. Listings
 * come from LibraryIndexManager, which also refreshes the index, and every change of folder,
 * favorite or zoom is saved to the settings at once. Insertion only hands the path to the handler
 * and raises the external event, so the family is loaded in Revit's API context.
 */
namespace EVTALOR.CalteLin.UI;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using EVTALOR.CalteLin.Core;
using EVTALOR.CalteLin.Models;

/// <summary>
/// Navegador da biblioteca de famílias, mostrado após o login.
/// </summary>
public partial class FamilyBrowserPage : UserControl
{
    private readonly string _revitVersion;
    private readonly ILoginService _authService;
    private readonly UserSettings _settings;
    private readonly InsertFamilyHandler _insertHandler = new();
    /// <summary>
    /// The event wraps this same handler instance, so the path set on it just before raising is the
    /// one it loads.
    /// </summary>
    private readonly ExternalEvent _insertEvent;
    private string _currentFolder = string.Empty;

    public FamilyBrowserPage(string revitVersion, ILoginService authService)
    {
        InitializeComponent();
        _revitVersion = revitVersion;
        _authService = authService;
        _settings = SettingsManager.LoadSettings();

        // Created here, during OnStartup, where Revit allows it
        _insertEvent = ExternalEvent.Create(_insertHandler);

        SliderZoom.Value = _settings.LastZoomValue;
        // Tile size is the slider value times 20, so 6 gives 120; the handler is attached only
        // afterwards so this first value does not save the settings.
        Resources["TileSize"] = SliderZoom.Value * 20;
        SliderZoom.ValueChanged += SliderZoom_ValueChanged;

        // A last folder that was deleted, or lies outside a root changed since, falls back to the
        // root.
        bool lastInsideRoot = Directory.Exists(_settings.LastFolderPath) && IsInsideRoot(_settings.LastFolderPath);
        OpenFolder(lastInsideRoot ? _settings.LastFolderPath : _settings.RootFolderPath);
    }

    private bool IsInsideRoot(string folder)
    {
        // Outside the root the relative path starts with "..", or stays absolute on another drive:
        // with root C:\Lib, C:\Lib\Portas gives Portas (inside), C:\Other gives ..\Other and D:\X
        // stays D:\X (both outside); the root itself gives ".".
        string relative = Path.GetRelativePath(_settings.RootFolderPath, folder);
        return !relative.StartsWith("..") && !Path.IsPathRooted(relative);
    }

    private void OpenFolder(string folder)
    {
        _currentFolder = folder;
        BtnFavorites.IsChecked = false;
        TxtPath.Text = folder;
        ShowItems(LibraryIndexManager.GetFolderItems(_settings.RootFolderPath, folder, _settings));

        _settings.LastFolderPath = folder;
        SettingsManager.SaveSettings(_settings);
    }

    private void ShowItems(List<FamilyItem> items)
    {
        foreach (var item in items.Where(i => !i.IsFolder))
        {
            // Each family file is read whole for its preview on every listing; files with no PNG
            // get no thumbnail.
            byte[]? png = LibraryIndexManager.ReadPreview(item.FilePath);
            if (png == null) continue;
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes during EndInit so the stream is not needed afterwards, and Freeze
                // makes the image usable from other threads.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(png);
                image.EndInit();
                image.Freeze();
                item.Thumbnail = image;
            }
            catch { } // Pré-visualização ilegível: o item fica sem imagem
        }
        ListItems.ItemsSource = items;
    }

    private void BtnUp_Click(object sender, RoutedEventArgs e)
    {
        // From the root the parent falls outside it and is refused, so going up stops at the root;
        // a drive root gives null.
        string? parent = Path.GetDirectoryName(_currentFolder);
        if (parent != null && IsInsideRoot(parent))
            OpenFolder(parent);
    }

    private void ListItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (ListItems.SelectedItem is not FamilyItem item) return;
        if (item.IsFolder) OpenFolder(item.FilePath);
        else Insert(item);
    }

    private void Insert(FamilyItem item)
    {
        _insertHandler.FamilyToLoad = item.FilePath;
        _insertEvent.Raise();
    }

    private void MenuInsert_Click(object sender, RoutedEventArgs e)
    {
        if (ListItems.SelectedItem is FamilyItem { IsFolder: false } item)
            Insert(item);
    }

    private void MenuProperties_Click(object sender, RoutedEventArgs e)
    {
        if (ListItems.SelectedItem is not FamilyItem { IsFolder: false } item) return;
        var window = new FamilyDetailWindow(item) { Owner = Window.GetWindow(this) };
        // SaveDetails reads author and description from the item itself, so what the dialog left
        // on it is stored, only when it closes with a true result.
        if (window.ShowDialog() == true)
            LibraryIndexManager.SaveDetails(_settings.RootFolderPath, item);
    }

    /// <summary>
    /// The binding has already set IsFavorite when Click runs.
    /// </summary>
    private void ChkFavorite_Click(object sender, RoutedEventArgs e)
    {
        if (((FrameworkElement)sender).DataContext is not FamilyItem item) return;
        // Favorites are kept by full path, the same string GetFolderItems checks to set
        // IsFavorite.
        if (item.IsFavorite) _settings.FavoriteFamilies.Add(item.FilePath);
        else _settings.FavoriteFamilies.Remove(item.FilePath);
        SettingsManager.SaveSettings(_settings);
    }

    private void BtnFavorites_Click(object sender, RoutedEventArgs e)
    {
        if (BtnFavorites.IsChecked != true)
        {
            OpenFolder(_currentFolder);
            return;
        }
        TxtPath.Text = "Favoritos";
        // Favorites whose files no longer exist are skipped here but stay in the settings.
        ShowItems(LibraryIndexManager.GetFamilies(_settings.RootFolderPath, _settings.FavoriteFamilies.Where(File.Exists).ToList(), _settings));
    }

    private void SliderZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        Resources["TileSize"] = e.NewValue * 20;
        _settings.LastZoomValue = e.NewValue;
        SettingsManager.SaveSettings(_settings);
    }

    private void BtnChooseFolder_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new Microsoft.Win32.OpenFolderDialog { Title = "Escolha a pasta da biblioteca" };
        if (dialog.ShowDialog() != true) return;
        _settings.RootFolderPath = dialog.FolderName;
        OpenFolder(dialog.FolderName);
    }

    private void BtnAbout_Click(object sender, RoutedEventArgs e)
    {
        new AboutWindow { Owner = Window.GetWindow(this) }.ShowDialog();
    }
}
