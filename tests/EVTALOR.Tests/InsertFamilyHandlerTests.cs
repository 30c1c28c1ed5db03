/*
 * Drives InsertFamilyHandler through a Revit ExternalEvent against a new Document for each test.
 * The tests check that raising the event loads a family file only once and activates its type.
 * They also check that a missing file leaves the pending request in place.
 */
namespace EVTALOR.Tests;

using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using EVTALOR.CalteLin.Core;
using EVTALOR.CalteLin.Models;
using Xunit;

public class InsertFamilyHandlerTests
{
    private readonly Document _document = new();
    private readonly InsertFamilyHandler _handler = new();
    private readonly ExternalEvent _event;
    private readonly string _library = TestEnvironment.NewFolder();

    /// <summary>
    /// The settings name the test folder as the library root before the event is created. The host
    /// application and active UIDocument give the handler a document to load into.
    /// </summary>
    public InsertFamilyHandlerTests()
    {
        SettingsManager.SaveSettings(new UserSettings { RootFolderPath = _library });
        var host = new UIApplication(new Autodesk.Revit.ApplicationServices.Application { VersionNumber = "2025" });
        host.ActiveUIDocument = new UIDocument(host, _document);
        _event = ExternalEvent.Create(_handler);
    }

    /// <summary>
    /// Sets the path the handler reads, raises the event and returns how many Family elements the
    /// document now holds. A count of 1 after two calls shows the second call added nothing.
    /// </summary>
    private int Insert(string path)
    {
        _handler.FamilyToLoad = path;
        _event.Raise();
        return new FilteredElementCollector(_document).OfClass(typeof(Family)).Count();
    }

    [Fact]
    public void LoadsTheFamilyOnceAndActivatesItsFirstType()
    {
        string path = Path.Combine(_library, "Porta Simples.rfa");
        // The file is empty; the test relies on it existing and on its name, which becomes the
        // type's name.
        File.WriteAllText(path, "");

        Assert.Equal(1, Insert(path));
        Assert.Null(_handler.FamilyToLoad);
        var symbol = new FilteredElementCollector(_document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Single();
        Assert.True(symbol.IsActive);
        Assert.Equal("Porta Simples", symbol.Name);

        Assert.Equal(1, Insert(path));
        Assert.Single(new FilteredElementCollector(_document).OfClass(typeof(FamilySymbol)));
    }

    [Fact]
    public void MissingFileChangesNothing()
    {
        string path = Path.Combine(_library, "Inexistente.rfa");

        Assert.Equal(0, Insert(path));
        // With no file to load, FamilyToLoad stays set, unlike after a successful load, where it
        // is cleared.
        Assert.Equal(path, _handler.FamilyToLoad);
    }
}
