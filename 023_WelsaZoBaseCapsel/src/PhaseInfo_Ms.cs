/*
 * Extends PhaseInfo with an integer duration under the property name duration.
 */
namespace WelsaZo.Base.Capsel
{
    public class PhaseInfo_Ms : PhaseInfo
    {
        public int duration { get; set; }
    }
}
