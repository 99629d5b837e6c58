using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
	/// <summary>
	///     Custom control for Material Class Indicator
	/// </summary>
	public class SiCMaterialClassIndicator : Control
	{
		#region Fields

		/// <summary>
		///     RGB encoded color
		/// </summary>
		public static readonly DependencyProperty MaterialClassColorRGBProperty
				= DependencyProperty.Register("MaterialClassColorRGB",
											  typeof(uint),
											  typeof(SiCMaterialClassIndicator));

		/// <summary>
		///     Use for printing
		/// </summary>
		public static readonly DependencyProperty IsPrintingMaterialProperty
				= DependencyProperty.Register("IsPrintingMaterial",
											  typeof(bool),
											  typeof(SiCMaterialClassIndicator),
											  new FrameworkPropertyMetadata(false));

		/// <summary>
		///     Is undefined material class
		/// </summary>
		public static readonly DependencyProperty IsUndefinedMaterialProperty
				= DependencyProperty.Register("IsUndefinedMaterial",
											  typeof(bool),
											  typeof(SiCMaterialClassIndicator),
											  new FrameworkPropertyMetadata(false));

		/// <summary>
		///     (width and) height
		/// </summary>
		public static readonly DependencyProperty SizeProperty
				= DependencyProperty.Register("Size",
											  typeof(double),
											  typeof(SiCMaterialClassIndicator),
											  new FrameworkPropertyMetadata(19.0d));

		#endregion

		#region Properties

		/// <summary>
		///     Color of the material class (RGB encoded as UInt32)
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Color for the material class (as UInt32-RGB)")]
		public uint MaterialClassColorRGB
		{
			get => (uint)GetValue(MaterialClassColorRGBProperty);
			set => SetValue(MaterialClassColorRGBProperty, value);
		}

		/// <summary>
		///     flag, if the material is used for printing
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Is the material used in printing?")]
		public bool IsPrintingMaterial
		{
			get => (bool)GetValue(IsPrintingMaterialProperty);
			set => SetValue(IsPrintingMaterialProperty, value);
		}

		/// <summary>
		///     flag, if the material is undefined
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Is the material undefined?")]
		public bool IsUndefinedMaterial
		{
			get => (bool)GetValue(IsUndefinedMaterialProperty);
			set => SetValue(IsUndefinedMaterialProperty, value);
		}

		/// <summary>
		///     width and height
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Size of the material class indicator")]
		public double Size
		{
			get => (double)GetValue(SizeProperty);
			set => SetValue(SizeProperty, value);
		}

		#endregion

		#region Methods

		/// <summary>
		///     static constructor
		/// </summary>
		static SiCMaterialClassIndicator()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCMaterialClassIndicator),
																	  new FrameworkPropertyMetadata(typeof(SiCMaterialClassIndicator)));
		}
		#endregion
	}
}
