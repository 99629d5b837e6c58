/*
 * Mirrors the pen events of whichever element is assigned to TargetElement. When that property
 * changes, the handlers are detached from the previous element and attached to the new one, so
 * only one element is watched at a time. Each handler re-raises its event through this control's
 * own events with the original sender and arguments, so listeners can subscribe here instead of on
 * the element. Pen movement also rebuilds a text dump of the points and their property ranges into
 * StylusData; the other events leave it untouched.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace FenraNo.CustomControls
{
    public class SiCStylusControl : System.Windows.Controls.Control
    {
        public event EventHandler StylusMove;
        public event EventHandler StylusInAirMove;
        public event EventHandler StylusButtonDown;
        public event EventHandler StylusButtonUp;
        public event EventHandler StylusDown;
        public event EventHandler StylusUp;
        public event EventHandler StylusSystemGesture;
        public event EventHandler StylusOutOfRange;
        public event EventHandler StylusInRange;
        public event EventHandler StylusEnter;
        public event EventHandler StylusLeave;
        /// <summary>
        /// Holds the watched element, and the default null means nothing is subscribed. The
        /// rewiring happens in OnPropertyChanged rather than in the CLR setter, so bindings and
        /// styles that set the value directly still move the handlers.
        /// </summary>
        public static readonly DependencyProperty TargetElementProperty =
            DependencyProperty.Register("TargetElement", typeof(FrameworkElement), typeof(SiCStylusControl), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Holds the last text built by the move handler; it starts empty and is overwritten, not
        /// appended, on every move.
        /// </summary>
        public static readonly DependencyProperty StylusDataProperty =
            DependencyProperty.Register("StylusData", typeof(string), typeof(SiCStylusControl), new FrameworkPropertyMetadata(string.Empty));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Das zu überwachende Element")]
        public FrameworkElement TargetElement
        {
            get { return (FrameworkElement)GetValue(TargetElementProperty); }
            set { SetValue(TargetElementProperty, value); }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Infos über das aktuelle StylusEvent")]
        public string StylusData
        {
            get { return (string)GetValue(StylusDataProperty); }
            set { SetValue(StylusDataProperty, value); }
        }

        /// <summary>
        /// Returns the name of the public field on StylusPointProperties whose property has the
        /// same Guid as the argument; for example, a property carrying the X Guid yields "X".
        /// Because matching is by Id, a StylusPointPropertyInfo resolves to the same name as its
        /// base property. If no field matches, the fixed text "Not found" is returned.
        /// </summary>
        public static string GetStylusPointPropertyName(StylusPointProperty currentProperty)
        {
            Guid guid = currentProperty.Id;

            FieldInfo[] fieldInfos = typeof(StylusPointProperties).GetFields();
            foreach (FieldInfo fi in fieldInfos)
            {
                StylusPointProperty p = (StylusPointProperty)fi.GetValue(currentProperty);
                if (p.Id == guid)
                    return fi.Name;
            }

            return "Not found";
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == TargetElementProperty)
            {
                // The old value is taken from the event args because TargetElement already returns
                // the new element here. Both sides are null-checked, so setting the property to
                // null only detaches.
                FrameworkElement old = e.OldValue as FrameworkElement;

                if (old != null)
                {
                    old.StylusMove -= TargetElement_StylusMove;
                    old.StylusInAirMove -= TargetElement_StylusInAirMove;
                    old.StylusButtonDown -= TargetElement_StylusButtonDown;
                    old.StylusButtonUp -= TargetElement_StylusButtonUp;
                    old.StylusDown -= TargetElement_StylusDown;
                    old.StylusUp -= TargetElement_StylusUp;
                    old.StylusSystemGesture -= TargetElement_SylusSystemGesture;
                    old.StylusOutOfRange -= TargetElement_StylusOutOfRange;
                    old.StylusInRange -= TargetElement_StylusInRange;
                    old.StylusEnter -= TargetElement_StylusEnter;
                    old.StylusLeave -= TargetElement_StylusLeave;
                }

                // These are the same eleven handlers removed above. An event added here needs its
                // removal there too, or a replaced element would keep raising it.
                if (TargetElement != null)
                {
                    TargetElement.StylusMove += TargetElement_StylusMove;
                    TargetElement.StylusInAirMove += TargetElement_StylusInAirMove;
                    TargetElement.StylusButtonDown += TargetElement_StylusButtonDown;
                    TargetElement.StylusButtonUp += TargetElement_StylusButtonUp;
                    TargetElement.StylusDown += TargetElement_StylusDown;
                    TargetElement.StylusUp += TargetElement_StylusUp;
                    TargetElement.StylusSystemGesture += TargetElement_SylusSystemGesture;
                    TargetElement.StylusOutOfRange += TargetElement_StylusOutOfRange;
                    TargetElement.StylusInRange += TargetElement_StylusInRange;
                    TargetElement.StylusEnter += TargetElement_StylusEnter;
                    TargetElement.StylusLeave += TargetElement_StylusLeave;
                }
            }
        }

        public override string ToString()
        {
            return "SiCStylusControl @ " + TargetElement;
        }

        private void TargetElement_StylusMove(object sender, StylusEventArgs e)
        {
            // Points are read relative to TargetElement, so X and Y are in its coordinates. After
            // the device name, each point adds a tab-led line such as "(X=10, Y=20),
            // PressureFactor=0.5;". Then each point property adds a line with its resolved name,
            // minimum, maximum and button flag.
            StylusPointCollection stylusPoints = e.GetStylusPoints(TargetElement);
            string data = e.StylusDevice.Name + ": ";

            foreach (StylusPoint point in stylusPoints)
                data += "\t(X=" + point.X + ", Y=" + point.Y + "), PressureFactor=" + point.PressureFactor + ";\n";

            foreach (StylusPointPropertyInfo info in stylusPoints.Description.GetStylusPointProperties())
                data += "name=" + GetStylusPointPropertyName(info) + ", min=" + info.Minimum + ", max=" + info.Maximum + ", IsButton=" + info.IsButton + "\n";

            // StylusData is set before the event is re-raised, so StylusMove subscribers already
            // see the new dump.
            StylusData = data;

            if (StylusMove != null)
                StylusMove(sender, e);
        }

        /// <summary>
        /// The remaining handlers only forward, and the null check skips raising when no one has
        /// subscribed.
        /// </summary>
        private void TargetElement_StylusInAirMove(object sender, StylusEventArgs e)
        {
            if (StylusInAirMove != null)
                StylusInAirMove(sender, e);
        }

        private void TargetElement_StylusButtonDown(object sender, StylusButtonEventArgs e)
        {
            if (StylusButtonDown != null)
                StylusButtonDown(sender, e);
        }

        private void TargetElement_StylusButtonUp(object sender, StylusButtonEventArgs e)
        {
            if (StylusButtonUp != null)
                StylusButtonUp(sender, e);
        }

        private void TargetElement_StylusDown(object sender, StylusDownEventArgs e)
        {
            if (StylusDown != null)
                StylusDown(sender, e);
        }

        private void TargetElement_StylusUp(object sender, StylusEventArgs e)
        {
            if (StylusUp != null)
                StylusUp(sender, e);
        }

        private void TargetElement_SylusSystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            if (StylusSystemGesture != null)
                StylusSystemGesture(sender, e);
        }

        private void TargetElement_StylusOutOfRange(object sender, StylusEventArgs e)
        {
            if (StylusOutOfRange != null)
                StylusOutOfRange(sender, e);
        }

        private void TargetElement_StylusInRange(object sender, StylusEventArgs e)
        {
            if (StylusInRange != null)
                StylusInRange(sender, e);
        }

        private void TargetElement_StylusEnter(object sender, StylusEventArgs e)
        {
            if (StylusEnter != null)
                StylusEnter(sender, e);
        }

        private void TargetElement_StylusLeave(object sender, StylusEventArgs e)
        {
            if (StylusLeave != null)
                StylusLeave(sender, e);
        }
    }
}
