/*
 * Small stateless helpers for grid columns that push values, bindings and styles from a
 * column-like object onto the element it generates. They copy or clear a property depending on
 * whether the source still holds only its metadata default, set or clear a binding, pick an
 * element style by editing state, and inspect a binding for one-way mode or its property path.
 * None of the methods keep state, so they can be called in any order.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

namespace FenraNo.CustomControls
{
    internal static class SiCDataGridHelper
    {
        /// <summary>
        /// True only when the effective value comes from the property's registered default; a local
        /// value, style, template, inherited value or binding each give another BaseValueSource and
        /// so return false.
        /// </summary>
        public static bool IsDefaultValue(DependencyObject d, DependencyProperty dp)
        {
            return DependencyPropertyHelper.GetValueSource(d, dp).BaseValueSource == BaseValueSource.Default;
        }

        public static void SyncColumnProperty(DependencyObject source, DependencyObject target, DependencyProperty targetProperty, DependencyProperty sourceProperty)
        {
            // Clearing rather than copying lets the target fall back to its own default, styles
            // and inheritance instead of pinning the source's default as a local value.
            if (IsDefaultValue(source, sourceProperty))
            {
                target.ClearValue(targetProperty);
            }
            else
            {
                target.SetValue(targetProperty, source.GetValue(sourceProperty));
            }
        }

        /// <summary>
        /// A null binding clears any existing binding on the property, so passing null resets it
        /// instead of leaving the old one active.
        /// </summary>
        public static void ApplyBinding(DependencyObject target, DependencyProperty property, BindingBase binding)
        {
            if (binding != null)
            {
                BindingOperations.SetBinding(target, property, binding);
            }
            else
            {
                BindingOperations.ClearBinding(target, property);
            }
        }

        public static void ApplyStyle(bool isEditing, bool defaultToElementStyle, FrameworkElement element, Style editingElementStyle, Style elementStyle)
        {
            Style styleToApply = isEditing ? editingElementStyle : elementStyle;
            // Example: while editing with a null editing style and defaultToElementStyle true, the
            // element style is used; with defaultToElementStyle false the chosen style stays null.
            if (isEditing && defaultToElementStyle && styleToApply == null)
            {
                styleToApply = elementStyle;
            }
            // When no style was picked, the element's current Style is left as it is and is not
            // cleared.
            if (styleToApply != null)
            {
                element.Style = styleToApply;
            }
        }

        /// <summary>
        /// Returns true for a Binding or MultiBinding whose Mode is exactly OneWay; a Mode of
        /// Default counts as false. Null and other binding types give false.
        /// </summary>
        public static bool IsOneWay(BindingBase bindingBase)
        {
            if (bindingBase == null)
            {
                return false;
            }

            var binding = bindingBase as Binding;
            if (binding != null)
            {
                return binding.Mode == BindingMode.OneWay;
            }

            var multiBinding = bindingBase as MultiBinding;
            if (multiBinding != null)
            {
                return multiBinding.Mode == BindingMode.OneWay;
            }

            var priorityBinding = bindingBase as PriorityBinding;
            // A PriorityBinding counts as one-way as soon as any child binding does, checked
            // recursively, so nested PriorityBindings are searched too.
            if (priorityBinding != null)
            {
                Collection<BindingBase> bindings = priorityBinding.Bindings;
                int count = bindings.Count;
                for (int i = 0; i < count; i++)
                {
                    if (IsOneWay(bindings[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the path string of a plain Binding, or of the first child of a MultiBinding when
        /// that child is a Binding; in every other case, including a null argument or a missing
        /// path, the result is an empty string.
        /// </summary>
        public static string ExtractPropertyNameFromBinding(BindingBase currentBindingBase)
        {
            string propertyName = string.Empty;
            var binding = currentBindingBase as Binding;
            var multiBinding = currentBindingBase as MultiBinding;

            if (binding != null && binding.Path != null)
            {
                propertyName = binding.Path.Path;
            }
            else if (multiBinding != null && multiBinding.Bindings != null && multiBinding.Bindings.Count > 0)
            {
                // Only the first child is inspected; later children are ignored even when the
                // first has no path.
                binding = multiBinding.Bindings[0] as Binding;
                if (binding != null && binding.Path != null)
                {
                    propertyName = binding.Path.Path;
                }
            }
            return propertyName;
        }
    }
}
