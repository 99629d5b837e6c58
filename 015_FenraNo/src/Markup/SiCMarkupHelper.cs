using System;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    /// <summary>
    /// Helpers for markup extensions.
    /// </summary>
    public static class SiCMarkupHelper
    {
        /// <summary>
        /// The target of the extension; null inside a template, where the extension is evaluated for each instance later.
        /// </summary>
        public static IProvideValueTarget GetProvideValueTarget(IServiceProvider serviceProvider, MarkupExtension extension, bool throwIfMissing)
        {
            var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (target == null)
            {
                if (throwIfMissing)
                    throw new InvalidOperationException(extension.GetType().FullName + ": the service provider gives no IProvideValueTarget");
                return null;
            }
            if (target.TargetObject != null && target.TargetObject.GetType().FullName == "System.Windows.SharedDp")
                return null;
            return target;
        }
    }
}
