/*
 * Lists element groups; None, the first member, is the zero default.
 */
namespace FenraNo.CustomControls.ToothSelector.Descriptions {
    public enum SiEElementGroups
    {
        None,
        Edit,
        Veneer,
        Inlay,
        NoneTooths
    }
}
