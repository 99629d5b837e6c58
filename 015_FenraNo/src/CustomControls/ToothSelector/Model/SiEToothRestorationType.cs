/*
 * Lists restoration kinds; the 22 members take implicit values 0 to 21 in declared order, so None
 * is the default, and Missing is 9.
 */
using System.Diagnostics.CodeAnalysis;

namespace FenraNo.CustomControls.ToothSelector.Model
{
    /// <summary>
    /// Specifies the kind of restoration for a tooth.
    /// </summary>
    public enum SiEToothRestorationType
    {
        None,
        Preparation,
        Crown,
        CrownMultilayer,
        Abutment,
        Inlay,
        /// <summary>
        /// AbutmentMultilayer follows Inlay rather than Abutment, so related kinds do not have
        /// neighbouring values.
        /// </summary>
        AbutmentMultilayer,
        Veneer,
        CrownAbutment,
        Missing,
        Pontic,
        Telescope,
        Framework,
        DottedLine,
        FrameworkPontic,
        ImplantPlanning,
        ImplantPlanningUnused,
        AutoDetect,
        Bar,
        BarAbutment,
        DentureTooth,
        JawModel
    }
}
