/*
 * Lists context menu commands; Ignore is the zero default, and each Add command has a matching
 * Delete command of the same scope.
 */
using System.Diagnostics.CodeAnalysis;

namespace FenraNo.CustomControls.ToothSelector.Model
{
    public enum SiEToothSelectorContextMenuCommand
    {
        Ignore,
        AddSingleDenture,
        AddInAllQuadrants,
        AddAntagonist,
        DeleteSingleDenture,
        DeleteInAllQuadrants,
        DeleteAntagonist,
        AddToCerecGuide,
        AddNewCerecGuide
    }
}
