using System.Windows.Controls.Primitives;

namespace FenraNo.CustomControls.Primitives
{
    /// <summary>
    /// Thumb of this library (e.g. the gripper that resizes a grid column).
    /// </summary>
    public class SiCThumb : Thumb
    {
    }
}
