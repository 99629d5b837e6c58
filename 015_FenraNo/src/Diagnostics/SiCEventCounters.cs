/*
 * ItemsControl whose default style is keyed by its own type and which wraps each item in a
 * SiCEventCountersItem unless the item already is one.
 */
namespace FenraNo.Diagnostics {
  
  using System.Windows;
  using System.Windows.Controls;

  public class SiCEventCounters : ItemsControl {

    static SiCEventCounters() {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCEventCounters), new FrameworkPropertyMetadata(typeof(SiCEventCounters)));
    }

    protected override bool IsItemItsOwnContainerOverride(object item) {
      return item is SiCEventCountersItem;
    }

    protected override DependencyObject GetContainerForItemOverride() {
      return new SiCEventCountersItem();
    }
  }
}
