/*
 * Pairs a target Type with a DataTemplate, and the ContentProperty attribute lets XAML give the
 * Template as the element's direct content.
 */
namespace FenraNo.DataTemplateSelectors {

	using System;
	using System.Windows;
	using System.Windows.Markup;

  [ContentProperty("Template")]
  public class SiCTargetTypeRelation {
    public Type TargetType { get; set; }
    public DataTemplate Template { get; set; }
  }
}
