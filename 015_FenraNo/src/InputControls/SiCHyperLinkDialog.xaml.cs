using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;

// <summary>
/// A dialog witch shows the avilable hyperlink information and hyperlink address (editable).
/// </summary>
namespace FenraNo.InputControls
{
	public partial class SiCHyperLinkDialog : FenraNo.CustomControls.SiCModalWindow
	{
        /// <summary>
        /// Property definition for <see cref="Label"/> dependency property.
        /// </summary>
        public static DependencyProperty LabelProperty = DependencyProperty.Register ("Label",
			typeof (String), typeof(SiCHyperLinkDialog),
			new FrameworkPropertyMetadata((String)(String.Empty)));

		/// <summary>
		/// Property definition for <see cref="Address"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AddressProperty = DependencyProperty.Register ("Address",
			typeof (String), typeof(SiCHyperLinkDialog),
			new FrameworkPropertyMetadata((String)(String.Empty)));

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SiCHyperLinkDialog()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Available hyperlink information.
		/// </summary>
		public String Label
		{
			get { return (String)GetValue (LabelProperty); }
			set { SetValue (LabelProperty, value); }
		}

		/// <summary>
		/// Hyperlink address.
		/// </summary>
		public String Address
		{
			get { return (String)GetValue (AddressProperty); }
			set { SetValue (AddressProperty, value); }
		}

		/// <summary>
		/// Handler for Click event of the ok button.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event data.</param>
		private void OnOk (Object sender, RoutedEventArgs e)
		{
			// Let the return value of ShowDialog() method be 'true'
			this.DialogResult = true;
		}
	}
}
