/*
 * Extends PhaseInfo with an integer duration under the property name duration_sec.
 */
namespace WelsaZo.Base.Capsel
{
    public class PhaseInfo_Sec : PhaseInfo
    {
        public int duration_sec { get; set; }
    }
}
