using System.Collections;
using System.Windows.Data;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// A grid column that sorts its rows with its own comparer.
    /// </summary>
    public interface SiIColumnComparer
    {
        IComparer CurrentColumnComparer { get; }

        string ComparePropertyName { get; set; }

        BindingBase CompareBindingBase { get; }
    }
}
