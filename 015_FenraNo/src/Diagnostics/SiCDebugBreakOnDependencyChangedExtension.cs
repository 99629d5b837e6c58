/*
 * Provides a markup extension that breaks into the debugger when a dependency property on the
 * target element changes. The extension's BindProperty creates a SiCDebugBreakOnDependencyChanged
 * for the target object and property, then defers to the base extension for the returned value.
 * The expression class gets its change callbacks from its base class. It breaks on every change
 * when no comparison value is given, or only when the new value equals that value.
 */
namespace FenraNo.Diagnostics {
  
	using System;
  using System.Windows;
  using System.Windows.Markup;
  using FenraNo.Markup;

  public class SiCDebugBreakOnDependencyChangedExtension : SiCAdapterExtension<DependencyObject, object> {

    [ConstructorArgument("cmpValue")]
    public object CmpValue { get; set; }

    public SiCDebugBreakOnDependencyChangedExtension() {
      // UnsetValue acts as the "no comparison value" marker, which makes OnValueChanged break on
      // every change.
      this.CmpValue = DependencyProperty.UnsetValue;
    }
    
    public SiCDebugBreakOnDependencyChangedExtension(object cmpValue) {
      this.CmpValue = cmpValue;
    }

    /// <param name="targetProperty">Can be <c>null</c>.</param>
    protected override object BindProperty(DependencyObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider) {
      // The reference is discarded; the object is created only for what its constructor does.
      new SiCDebugBreakOnDependencyChanged(targetObject, targetProperty, CmpValue);
      return base.BindProperty(targetObject, targetProperty, serviceProvider);
    }
  }

  public class SiCDebugBreakOnDependencyChanged : SiCValueChangedExpression<DependencyObject, object> {

    private object cmpValue;

    /// <param name="targetProperty">Can't be <c>null</c>.</param>
    public SiCDebugBreakOnDependencyChanged(DependencyObject targetObject, DependencyProperty targetProperty, object cmpValue)
      : base(targetObject, targetProperty) {
      this.cmpValue = cmpValue;
    }

    protected override void OnValueChanged(object newValue) {
      // object.Equals also handles nulls: with cmpValue null, a change to null breaks, and with
      // cmpValue 5, only a new value equal to 5 breaks.
      if (cmpValue == DependencyProperty.UnsetValue || object.Equals(cmpValue, newValue)) {
        System.Diagnostics.Debugger.Break();
      }
    }

    /// <summary>
    /// Running the value check at initialisation means the debugger also stops if the property
    /// already holds a matching value.
    /// </summary>
    protected override void OnInit() {
      OnValueChanged(CurrentValue);
    }

  }
}
