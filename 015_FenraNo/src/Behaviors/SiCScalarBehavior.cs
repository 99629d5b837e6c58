/*
 * Linearly interpolates between two endpoints, ValueAt0+SummandAt0 and ValueAt1+SummandAt1, by a
 * factor between 0 and 1. It then writes the result into the dependency property of the associated
 * element named by TargetProperty. The factor comes from an attached property, Factor0 or Factor1
 * chosen by FactorIndex, set on the associated element. Changes to that attached property are
 * routed to every scalar behavior on the element that uses it. Any endpoint or factor change goes
 * through UpdateValue into the read-only CurrentValue, whose change callback pushes the value on
 * to the target.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace FenraNo.Behaviors
{
    public class SiCScalarBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// Local copy of the factor that UpdateValue uses; it is refreshed from the attached
        /// property on attach, on a FactorIndex change and on every change of that attached
        /// property.
        /// </summary>
        private double factor;
        /// <summary>
        /// Cached result of the FactorProperty getter; it is cleared when FactorIndex changes so
        /// that the next read resolves the new slot.
        /// </summary>
        private DependencyProperty factorProperty;

        public double Factor
        {
            get { return factor; }
            set
            {
                // When attached and resolved, the value goes through the element's attached
                // property, so CoerceFactorCallback clamps it and FactorPropertyChanged feeds it
                // back. Otherwise it is stored directly, without clamping.
                if ((factorProperty != null) && (AssociatedObject != null))
                {
                    AssociatedObject.SetValue(factorProperty, value);
                }
                else
                {
                    SetFactorInternal(value);
                }
            }
        }

        private void SetFactorInternal(double value)
        {
            factor = value;
            UpdateValue();
        }

        public static readonly DependencyProperty ValueAt0Property =
            DependencyProperty.Register("ValueAt0", typeof(double), typeof(SiCScalarBehavior),
                                        new PropertyMetadata(0.0, ValuePropertyChanged));

        public double ValueAt0
        {
            get { return (double)GetValue(ValueAt0Property); }
            set { SetValue(ValueAt0Property, value); }
        }

        public static readonly DependencyProperty ValueAt1Property =
            DependencyProperty.Register("ValueAt1", typeof(double), typeof(SiCScalarBehavior),
                                        new PropertyMetadata(0.0, ValuePropertyChanged));

        public double ValueAt1
        {
            get { return (double)GetValue(ValueAt1Property); }
            set { SetValue(ValueAt1Property, value); }
        }

        public static readonly DependencyProperty SummandAt0Property =
            DependencyProperty.Register("SummandAt0", typeof(double), typeof(SiCScalarBehavior),
                                        new PropertyMetadata(0.0, ValuePropertyChanged));

        public double SummandAt0
        {
            get { return (double)GetValue(SummandAt0Property); }
            set { SetValue(SummandAt0Property, value); }
        }

        public static readonly DependencyProperty SummandAt1Property =
            DependencyProperty.Register("SummandAt1", typeof(double), typeof(SiCScalarBehavior),
                                        new PropertyMetadata(0.0, ValuePropertyChanged));

        public double SummandAt1
        {
            get { return (double)GetValue(SummandAt1Property); }
            set { SetValue(SummandAt1Property, value); }
        }

        /// <summary>
        /// The key is private, so only the private CurrentValue setter in UpdateValue can write the
        /// value, while CurrentValueProperty is exposed for bindings.
        /// </summary>
        private static readonly DependencyPropertyKey CurrentValuePropertyKey =
            DependencyProperty.RegisterReadOnly("CurrentValue", typeof(double), typeof(SiCScalarBehavior),
                                        new PropertyMetadata((double)0, CurrentValuePropertyChanged));

        public static readonly DependencyProperty CurrentValueProperty = CurrentValuePropertyKey.DependencyProperty;
        

        public double CurrentValue
        {
            get { return (double)GetValue(CurrentValuePropertyKey.DependencyProperty); }
            private set { SetValue(CurrentValuePropertyKey, value); }
        }

        private static void CurrentValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCScalarBehavior behavior = sender as SiCScalarBehavior;
            if (behavior != null)
            {
                behavior.UpdateList((double)args.NewValue);
            }
        }

        /// <summary>
        /// Does nothing until the behavior is attached and TargetProperty is set. The target
        /// property must accept a double, because SetValue checks the value type.
        /// </summary>
        private void UpdateList(double value)
        {
            if (AssociatedObject != null)
            {
                DependencyProperty targetProperty = TargetProperty;
                if (targetProperty != null)
                {
                    AssociatedObject.SetValue(targetProperty, value);
                }
            }
        }

        public static readonly DependencyProperty TargetPropertyProperty =
            DependencyProperty.Register("TargetProperty", typeof(DependencyProperty), typeof(SiCScalarBehavior),
                                        new FrameworkPropertyMetadata(null, TargetPropertyPropertyChanged));

        public DependencyProperty TargetProperty
        {
            get { return (DependencyProperty)GetValue(TargetPropertyProperty); }
            set { SetValue(TargetPropertyProperty, value); }
        }

        private static void TargetPropertyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCScalarBehavior behavior = sender as SiCScalarBehavior;
            if (behavior != null)
            {
                // A new target gets the current value at once; the previous target keeps whatever
                // it was last given.
                behavior.UpdateList(behavior.CurrentValue);
            }
        }

        private static void ValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCScalarBehavior behavior = sender as SiCScalarBehavior;
            if (behavior != null)
            {
                behavior.UpdateValue();
            }
        }

        private void UpdateValue()
        {
            double valueFrom = ValueAt0 + SummandAt0;
            double valueTo = ValueAt1 + SummandAt1;
            // Example: ValueAt0=10, SummandAt0=0, ValueAt1=20, SummandAt1=5 and factor 0.4 give
            // from=10 and to=25, so CurrentValue is 10+15*0.4=16.
            CurrentValue = valueFrom + (valueTo - valueFrom) * factor;
        }

        public DependencyProperty FactorProperty
        {
            get
            {
                if (factorProperty == null)
                {
                    int factorIndex = FactorIndex;
                    // Builds the name from the index, for example "Factor1" for FactorIndex 1,
                    // resolves it through SiCWpfTools.GetProperty and caches the result.
                    factorProperty = SiCWpfTools.GetProperty(this, "Factor" + factorIndex);
                }
                return factorProperty;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Reads the factor already set on the element so the behavior starts in sync, then
            // pushes the current value to the target.
            SetFactorInternal((double)AssociatedObject.GetValue(FactorProperty));
            UpdateList(CurrentValue);
        }

        private static DependencyProperty RegisterFactorPropertyInternal(string name)
        {
            return DependencyProperty.RegisterAttached(name, typeof(double), typeof(SiCScalarBehavior),
                                                       new PropertyMetadata(0.0, FactorPropertyChanged, CoerceFactorCallback));
        }

        private static void FactorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The attached factor changed on some element, so it is passed only to the behaviors
            // on that element whose selected factor property is the one that changed; the others
            // ignore it.
            foreach (Behavior behavior in Interaction.GetBehaviors(sender))
            {
                SiCScalarBehavior scalarBehavior = behavior as SiCScalarBehavior;
                if ((scalarBehavior != null) && (scalarBehavior.FactorProperty == args.Property))
                {
                    scalarBehavior.SetFactorInternal((double)args.NewValue);
                }
            }
        }

        /// <summary>
        /// Clamps to the range 0 to 1; for example -0.5 becomes 0 and 1.7 becomes 1.
        /// </summary>
        private static object CoerceFactorCallback(DependencyObject d, object baseValue)
        {
            double value = (double)baseValue;
            if (value < 0)
            {
                return 0.0;
            }
            else if (value > 1)
            {
                return 1.0;
            }
            else
            {
                return value;
            }
        }

        public static readonly DependencyProperty FactorIndexProperty =
            DependencyProperty.Register("FactorIndex", typeof(int), typeof(SiCScalarBehavior),
                                        new FrameworkPropertyMetadata(0, FactorIndexPropertyChanged));

        public int FactorIndex
        {
            get { return (int)GetValue(FactorIndexProperty); }
            set { SetValue(FactorIndexProperty, value); }
        }

        private static void FactorIndexPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCScalarBehavior behavior = sender as SiCScalarBehavior;
            if (behavior != null)
            {
                int factorIndex = (int)args.NewValue;
                // Clearing the cache forces FactorProperty to resolve the new index. The factor is
                // then reread from the associated element, or from the behavior itself while it is
                // not attached.
                behavior.factorProperty = null;
                behavior.SetFactorInternal((double)((DependencyObject)behavior.AssociatedObject ?? behavior).GetValue(behavior.FactorProperty));
            }
        }

        /// <summary>
        /// Two attachable factor slots, so one element can drive two groups of behaviors
        /// independently by setting Factor0 and Factor1 to different values.
        /// </summary>
        public static readonly DependencyProperty Factor0Property = RegisterFactorPropertyInternal("Factor0");

        public static double GetFactor0(DependencyObject obj)
        {
            return (double)obj.GetValue(Factor0Property);
        }

        public static void SetFactor0(DependencyObject obj, double value)
        {
            obj.SetValue(Factor0Property, value);
        }

        public static readonly DependencyProperty Factor1Property = RegisterFactorPropertyInternal("Factor1");

        public static double GetFactor1(DependencyObject obj)
        {
            return (double)obj.GetValue(Factor1Property);
        }

        public static void SetFactor1(DependencyObject obj, double value)
        {
            obj.SetValue(Factor1Property, value);
        }
    }
}
