using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenraNo
{
    public class SiCContentProxyControl : ContentControl
    {
        public static readonly DependencyProperty ContentBackgroundProperty =
            DependencyProperty.Register("ContentBackground", typeof(Brush), typeof(SiCContentProxyControl), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(ContentBackgroundPropertyChanged)));

        public Brush ContentBackground
        {
            get { return (Brush)GetValue(ContentBackgroundProperty); }
            set { SetValue(ContentBackgroundProperty, value); }
        }

        private static void ContentBackgroundPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var currentContentProxyControl = sender as SiCContentProxyControl;
            if (currentContentProxyControl != null)
            {
                currentContentProxyControl.SetContentProperty(BackgroundProperty, args.NewValue);
            }
        }

        public static readonly DependencyProperty ContentOpacityProperty =
            DependencyProperty.Register("ContentOpacity",
                typeof(double),
                typeof(SiCContentProxyControl),
                new FrameworkPropertyMetadata(0d, new PropertyChangedCallback(ContentOpacityPropertyChanged)));

        [System.ComponentModel.Category("Content Properties")]
        [System.ComponentModel.Description("Steuert das Opacity - Property vom selektierten Content - Element")]
        public double ContentOpacity
        {
            get { return (double)GetValue(ContentOpacityProperty); }
            set { SetValue(ContentOpacityProperty, value); }
        }

        private static void ContentOpacityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var currentContentProxyControl = sender as SiCContentProxyControl;
            if (currentContentProxyControl != null)
            {
                currentContentProxyControl.SetContentProperty(OpacityProperty, args.NewValue);
            }
        }

        public static readonly DependencyProperty ContentRenderTransformProperty =
            DependencyProperty.Register("ContentRenderTransform",
                typeof(Transform),
                typeof(SiCContentProxyControl),
                new FrameworkPropertyMetadata(Transform.Identity, new PropertyChangedCallback(ContentRenderTransformPropertyChanged)));

        [System.ComponentModel.Category("Content Properties")]
        [System.ComponentModel.Description("Steuert das RenderTransform - Property vom selektierten Content - Element")]
        public Transform ContentRenderTransform
        {
            get { return (Transform)GetValue(ContentRenderTransformProperty); }
            set { SetValue(ContentRenderTransformProperty, value); }
        }

        private static void ContentRenderTransformPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var currentContentProxyControl = sender as SiCContentProxyControl;
            if (currentContentProxyControl != null)
            {
                currentContentProxyControl.SetContentProperty(UIElement.RenderTransformProperty, (Transform)args.NewValue);
            }
        }

        /// <summary>
        /// Setzt den Wert einer Eigenschaft am <i>UIElement</i> im Content.
        /// </summary>
        /// <param name="property">Die Eigenschaft die gesetzt werden soll.</param>
        /// <param name="value">Der Wert der gesetzt werden soll.</param>
        protected void SetContentProperty(DependencyProperty property, object value)
        {
            ObjectInfo info = GetObjectInfo(property);
            if (info != null)
            {
                info.Value = value;
            }
        }

        /// <summary>
        /// Liefert zu der <paramref name="property"/> ein <see cref="ObjectInfo"/>-Objekt.
        /// </summary>
        /// <seealso cref="ContentUIElementNeeded"/>
        /// <param name="property"></param>
        /// <returns></returns>
        protected ObjectInfo GetObjectInfo(DependencyProperty property)
        {
            var e = new ContentUIElementNeededEventArgs(property.Name);
            e.UIElement = Content as UIElement;
            OnContentUIElementNeeded(e);
            var element = e.UIElement;

            if (element == null)
            {
                return null;
            }

            DependencyProperty targetProperty = e.Property;
            ObjectInfo info;
            if (infoStore.TryGetValue(property.Name, out info))
            {
                if (info.Element == element)
                {
                    return info;
                }
                // Wir müssen aufpassen, dass wir nicht 2 ObjectInfo-Objekte für das selbe
                // Content-Objekt erstellen -> Wert zurücksetzen
                info.ResetValue(true);
            }

            if (targetProperty == null)
            {
                targetProperty = SiCWpfTools.GetProperty(element, property.Name);
            }
            if (targetProperty == null)
            {
                return null;
            }

            if (info == null)
            {
                info = CreateInfoObject(targetProperty);
                infoStore.Add(property.Name, info);
            }
            info.Init(targetProperty, element);
            return info;
        }

        private ObjectInfo CreateInfoObject(DependencyProperty property)
        {
            if (property == UIElement.RenderTransformProperty || property == FrameworkElement.LayoutTransformProperty)
            {
                return new TransformInfo();
            }
            return new ObjectInfo();
        }

        protected virtual void OnContentUIElementNeeded(ContentUIElementNeededEventArgs e)
        {
            var handler = ContentUIElementNeeded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<ContentUIElementNeededEventArgs> ContentUIElementNeeded;

        private Dictionary<string, ObjectInfo> infoStore = new Dictionary<string, ObjectInfo>();

        protected class ObjectInfo
        {
            private object value;

            public DependencyObject Element
            {
                get;
                set;
            }

            public DependencyProperty Property
            {
                get;
                private set;
            }

            protected object OriginalValue
            {
                get;
                private set;
            }

            public object Value
            {
                get { return value; }
                set
                {
                    if (object.Equals(this.value, value))
                    {
                        return;
                    }
                    object oldValue = this.Value;
                    this.value = value;
                    UpdateValue(oldValue, value);
                }
            }

            protected virtual void UpdateValue(object oldValue, object newValue)
            {
                Element.SetValue(Property, newValue);
            }

            public virtual void ResetValue(bool deleteOrginal)
            {
                Element.SetValue(Property, OriginalValue);
                if (deleteOrginal)
                {
                    OriginalValue = null;
                }
            }

            public void Init(DependencyProperty property, DependencyObject element)
            {
                Element = element;
                if (Property == null)
                {
                    value = property.DefaultMetadata.DefaultValue;
                }
                Property = property;
                SaveOriginalValue(element.GetValue(property));
                UpdateValue(value, value);
            }

            protected virtual void SaveOriginalValue(object value)
            {
                OriginalValue = value;
            }
        }

        private class TransformInfo : ObjectInfo
        {
            private bool hasChangedHandler;

            protected override void UpdateValue(object oldValue, object newValue)
            {
                Transform transform;
                if (oldValue != newValue)
                {
                    transform = oldValue as Transform;
                    if (hasChangedHandler && transform != null && !transform.IsFrozen)
                    {
                        transform.Changed -= this.Transform_Changed;
                    }
                    hasChangedHandler = false;

                    transform = newValue as Transform;
                    if (transform != null && !transform.IsFrozen)
                    {
                        transform.Changed += this.Transform_Changed;
                        hasChangedHandler = true;
                    }
                }

                transform = newValue as Transform;
                if (transform == null)
                {
                    base.UpdateValue(oldValue, this.OriginalValue);
                    return;
                }
                var organalTransform = this.OriginalValue as Transform;
                if (organalTransform == null)
                {
                    base.UpdateValue(oldValue, newValue);
                    return;
                }
                var group = new TransformGroup();
                group.Children.Add(organalTransform);
                group.Children.Add(transform);
                base.UpdateValue(oldValue, group);
            }

            private void Transform_Changed(object sender, EventArgs e)
            {
                this.UpdateValue(sender, sender);
            }

            public override void ResetValue(bool deleteOrginal)
            {
                if (deleteOrginal && hasChangedHandler)
                {
                    var transform = this.Value as Transform;
                    if (transform != null)
                    {
                        transform.Changed -= this.Transform_Changed;
                    }
                    hasChangedHandler = false;
                }
                base.ResetValue(deleteOrginal);
            }
        }
    }

    /// <summary>
    /// Steuert das Binden von Properties eines <see cref="SiCContentProxyControl"/>-Objektes an das <see cref="UIElement"/>
    /// im Content. Dient als Basis für <see cref="SiCContentProxyControl"/>.
    /// </summary>
    public class ContentUIElementNeededEventArgs : EventArgs
    {
        public ContentUIElementNeededEventArgs(string propertyName)
        {
            this.PropertyName = propertyName;
        }

        public ContentUIElementNeededEventArgs(DependencyProperty property)
        {
            this.Property = property;
            this.PropertyName = property.Name;
        }

        public string PropertyName
        {
            get;
            private set;
        }

        /// <summary>
        /// Liefert die <see cref="UIElement"/> falls bereits beim Erzeugen von <see cref="ContentUIElementNeededEventArgs "/>
        /// bekannt. Muss am <i>Sender</i> der Property <see cref="ContentControl.ContentUIElementNeededEventArgs.UIElement"/> gesetzt
        /// werden, falls die <see cref="UIElement"/> von PropertyChanged geändert wird. Benötigt man erst im Event-Handler den Wert, so wird
        /// nach wie vor empfohlen <see cref="OnContentUIElementNeeded"/> zu überschreiben.
        /// </summary>
        /// <value>Kann auch <c>null</c> sein.</value>
        public UIElement UIElement
        {
            get;
            set;
        }

        /// <summary>
        /// Liefert die <see cref="DependencyProperty"/> an der <see cref="UIElement"/> falls bereits beim Erzeugen von <see cref="ContentUIElementNeededEventArgs "/>
        /// bekannt. Muss am <i>Sender</i> der Property <see cref="ContentControl.ContentUIElementNeededEventArgs.Property"/> gesetzt
        /// werden, falls die <see cref="DependencyProperty"/> von PropertyChanged geändert wird. Benötigt man erst im Event-Handler den Wert, so wird
        /// nach wie vor empfohlen <see cref="OnContentUIElementNeeded"/> zu überschreiben.
        /// </summary>
        /// <value>Kann auch <c>null</c> sein.</value>
        public DependencyProperty Property
        {
            get;
            set;
        }
    }

    public class SiCDependencyDebugHelper : DependencyObject
    {
        #region Debug

        public static readonly DependencyProperty DependencyDebugHelperProperty =
            DependencyProperty.RegisterAttached("DependencyDebugHelper", typeof(SiCDependencyDebugHelper), typeof(SiCDependencyDebugHelper), new FrameworkPropertyMetadata(null, DependencyDebugHelperPropertyChanged));

        private DependencyObject watchedObject;

        /// <summary>
        /// Hilfsmethode um von xaml aus ein SiCDependencyDebugHelper-Objekt einem UIElement anzuhängen.
        /// </summary>
        /// <param name="obj">Das UIElement</param>
        /// <returns>Das  SiCDependencyDebugHelper-Objekt von <paramref name="obj"/> oder null, falls keines angehängt ist.</returns>
        public static SiCDependencyDebugHelper GetDependencyDebugHelper(DependencyObject obj)
        {
            return (SiCDependencyDebugHelper)obj.GetValue(DependencyDebugHelperProperty);
        }

        /// <summary>
        /// Hilfsmethode um von xaml aus ein SiCDependencyDebugHelper-Objekt einem UIElement anzuhängen.
        /// </summary>
        /// <param name="obj">Das UIElement</param>
        /// <param name="value">Das  SiCDependencyDebugHelper-Objekt von <paramref name="obj"/></param>
        public static void SetDependencyDebugHelper(DependencyObject obj, SiCDependencyDebugHelper value)
        {
            obj.SetValue(DependencyDebugHelperProperty, value);
        }

        private static void DependencyDebugHelperPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var element = sender;
            var oldHelper = args.OldValue as SiCDependencyDebugHelper;
            if (oldHelper != null && oldHelper.watchedObject == element)
            {
                oldHelper.OnUIElementChanged(null);
            }

            var newHelper = args.NewValue as SiCDependencyDebugHelper;
            if (newHelper != null)
            {
                newHelper.OnUIElementChanged(element);
            }
        }

        /// <summary>
        /// Helper zur Debugging-Ausgabe für DependencyObject-Objekte.
        /// </summary>
        public SiCDependencyDebugHelper()
        {
        }

        /// <summary>
        /// Helper zur Debugging-Ausgabe für DependencyObject-Objekte.
        /// </summary>
        /// <param name="obj">Das DependencyObject-Objekt.</param>
        /// <param name="propertyName">Die DependencyProperty an <paramref name="obj"/> auf die man lauschen möchte.</param>
        /// <param name="value">Ein Wert der als Ausgangswert verwendet wird.</param>
        public SiCDependencyDebugHelper(DependencyObject obj, string propertyName, object value)
        {
            this.watchedObject = obj;
            this.Value = value;
            PropertyName = propertyName;
        }

        /// <summary>
        /// Helper zur Debugging-Ausgabe für DependencyObject-Objekte.
        /// </summary>
        /// <param name="obj">Das DependencyObject-Objekt.</param>
        /// <param name="property">Die DependencyProperty an <paramref name="obj"/> auf die man lauschen möchte.</param>
        /// <param name="value">Ein Wert der als Ausgangswert verwendet wird.</param>
        public SiCDependencyDebugHelper(DependencyObject obj, DependencyProperty property, object value)
        {
            this.watchedObject = obj;
            this.Value = value;
            AttachDescriptor(property);
        }

        private void OnUIElementChanged(DependencyObject newWatchedObject)
        {
            if (watchedObject != null)
            {
                // Zuerst den alten Deskriptor ordentlich entfernen
                DetachDescriptor();
            }
            watchedObject = newWatchedObject; // DependencyObject zuweisen
            if (watchedObject != null)
            {
                // Neuen Deskriptor anhängen
                AttachDescriptor(null);
            }
        }

        /// <summary>
        /// Liefert oder setzt den Namen der DependencyProperty auf die gelauscht werden soll.
        /// </summary>
        /// <value>Der Name oder <c>null</c>.</value>
        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register("PropertyName", typeof(string), typeof(SiCDependencyDebugHelper), new FrameworkPropertyMetadata((string)null, new PropertyChangedCallback(PropertyNamePropertyChanged)));

        private static void PropertyNamePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var helper = sender as SiCDependencyDebugHelper;
            if (helper != null)
            {
                helper.DetachDescriptor();
                helper.AttachDescriptor(null);
            }
        }

        /// <summary>
        /// Liefert oder setzt die Ausgabe-Option.
        /// </summary>
        /// <value>None > Es wird keine Ausgabe erzeugt <br />
        /// DebugOutput > Die Debug-Konsole von VisualStudio wird verwendet<br />
        /// TraceOutput > Die Trace-Console wird verwendet. Genau wie bei <see cref="System.Diagnostics"/><br />
        /// StdOutput > Die StandardOutput wird verwendet <br />
        /// StdError > Die StandardError wird verwendet</value>
        public OutputOptions OutputOption
        {
            get { return (OutputOptions)GetValue(OutputOptionProperty); }
            set { SetValue(OutputOptionProperty, value); }
        }

        public static readonly DependencyProperty OutputOptionProperty =
            DependencyProperty.Register("OutputOption", typeof(OutputOptions), typeof(SiCDependencyDebugHelper), new FrameworkPropertyMetadata(SiCDependencyDebugHelper.OutputOptions.None, new PropertyChangedCallback(OutputOptionPropertyChanged)));

        private static void OutputOptionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is SiCDependencyDebugHelper))
            {
                return;
            }

            var helper = (SiCDependencyDebugHelper)sender;
            var value = (OutputOptions)args.NewValue;
        }

        /// <summary>
        /// Liefert oder setzt zusätzliche Debug-Optionen.
        /// </summary>
        /// <value>None > Es wird keine weitere Aktion durchgeführt <br />
        /// DumpStack > Ermittelt den StackTrace zu der aufgetretenen Änderung und hängt ihn an die Ausgabe an.<br />
        /// Break > Breakpoint setzen</value>

        public DebugOptions DebugOption
        {
            get { return (DebugOptions)GetValue(DebugOptionProperty); }
            set { SetValue(DebugOptionProperty, value); }
        }

        public static readonly DependencyProperty DebugOptionProperty =
            DependencyProperty.Register("DebugOption", typeof(DebugOptions), typeof(SiCDependencyDebugHelper), new FrameworkPropertyMetadata(SiCDependencyDebugHelper.DebugOptions.None, new PropertyChangedCallback(DebugOptionPropertyChanged)));

        private static void DebugOptionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is SiCDependencyDebugHelper))
            {
                return;
            }

            var helper = (SiCDependencyDebugHelper)sender;
            var value = (DebugOptions)args.NewValue;
        }

        /// <summary>
        /// Liefert oder setzt den Wert den die DependencyProperty annehmern soll.
        /// </summary>
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(SiCDependencyDebugHelper), new FrameworkPropertyMetadata(new PropertyChangedCallback(ValuePropertyChanged)));

        private static void ValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is SiCDependencyDebugHelper))
            {
                return;
            }

            var helper = (SiCDependencyDebugHelper)sender;
            var value = args.NewValue;
        }

        private System.ComponentModel.DependencyPropertyDescriptor descriptor;

        private void AttachDescriptor(DependencyProperty property)
        {
            if (descriptor != null)
            {
                throw new InvalidOperationException("Descriptor is attached");
            }

            if (watchedObject == null)
            {
                return;
            }

            if (property == null)
            {
                string propertyName = PropertyName;
                if (string.IsNullOrEmpty(propertyName))
                {
                    // Kein Property-Name -> wir benötigen auch kein Descriptor
                    return;
                }

                // Ersten Property mit selben Name
                property = SiCWpfTools.GetProperty(watchedObject, propertyName);

                if (property == null)
                {
                    // Da ein Eintrag in die Debugausgabe das Programm (und damit auch Windows) killt, kann man hier auch ruhig eine Exception werfen. Sorry.
                    throw new InvalidOperationException(string.Format("Cannot find Property: PropertyName = '{0}', WatchedObject = '{1}'", propertyName, watchedObject));
                }
            }

            descriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(property, watchedObject.GetType());
            descriptor.AddValueChanged(watchedObject, OnValueChanged);
        }

        private void DetachDescriptor()
        {
            if (descriptor != null)
            {
                descriptor.RemoveValueChanged(watchedObject, OnValueChanged);
                descriptor = null;
            }
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            var value = this.Value;
            // Wir schreiben nur in die Debug-Ausgabe wenn entweder kein Value gesetzt wurde oder der letzte Wert noch immer gilt.
            if (DependencyPropertyHelper.GetValueSource(this, ValueProperty).BaseValueSource == BaseValueSource.Default || CurrentEquals((DependencyObject)sender, value))
            {
                var debugOption = this.DebugOption;
                var outputOption = this.OutputOption;

                switch (outputOption)
                {
                    case OutputOptions.TraceOutput:
                        System.Diagnostics.Trace.WriteLine(this.GetDebugText(value, debugOption));
                        break;
                    case OutputOptions.StdOutput:
                        Console.WriteLine(this.GetDebugText(value, debugOption));
                        break;
                    case OutputOptions.StdError:
                        Console.Error.WriteLine(this.GetDebugText(value, debugOption));
                        break;
                    case OutputOptions.DebugOutput:
                        break;
                }

                if (DebugOption == DebugOptions.Break)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
        }

        private bool CurrentEquals(DependencyObject obj, object value)
        {
            return object.Equals(descriptor.GetValue(obj), value);
        }

        private string GetDebugText(object value, DebugOptions debugOption)
        {
            string text = string.Format("Property = '{0}', Object = '{1}', Value = '{2}', TimeStamp = '{3:HH:mm:ss,ffff}'", descriptor.Name, SiCWpfTools.GetName(watchedObject, true), value, DateTime.Now);
            if (debugOption == DebugOptions.DumpStack)
            {
                text += Environment.NewLine + Environment.StackTrace;
            }
            return text;
        }

        /// <summary>
        /// Steuert die Debug-Ausgabe.
        /// </summary>
        public enum OutputOptions
        {
            /// <summary>
            /// Es erfolgt keine Ausgabe
            /// </summary>
            None,
            /// <summary>
            /// Die Debug-Konsole von VisualStudio wird für die Ausgabe verwendet.
            /// </summary>
            DebugOutput,
            /// <summary>
            /// Die Trace-Ausgabe wird verwendet.
            /// </summary>
            TraceOutput,
            /// <summary>
            /// Ausgabe auf StandardOutput.
            /// </summary>
            StdOutput,
            /// <summary>
            /// Ausgabe auf StandardError.
            /// </summary>
            StdError
        }

        /// <summary>
        /// Steuert zusätzliche Debug-Optionen.
        /// </summary>
        public enum DebugOptions
        {
            None,
            /// <summary>
            /// Ermittelt den StackTrace zu der aufgetretenen Änderung und hängt ihn an die Ausgabe an.
            /// </summary>
            DumpStack,
            /// <summary>
            /// Breakpoint setzen.
            /// </summary>
            Break
        }

        #endregion
    }
}
