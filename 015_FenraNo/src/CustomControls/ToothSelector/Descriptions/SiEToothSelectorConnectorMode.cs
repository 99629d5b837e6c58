/*
 * Lists connector modes; Indeterminate is 0 and so the default, and reordering members changes
 * their numeric values.
 */
namespace FenraNo.CustomControls.ToothSelector.Descriptions {
    public enum SiEToothSelectorConnectorMode
    {
        Indeterminate,
        Anatomic,
        Intersection,
        StressBreakerPos,
        StressBreakerNeg,
        Dolder,
        Hader,
        Cylindric,
        Squared,
        CerecGuideConnector
    }
}
