/*
 * Copies every element of Items, once, into a list that already exists on a target object. The
 * target is TargetObject or, if that is null, the attached object. The list is found by the name
 * in TargetProperty, first as a dependency property and then as a CLR property through reflection.
 * Attaching or any property change retries until one copy succeeds; after that, further changes
 * are ignored.
 */
using System.Collections;
using System.Windows;
using System.Windows.Interactivity;
using System.Reflection;

namespace FenraNo.Behaviors
{
    public class SiCListCopyBehavior : Behavior<DependencyObject>
    {
        #region TargetObject
        /// <summary>
        /// Optional; when null, the object the behavior is attached to receives the items.
        /// </summary>
        public DependencyObject TargetObject
        {
            get { return (DependencyObject)GetValue(TargetObjectProperty); }
            set { SetValue(TargetObjectProperty, value); }
        }

        public static readonly DependencyProperty TargetObjectProperty =
            DependencyProperty.Register("TargetObject", typeof(DependencyObject),
            typeof(SiCListCopyBehavior), new FrameworkPropertyMetadata(null,
                new PropertyChangedCallback(PropertyChanged)));
        #endregion

        #region TargetProperty
        /// <summary>
        /// Names a property whose current value must already be an IList; the property itself is
        /// never set, only appended to.
        /// </summary>
        public string TargetProperty
        {
            get { return (string)GetValue(TargetPropertyProperty); }
            set { SetValue(TargetPropertyProperty, value); }
        }

        public static readonly DependencyProperty TargetPropertyProperty =
            DependencyProperty.Register("TargetProperty", typeof(string),
            typeof(SiCListCopyBehavior), new FrameworkPropertyMetadata(null,
                new PropertyChangedCallback(PropertyChanged)));
        #endregion

        #region Items
        public IEnumerable Items
        {
            get { return (IEnumerable)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items", typeof(IEnumerable), typeof(SiCListCopyBehavior),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(PropertyChanged)));
        #endregion

        /// <summary>
        /// Shared by all three properties, so they can be set in any order: each change retries,
        /// and the copy happens once all values are present.
        /// </summary>
        private static void PropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            SiCListCopyBehavior behavior = sender as SiCListCopyBehavior;
            if (behavior != null)
            {
                behavior.UpdateList();
            }
        }

        /// <summary>
        /// Before attaching, AssociatedObject is null, so earlier attempts with no TargetObject
        /// return early; attaching gives them another try.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            UpdateList();
        }

        /// <summary>
        /// Set only after the items were added, so failed attempts leave it false and the copy can
        /// still happen later.
        /// </summary>
        private bool isListCopied = false;
        private void UpdateList()
        {
            if (isListCopied)
            {
                return;
            }

            // Check TargetObject
            DependencyObject target = this.TargetObject;
            if (target == null)
            {
                target = AssociatedObject;
            }
            if (target == null)
            {
                return;
            }

            // Check TargetProperty
            string targetProperty = this.TargetProperty;
            if (targetProperty == null)
            {
                return;
            }

            // Check Items
            IEnumerable items = this.Items;
            if (items == null)
            {
                return;
            }

            // Get target property
            IList targetList = null;
            // The dependency property lookup comes first; reflection is used only when it gives
            // null.
            DependencyProperty nativeProperty = SiCWpfTools.GetProperty(target, targetProperty);
            if (nativeProperty != null)
            {
                targetList = target.GetValue(nativeProperty) as IList;
                if (targetList == null)
                {
                    return;
                }
            }
            // If not native DepenedencyProperty : use reflection
            else
            {
                PropertyInfo prop = target.GetType().GetProperty(targetProperty);
                if (prop == null)
                {
                    return;
                }
                targetList = prop.GetValue(target, null) as IList;
                if (targetList == null)
                {
                    return;
                }
            }

            // Add items
            foreach (object item in items)
            {
                // Items are appended after whatever the list already holds. No duplicate check is
                // made, and later changes to Items are not mirrored.
                targetList.Add(item);
            }

            isListCopied = true;
        }
    }
}
