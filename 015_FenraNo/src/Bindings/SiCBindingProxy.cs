/*
 * A Freezable that holds one object in its Data dependency property. Being a Freezable, it can sit
 * in a resource dictionary with a binding on Data, and other elements can then reach that value
 * through a resource reference.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.Bindings
{
    public class SiCBindingProxy : Freezable
    {
        #region Public properties

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob eine Zelle bei einem einzelnen Klick in den Editiermodus geht.")]
        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        #endregion

        #region public static fields

        public static readonly DependencyProperty DataProperty =
          DependencyProperty.Register("Data", typeof(object), typeof(SiCBindingProxy), new FrameworkPropertyMetadata(null));

        #endregion

        #region public methods

        /// <summary>
        /// Freezable requires this factory; it returns the new, empty instance that cloning fills.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new SiCBindingProxy();
        }

        #endregion

    }
}
