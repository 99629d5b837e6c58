/*
 * Markup extension that logs the value of the target dependency property at initialisation and on
 * each later change, then returns whatever the base extension provides. The nested expression
 * receives change callbacks from its base class and writes through SiCDebugHelper at Debug level.
 */
namespace FenraNo.Diagnostics {
  
	using System;
  using System.Windows;
  using FenraNo.Markup;

  public class SiCDebugPropertyExtension : SiCAdapterExtension<DependencyObject, object> {

    protected override object BindProperty(DependencyObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider) {
      // Created only for its constructor's effect; the instance is not kept here.
      new Expression(targetObject, targetProperty);
      return base.BindProperty(targetObject, targetProperty, serviceProvider);
    }

    private class Expression : SiCValueChangedExpression<DependencyObject, object> {
      internal Expression(DependencyObject targetObject, DependencyProperty targetProperty)
        : base(targetObject, targetProperty) {
      }
      protected override void OnValueChanged(object newValue) {
        if (SiCLogger.IsDevelopmentLoggingEnabled) {
          // The constant string source means GetTraceLevel can only match it through a level
          // registered for the string type, otherwise the global trace level applies. Null values
          // are printed as "<null>".
          SiCDebugHelper.DebugWithSource(SiC.Here, "SiCDebugPropertyExtension", "{0}.{1} = {2}", SiCWpfTools.GetName(TargetObject, true), TargetProperty.Name, newValue != null ? newValue : "<null>");
        }
      }
      protected override void OnInit() {
        OnValueChanged(CurrentValue);
      }
    }
  }
}
