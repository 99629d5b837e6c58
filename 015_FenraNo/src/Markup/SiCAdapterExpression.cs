/*
 * Holds the target object and dependency property that a markup expression acts on; both are set
 * once by the protected constructor and only derived expressions can read them.
 */
using System.Windows;

namespace FenraNo.Markup
{
    /// <summary>
    /// Base expression for MarkupExtension classes
    /// </summary>
    public class SiCAdapterExpression<TObject>
    {
        protected TObject TargetObject { get; private set; }
        protected DependencyProperty TargetProperty { get; private set; }

        protected SiCAdapterExpression(TObject targetObject, DependencyProperty targetProperty)
        {
            this.TargetObject = targetObject;
            this.TargetProperty = targetProperty;
        }
    }
}
