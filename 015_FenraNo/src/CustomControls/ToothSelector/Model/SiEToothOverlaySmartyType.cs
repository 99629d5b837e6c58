/*
 * Lists overlay kinds; the 21 members take implicit values 0 to 20 in declared order, so None is
 * the zero default.
 */
namespace FenraNo.CustomControls.ToothSelector.Model
{
    public enum SiEToothOverlaySmartyType
    {
        None,
        Missing,
        ConnectorAnatomic,
        ConnectorIntersection,
        ConnectorStressBreakerPos,
        ConnectorStressBreakerNeg,
        ConnectorIndeterminate,
        ConnectorChain,
        Attachment,
        Bar,
        /// <summary>
        /// Values are positional, so inserting a member here renumbers every later one, such as
        /// BarSquared at 20.
        /// </summary>
        InLabConnectorAnatomic,
        InLabConnectorIntersection,
        InLabAttachment,
        InLabConnectorStressBreakerPos,
        InLabConnectorStressBreakerNeg,
        InLabConnectorIndeterminate,
        InLabConnectorCerecGuide,
        BarDolder,
        BarHader,
        BarCylindric,
        BarSquared
    }
}
