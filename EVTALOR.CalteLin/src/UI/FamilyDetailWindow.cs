/*
 * A detail dialog that fills its text fields and preview image from a FamilyItem, and on save
 * writes back only Author and Description.
 */
namespace EVTALOR.CalteLin.UI;

using System;
using System.Windows;
using System.Diagnostics;
using EVTALOR.CalteLin.Models;

/// <summary>
/// Janela de Propriedades da Família.
/// </summary>
public partial class FamilyDetailWindow : Window
{
    private readonly FamilyItem _item;

    public FamilyDetailWindow(FamilyItem item)
    {
        InitializeComponent();

        _item = item;

        TxtName.Text = item.Name;
        TxtVersion.Text = string.IsNullOrEmpty(item.RevitVersion) ? "Versão Indisponível" : $"Revit {item.RevitVersion}";
        TxtAuthor.Text = item.Author;
        TxtDescription.Text = item.Description;

        // Exibir Thumbnail se existir na memória do item
        if (item.Thumbnail != null)
        {
            ImgPreview.Source = item.Thumbnail;
        }
    }

    /// <summary>
    /// Trimmed values go straight into the shared item, so bindings on it update at once. Setting
    /// DialogResult to true requires the window to have been opened with ShowDialog.
    /// </summary>
    private void BtnSave_Click(object sender, RoutedEventArgs e)
    {
        _item.Author = TxtAuthor.Text.Trim();
        _item.Description = TxtDescription.Text.Trim();
        
        DialogResult = true;
        Close();
    }

    private void BtnReportBug_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // Opens the link through the shell's default handler; any failure is ignored.
            Process.Start(new ProcessStartInfo("https://library.example/suporte") { UseShellExecute = true });
        }
        catch { }
    }

    private void BtnCopyright_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            Process.Start(new ProcessStartInfo("https://vendor.example") { UseShellExecute = true });
        }
        catch { }
    }

    private void BtnCancel_Click(object sender, RoutedEventArgs e)
    {
        // Closes without touching the item; with DialogResult unset, ShowDialog returns false.
        Close();
    }
}
