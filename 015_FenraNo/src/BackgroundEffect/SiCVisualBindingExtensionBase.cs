/*
 * A generic WPF markup extension base that finds a Visual by one of several lookup strategies,
 * turns it into a T through the subclass's ProccessVisual, and writes that T into a target
 * dependency or CLR property. ProvideValue or a BindTo overload records the target object and
 * property, then BindToInternal hooks Loaded/Unloaded and tries UpdateVisualBinding once. While no
 * non-null result is produced, every LayoutUpdated retries until one is, then that hook is
 * removed. With BindingSource set to RenderTarget, the static SiCRenderTarget.RenderTargetsChanged
 * event also triggers refreshes; Loaded re-subscribes and Unloaded unsubscribes. TargetObject,
 * TargetProperty and Result are the state shared with subclasses.
 */
namespace FenraNo.BackgroundEffect
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;

    using FenraNo.Diagnostics;


    /// <summary>
    /// Use this Extension to Bind to any named visual that is part of the Elements visual tree.
    /// </summary>
    public abstract class SiCVisualBindingExtensionBase<T> : MarkupExtension
    {
        #region Constructors

        /// <summary>
        /// Lets XAML build the extension with Name and BindingSource given as named properties.
        /// </summary>
        public SiCVisualBindingExtensionBase()
        {
        }

        /// <summary>
        /// Positional form, e.g. {local:SiCVisualBrushExtension Host}, where the
        /// ConstructorArgument attribute maps "Host" back to Name.
        /// </summary>
        public SiCVisualBindingExtensionBase(string name)
        {
            this.Name = name;
        }

        #endregion Constructors

        #region Properties

        #region Name

        // Name of the BrushSource

        [ConstructorArgument("name")]
        public string? Name
        {
            // Meaning depends on BindingSource: an element name for Default, VisualTree and
            // Template, a render action name for RenderTarget, where null falls back to "#0".
            get; set;
        }

        #endregion Name

        #region BindingSource

        private EVisualBindingSource bindingSource = EVisualBindingSource.Default;

        public EVisualBindingSource BindingSource
        {
            get => this.bindingSource;
            set
            {
                // Returning on an unchanged value keeps the handler from being added twice to the
                // static event.
                if (this.bindingSource == value)
                {
                    return;
                }
                if (value == EVisualBindingSource.RenderTarget)
                {
                    // A static event keeps a reference to this instance until the handler is
                    // removed, so leaving RenderTarget must remove it again.
                    SiCRenderTarget.RenderTargetsChanged += this.SiCRenderTarget_RenderTargetsChanged;
                }
                else if (this.bindingSource == EVisualBindingSource.RenderTarget)
                {
                    SiCRenderTarget.RenderTargetsChanged -= this.SiCRenderTarget_RenderTargetsChanged;
                }
                this.bindingSource = value;
            }
        }

        #endregion BindingSource

        #region Target

        /// <summary>
        /// Gets the service provider passed to ProvideValue.
        /// </summary>
        protected IServiceProvider ServiceProvider
        {
            // Assigned on every ProvideValue call, before any of its early returns.
            get; private set;
        }

        /// <summary>
        /// Gets the target object that is bound to.
        /// </summary>
        protected DependencyObject TargetObject
        {
            // A non-null value doubles as the "already bound" marker that makes a second BindTo
            // throw.
            get; private set;
        }

        /// <summary>
        /// Gets the target property that is bound to.
        /// </summary>
        protected object? TargetProperty
        {
            // Holds either a DependencyProperty or a PropertyInfo; UpdateVisualBinding picks how
            // to write the value from which one it is.
            get; private set;
        }
        #endregion Target

        /// <summary>
        /// Last value from ProccessVisual; stays null until a visual has been found and processed.
        /// </summary>
        private T? result;

        /// <summary>
        /// Result of ProccessVisual
        /// </summary>
        protected T? Result
        {
            get => this.result;
        }

        #endregion Properties

        #region Override Methods

        /// <summary>
        /// WPF Begin Method. Invokes the Binding.
        /// </summary>
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            this.ServiceProvider = serviceProvider;
            // Returning the extension itself instead of a value is the markup-extension convention
            // for contexts without a concrete target object, such as inside a template definition.
            if (serviceProvider.GetService(typeof(IProvideValueTarget)) is not IProvideValueTarget pvt)
            {
                return this;
            }

            if (pvt.TargetObject is not DependencyObject)
            {
                return this;
            }

            if (pvt.TargetProperty == null)
            {
                throw new InvalidOperationException($"{this.GetType().FullName}: TargetProperty is not set");
            }

            // The bool is ignored: if the visual is not found yet, null is returned now and the
            // LayoutUpdated retry writes the property later.
            _ = this.BindToInternal(pvt.TargetObject as DependencyObject, pvt.TargetProperty);
            return this.result;
        }

        #endregion Override Methods

        #region Public Metods

        /// <summary>
        /// Binds from code; each instance can be bound once, and the same checks guard the
        /// PropertyInfo overload below.
        /// </summary>
        public void BindTo(DependencyObject target, DependencyProperty dp)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            if (dp == null)
            {
                throw new ArgumentNullException(nameof(dp));
            }

            if (this.TargetObject != null)
            {
                throw new InvalidOperationException($"This {this.GetType().Name} object is allready bound");
            }

            _ = this.BindToInternal(target, dp);
        }

        public void BindTo(DependencyObject target, PropertyInfo propertyInfo)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            if (propertyInfo == null)
            {
                throw new ArgumentNullException(nameof(propertyInfo));
            }

            if (this.TargetObject != null)
            {
                throw new InvalidOperationException($"This {this.GetType().Name} object is allready bound");
            }

            _ = this.BindToInternal(target, propertyInfo);
        }

        #endregion Public Metods

        #region Internal Methods

        private bool BindToInternal(DependencyObject target, object prop)
        {
            Type propType = null;
            if (prop is DependencyProperty dp)
            {
                propType = dp.PropertyType;
            }
            else if (prop is PropertyInfo pi)
            {
                propType = pi.PropertyType;
            }
            if (propType == null)
            {
                throw new InvalidOperationException($"{this.GetType().FullName}: TargetProperty has wrong Type.");
            }

            // Requires a T to fit the property, e.g. a VisualBrush into a Brush property passes
            // because Brush is assignable from VisualBrush, while a double property throws.
            if (!(propType.IsAssignableFrom(typeof(T))))
            {
                throw new InvalidOperationException($"{this.GetType().FullName}: TargetProperty is not a {this.GetType().FullName} - Type");
            }

            // Both must be set before UpdateVisualBinding, which reads them.
            this.TargetProperty = prop;
            this.TargetObject = target;
            if (target is FrameworkElement targetElement)
            {
                // Hooked for every FrameworkElement, but Loaded only acts for RenderTarget.
                targetElement.Loaded += this.TargetElement_Loaded;
                targetElement.Unloaded += this.TargetElement_Unloaded;
            }
            // On a first-try success no layout hook is needed.
            if (this.UpdateVisualBinding())
            {
                return true;
            }

            if (target is UIElement uie)
            {
                // LayoutUpdated fires after each layout pass, so a named element that did not
                // exist yet is retried until it appears.
                uie.LayoutUpdated += this.uie_LayoutUpdated;
            }

            return false;
        }

        private void uie_LayoutUpdated(object sender, EventArgs e)
        {
            // The retry stops once a non-null result has been written.
            if (this.UpdateVisualBinding() && this.TargetObject is UIElement uie)
            {
                uie.LayoutUpdated -= this.uie_LayoutUpdated;
            }
        }

        /// <summary>
        /// Protected so subclasses can force a refresh; returns true only when a non-null value was
        /// produced, and a null result is still written, clearing the property.
        /// </summary>
        protected bool UpdateVisualBinding()
        {
            if (this.TargetObject == null)
            {
                return false;
            }
            // FindVisual can return null, and ProccessVisual then receives null.
            this.result = this.ProccessVisual(this.FindVisual());
            if (this.TargetProperty is DependencyProperty castedProperty)
            {
                this.TargetObject.SetValue(castedProperty, this.result);
                return this.result != null;
            }
            else if (this.TargetProperty is PropertyInfo pi)
            {
                pi.SetValue(this.TargetObject, this.result, null);
            }
            return this.result != null;
        }

        private void SiCRenderTarget_RenderTargetsChanged(object sender, System.EventArgs e)
        {
            _ = this.UpdateVisualBinding();
        }

        private void TargetElement_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.bindingSource == EVisualBindingSource.RenderTarget)
            {
                // Removing before adding leaves exactly one subscription whether or not the setter
                // or an earlier Loaded already added it, and restores it after Unloaded removed
                // it.
                SiCRenderTarget.RenderTargetsChanged -= this.SiCRenderTarget_RenderTargetsChanged;
                SiCRenderTarget.RenderTargetsChanged += this.SiCRenderTarget_RenderTargetsChanged;
                // Refreshes at once because render targets may have changed while unloaded.
                _ = this.UpdateVisualBinding();
            }
        }

        private void TargetElement_Unloaded(object sender, RoutedEventArgs e)
        {
            // Runs for every source; removing a handler that is not attached has no effect.
            SiCRenderTarget.RenderTargetsChanged -= this.SiCRenderTarget_RenderTargetsChanged;
        }

        /// <summary>
        /// Receives a possibly null visual; returning null signals "not ready" and keeps the layout
        /// retry active.
        /// </summary>
        protected abstract T ProccessVisual(Visual visual);


        protected virtual Visual FindVisual()
        {
            if (this.TargetObject == null)
            {
                return null;
            }
            switch (this.BindingSource)
            {
                case EVisualBindingSource.Default:
                    // Name lookup starting from the target element itself.
                    return SiCWpfTools.FindName(this.Name, this.TargetObject) as Visual;

                case EVisualBindingSource.LogicalTree:
                case EVisualBindingSource.VisualTree:
                {
                    // PresentationSource is null until the element is connected to a presentation
                    // source such as a window, so lookups before that yield null.
                    PresentationSource ps = PresentationSource.FromDependencyObject(this.TargetObject);
                    if (ps == null)
                    {
                        return null;
                    }
                    Visual rootVisual = ps.RootVisual;
                    if (rootVisual == null)
                    {
                        return null;
                    }
                    switch (this.BindingSource)
                    {
                        case EVisualBindingSource.LogicalTree:
                            throw new NotImplementedException("EVisualBindingSource.LogicalTree not implemented");

                        case EVisualBindingSource.VisualTree:
                            // Searches by name from the root visual of the presentation source,
                            // not just below the target.
                            return SiCVisualTreeTools.FindChild(rootVisual, this.Name) as Visual;
                    }
                    break;
                }
                case EVisualBindingSource.Template:
                {
                    // Template lookup only works for an element created by a control template,
                    // since it searches the template of the control that templated it.
                    if (this.TargetObject is not FrameworkElement fe)
                    {
                        // The failure is logged only with development logging on; the null result
                        // keeps the layout retry going.
                        if (SiCLogger.IsDevelopmentLoggingEnabled)
                        {
                            SiCDebugHelper.ErrorWithSource(new SiCCallSiteInfo(), this.GetType().Name, "Target is not a FrameworkElement");
                        }
                        return null;
                    }
                    if (fe.TemplatedParent is not Control templateOwner)
                    {
                        if (SiCLogger.IsDevelopmentLoggingEnabled)
                        {
                            SiCDebugHelper.ErrorWithSource(new SiCCallSiteInfo(), this.GetType().Name, "Target.TemplatedParent is null or not a Control");
                        }
                        return null;
                    }
                    ControlTemplate template = templateOwner.Template;
                    if (template == null)
                    {
                        if (SiCLogger.IsDevelopmentLoggingEnabled)
                        {
                            SiCDebugHelper.ErrorWithSource(new SiCCallSiteInfo(), this.GetType().Name, "Target.TemplatedParent has not a Template");
                        }
                        return null;
                    }
                    // Passing templateOwner resolves the named part inside that control's template
                    // instance, not the shared template definition.
                    return template.FindName(this.Name, templateOwner) as Visual;
                }
                case EVisualBindingSource.RenderTarget:
                {
                    // Name is the Name of the RenderTargets Render Action. #0 is correct if RenderTargets contains only 1 and 1 only visual
                    string name = this.Name ?? "#0";
                    return SiCRenderTarget.GetRenderTargetByName(name);
                }
            }
            // Enum values not matched above yield null.
            return null;
        }

        #endregion Internal Methods
    }
}
