/*
 * Pairs a target Type with a Style, both held as dependency properties so each entry can be
 * declared and bound in markup. SiCTypeStyleSelector scans these entries to pick a style for an
 * item.
 */
using System;
using System.Windows;

namespace FenraNo.Selectors
{
    /// <summary>
    /// Container for TypeStyleSelector.
    /// </summary>
    public class SiCTypeStyleSelectorContainer : DependencyObject
    {
        //Define dependency properties.
        public static readonly DependencyProperty TargetTypeProperty =
        DependencyProperty.Register("TargetType", typeof(Type), typeof(SiCTypeStyleSelectorContainer));

        public static readonly DependencyProperty TargetStyleProperty =
        DependencyProperty.Register("TargetStyle", typeof(Style), typeof(SiCTypeStyleSelectorContainer));


        /// <summary>
        /// SiCTypeStyleSelector compares this with the item's exact runtime type, so an item of a
        /// derived type does not match its base type's entry.
        /// </summary>
        public Type TargetType
        {
            get
            {
                return (Type)GetValue(TargetTypeProperty);
            }

            set
            {
                SetValue(TargetTypeProperty, value);
            }
        }


        /// <summary>
        /// An entry whose style is null is skipped by the selector even when its type matches.
        /// </summary>
        public Style TargetStyle
        {
            get
            {
                return (Style)GetValue(TargetStyleProperty);
            }

            set
            {
                SetValue(TargetStyleProperty, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the SiCTypeStyleSelectorContainer class.
        /// </summary>
        public SiCTypeStyleSelectorContainer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SiCTypeStyleSelectorContainer class.
        /// </summary>
        public SiCTypeStyleSelectorContainer(Type targetType, Style targetStyle)
        {
            this.TargetType = targetType;
            this.TargetStyle = targetStyle;
        }
    }
}
