namespace EVTALOR.CalteLin.Commands;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

// Botão da faixa de opções: mostra o painel da biblioteca
[Transaction(TransactionMode.Manual)]
public class ShowBrowserCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        commandData.Application.GetDockablePane(EVTALOR.CalteLin.Application.PaneId).Show();
        return Result.Succeeded;
    }
}
