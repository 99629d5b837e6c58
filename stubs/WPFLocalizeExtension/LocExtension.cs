// Stand-in for WPFLocalizeExtension (not served): binds a dependency property to a localized value and
// sets it again whenever LocalizeDictionary's culture changes.
using System;
using System.Windows;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Extensions
{
    /// <summary>
    /// A localized value given by "assembly:dictionary:key".
    /// </summary>
    public class LocExtension
    {
        private readonly string _key;

        public LocExtension(string key)
        {
            _key = key;
        }

        /// <summary>
        /// Sets the localized value on the property now and after each culture change; false when the key has no value.
        /// </summary>
        public bool SetBinding(DependencyObject targetObject, DependencyProperty targetProperty)
        {
            var parts = _key.Split(':');
            if (parts.Length != 3)
                return false;
            var target = new WeakReference(targetObject);
            EventHandler update = null;
            update = (sender, e) =>
            {
                var obj = target.Target as DependencyObject;
                if (obj == null)
                {
                    LocalizeDictionary.Instance.CultureChanged -= update;
                    return;
                }
                obj.SetValue(targetProperty, LocalizeDictionary.Instance.GetLocalizedObject(parts[0], parts[1], parts[2], LocalizeDictionary.Instance.Culture));
            };
            if (LocalizeDictionary.Instance.GetLocalizedObject(parts[0], parts[1], parts[2], LocalizeDictionary.Instance.Culture) == null)
                return false;
            update(this, EventArgs.Empty);
            LocalizeDictionary.Instance.CultureChanged += update;
            return true;
        }
    }
}
