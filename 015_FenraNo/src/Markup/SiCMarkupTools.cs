/*
 * Resolves the object and dependency property a XAML markup extension is applied to and checks
 * that the property type fits TProperty and the object fits TObject. It then hands both to an
 * overridable BindProperty, whose result becomes the property value. The base BindProperty returns
 * the property's current value, and the list-copy extension uses that to fetch an existing list
 * and append items to it in place.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    /// <summary>
    /// Base MarkupExtension for custom controls with parameterized converter
    /// </summary>
    public abstract class SiCAdapterExtension<TObject, TProperty> : MarkupExtension
    {
        protected SiCAdapterExtension()
        {}

        #region Overrides of MarkupExtension
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // When the helper yields no target provider, the extension returns itself instead of a
            // value and none of the checks below run.
            var provider = SiCMarkupHelper.GetProvideValueTarget(serviceProvider, this, true);
            if (provider == null)
                return this;
            var targetObject = provider.TargetObject;

            if (targetObject == null) throw new NullReferenceException(this.GetType().FullName + ": TargetObject is null");
            var targetProperty = provider.TargetProperty as DependencyProperty;
            if (targetProperty == null) throw new InvalidOperationException(this.GetType().FullName + ": TargetProperty is not a DependencyProperty");
            // IsAssignableFrom accepts a property whose type is TProperty or derives from or
            // implements it; for the list-copy extension, any property typed as an IList
            // implementation passes.
            if (!typeof(TProperty).IsAssignableFrom(targetProperty.PropertyType))
                throw new InvalidCastException(string.Format("{0}: Type of DepencyProperty {1} is not an ICommand in '{2}'.",
                                               this.GetType().FullName, targetProperty.Name, SiCWpfTools.GetName(targetObject, true)));

            // this should work on any dependency object (Framework and Freezable)
            if (provider.TargetObject is TObject)
                return BindProperty((TObject)provider.TargetObject, targetProperty, serviceProvider);

            throw new InvalidCastException(string.Format("{0}: Type of DepencyProperty {1} is not an ICommand in '{2}'.",
                                           this.GetType().FullName, targetProperty.Name, SiCWpfTools.GetName(targetObject, true)));
        }
        protected virtual object BindProperty(TObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider)
        {
            // TObject is unconstrained, so the cast goes through object; a TObject that is not a
            // DependencyObject throws InvalidCastException here.
            return ((DependencyObject)(object)targetObject).GetValue(targetProperty);
        }
        #endregion
    }

    /// <summary>
    /// MarkupExtension to add an item or the items of a collection into the list of the target property.
    /// </summary>
    public class SiCListCopyExtension : SiCAdapterExtension<DependencyObject, System.Collections.IList>
    {
        public object Item { get; set; }

        public SiCListCopyExtension()
        { }

        public SiCListCopyExtension(object item)
        {
            Item = item;
        }

        #region Overrides of SiCAdapterExtension<TProperty>
        /// <summary>
        /// Appends to the list the property already holds instead of replacing it, then returns
        /// that same list, so the property keeps its instance. A current value that is not a list,
        /// including null, is returned untouched.
        /// </summary>
        protected override object BindProperty(DependencyObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider)
        {
            var result = base.BindProperty(targetObject, targetProperty, serviceProvider);
            var list = result as System.Collections.IList;
            if (list != null)
            {
                // Any IEnumerable Item is expanded into its elements, so a string Item "ab" adds
                // 'a' and 'b'; a null Item is not IEnumerable and is added as one null entry.
                if (Item is System.Collections.IEnumerable)
                {
                    foreach (var item in (System.Collections.IEnumerable)Item)
                        list.Add(item);
                }
                else
                    list.Add(Item);
            }
            return result;
        } 
        #endregion
    }
}
