using System.Diagnostics.CodeAnalysis;

namespace FenraNo.CustomControls.ToothSelector.Model
{
    /// <summary>
    /// Describes the virtual tooth numbers as they are used by the tooth selector to visualize upper and lower teeth only or complete model.
    /// </summary>
    public enum SiEVirtualToothNumber
    {
        eVTN_Unknown = -1,  // will be used to detect the mode
        eVTN_UpperJaw = 0,
        eVTN_LowerJaw = 1,
        eVTN_FullJaw = 2
    }
}
