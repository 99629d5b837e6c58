/*
 * Attaches a collection of SiCPushBinding items to a FrameworkElement through an attached
 * property, and each binding added to the collection gets that element through SetupTargetBinding.
 * The getter creates the collection the first time it finds none, so items can be added to it
 * without assigning a collection first.
 */
using System.Collections.Specialized;
using System.Windows;

namespace FenraNo.Bindings
{
    public class SiCPushBindingCollection : FreezableCollection<SiCPushBinding>
    {
        public FrameworkElement TargetObject { get; private set; }
        public SiCPushBindingCollection(FrameworkElement targetObject)
        {
            TargetObject = targetObject;
            ((INotifyCollectionChanged)this).CollectionChanged += CollectionChanged;
        }

        /// <summary>
        /// Only Add is acted on; other collection actions are ignored.
        /// </summary>
        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (object item in e.NewItems)
                        ((SiCPushBinding)item).SetupTargetBinding(TargetObject);
                    break;
            }
        }

    }

    public class SiCPushBindingManager
    {
        public static DependencyProperty PushBindingsProperty = DependencyProperty.RegisterAttached("PushBindingsInternal",
          typeof(SiCPushBindingCollection), typeof(SiCPushBindingManager));

        /// <summary>
        /// Creates a collection tied to obj and stores it when none is set, then reads the stored
        /// value back.
        /// </summary>
        public static SiCPushBindingCollection GetPushBindings(FrameworkElement obj)
        {
            if (obj.GetValue(PushBindingsProperty) == null)
                obj.SetValue(PushBindingsProperty, new SiCPushBindingCollection(obj));
            return (SiCPushBindingCollection)obj.GetValue(PushBindingsProperty);
        }

        public static void SetPushBindings(FrameworkElement obj, SiCPushBindingCollection value)
        {
            obj.SetValue(PushBindingsProperty, value);
        }
    }
}
