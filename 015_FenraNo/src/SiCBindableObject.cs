using System;
using System.Windows;

namespace FenraNo
{
    /// <summary>
    /// Base of objects set as property values in XAML whose own properties can be bound
    /// (as a Freezable it takes the data context and names of the element it is set on).
    /// </summary>
    public abstract class SiCBindableObject : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }
}
