/*
 * Lists bar modes; DefaultBar is value 0, so unset fields take it.
 */
namespace FenraNo.CustomControls.ToothSelector.Descriptions {
    public enum SiEToothSelectorBarMode
    {
        DefaultBar,
        Dolder,
        Hader,
        Cylindric,
        Squared
    }
}
