/*
 * Runs as a Revit external-event handler: a caller sets FamilyToLoad to a file path and raises the
 * event, and Execute then does the work inside Revit's API context. Execute first makes sure a
 * "_Texturas" folder exists under the configured library root, then dispatches on the file
 * extension. A .rfa family is loaded, or reused by name, and handed to Revit's interactive
 * placement for one of its types. A .rvt file is opened in the background, its wall, floor, roof
 * and stair types are copied into the active document, and placement of the first type found is
 * requested.
 */
namespace EVTALOR.CalteLin.Core;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.IO;
using System.Linq;

// IExternalEventHandler para interagir com o modelo do Revit em segurança a partir do App UI assíncrono
public class InsertFamilyHandler : IExternalEventHandler
{
    /// <summary>
    /// Full path of the .rfa or .rvt file to handle, which must be set before the event is raised.
    /// It is reset to null after a dispatch, but the early returns below leave it as it was.
    /// </summary>
    public string? FamilyToLoad { get; set; }

    public void Execute(UIApplication app)
    {
        // A null or empty path, or a file that no longer exists, makes the call do nothing.
        if (string.IsNullOrEmpty(FamilyToLoad) || !File.Exists(FamilyToLoad))
            return;

        UIDocument? uidoc = app.ActiveUIDocument;
        if (uidoc == null) return;

        // Garantir que a pasta de texturas global da biblioteca exista
        try 
        {
            // Any failure while reading settings or creating the folder is swallowed, so insertion
            // goes on even with an invalid root path.
            var settings = SettingsManager.LoadSettings();
            if (!string.IsNullOrEmpty(settings.RootFolderPath))
            {
                string texturesPath = Path.Combine(settings.RootFolderPath, "_Texturas");
                if (!Directory.Exists(texturesPath))
                    Directory.CreateDirectory(texturesPath);
            }
        }
        catch { } // Silently ignore errors if root path is invalid

        // Lower-casing makes ".RFA" and ".rfa" match alike; any other extension runs neither
        // branch and only clears the path.
        string ext = Path.GetExtension(FamilyToLoad).ToLower();

        // LÓGICA PARA RFA (FAMÍLIAS)
        if (ext == ".rfa")
        {
            ProcessRfa(uidoc, FamilyToLoad);
        }
        // LÓGICA PARA RVT (ARQUIVOS DE PROJETO / SISTEMAS COMPLETOS)
        else if (ext == ".rvt")
        {
            ProcessRvt(uidoc, FamilyToLoad);
        }

        FamilyToLoad = null; // Limpa o evento
    }

    /// <summary>
    /// Lookup, load and activation run in one transaction; placement is started only after the
    /// commit, outside any open transaction.
    /// </summary>
    private void ProcessRfa(UIDocument uidoc, string filePath)
    {
        Document doc = uidoc.Document;
        string familyName = Path.GetFileNameWithoutExtension(filePath);
        FamilySymbol? firstSymbol = null;

        using (Transaction t = new Transaction(doc, "Inserir Família EVTALOR"))
        {
            t.Start();

            // Reuse is decided by family name equal to the file name without extension, so
            // "C:\Lib\Porta.rfa" reuses a loaded family named "Porta" and the file on disk is not
            // reloaded.
            Autodesk.Revit.DB.Family? existingFamily = new FilteredElementCollector(doc)
                .OfClass(typeof(Autodesk.Revit.DB.Family)).Cast<Autodesk.Revit.DB.Family>()
                .FirstOrDefault(f => f.Name == familyName);

            if (existingFamily == null)
            {
                // LoadFamily fills existingFamily through its out parameter; if loading fails it
                // stays null, nothing is placed and the empty transaction still commits.
                doc.LoadFamily(filePath, out existingFamily);
            }

            if (existingFamily != null)
            {
                ISet<ElementId> symbolIds = existingFamily.GetFamilySymbolIds();
                if (symbolIds.Count > 0)
                {
                    // Takes whichever id the set yields first; the code sets no order among the
                    // family's types.
                    var elem = doc.GetElement(symbolIds.First());
                    firstSymbol = elem as FamilySymbol;
                    if (firstSymbol != null && !firstSymbol.IsActive)
                    {
                        // An inactive symbol must be activated and the document regenerated before
                        // Revit can place instances of it.
                        firstSymbol.Activate();
                        doc.Regenerate();
                    }
                }
            }

            t.Commit();
        }

        // HAND OFF TO REVIT NATIVE UI INSTANTLY
        if (firstSymbol != null)
        {
            try 
            {
                // Pressing Esc during placement raises OperationCanceledException, which is
                // ignored; any other exception propagates out of Execute.
                uidoc.PromptForFamilyInstancePlacement(firstSymbol);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
        }
    }

    /// <summary>
    /// The file is opened as a separate document, and the finally block closes it on every exit
    /// path, including the early returns.
    /// </summary>
    private void ProcessRvt(UIDocument uidoc, string filePath)
    {
        Document doc = uidoc.Document;

        Document openedDoc = uidoc.Application.Application.OpenDocumentFile(filePath);

        try
        {
            // Collects instances, not types, whose category maps to walls, floors, roofs or
            // stairs.
            List<Autodesk.Revit.DB.Element> systemElements = new FilteredElementCollector(openedDoc)
                .WhereElementIsNotElementType()
                .Where(e => e.Category != null && IsSystemCategory(e.Category))
                .ToList();

            if (systemElements.Count == 0)
            {
                TaskDialog.Show("CalteLin", "Nenhum elemento de sistema encontrado no arquivo RVT.");
                return;
            }

            HashSet<ElementId> typeIds = new HashSet<ElementId>();
            List<string> typeDescriptions = new List<string>();
            string firstTypeName = "";
            BuiltInCategory firstCategory = BuiltInCategory.INVALID;

            foreach (Autodesk.Revit.DB.Element elem in systemElements)
            {
                ElementId typeId = elem.GetTypeId();
                // HashSet.Add returns false for a type already seen, so three walls sharing one
                // type yield one id and one description line.
                if (typeId != ElementId.InvalidElementId && typeIds.Add(typeId))
                {
                    Autodesk.Revit.DB.Element typeElement = openedDoc.GetElement(typeId);
                    if (typeElement is ElementType elementType)
                    {
                        // The name and category of the first type met are kept so its copy can be
                        // found again in the active document after copying.
                        if (string.IsNullOrEmpty(firstTypeName))
                        {
                            firstTypeName = elementType.Name;
                            firstCategory = GetCategorySafe(elem.Category);
                        }
                        typeDescriptions.Add($"• {elem.Category.Name}: {elementType.Name}");
                    }
                }
            }

            // Confirmation is asked only when more than one distinct type was found; a single type
            // is imported without asking, and any answer but Yes aborts.
            if (typeIds.Count > 1)
            {
                TaskDialog dlgMulti = new TaskDialog("CalteLin - Importação Múltipla")
                {
                    MainInstruction = "Múltiplos elementos detectados",
                    MainContent = "Deseja importar todos para o projeto?\n\n" + string.Join("\n", typeDescriptions),
                    CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No
                };
                if (dlgMulti.Show() != Autodesk.Revit.UI.TaskDialogResult.Yes)
                    return;
            }

            Autodesk.Revit.DB.ElementType? finalTypeToPlace = null;

            using (Transaction t = new Transaction(doc, "Importar Sistema EVTALOR"))
            {
                t.Start();
                CopyPasteOptions options = new CopyPasteOptions();
                // Copies only the type elements into the active document, not the instances, with
                // no transform.
                ElementTransformUtils.CopyElements(openedDoc, typeIds.ToList(), doc, null, options);
                t.Commit();

                // The copy's returned ids are not used; the type is looked up by the recorded name
                // and category, and the first match the collector returns is used. If nothing
                // matches, no placement is requested.
                finalTypeToPlace = new FilteredElementCollector(doc)
                    .OfClass(typeof(Autodesk.Revit.DB.ElementType))
                    .Cast<Autodesk.Revit.DB.ElementType>()
                    .FirstOrDefault(e => e.Name == firstTypeName && GetCategorySafe(e.Category) == firstCategory);
            }

            if (finalTypeToPlace != null)
            {
                try
                {
                    // Any exception while posting the placement request is turned into a message
                    // saying the type was imported and must be drawn with the manual tool.
                    uidoc.PostRequestForElementTypePlacement(finalTypeToPlace);
                }
                catch
                {
                    TaskDialog.Show("CalteLin", $"O tipo '{finalTypeToPlace.Name}' foi importado. Selecione a ferramenta manual para desenhar.");
                }
            }
        }
        finally
        {
            // Close(false) discards any changes to the opened file.
            openedDoc.Close(false);
        }
    }

    /// <summary>
    /// Reads the category id's number by reflection, trying a long "Value" property first and an
    /// int "IntegerValue" second, so it works with whichever the loaded API exposes. The number is
    /// cast straight to BuiltInCategory; a null category, a missing property or any reflection
    /// error yields INVALID.
    /// </summary>
    private BuiltInCategory GetCategorySafe(Category cat)
    {
        if (cat == null) return BuiltInCategory.INVALID;
        try
        {
            var idObj = cat.Id;
            var valueProp = idObj.GetType().GetProperty("Value");
            if (valueProp != null)
            {
                long longVal = (long)(valueProp.GetValue(idObj) ?? 0L);
                return (BuiltInCategory)longVal;
            }

            var intValueProp = idObj.GetType().GetProperty("IntegerValue");
            if (intValueProp != null)
            {
                int intVal = (int)(intValueProp.GetValue(idObj) ?? 0);
                return (BuiltInCategory)intVal;
            }
        }
        catch { }
        return BuiltInCategory.INVALID;
    }

    /// <summary>
    /// True only for the walls, floors, roofs and stairs categories; unresolvable categories map to
    /// INVALID and give false.
    /// </summary>
    private bool IsSystemCategory(Category cat)
    {
        BuiltInCategory bic = GetCategorySafe(cat);
        return bic == BuiltInCategory.OST_Walls || 
               bic == BuiltInCategory.OST_Floors || 
               bic == BuiltInCategory.OST_Roofs || 
               bic == BuiltInCategory.OST_Stairs;
    }

    private void PostRevitCommand(UIDocument uidoc, BuiltInCategory bic)
    {
        string commandCode = bic switch
        {
            BuiltInCategory.OST_Walls => "ID_BUTTON_WALL",
            BuiltInCategory.OST_Floors => "ID_BUTTON_FLOOR",
            BuiltInCategory.OST_Roofs => "ID_BUTTON_ROOF",
            BuiltInCategory.OST_Stairs => "ID_NEXT_STAIRS_BY_COMPONENT",
            _ => ""
        };

        if (!string.IsNullOrEmpty(commandCode))
        {
            RevitCommandId cmdId = RevitCommandId.LookupCommandId(commandCode);
            if (cmdId != null)
            {
                uidoc.Application.PostCommand(cmdId);
            }
        }
    }

    public string GetName() => "Inserir Familia EVTALOR";
}
