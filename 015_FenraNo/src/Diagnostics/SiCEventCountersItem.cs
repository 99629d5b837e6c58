/*
 * Control whose default style key is its own type, so its look comes from a matching theme style.
 */
namespace FenraNo.Diagnostics {
  
  using System.Windows;
  using System.Windows.Controls;

  public class SiCEventCountersItem : Control {

    static SiCEventCountersItem() {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCEventCountersItem), new FrameworkPropertyMetadata(typeof(SiCEventCountersItem)));
    }
  }
}
