/*
 * Abstract base for a phase record holding name, error code and state strings.
 */
namespace WelsaZo.Base.Capsel
{
    public abstract class PhaseInfo
    {
        public string name { get; set; }
        public string error_code { get; set; }
        public string state { get; set; }
    }
}
