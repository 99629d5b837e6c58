using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using FenraNo.Commands;

namespace FenraNo.CustomControls
{
	/// <summary>
	/// Filterliste mit ToggleButton und SelectAllItems-CheckBox.
	/// </summary>
	/// <seealso cref="ItemsControl" />
	[TemplatePart(Name = TemplatePartNameToggleButton,
				  Type = typeof(SiCToggleButton))]
	public class SiCFilterListControl : ItemsControl
	{
		private const string TemplatePartNameToggleButton = "PART_ToggleButton";

		#region Fields

		private SiCToggleButton _toggleButton;

		/// <summary>
		///     Identifiziert die <see cref="SelectAllItemsCommandProperty" /> Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty SelectAllItemsCommandProperty =
				DependencyProperty.Register("SelectAllItemsCommand", typeof(SiCRelayCommand), typeof(SiCFilterListControl),
											new FrameworkPropertyMetadata(null));

		/// <summary>
		///     Identifiziert die <see cref="IsSelectAllItemsCheckedProperty" /> Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty IsSelectAllItemsCheckedProperty =
				DependencyProperty.Register("IsSelectAllItemsChecked", typeof(bool?), typeof(SiCFilterListControl),
											new FrameworkPropertyMetadata(true));

		/// <summary>
		///     Identifiziert die <see cref="FilterButtonTextProperty" /> Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty FilterButtonTextProperty =
				DependencyProperty.Register("FilterButtonText", typeof(string), typeof(SiCFilterListControl),
											new FrameworkPropertyMetadata(string.Empty));

		/// <summary>
		///     Identifiziert die <see cref="SelectAllItemsCheckBoxTextProperty" /> Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty SelectAllItemsCheckBoxTextProperty =
				DependencyProperty.Register("SelectAllItemsCheckBoxText", typeof(string), typeof(SiCFilterListControl),
											new FrameworkPropertyMetadata(string.Empty));

		#endregion

		#region Events

		/// <summary>
		///     Tritt ein, sobald die <see cref="ItemsControl.Items" />-Property geändert wurde.
		/// </summary>
		public event EventHandler<NotifyCollectionChangedEventArgs> FilterListItemsChanged;

		#endregion

		#region Properties

		/// <summary>
		///     Gibt zurück oder setzt ein Command,
		///     welcher alle Einträge der ComboBox selektiert bzw. deselektiert.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Der Command um alle Items zu selektieren.")]
		public SiCRelayCommand SelectAllItemsCommand
		{
			get => (SiCRelayCommand)GetValue(SelectAllItemsCommandProperty);
			set => SetValue(SelectAllItemsCommandProperty, value);
		}

		/// <summary>
		///     Gibt zurück oder setzt den IsChecked-Wert der SelectAllItems-CheckBox.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Steuert der IsCkecked Wert von dem SelectAllItems CheckBox.")]
		public bool? IsSelectAllItemsChecked
		{
			get => (bool?)GetValue(IsSelectAllItemsCheckedProperty);
			set => SetValue(IsSelectAllItemsCheckedProperty, value);
		}

		/// <summary>
		///     Gibt zurück oder setzt den Text des FilterButtons.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Enthält der Text des FilterButtons.")]
		public string FilterButtonText
		{
			get => (string)GetValue(FilterButtonTextProperty);
			set => SetValue(FilterButtonTextProperty, value);
		}

		/// <summary>
		///     Gibt zurück oder setzt den Text des SelectAllItems CheckBoxes.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Der Text für den SelectAllItems CheckBox")]
		public string SelectAllItemsCheckBoxText
		{
			get => (string)GetValue(SelectAllItemsCheckBoxTextProperty);
			set => SetValue(SelectAllItemsCheckBoxTextProperty, value);
		}

		#endregion

		#region Methods

		/// <summary>
		///     Initialisiert <see cref="SiCFilterListControl" />.
		/// </summary>
		public SiCFilterListControl()
		{
			// REMARK: Das Event binden.
			Unloaded += SiCFilterListControl_Unloaded;
			Loaded += SiCFilterListControl_Loaded;
		}

		/// <summary>
		///     Wird aufgerufen, sobald das Control geladen wird.
		/// </summary>
		/// <param name="sender">Der Eventverursacher.</param>
		/// <param name="e">Die <see cref="RoutedEventArgs" />.</param>
		private void SiCFilterListControl_Loaded(object sender, RoutedEventArgs e)
		{
			Unloaded -= SiCFilterListControl_Unloaded;
			Unloaded += SiCFilterListControl_Unloaded;

			if (Application.Current?.MainWindow != null)
			{
				Application.Current.MainWindow.PreviewMouseDown -= OnMainWindowPreviewMouseDown;
				Application.Current.MainWindow.PreviewMouseDown += OnMainWindowPreviewMouseDown;
			}
		}

		static SiCFilterListControl()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCFilterListControl),
																	  new FrameworkPropertyMetadata(typeof(SiCFilterListControl)));
		}

		/// <summary>
		/// Called when [items changed].
		/// </summary>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);

			FilterListItemsChanged?.Invoke(this, e);
		}

		/// <summary>
		///     Wird aufgerufen, sobald die Methode ApplyTemplate() aufgerufen
		///     oder ein neues ControlTemplate angewendet wurde.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_toggleButton = GetTemplateChild(TemplatePartNameToggleButton) as SiCToggleButton;

			// REMARK: Ohne diese EventHandler wird das IsOpen-DP des Popups nicht zurückgesetzt, wenn ausserhalb vom ToggleButton geklickt wird ("undokumentiertes" WPF-Verhalten).
			if (Application.Current?.MainWindow != null)
				Application.Current.MainWindow.PreviewMouseDown += OnMainWindowPreviewMouseDown;
		}

		/// <summary>
		///     Wird aufgerufen, sobald im MainWindow PreviewMouseDown gefeuert wird.
		/// </summary>
		/// <param name="sender">Der Eventverursacher.</param>
		/// <param name="e">Die MouseButtonEventArgs.</param>
		private void OnMainWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			OnPreviewMouseLeftButtonDown(e);

			if (_toggleButton != null && !IsMouseOver)
				_toggleButton.IsChecked = false;
		}

		/// <summary>
		///     Wird aufgerufen, sobald das Control unloaded wird.
		/// </summary>
		/// <remarks>
		///     Funktionalität dient einer tatsächlichen Freigabe dieses Controls.
		/// </remarks>
		/// <param name="sender">Der Eventverursacher.</param>
		/// <param name="e">Die <see cref="RoutedEventArgs" />.</param>
		private void SiCFilterListControl_Unloaded(object sender, RoutedEventArgs e)
		{
			Unloaded -= SiCFilterListControl_Unloaded;

			// REMARK: Ohne diese EventHandler wird das IsOpen-DP des Popups nicht zurückgesetzt, wenn ausserhalb vom ToggleButton geklickt wird ("undokumentiertes" WPF-Verhalten).
			if (Application.Current?.MainWindow != null)
				Application.Current.MainWindow.PreviewMouseDown -= OnMainWindowPreviewMouseDown;
		}

		#endregion
	}
}
