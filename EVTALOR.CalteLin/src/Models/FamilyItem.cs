/*
 * A bindable model for one library entry, either a family file or a folder. Most display
 * properties raise PropertyChanged only when the new value differs, so WPF bindings refresh
 * without redundant notices. FilePath and IsFolder are plain auto-properties that never notify, so
 * bound controls do not see later changes to them.
 */
namespace EVTALOR.CalteLin.Models;

using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;

public class FamilyItem : INotifyPropertyChanged
{
    private string _name = string.Empty;
    public string Name
    {
        get => _name;
        set { if (_name != value) { _name = value; OnPropertyChanged(); } }
    }
    public string FilePath { get; set; } = string.Empty;

    public bool IsFolder { get; set; }

    private string _revitVersion = string.Empty;
    public string RevitVersion
    {
        get => _revitVersion;
        set { if (_revitVersion != value) { _revitVersion = value; OnPropertyChanged(); } }
    }

    private bool _isFavorite;
    public bool IsFavorite
    {
        get => _isFavorite;
        set { if (_isFavorite != value) { _isFavorite = value; OnPropertyChanged(); } }
    }

    private bool _isEditMode;
    public bool IsEditMode
    {
        get => _isEditMode;
        set { if (_isEditMode != value) { _isEditMode = value; OnPropertyChanged(); } }
    }

    private bool _isSelected;
    public bool IsSelected
    {
        get => _isSelected;
        set { if (_isSelected != value) { _isSelected = value; OnPropertyChanged(); } }
    }

    private string _author = string.Empty;
    public string Author
    {
        get => _author;
        set { if (_author != value) { _author = value; OnPropertyChanged(); } }
    }

    private string _description = string.Empty;
    public string Description
    {
        get => _description;
        set { if (_description != value) { _description = value; OnPropertyChanged(); } }
    }

    private BitmapImage? _thumbnail;
    public BitmapImage? Thumbnail
    {
        get => _thumbnail;
        // BitmapImage is compared by reference, so assigning a new image object of the same
        // picture still notifies.
        set { if (_thumbnail != value) { _thumbnail = value; OnPropertyChanged(); } }
    }

    private string _tags = string.Empty;
    public string Tags
    {
        get => _tags;
        set { if (_tags != value) { _tags = value; OnPropertyChanged(); } }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// CallerMemberName supplies the calling property's name, so setting Author raises
    /// PropertyChanged with "Author".
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? name = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
