/*
 * Provides a XAML binding whose source value is mapped into the target element's coordinate space.
 * A number or Point is made into a point, scaled, carried through a visual transform from the
 * source (or root) visual to the target, shifted, optionally clamped to the target's content
 * bounds, and returned as a point, coordinate, width or height. BindProperty builds the real
 * Binding with a private TransformConverter and then hands that converter the resulting
 * BindingExpression. The converter also binds the source object into one of four slot properties
 * on the target and refreshes the target on source changes and layout passes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;
using FenraNo.Diagnostics;

namespace FenraNo.Markup
{
    /// <summary>
    /// Binding that can be used in XAML giving a point that depends on a visual positioned in relation in the app window.
    /// In combination with one of the attached properties <see cref="XProperty"/>, <see cref="YProperty"/>, <see cref="WidthProperty"/> or <see cref="HeightProperty"/>
    /// its possible to get the x- or y-offset of a element from the window coordinates.
    /// The offset of the element may be changed with the Properties <see cref="XOffset"/> and <see cref="YOffset"/>.
    /// This markup extension may be used also without <see cref="SiCPointTransformBinding.XProperty"/> etc., the returned part is then taken from <see cref="ReturnPart"/> or from the name of the target property.
    /// </summary>
    /// <remarks>
    /// Without setting additional Target Properties (<see cref="XProperty"/>,<see cref="YProperty"/>,<see cref="WidthProperty"/> or <see cref="HeightProperty"/>) a return part can be set
    /// with the <see cref="ReturnPart"/>-Property.<br/>
    /// With <see cref="XOffset"/> and <see cref="YOffset"/> a static adjustment of the return value offset is possible.<br/>
    /// Lot of Binding Settings (Source, Path, etc.) are inherited from the internal Binding.<br/>
    /// <br/>
    /// When no return part is set, it is taken from the TargetProperty:<br/>
    /// When TargetProperty is of Type <i>Point</i> the whole point is put there.<br/>
    /// When TargetProperty contains 'Width' in name is the width put there.<br/>
    /// When TargetProperty contains 'Left' or 'Right' in name is the x-coordinate put there.<br/>
    /// When TargetProperty contains 'Height' in name is the height put there.<br/>
    /// When TargetProperty contains 'Top' or 'Bottom' in name is the y-coordinate put there.<br/>
    /// When TargetProperty contains 'X' or 'Y' in name is the matching coordinate put there.<br/>
    /// Otherwise it puts the point on TargetProperty by default.<br/>
    /// </remarks>
    public class SiCPointTransformBinding : SiCBindingBaseOld
    {
        #region Constructor

        public SiCPointTransformBinding()
        {
            // Relative factors start at 1.0, so the source point stays unscaled unless RelXOffset
            // or RelYOffset is set; XOffset and YOffset default to 0.
            RelXOffset = 1.0;
            RelYOffset = 1.0;
        }

        /// <summary>
        /// A path is required: the converter throws when the binding is created without a non-blank
        /// Path.
        /// </summary>
        public SiCPointTransformBinding(string path)
            : this()
        {
            Path = new PropertyPath(path);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Stored in the shared BindingParameters of the base class; the converter reads it back
        /// when it builds its error log.
        /// </summary>
        public RelativeSource RelativeSource
        {
            get { return BindingParameters.RelativeSource; }
            set { BindingParameters.RelativeSource = value; }
        }

        /// <summary>
        /// Left at its default, the part is resolved by the converter from the target property's
        /// type and name; see the converter's ReturnPart.
        /// </summary>
        public SiEPointReturnPart ReturnPart { get; set; }

        /// <summary>
        /// Absolute offsets, added after the visual transform, in target coordinates.
        /// </summary>
        public double XOffset { get; set; }
        public double YOffset { get; set; }
        /// <summary>
        /// Factors multiplied into the source point before the visual transform.
        /// </summary>
        public double RelXOffset { get; set; }
        public double RelYOffset { get; set; }
        /// <summary>
        /// Per-side limits for clamping the result inside the target's content bounds; a side that
        /// is NaN or infinite is ignored.
        /// </summary>
        public Thickness BoundingMargin
        {
            get { return _boundingMargin; }
            set { _boundingMargin = value; }
        }

        #endregion

        #region Non public Fields

        /// <summary>
        /// All four sides start as NaN, so no clamping happens unless a side is set.
        /// </summary>
        private Thickness _boundingMargin = new Thickness(double.NaN);

        #endregion

        #region Overrides of SiCBindingBase

        /// <summary>
        /// Each call creates a fresh Binding and its own TransformConverter for the resolved
        /// target.
        /// </summary>
        protected override object BindProperty(DependencyObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider)
        {
            Binding binding = new Binding();
            SetPropertiesTo(binding);

            // Creating the converter already subscribes to layout updates and binds the source
            // object into a slot on the target. It therefore throws for a missing Path or for a
            // fifth converter on the same target.
            var converter = new TransformConverter(targetObject, targetProperty, serviceProvider, this);
            // Assigned after SetPropertiesTo so that this is the converter the Binding uses; the
            // TransformConverter reads this extension's own Converter property itself inside
            // Convert.
            binding.Converter = converter;

            var result = binding.ProvideValue(serviceProvider);
            // When Binding.ProvideValue hands back the Binding itself rather than an expression,
            // this extension is returned instead and the converter gets no expression.
            if (result == binding)
                return this;

            // The converter needs the expression to call UpdateTarget on layout and source
            // changes; a result that is not a BindingExpression leaves it null and those refreshes
            // are skipped.
            converter._bindingExpression = result as BindingExpression;

            return result;
        }

        #endregion

        #region Attached properties

        #region public static readonly DependencyProperty PointProperty

        /// <summary>
        /// DependencyProperty PointProperty.
        /// </summary>
        public static readonly DependencyProperty PointProperty = DependencyProperty.RegisterAttached("Point",
            typeof(Point), typeof(SiCPointTransformBinding), new FrameworkPropertyMetadata(new Point(double.NaN, double.NaN)));

        /// <summary>
        /// A static getter for Attached Property PointProperty.
        /// </summary>
        public static Point GetPoint(DependencyObject obj)
        {
            // The registered default is a point with both coordinates NaN, which is returned for
            // any element on which the property was never set.
            return (Point)obj.GetValue(PointProperty);
        }

        /// <summary>
        /// A static setter for Attached Property PointProperty.
        /// </summary>
        public static void SetPoint(DependencyObject obj, Point value)
        {
            obj.SetValue(PointProperty, value);
        }

        #endregion public static readonly DependencyProperty PointProperty

        #region public static readonly DependencyProperty XProperty

        /// <summary>
        /// DependencyProperty XProperty.
        /// </summary>
        public static readonly DependencyProperty XProperty = DependencyProperty.RegisterAttached("X",
            typeof(double), typeof(SiCPointTransformBinding), new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// A static getter for Attached Property XProperty.
        /// </summary>
        public static double GetX(DependencyObject obj)
        {
            // Like the other double-valued attached properties here, X defaults to NaN when unset.
            return (double)obj.GetValue(XProperty);
        }

        /// <summary>
        /// A static setter for Attached Property XProperty.
        /// </summary>
        public static void SetX(DependencyObject obj, double value)
        {
            obj.SetValue(XProperty, value);
        }

        #endregion public static readonly DependencyProperty XProperty

        #region public static readonly DependencyProperty YProperty

        /// <summary>
        /// DependencyProperty YProperty.
        /// </summary>
        public static readonly DependencyProperty YProperty = DependencyProperty.RegisterAttached("Y",
            typeof(double), typeof(SiCPointTransformBinding), new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// A static getter for Attached Property YProperty.
        /// </summary>
        public static double GetY(DependencyObject obj)
        {
            return (double)obj.GetValue(YProperty);
        }

        /// <summary>
        /// A static setter for Attached Property YProperty.
        /// </summary>
        public static void SetY(DependencyObject obj, double value)
        {
            obj.SetValue(YProperty, value);
        }

        #endregion public static readonly DependencyProperty YProperty

        #region public static readonly DependencyProperty WidthProperty

        /// <summary>
        /// DependencyProperty WidthProperty.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.RegisterAttached("Width",
            typeof(double), typeof(SiCPointTransformBinding), new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// A static getter for Attached Property WidthProperty.
        /// </summary>
        public static double GetWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(WidthProperty);
        }

        /// <summary>
        /// A static setter for Attached Property WidthProperty.
        /// </summary>
        public static void SetWidth(DependencyObject obj, double value)
        {
            obj.SetValue(WidthProperty, value);
        }

        #endregion public static readonly DependencyProperty WidthProperty

        #region public static readonly DependencyProperty HeightProperty

        /// <summary>
        /// DependencyProperty HeightProperty.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.RegisterAttached("Height",
            typeof(double), typeof(SiCPointTransformBinding), new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// A static getter for Attached Property HeightProperty.
        /// </summary>
        public static double GetHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(HeightProperty);
        }

        /// <summary>
        /// A static setter for Attached Property HeightProperty.
        /// </summary>
        public static void SetHeight(DependencyObject obj, double value)
        {
            obj.SetValue(HeightProperty, value);
        }

        #endregion public static readonly DependencyProperty HeightProperty

        #region public static readonly DependencyProperty LeftProperty

        /// <summary>
        /// DependencyProperty LeftProperty.
        /// </summary>
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left",
            typeof(double), typeof(SiCPointTransformBinding), new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// A static getter for Attached Property LeftProperty.
        /// </summary>
        public static double GetLeft(DependencyObject obj)
        {
            return (double)obj.GetValue(LeftProperty);
        }

        /// <summary>
        /// A static setter for Attached Property LeftProperty.
        /// </summary>
        public static void SetLeft(DependencyObject obj, double value)
        {
            obj.SetValue(LeftProperty, value);
        }

        #endregion public static readonly DependencyProperty LeftProperty

        #region public static readonly DependencyProperty TopProperty

        /// <summary>
        /// DependencyProperty TopProperty.
        /// </summary>
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top",
            typeof(double), typeof(SiCPointTransformBinding), new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// A static getter for Attached Property TopProperty.
        /// </summary>
        public static double GetTop(DependencyObject obj)
        {
            return (double)obj.GetValue(TopProperty);
        }

        /// <summary>
        /// A static setter for Attached Property TopProperty.
        /// </summary>
        public static void SetTop(DependencyObject obj, double value)
        {
            obj.SetValue(TopProperty, value);
        }

        #endregion public static readonly DependencyProperty TopProperty

        #region public static readonly DependencyProperty RightProperty

        /// <summary>
        /// DependencyProperty RightProperty.
        /// </summary>
        public static readonly DependencyProperty RightProperty = DependencyProperty.RegisterAttached("Right",
            typeof(double), typeof(SiCPointTransformBinding), new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// A static getter for Attached Property RightProperty.
        /// </summary>
        public static double GetRight(DependencyObject obj)
        {
            return (double)obj.GetValue(RightProperty);
        }

        /// <summary>
        /// A static setter for Attached Property RightProperty.
        /// </summary>
        public static void SetRight(DependencyObject obj, double value)
        {
            obj.SetValue(RightProperty, value);
        }

        #endregion public static readonly DependencyProperty RightProperty

        #region public static readonly DependencyProperty BottomProperty

        /// <summary>
        /// DependencyProperty BottomProperty.
        /// </summary>
        public static readonly DependencyProperty BottomProperty = DependencyProperty.RegisterAttached("Bottom",
            typeof(double), typeof(SiCPointTransformBinding), new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// A static getter for Attached Property BottomProperty.
        /// </summary>
        public static double GetBottom(DependencyObject obj)
        {
            return (double)obj.GetValue(BottomProperty);
        }

        /// <summary>
        /// A static setter for Attached Property BottomProperty.
        /// </summary>
        public static void SetBottom(DependencyObject obj, double value)
        {
            obj.SetValue(BottomProperty, value);
        }

        #endregion public static readonly DependencyProperty BottomProperty
        #endregion

        #region Inner Converter

        /// <summary>
        /// Value converter created once per binding target. It holds the refresh logic and the
        /// geometry, and keeps a slot on the target object through which it learns which object the
        /// binding's source currently is.
        /// </summary>
        private class TransformConverter : IValueConverter
        {
            #region Attached properties

            #region public static readonly DependencyProperty TransformConvertersProperty

            /// <summary>
            /// DependencyProperty TransformConvertersProperty.
            /// </summary>
            public static readonly DependencyProperty TransformConvertersProperty = DependencyProperty.RegisterAttached(
                "TransformConverters", typeof(TransformConverter[]), typeof(TransformConverter), new FrameworkPropertyMetadata(
                    null
                ));

            #endregion

            #region public static readonly DependencyProperty Source0Property

            /// <summary>
            /// Source0 to Source3 are four slots on the target object, each holding the source
            /// object seen by one converter's helper binding; every change goes through
            /// SourcePropertyChanged.
            /// </summary>
            public static readonly DependencyProperty Source0Property = DependencyProperty.RegisterAttached("Source0",
                                                                                                            typeof(object),
                                                                                                            typeof(TransformConverter),
                                                                                                            new FrameworkPropertyMetadata(
                                                                                                                null,
                                                                                                                SourcePropertyChanged
                                                                                                            ));

            #endregion

            #region public static readonly DependencyProperty Source1Property

            public static readonly DependencyProperty Source1Property = DependencyProperty.RegisterAttached("Source1",
                                                                                                            typeof(object),
                                                                                                            typeof(TransformConverter),
                                                                                                            new FrameworkPropertyMetadata(
                                                                                                                null,
                                                                                                                SourcePropertyChanged
                                                                                                            ));

            #endregion

            #region public static readonly DependencyProperty Source2Property

            public static readonly DependencyProperty Source2Property = DependencyProperty.RegisterAttached("Source2",
                                                                                                            typeof(object),
                                                                                                            typeof(TransformConverter),
                                                                                                            new FrameworkPropertyMetadata(
                                                                                                                null,
                                                                                                                SourcePropertyChanged
                                                                                                            ));

            #endregion

            #region public static readonly DependencyProperty Source3Property

            public static readonly DependencyProperty Source3Property = DependencyProperty.RegisterAttached("Source3",
                                                                                                            typeof(object),
                                                                                                            typeof(TransformConverter),
                                                                                                            new FrameworkPropertyMetadata(
                                                                                                                null,
                                                                                                                SourcePropertyChanged
                                                                                                            ));

            /// <summary>
            /// A static getter for Attached Property TransformConvertersProperty.
            /// </summary>
            private static TransformConverter[] GetTransformConverters(DependencyObject obj)
            {
                // The array holds one converter per slot index and is shared by all
                // TransformConverters on the same target object.
                return (TransformConverter[])obj.GetValue(TransformConvertersProperty);
            }

            /// <summary>
            /// A static setter for Attached Property TransformConvertersProperty.
            /// </summary>
            private static void SetTransformConverters(DependencyObject obj, TransformConverter[] value)
            {
                obj.SetValue(TransformConvertersProperty, value);
            }

            #endregion public static readonly DependencyProperty Source3Property

            /// <summary>
            /// Slot properties in index order, looked up by the names Source0 to Source3, so index
            /// i here matches index i in the converter array.
            /// </summary>
            private static DependencyProperty[] SourceProperties
            {
                get
                {
                    if (_sourceProperties == null)
                    {
                        // Built on first access and then kept in the static field for all
                        // converters.
                        _sourceProperties = new DependencyProperty[4];
                        for (int i = 0; i < _sourceProperties.Length; i++)
                            _sourceProperties[i] = SiCWpfTools.GetProperty(typeof(TransformConverter), "Source" + i);
                    }
                    return _sourceProperties;
                }
            }

            /// <summary>
            /// Routes a slot change to the converter that owns that slot; a target without a
            /// converter array is ignored.
            /// </summary>
            private static void SourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
            {
                var transformConverters = GetTransformConverters(sender);
                if (transformConverters == null)
                    return;
                // Takes the index from the property name: "Source2" minus the six characters of
                // "Source" leaves "2", which gives slot 2.
                var converterIndex = System.Convert.ToInt32(args.Property.Name.Substring("Source".Length));
                var converter = transformConverters[converterIndex];
                if (converter != null)
                    converter.OnSourceObjectChanged(args.OldValue, args.NewValue);
            }

            #endregion

            #region Construction

            /// <summary>
            /// The fields must be set before CreateSourceBinding, because that method reads
            /// _binding, _serviceProvider and _targetObject and registers this converter in a slot.
            /// </summary>
            public TransformConverter(DependencyObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider, SiCPointTransformBinding binding)
            {
                _targetObject = targetObject;
                _targetProperty = targetProperty;
                _serviceProvider = serviceProvider;
                _binding = binding;
                // The return part is copied from the binding now and resolved lazily later, so
                // changing ReturnPart on the extension afterwards has no effect on this converter.
                _returnPart = binding.ReturnPart;

                // WPF raises LayoutUpdated after layout passes, so subscribing on the target's
                // visual makes the target value re-evaluate as layout changes; a target with no
                // UIElement visual gets no such subscription.
                var uiTargetObject = SiCVisualTreeTools.GetVisualOf(targetObject) as UIElement;
                if (uiTargetObject != null)
                    uiTargetObject.LayoutUpdated += OnLayoutUpdated;

                CreateSourceBinding();
            }

            #endregion

            #region private Properties

            /// <summary>
            /// Null when the service provider is not also a type descriptor context; it is passed
            /// to the type converter in either case.
            /// </summary>
            private ITypeDescriptorContext TypeDescriptorContext
            {
                get { return _serviceProvider as ITypeDescriptorContext; }
            }

            #endregion

            #region private Methods

            /// <summary>
            /// Binds the source object rather than the final value. A second binding on the base
            /// part of the path has its result stored in a free slot property on the target, so
            /// changes of that object reach OnSourceObjectChanged.
            /// </summary>
            private void CreateSourceBinding()
            {
                string oldPath = (_binding.Path != null) ? _binding.Path.Path : null;
                if (string.IsNullOrWhiteSpace(oldPath))
                    throw new InvalidOperationException("Path is not setted");

                // The base path comes from SiCPathHelper.GetBasePath; when it is empty the path is
                // cleared, so the helper binding resolves to the source object itself.
                var pathToBase = SiCPathHelper.GetBasePath(oldPath);
                var b2 = new Binding(pathToBase);

                _binding.SetPropertiesTo(b2);

                if (string.IsNullOrEmpty(pathToBase))
                    b2.Path = null;
                // No converter, one-way mode and a null fallback, so the slot receives the raw
                // source object, or null when it cannot be resolved.
                b2.Converter = null;
                b2.Mode = BindingMode.OneWay;
                b2.FallbackValue = null;

                object sourceSpyValue = b2.ProvideValue(_serviceProvider);
                // The first converter on a target creates the array, sized to the number of slot
                // properties, and attaches it to the target.
                var transformConvertersArray = GetTransformConverters(_targetObject);
                if (transformConvertersArray == null)
                {
                    transformConvertersArray = new TransformConverter[SourceProperties.Length];
                    SetTransformConverters(_targetObject, transformConvertersArray);
                }
                for (int i = 0; i < transformConvertersArray.Length; i++)
                    if (transformConvertersArray[i] == null)
                    {
                        // The converter is placed in the slot before SetValue, and _sourceProperty
                        // is assigned inside the call, because the change callback raised by
                        // SetValue must already find this converter and its slot.
                        transformConvertersArray[i] = this;
                        _targetObject.SetValue(_sourceProperty = SourceProperties[i], sourceSpyValue);
                        return;
                    }

                // All four slots are taken, so a fifth TransformConverter on the same target
                // object fails here.
                throw new InvalidOperationException("To few Source-Properties on Target " + SiCDebugHelper.IndentifyObject(_targetObject));
            }

            /// <summary>
            /// Current value of this converter's slot, that is, the source object; null before a
            /// slot has been assigned.
            /// </summary>
            public object SourceElement
            {
                get
                {
                    if (_sourceProperty == null)
                        return null;
                    return _targetObject.GetValue(_sourceProperty);
                }
            }

            /// <summary>
            /// Moves the LayoutUpdated subscription from the old source's visual to the new one,
            /// then refreshes the target so that the new source's geometry is used.
            /// </summary>
            private void OnSourceObjectChanged(object oldValue, object newValue)
            {
                var uiOldValue = SiCVisualTreeTools.GetVisualOf(oldValue) as UIElement;
                if (uiOldValue != null)
                    uiOldValue.LayoutUpdated -= OnLayoutUpdated;
                var uiNewValue = uiOldValue = SiCVisualTreeTools.GetVisualOf(newValue) as UIElement;
                if (uiNewValue != null)
                    uiNewValue.LayoutUpdated += OnLayoutUpdated;

                // Skipped until BindProperty has stored the expression, and while the expression
                // is not active.
                if (_bindingExpression != null && _bindingExpression.Status == BindingStatus.Active)
                    _bindingExpression.UpdateTarget();
            }

            /// <summary>
            /// Handles LayoutUpdated on both the target and the source visual; the default
            /// arguments let it be called without arguments.
            /// </summary>
            private void OnLayoutUpdated(object sender = null, EventArgs e = null)
            {
                if (_bindingExpression != null)
                {
                    if (_bindingExpression.Status == BindingStatus.Active)
                        _bindingExpression.UpdateTarget();

                    // The error report is built only when development logging is on and the
                    // expression has an error. It names the source by ElementName or by
                    // RelativeSource, adding ancestor type and level for FindAncestor.
                    if (SiCLogger.IsDevelopmentLoggingEnabled && _bindingExpression.HasError)
                    {
                        string sourceInformation = string.Empty;

                        if (_binding.ElementName != null)
                            sourceInformation = "ElementName = '" + _binding.ElementName + "'";
                        else if (_binding.RelativeSource != null)
                        {
                            sourceInformation = "RelativeSource = '" + _binding.RelativeSource + "'";
                            if (_binding.RelativeSource.Mode == RelativeSourceMode.FindAncestor)
                                sourceInformation += $", AncestorType = '{_binding.RelativeSource.AncestorType}, AncestorLevel = '{_binding.RelativeSource.AncestorLevel}'";
                        }

                        SiCDebugHelper.ErrorWithSource(new SiCCallSiteInfo(), _binding, "{0} Target = '{1}', Property = '{2}', Source = '{3}', Path = '{4}'{5}",
                                                       _bindingExpression.Status, SiCDebugHelper.IndentifyObject(_targetObject), SiCDebugHelper.IndentifyObject(_targetProperty), SiCDebugHelper.IndentifyObject(SourceElement), (_binding.Path != null) ? _binding.Path.Path : null, sourceInformation);
                        // After logging, passing null as the new source drops the subscription on
                        // the source's visual, so that source's layout no longer drives refreshes;
                        // the target's own subscription remains.
                        OnSourceObjectChanged(SourceElement, null);
                    }
                }
            }

            /// <summary>
            /// Resolves Auto once and caches the result in _returnPart. A Point-typed property gets
            /// Point; otherwise the lowercased property name is searched in this order: width, left
            /// or right, height, top or bottom, any x, any y, and finally Point.
            /// </summary>
            private SiEPointReturnPart ReturnPart
            {
                get
                {
                    if (_returnPart == SiEPointReturnPart.Auto)
                    {
                        if (_targetProperty.PropertyType == typeof(Point))
                            _returnPart = SiEPointReturnPart.Point;
                        else
                        {
                            // Worked cases: "MaxWidth" gives Width, "Left" gives X, "X1" gives X
                            // and "Y2" gives Y; "Opacity" contains a 'y' and so also gives Y.
                            var name = _targetProperty.Name.ToLower();
                            if (name.IndexOf("width", StringComparison.InvariantCulture) >= 0)
                                return _returnPart = SiEPointReturnPart.Width;
                            if (name.IndexOf("left", StringComparison.InvariantCulture) >= 0 || name.IndexOf("right", StringComparison.InvariantCulture) >= 0)
                                return _returnPart = SiEPointReturnPart.X;
                            if (name.IndexOf("height", StringComparison.InvariantCulture) >= 0)
                                return _returnPart = SiEPointReturnPart.Height;
                            if (name.IndexOf("top", StringComparison.InvariantCulture) >= 0 || name.IndexOf("bottom", StringComparison.InvariantCulture) >= 0)
                                return _returnPart = SiEPointReturnPart.Y;
                            if (name.IndexOf('x') >= 0)
                                return _returnPart = SiEPointReturnPart.X;
                            if (name.IndexOf('y') >= 0)
                                return _returnPart = SiEPointReturnPart.Y;

                            _returnPart = SiEPointReturnPart.Point;
                        }
                    }

                    return _returnPart;
                }
            }

            #endregion

            #region Implementation of IValueConverter

            /// <summary>
            /// Steps: build a point from the value, find the transform from the source (or root)
            /// visual to the target, scale, transform, offset and clamp to bounds, then return the
            /// chosen part through the extension's Converter or a type conversion.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                GeneralTransform tranformation = null;
                Point source = new Point(double.NaN, double.NaN);
                // A Point is used as is. A number fills only the axis of the return part, or both
                // axes for Point. Any other value leaves the point as (NaN, NaN).
                if (value is Point)
                    source = (Point)value;
                else if (SiCWpfTools.IsNumType(value))
                {
                    double x = System.Convert.ToDouble(value);
                    switch (ReturnPart)
                    {
                        case SiEPointReturnPart.X:
                        case SiEPointReturnPart.Width:
                            source = new Point(x, 0);
                            break;
                        case SiEPointReturnPart.Y:
                        case SiEPointReturnPart.Height:
                            source = new Point(0, x);
                            break;
                        default:
                            source = new Point(x, x);
                            break;
                    }
                }
                // Example: value 10 with part X gives (10, 0); RelXOffset 0.5 makes (5, 0); a
                // transform translating by (100, 20) gives (105, 20); XOffset 3 gives (108, 20),
                // and 108 is returned. Without a target visual or a source element, no transform
                // is applied.
                var thiz = SiCVisualTreeTools.GetVisualOf(_targetObject) as Visual;
                if (thiz != null)
                {
                    var otherObject = SourceElement;
                    if (otherObject != null)
                    {
                        // The source type's attribute is looked up only when the source object
                        // differs by reference from the last one; otherwise the cached choice is
                        // reused.
                        if (otherObject != _lastSourceObject)
                        {
                            _sourceAttribute = SiETranformBindingSourceVisual.Default;

                            var attribute = (SiCTranformBindingSourceVisualAttribute)Attribute.GetCustomAttribute(otherObject.GetType(), typeof(SiCTranformBindingSourceVisualAttribute));
                            if (attribute != null)
                                _sourceAttribute = attribute.TranformBindingSourceVisual;
                            _lastSourceObject = otherObject;
                        }
                        switch (_sourceAttribute)
                        {
                            // RootVisual mode transforms from the top of the target's visual tree
                            // down to the target, whatever visual the source object is.
                            case SiETranformBindingSourceVisual.RootVisual:
                                {
                                    var top = SiCVisualTreeTools.GetRootVisual(thiz);
                                    if (top != null) tranformation = top.TransformToDescendant(thiz);
                                    break;
                                }
                            default:
                                // The common-ancestor check keeps TransformToVisual from being
                                // called on visuals in separate trees, which would throw; in that
                                // case no transform is applied.
                                var other = SiCVisualTreeTools.GetVisualOf(otherObject) as Visual;
                                if (other != null && other.FindCommonVisualAncestor(thiz) != null)
                                    tranformation = other.TransformToVisual(thiz);
                                break;
                        }
                    }
                }
                // Offset Rel
                source.X *= _binding.RelXOffset;
                source.Y *= _binding.RelYOffset;
                // Transform to Visual
                if (tranformation != null)
                    source = tranformation.Transform(source);
                // Offset Abs
                source.X += _binding.XOffset;
                source.Y += _binding.YOffset;

                // Bounding
                Rect bounds = SiCWpfTools.GetContentBounds(thiz);
                // Clamping uses the bounds' width and height, so the range starts at 0. Example:
                // width 200 with margin Left 10 and Right 20 turns X 5 into 10 and X 190 into
                // max(200 - 20, 0) = 180. Right is checked only when Left is unset or not
                // violated.
                if (!bounds.IsEmpty)
                {
                    var m = _binding.BoundingMargin;
                    double max;

                    if (!IsNaN(m.Left) && source.X < m.Left)
                        source.X = m.Left;
                    else if (!IsNaN(m.Right))
                    {
                        max = Math.Max(bounds.Right - bounds.Left - m.Right, 0);
                        if (source.X > max)
                            source.X = max;
                    }

                    if (!IsNaN(m.Top) && source.Y < m.Top)
                        source.Y = m.Top;
                    else if (!IsNaN(m.Bottom))
                    {
                        max = Math.Max(bounds.Bottom - bounds.Top - m.Bottom, 0);
                        if (source.Y > max)
                            source.Y = max;
                    }
                }

                // When the extension's own Converter is set, it gets the single coordinate as a
                // double or the whole Point and produces the result directly; width and height
                // results are still floored at zero.
                if (_binding.Converter != null)
                {
                    switch (ReturnPart)
                    {
                        case SiEPointReturnPart.X:
                            return _binding.Converter.Convert(source.X, targetType, parameter, culture);
                        case SiEPointReturnPart.Width:
                            var dWidth = _binding.Converter.Convert(source.X, targetType, parameter, culture);
                            return CheckForNegativeValue(dWidth);
                        case SiEPointReturnPart.Y:
                            return _binding.Converter.Convert(source.Y, targetType, parameter, culture);
                        case SiEPointReturnPart.Height:
                            var dHeight = _binding.Converter.Convert(source.Y, targetType, parameter, culture);
                            return CheckForNegativeValue(dHeight);
                        default:
                            return _binding.Converter.Convert(source, targetType, parameter, culture);
                    }
                }
                // Without a Converter, the value is adapted to the target type; width and height
                // are floored at zero after that conversion.
                switch (ReturnPart)
                {
                    case SiEPointReturnPart.X:
                        return ConvertReturnValue(source.X, targetType, culture);
                    case SiEPointReturnPart.Width:
                        var dWidth = ConvertReturnValue(source.X, targetType, culture);
                        return CheckForNegativeValue(dWidth);
                    case SiEPointReturnPart.Y:
                        return ConvertReturnValue(source.Y, targetType, culture);
                    case SiEPointReturnPart.Height:
                        var dHeight = ConvertReturnValue(source.Y, targetType, culture);
                        return CheckForNegativeValue(dHeight);
                    default:
                        return ConvertReturnValue(source, targetType, culture);
                }
            }
            /// <summary>
            /// Always throws NotImplementedException, so no value can be written back through this
            /// binding.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
            /// <summary>
            /// A negative double becomes 0.0 and a negative absolute GridLength becomes a
            /// zero-pixel GridLength; any other value is returned as it is.
            /// </summary>
            object CheckForNegativeValue(object value)
            {
                var result = value;
                if (value is double && (double)value < 0.0)
                {
                    result = 0.0;
                }
                else if (value is GridLength)
                {
                    var val = (GridLength)value;
                    if (val.Value < 0.0 && val.IsAbsolute)
                        result = new GridLength(0, GridUnitType.Pixel);
                }
                return result;
            }

            /// <summary>
            /// Converts a double or Point to the target type. For example, a double 40 for a
            /// GridLength property such as a column width becomes a 40-pixel GridLength through the
            /// GridLength converter, which CheckForNegativeValue can then floor.
            /// </summary>
            [SuppressMessage("Potential Code Quality Issues", "RECS0016:Function with 'void' return type is called in the context of an expression", Justification = "MyCode")]
            object ConvertReturnValue(object value, Type targetType, CultureInfo culture)
            {
                // A missing target type, or a value already of that type, needs no conversion.
                if (targetType == null)
                    return value;
                if (targetType.IsInstanceOfType(value))
                    return value;

                // The converter is chosen once, on the first call that needs conversion, from that
                // call's target type and value type, and is reused for all later calls.
                if (!_hasTypeConverterInit)
                {
                    // For the target property's own type, a converter declared on the property
                    // descriptor, found by case-sensitive name, takes precedence over the type's
                    // default converter.
                    if (targetType == _targetProperty.PropertyType)
                    {
                        var p = TypeDescriptor.GetProperties(_targetObject).Find(_targetProperty.Name, false);
                        if (p != null)
                            _typeConverter = p.Converter;
                    }

                    if (_typeConverter == null)
                        _typeConverter = TypeDescriptor.GetConverter(targetType);

                    // A converter that cannot take the value's type is dropped, and the value is
                    // then returned unconverted.
                    if (_typeConverter != null && !_typeConverter.CanConvertFrom(TypeDescriptorContext, value.GetType()))
                        _typeConverter = null;

                    _hasTypeConverterInit = true;
                }

                if (_typeConverter != null)
                    value = _typeConverter.ConvertFrom(TypeDescriptorContext, culture, value);

                return value;
            }

            #endregion

            /// <summary>
            /// Infinities count as NaN here, so a margin side of NaN or infinity is treated as
            /// unset.
            /// </summary>
            private bool IsNaN(double value)
            {
                return double.IsNaN(value) || double.IsInfinity(value);
            }

            #region Fields

            readonly DependencyObject _targetObject;
            readonly DependencyProperty _targetProperty;
            private readonly IServiceProvider _serviceProvider;
            private readonly SiCPointTransformBinding _binding;

            /// <summary>
            /// Set by BindProperty right after ProvideValue; until then it is null, which makes
            /// refreshes no-ops.
            /// </summary>
            internal BindingExpression _bindingExpression;

            /// <summary>
            /// Slot property this converter occupies on the target, set once in
            /// CreateSourceBinding.
            /// </summary>
            DependencyProperty _sourceProperty;
            private SiEPointReturnPart _returnPart;
            /// <summary>
            /// Together with _sourceAttribute, caches the last source object and the transform
            /// source mode read from its type's attribute.
            /// </summary>
            private object _lastSourceObject;
            private SiETranformBindingSourceVisual _sourceAttribute;
            /// <summary>
            /// Cached type converter; _hasTypeConverterInit records that the choice has been made,
            /// since null is also a valid outcome.
            /// </summary>
            private TypeConverter _typeConverter;
            private bool _hasTypeConverterInit;

            /// <summary>
            /// Static, so the slot property list is shared by all converters.
            /// </summary>
            static DependencyProperty[] _sourceProperties;

            #endregion
        }

        #endregion

    }
}
