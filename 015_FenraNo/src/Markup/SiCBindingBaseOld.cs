using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    /// <summary>
    /// Base of markup extensions that create a binding of their own for the target property
    /// from the binding settings (Path, ElementName, RelativeSource, Converter) set on them.
    /// </summary>
    public abstract class SiCBindingBaseOld : MarkupExtension
    {
        /// <summary>
        /// Holds the source settings of the binding.
        /// </summary>
        protected Binding BindingParameters { get; } = new Binding();

        public PropertyPath Path { get; set; }

        public string ElementName
        {
            get { return BindingParameters.ElementName; }
            set { BindingParameters.ElementName = value; }
        }

        public IValueConverter Converter { get; set; }

        /// <summary>
        /// Copies the settings to the binding; a path the binding has already is kept.
        /// </summary>
        public void SetPropertiesTo(Binding binding)
        {
            if (binding.Path == null)
                binding.Path = Path;
            if (BindingParameters.ElementName != null)
                binding.ElementName = BindingParameters.ElementName;
            if (BindingParameters.RelativeSource != null)
                binding.RelativeSource = BindingParameters.RelativeSource;
            binding.Converter = Converter;
        }

        /// <summary>
        /// Binds the target property; in a template (no target object yet) the extension itself is returned.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            var targetObject = target?.TargetObject as DependencyObject;
            var targetProperty = target?.TargetProperty as DependencyProperty;
            if (targetObject == null || targetProperty == null)
                return this;
            return BindProperty(targetObject, targetProperty, serviceProvider);
        }

        protected abstract object BindProperty(DependencyObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider);
    }
}
