/*
 * Keeps one hint popup for each string id and lets XAML configure it through attached properties
 * set on the element the hint points at. A hint is built the first time it is asked for, from a
 * translated header and text plus an optional image resource, and is cached in one shared
 * instance. Each property's change callback reads the element's HintId, gets or creates that hint,
 * and copies the new value onto the hint or its popup. OpenHint, CloseHint and
 * CloseAllVisibleHints control visibility, and OpenFeatureHint and CloseFeatureHint hand
 * activation and closing to outside listeners.
 */
using FenraNo.Commands;
using FenraNo.CustomControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using static FenraNo.Manager.SiCLanguageManager;
using static FenraNo.CustomControls.SiCFeatureHint;

namespace FenraNo.Manager
{
	/// <summary>
	/// Derives from DependencyObject so the instance flags and command below can be bound. The
	/// attached properties are static, and all of them reach the hint table through Instance.
	/// </summary>
	public class SiCFeatureHintManager : DependencyObject
	{
		#region AttachedProperty

		/// <summary>
		/// The id drives every lookup: for an id such as "Export" the hint reads
		/// IDS_Hint_Export_Header and IDS_Hint_Export_Text for its words and IDI_Hint_Export for
		/// its image.
		/// </summary>
		public static readonly DependencyProperty HintIdProperty = DependencyProperty.RegisterAttached("HintId", typeof(string), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(string.Empty, OnHintIdChanged));

		[AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
		public static string GetHintId(DependencyObject obj)
		{
			return (string)obj.GetValue(HintIdProperty);
		}

		public static void SetHintId(DependencyObject obj, string value)
		{
			obj.SetValue(HintIdProperty, value);
		}

		/// <summary>
		/// Besides making the element the popup's placement target, this copies connector
		/// direction, sizes, offsets, image size, style pattern and core positioning from the
		/// element, since these may have been set before HintId. HorizontalOffset, VerticalOffset,
		/// SecondaryOffset, alignment, decoupling, button and GIF settings are not copied here.
		/// They reach the hint only through their own callbacks, so they take effect only when they
		/// change after HintId is in place.
		/// </summary>
		private static void OnHintIdChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Clearing HintId to null skips everything. An id with neither header nor text yields
			// a null hint, and the method returns without applying anything.
			var id = e.NewValue?.ToString();

			if (sender is FrameworkElement d && id != null)
			{
				var hint = Instance.GetHintFromId(id, d);
				if (hint == null)
				{
					return;
				}
				// There is one hint per id, so if the same id is set on a second element, the
				// shared popup is retargeted to that element.
				hint.Popup.PlacementTarget = d;

				// Only the flag is copied here; the RelativePoint placement and IDS_NextHint
				// button text that its own callback sets are not applied on this path.
				var isPositionControlledByCoreObj = d.GetValue(IsPositionControlledByCoreProperty);

				if (isPositionControlledByCoreObj is bool)
				{
					hint.Popup.IsPositionControlledByCore = (bool)isPositionControlledByCoreObj;
				}
                // GetValue returns the registered default for a property that was never set, so
                // these null checks pass for each of these value types. Unset properties therefore
                // push their defaults onto the hint: Left connector, NaN width and height, zero
                // offsets, 120 for both image sizes and the Default style pattern.
                var connectorDirectionObj = d.GetValue(ConnectorDirectionProperty);
				if (connectorDirectionObj != null)
				{
					hint.Popup.ConnectorDirection = (SiEConnectorDirection)connectorDirectionObj;
				}
				var popupWidthObj = d.GetValue(PopupWidthProperty);
				if (popupWidthObj != null)
				{
					hint.Width = (double)popupWidthObj;
				}
				var popupHeightObj = d.GetValue(PopupHeightProperty);
				if (popupHeightObj != null)
				{
					hint.Height = (double)popupHeightObj;
				}
				var connectorOffsetObj = d.GetValue(ConnectorOffsetProperty);
				if (connectorOffsetObj != null)
				{
					hint.Popup.ConnectorOffset = (double)connectorOffsetObj;
				}
				var popupOffsetObj = d.GetValue(PopupOffsetProperty);
				if (popupOffsetObj != null)
				{
					hint.Popup.PopupOffset = (double)popupOffsetObj;
				}
				var imageWidthObj = d.GetValue(ImageWidthProperty);
				if (imageWidthObj != null)
				{
					hint.ImageWidth = (double)imageWidthObj;
				}
				var imageHeightObj = d.GetValue(ImageHeightProperty);
				if (imageHeightObj != null)
				{
					hint.ImageHeight = (double)imageHeightObj;
				}
				var isGradientEnabledObj = d.GetValue(StylePatternProperty);
				if (isGradientEnabledObj != null)
				{
					hint.StylePattern = (SiEFeatureHintStylePattern)isGradientEnabledObj;
				}
			}
		}

		public static readonly DependencyProperty ConnectorDirectionProperty =
			DependencyProperty.RegisterAttached("ConnectorDirection", typeof(SiEConnectorDirection), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(SiEConnectorDirection.Left, OnConnectorDirectionChanged));

		[AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
		public static SiEConnectorDirection GetConnectorDirection(DependencyObject obj)
		{
			return (SiEConnectorDirection)obj.GetValue(ConnectorDirectionProperty);
		}

		public static void SetConnectorDirection(DependencyObject obj, SiEConnectorDirection value)
		{
			obj.SetValue(ConnectorDirectionProperty, value);
		}

		/// <summary>
		/// Like every per-property callback below, this reads the element's current HintId and
		/// calls GetHintFromId with creation allowed. Setting a layout property can therefore
		/// create and cache the hint for that id by itself, and a null hint makes the change a
		/// no-op.
		/// </summary>
		private static void OnConnectorDirectionChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is DependencyObject d)
			{
				if (d.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, d);
					if (hint != null)
					{
						hint.Popup.ConnectorDirection = (SiEConnectorDirection)e.NewValue;
					}
				}
			}
		}

		/// <summary>
		/// Defaults to NaN and is written unchanged to the hint's own Width, while connector and
		/// popup offsets go to hint.Popup instead.
		/// </summary>
		public static readonly DependencyProperty PopupWidthProperty = DependencyProperty.RegisterAttached("PopupWidth", typeof(double), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(double.NaN, OnPopupWidthChanged));

		[AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
		public static double GetPopupWidth(DependencyObject obj)
		{
			return (double)obj.GetValue(PopupWidthProperty);
		}

		public static void SetPopupWidth(DependencyObject obj, double value)
		{
			obj.SetValue(PopupWidthProperty, value);
		}

		private static void OnPopupWidthChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is DependencyObject d)
			{
				if (d.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, d);
					if (hint != null)
					{
						hint.Width = (double)e.NewValue;
					}
				}
			}
		}

		public static readonly DependencyProperty PopupHeightProperty =
			DependencyProperty.RegisterAttached("PopupHeight", typeof(double), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(double.NaN, OnPopupHeightChanged));

		[AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
		public static double GetPopupHeight(DependencyObject obj)
		{
			return (double)obj.GetValue(PopupHeightProperty);
		}

		public static void SetPopupHeight(DependencyObject obj, double value)
		{
			obj.SetValue(PopupHeightProperty, value);
		}

		private static void OnPopupHeightChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is DependencyObject d)
			{
				if (d.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, d);
					if (hint != null)
					{
						hint.Height = (double)e.NewValue;
					}
				}
			}
		}

		/// <summary>
		/// Both offsets default to 0 and go straight to the popup.
		/// </summary>
		public static readonly DependencyProperty ConnectorOffsetProperty =
			DependencyProperty.RegisterAttached("ConnectorOffset", typeof(double), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(0.0, OnConnectorOffsetChanged));

		[AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
		public static double GetConnectorOffset(DependencyObject obj)
		{
			return (double)obj.GetValue(ConnectorOffsetProperty);
		}

		public static void SetConnectorOffset(DependencyObject obj, double value)
		{
			obj.SetValue(ConnectorOffsetProperty, value);
		}

		private static void OnConnectorOffsetChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is DependencyObject d)
			{
				if (d.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, d);
					if (hint != null)
					{
						hint.Popup.ConnectorOffset = (double)e.NewValue;
					}
				}
			}
		}

		public static readonly DependencyProperty PopupOffsetProperty =
			DependencyProperty.RegisterAttached("PopupOffset", typeof(double), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(0.0, OnPopupOffsetChanged));

		[AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
		public static double GetPopupOffset(DependencyObject obj)
		{
			return (double)obj.GetValue(PopupOffsetProperty);
		}

		public static void SetPopupOffset(DependencyObject obj, double value)
		{
			obj.SetValue(PopupOffsetProperty, value);
		}

		private static void OnPopupOffsetChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is DependencyObject d)
			{
				if (d.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, d);
					if (hint != null)
					{
						hint.Popup.PopupOffset = (double)e.NewValue;
					}
				}
			}
		}

		#region HorizontalOffset

		/// <summary>
		/// HorizontalOffset and VerticalOffset map onto the popup's offsets of the same names and
		/// are not reapplied when HintId changes.
		/// </summary>
		public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.RegisterAttached("HorizontalOffset",
			typeof(double), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(0.0, OnHorizontalOffsetChanged));

		[AttachedPropertyBrowsableForChildren()]
		public static double GetHorizontalOffset(DependencyObject obj)
		{
			return (double)obj.GetValue(HorizontalOffsetProperty);
		}

		public static void SetHorizontalOffset(DependencyObject obj, double value)
		{
			obj.SetValue(HorizontalOffsetProperty, value);
		}

		private static void OnHorizontalOffsetChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is DependencyObject d)
			{
				if (d.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, d);
					if (hint != null)
					{
						hint.Popup.HorizontalOffset = (double)e.NewValue;
					}
				}
			}
		}

		#endregion

		#region VerticalOffset

		public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.RegisterAttached("VerticalOffset",
			typeof(double), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(0.0, OnVerticalOffsetChanged));

		[AttachedPropertyBrowsableForChildren()]
		public static double GetVerticalOffset(DependencyObject obj)
		{
			return (double)obj.GetValue(VerticalOffsetProperty);
		}

		public static void SetVerticalOffset(DependencyObject obj, double value)
		{
			obj.SetValue(VerticalOffsetProperty, value);
		}

		private static void OnVerticalOffsetChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is DependencyObject d)
			{
				if (d.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, d);
					if (hint != null)
					{
						hint.Popup.VerticalOffset = (double)e.NewValue;
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Image width and height both default to 120 and are set on the hint, not on its popup.
		/// </summary>
		public static readonly DependencyProperty ImageWidthProperty =
			DependencyProperty.RegisterAttached("ImageWidth", typeof(double), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(120.0, OnImageWidthChanged));

		[AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
		public static double GetImageWidth(DependencyObject obj)
		{
			return (double)obj.GetValue(ImageWidthProperty);
		}

		public static void SetImageWidth(DependencyObject obj, double value)
		{
			obj.SetValue(ImageWidthProperty, value);
		}

		private static void OnImageWidthChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is DependencyObject d)
			{
				if (d.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, d);
					if (hint != null)
					{
						hint.ImageWidth = (double)e.NewValue;
					}
				}
			}
		}

		public static readonly DependencyProperty ImageHeightProperty =
			DependencyProperty.RegisterAttached("ImageHeight", typeof(double), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(120.0, OnImageHeightChanged));

		[AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
		public static double GetImageHeight(DependencyObject obj)
		{
			return (double)obj.GetValue(ImageHeightProperty);
		}

		public static void SetImageHeight(DependencyObject obj, double value)
		{
			obj.SetValue(ImageHeightProperty, value);
		}

		private static void OnImageHeightChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is DependencyObject d)
			{
				if (d.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, d);
					if (hint != null)
					{
						hint.ImageHeight = (double)e.NewValue;
					}
				}
			}
		}

		/// <summary>
		/// The style pattern defaults to Default and is also reapplied whenever HintId changes.
		/// </summary>
		public static readonly DependencyProperty StylePatternProperty =
			DependencyProperty.RegisterAttached("StylePattern", typeof(SiEFeatureHintStylePattern), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(SiEFeatureHintStylePattern.Default, OnStylePatternChanged));

		[AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
		public static SiEFeatureHintStylePattern GetStylePattern(DependencyObject obj)
		{
			return (SiEFeatureHintStylePattern)obj.GetValue(StylePatternProperty);
		}

		public static void SetStylePattern(DependencyObject obj, SiEFeatureHintStylePattern value)
		{
			obj.SetValue(StylePatternProperty, value);
		}

		private static void OnStylePatternChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is DependencyObject d)
			{
				if (d.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, d);
					if (hint != null)
					{
						hint.StylePattern = (SiEFeatureHintStylePattern)e.NewValue;
					}
				}
			}
		}

		/// <summary>
		/// The command given here is never attached to the hint directly; see the change callback.
		/// </summary>
		public static readonly DependencyProperty FeatureHintButtonCommandProperty = DependencyProperty.RegisterAttached("FeatureHintButtonCommand",
			typeof(ICommand), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(null, OnFeatureHintButtonCommandPropertyChanged));

		[AttachedPropertyBrowsableForChildren()]
		public static ICommand GetFeatureHintButtonCommand(DependencyObject obj)
		{
			return (ICommand)obj.GetValue(FeatureHintButtonCommandProperty);
		}

		public static void SetFeatureHintButtonCommand(DependencyObject obj, ICommand value)
		{
			obj.SetValue(FeatureHintButtonCommandProperty, value);
		}

		/// <summary>
		/// Wraps the bound command in a relay command that runs it with a null parameter and then
		/// closes the hint by id, so one press both acts and dismisses. The lambda captures this
		/// change's NewValue, so setting the property again builds a fresh wrapper. A null command
		/// still yields a button that closes the hint.
		/// </summary>
		private static void OnFeatureHintButtonCommandPropertyChanged(DependencyObject sender,
			DependencyPropertyChangedEventArgs args)
		{
			var d = sender;
			if (d == null)
			{
				return;
			}

			if (d.GetValue(HintIdProperty) is string id)
			{
				var hint = Instance.GetHintFromId(id, d);
				if (hint != null)
				{
					hint.FeatureHintButtonCommand = new SiCRelayCommand(o =>
					{
						(args.NewValue as ICommand)?.Execute(null);
						Instance.CloseHint(id);
					});
				}
			}
		}

		public static readonly DependencyProperty FeatureHintButtonTextProperty = DependencyProperty.RegisterAttached("FeatureHintButtonText",
			typeof(string), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(null, OnFeatureHintButtonTextPropertyChanged));

		[AttachedPropertyBrowsableForChildren()]
		public static string GetFeatureHintButtonText(DependencyObject obj)
		{
			return (string)obj.GetValue(FeatureHintButtonTextProperty);
		}

		public static void SetFeatureHintButtonText(DependencyObject obj, string value)
		{
			obj.SetValue(FeatureHintButtonTextProperty, value);
		}

		/// <summary>
		/// Only string values are applied, so setting the text to null leaves the previous button
		/// text on the hint.
		/// </summary>
		private static void OnFeatureHintButtonTextPropertyChanged(DependencyObject sender,
			DependencyPropertyChangedEventArgs args)
		{
			var d = sender;
			if (d == null)
			{
				return;
			}

			if (d.GetValue(HintIdProperty) is string id)
			{
				var hint = Instance.GetHintFromId(id, d);
				if (hint != null && args.NewValue is string)
				{
					hint.FeatureHintButtonText = args.NewValue as string;
				}
			}
		}

		public static readonly DependencyProperty IsPositionControlledByCoreProperty = DependencyProperty.RegisterAttached("IsPositionControlledByCore",
			typeof(bool), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(false, OnIsPositionControlledByCoreChanged));

		[AttachedPropertyBrowsableForChildren()]
		public static bool GetIsPositionControlledByCore(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsPositionControlledByCoreProperty);
		}

		public static void SetIsPositionControlledByCore(DependencyObject obj, bool value)
		{
			obj.SetValue(IsPositionControlledByCoreProperty, value);
		}

		/// <summary>
		/// Setting the flag to either value also switches the popup to RelativePoint placement,
		/// overwrites the button text with the IDS_NextHint translation, and raises
		/// FeatureHintPropertyChanged with the hint as sender. Because of this, a
		/// FeatureHintButtonText set earlier is replaced, while one set afterwards wins.
		/// </summary>
		private static void OnIsPositionControlledByCoreChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is DependencyObject d)
			{
				if (d.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, d);
					if (hint != null)
					{
						hint.Popup.IsPositionControlledByCore = (bool)e.NewValue;
						hint.Popup.Placement = PlacementMode.RelativePoint;
						hint.FeatureHintButtonText = TranslateString("IDS_NextHint");
						Instance.FeatureHintPropertyChanged?.Invoke(hint, new System.ComponentModel.PropertyChangedEventArgs("IsPositionControlledByCore"));
					}
				}
			}
		}

		#endregion

		#region Singleton

		/// <summary>
		/// The instance is created lazily on first access; every attached-property callback and
		/// outside caller shares its hint table and events.
		/// </summary>
		private static SiCFeatureHintManager _instance;
		public static SiCFeatureHintManager Instance => _instance ?? (_instance = new SiCFeatureHintManager());

		private SiCFeatureHintManager()
		{
		}

		#endregion

		/// <summary>
		/// Holds one entry for each id ever requested with creation allowed. An entry can be null
		/// when the id had neither header nor text, which is why lookups throughout the class test
		/// each hint for null.
		/// </summary>
		private Dictionary<string, SiCFeatureHint> _hints = new Dictionary<string, SiCFeatureHint>();
		/// <summary>
		/// Holds the id of the hint last activated or brought to the front; BringHintToFront
		/// compares against it to skip a hint already on top.
		/// </summary>
		private string _topmostId;

		/// <summary>
		/// Reflects whether any hint is showing; UpdateFeatureHintContextBarbutton refreshes it.
		/// </summary>
		public bool IsFeatureHintsButtonChecked
		{
			get { return (bool)GetValue(IsFeatureHintsButtonCheckedProperty); }
			set { SetValue(IsFeatureHintsButtonCheckedProperty, value); }
		}

		public static readonly DependencyProperty IsFeatureHintsButtonCheckedProperty = DependencyProperty.Register("IsFeatureHintsButtonChecked",
			typeof(bool), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(false));

		public SiCRelayCommand ToggleFeatureHintsCommand
		{
			get { return (SiCRelayCommand)GetValue(ToggleFeatureHintsCommandProperty); }
			set { SetValue(ToggleFeatureHintsCommandProperty, value); }
		}

		public static readonly DependencyProperty ToggleFeatureHintsCommandProperty = DependencyProperty.Register("ToggleFeatureHintsCommand",
			typeof(SiCRelayCommand), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(null));



		#region HasButton

		/// <summary>
		/// HasButton defaults to false and, like the properties after it, is not reapplied when
		/// HintId changes.
		/// </summary>
		public static readonly DependencyProperty HasButtonProperty = DependencyProperty.RegisterAttached("HasButton",
			typeof(bool), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(false, HasButtonPropertyChanged));
		/// <summary>
		/// Gets the has button.
		/// </summary>
		/// <param name="obj">The obj.</param>
		[AttachedPropertyBrowsableForChildren()]
		public static bool GetHasButton(DependencyObject obj)
		{
			return (bool)obj.GetValue(HasButtonProperty);
		}

		/// <summary>
		/// Sets the has button.
		/// </summary>
		/// <param name="obj">The obj.</param>
		/// <param name="value">if set to <c>true</c> [value].</param>
		public static void SetHasButton(DependencyObject obj, bool value)
		{
			obj.SetValue(HasButtonProperty, value);
		}

		/// <summary>
		/// Has button property changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void HasButtonPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			// The hint is updated before FeatureHintPropertyChanged is raised under the name
			// "HasButton", so listeners read the new value. Non-bool values are ignored.
			if (sender != null)
			{
				if (args.NewValue is bool)
				{
					if(sender.GetValue(HintIdProperty) is string id)
					{
						var hint = Instance.GetHintFromId(id, sender);
						if (hint != null)
						{
							hint.HasButton = (bool)args.NewValue;
							Instance.FeatureHintPropertyChanged?.Invoke(hint, new System.ComponentModel.PropertyChangedEventArgs("HasButton"));
						}
					}
				}
			}
		}

		#endregion HasButton

		public bool AreFeatureHintsAvailable
		{
			get { return (bool)GetValue(AreFeatureHintsAvailableProperty); }
			set { SetValue(AreFeatureHintsAvailableProperty, value); }
		}

		public static readonly DependencyProperty AreFeatureHintsAvailableProperty = DependencyProperty.Register("AreFeatureHintsAvailable",
			typeof(bool), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(false));

		/// <summary>
		/// When OpenFeatureHint has any subscriber, activation is handed to it in
		/// SetActivationState; with none, the popup is activated directly.
		/// </summary>
		public event EventHandler OpenFeatureHint;
		public event EventHandler CloseFeatureHint;
		/// <summary>
		/// Raised with the hint as sender when HasButton or IsPositionControlledByCore changes.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler FeatureHintPropertyChanged;

		/// <summary>
		/// Never creates a hint, so unknown ids are ignored. An id carrying "_ePROD_" is tried
		/// whole first and then cut at the first marker: "Save_ePROD_Dark" falls back to "Save".
		/// The id must be non-null, because Contains is called on it.
		/// </summary>
		public void CloseHint(string id)
		{
			var tmpId = id;
			if (id.Contains("_ePROD_"))
			{
				tmpId = id.Substring(0, id.IndexOf("_ePROD_"));
			}

			var hint = GetHintFromId(id, null, false) ?? GetHintFromId(tmpId, null, false);

			if (hint != null)
			{
				hint.CloseHint();
			}
		}

		/// <summary>
		/// Creates the hint on first use and returns it even when it is already showing, or returns
		/// null for an untranslated id. The setup runs only while the popup is neither open nor
		/// active, so repeated calls do not register popup events twice or add a second Close
		/// handler. Hint_OnClose removes the handler, so each opening is paired with one
		/// subscription.
		/// </summary>
		public SiCFeatureHint OpenHint(string id)
		{
			var hint = GetHintFromId(id, null);

			if (hint != null && hint.Popup != null)
			{
				if (!hint.Popup.IsOpen && !hint.Popup.IsActive)
				{
					hint.Popup.RegisterEvents();

					hint.Close += Hint_OnClose;

					SetActivationState(hint);
				}
			}

			return hint;
		}

		/// <summary>
		/// Closes all visible hints.
		/// </summary>
		public void CloseAllVisibleHints()
		{
			// Visible hints are copied to a list before any is closed, so the loop works on the
			// copy instead of the live dictionary values.
			var currentlyVisibleHints = _hints.Values.Where(h => h != null && h.IsVisible).ToList();

			for (int i = 0; i < currentlyVisibleHints.Count; i++)
			{
				var hint = currentlyVisibleHints[i];

				// Hints positioned by core are left open. The Type comparison relies on the order
				// of the enum's values: any type declared at or before SmallTextOnly counts.
				if (hint != null && hint.IsVisible && !hint.Popup.IsPositionControlledByCore)
				{
					// Closes "normal" hints
					if (!hint.IsDecoupled)
					{
						hint.CloseHint();
					}
					// Closes "decoupled" hints that are only text
					else if (hint.Type <= SiEFeatureHintType.SmallTextOnly)
					{
						hint.CloseHint();
					}
				}
			}
		}

		/// <summary>
		/// A hint already recorded as topmost is skipped. Otherwise its visibility is reset only
		/// when its popup intersects another cached hint's popup; in either case it becomes the
		/// topmost id.
		/// </summary>
		public void BringHintToFront(SiCFeatureHint hint)
		{
			if (hint.ID != _topmostId)
			{
				if (_hints.Values.Any(h => h != null && h != hint && h.Popup.IntersectsWith(hint.Popup)))
				{
					hint.Popup.ResetPopupVisibility();
				}

				_topmostId = hint.ID;
			}
		}

		/// <summary>
		/// Sets the checked state from whether any hint is both active and open. The flag does not
		/// track hints by itself, so it is current only right after this call.
		/// </summary>
		public void UpdateFeatureHintContextBarbutton()
		{
			this.IsFeatureHintsButtonChecked = this.IsAnyFeatureHintVisible();
		}

		/// <summary>
		/// Returns the cached hint when the id is known. With createIfNotOpen false, an unknown id
		/// returns null and nothing is cached. With it true, a new hint is built from the
		/// translations. When both header and text come back null, the id is cached with a null
		/// value, so later lookups return null at once instead of translating again.
		/// </summary>
		private SiCFeatureHint GetHintFromId(string id, DependencyObject owner, bool createIfNotOpen = true)
		{
			SiCFeatureHint hint = null;

			if (!_hints.ContainsKey(id))
			{
				if (createIfNotOpen)
				{
					hint = new SiCFeatureHint
					{
						ID = id,
						Header = TranslateString($"IDS_Hint_{id}_Header"),
						Text = TranslateString($"IDS_Hint_{id}_Text")
					};

					if (hint.Header == null && hint.Text == null)
					{
						if (_hints.ContainsKey(id))
						{
							hint = _hints[id];
						}
						else
						{
							hint = null;
						}
					}
					else
					{
						// The image comes from application resources; when none is found, the
						// popup is told it contains no image.
						hint.Image = Application.Current.TryFindResource($"IDI_Hint_{id}") as System.Windows.Media.ImageBrush;

						if (hint.Image == null)
						{
							hint.Popup.ContainsImage = false;
						}
					}

					_hints.Add(id, hint);
				}
			}
			else
			{
				hint = _hints[id];
			}

			return hint;
		}

		/// <summary>
		/// Subscribers decide whether the hint becomes active. IsActive is read afterwards, so the
		/// hint is recorded as topmost only if it ended up active, whether it was set here or by a
		/// handler.
		/// </summary>
		private void SetActivationState(SiCFeatureHint hint)
		{
			if (OpenFeatureHint != null)
			{
				OpenFeatureHint?.Invoke(hint, new EventArgs());
			}
			else
			{
				hint.Popup.IsActive = true;
			}

			if (hint.Popup.IsActive)
			{
				_topmostId = hint.ID;
			}
		}

		/// <summary>
		/// The handler is removed first, so a later OpenHint adds exactly one again; the close is
		/// then forwarded with the hint as sender.
		/// </summary>
		private void Hint_OnClose(object sender, EventArgs e)
		{
			if (sender is SiCFeatureHint hint)
			{
				hint.Close -= Hint_OnClose;

				CloseFeatureHint?.Invoke(hint, new EventArgs());
			}
		}

		/// <summary>
		/// A hint counts only when its popup is both active and open; an open popup that is not
		/// active is ignored.
		/// </summary>
		private bool IsAnyFeatureHintVisible()
		{
			return this._hints.Values.Any(hint => hint != null && hint.Popup != null && hint.Popup.IsActive && hint.Popup.IsOpen);
		}

		/// <summary>
		/// Looks up without creating, so an unknown or untranslated id reports false.
		/// </summary>
		public bool IsDecoupled(string id)
		{
			var hint = GetHintFromId(id, null, false);
			return hint != null && hint.IsDecoupled;
		}

		#region SecondaryOffset

		/// <summary>
		/// SecondaryOffset defaults to 0, goes to the popup, and is not reapplied when HintId
		/// changes.
		/// </summary>
		public static readonly DependencyProperty SecondaryOffsetProperty = DependencyProperty.RegisterAttached("SecondaryOffset", typeof(double), typeof(SiCFeatureHintManager),
									new FrameworkPropertyMetadata((double)0, SecondaryOffsetPropertyChanged));

		/// <summary>
		/// Sets the secondary offset.
		/// </summary>
		/// <param name="obj">The obj.</param>
		/// <param name="value">The value.</param>
		public static void SetSecondaryOffset(DependencyObject obj, double value)
		{
			obj.SetValue(SecondaryOffsetProperty, value);
		}

		/// <summary>
		/// Gets the secondary offset.
		/// </summary>
		/// <param name="obj">The obj.</param>
		[AttachedPropertyBrowsableForChildren()]
		public static double GetSecondaryOffset(DependencyObject obj)
		{
			return (double)obj.GetValue(SecondaryOffsetProperty);
		}

		private static void SecondaryOffsetPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			// Non-double values are ignored, and a hint without a popup is skipped.
			if (obj != null && args.NewValue is double)
			{
				if (obj.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, obj);
					if (hint != null && hint.Popup != null)
					{
						hint.Popup.SecondaryOffset = (double)args.NewValue;
					}
				}
			}
		}
		#endregion

		#region HorizontalAlignmentRelativeToPlacementTarget

		/// <summary>
		/// HorizontalAlignmentRelativeToPlacementTarget defaults to Center and is passed straight
		/// to the popup.
		/// </summary>
		public static readonly DependencyProperty HorizontalAlignmentRelativeToPlacementTargetProperty 
			= DependencyProperty.RegisterAttached("HorizontalAlignmentRelativeToPlacementTarget",
				typeof(HorizontalAlignment), 
				typeof(SiCFeatureHintManager), 
				new FrameworkPropertyMetadata(HorizontalAlignment.Center,
					HorizontalAlignmentRelativeToPlacementTargetPropertyChanged));

		/// <summary>
		/// Sets the horizontal alignment relative to the placement target.
		/// </summary>
		/// <param name="obj">The obj.</param>
		/// <param name="value">The value.</param>
		public static void SetHorizontalAlignmentRelativeToPlacementTarget(
			DependencyObject obj,
			HorizontalAlignment value)
		{
			obj.SetValue(HorizontalAlignmentRelativeToPlacementTargetProperty, value);
		}

		/// <summary>
		/// Gets the horizontal alignment relative to the placement target.
		/// </summary>
		/// <param name="obj">The obj.</param>
		[AttachedPropertyBrowsableForChildren()]
		public static HorizontalAlignment GetHorizontalAlignmentRelativeToPlacementTarget(
			DependencyObject obj)
		{
			return (HorizontalAlignment)obj.GetValue(
				HorizontalAlignmentRelativeToPlacementTargetProperty);
		}

		private static void HorizontalAlignmentRelativeToPlacementTargetPropertyChanged(
			DependencyObject sender,
			DependencyPropertyChangedEventArgs args)
		{
			if (sender is DependencyObject obj)
			{
				if (obj.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, obj);
					if (hint != null && hint.Popup != null)
					{
						hint.Popup.HorizontalAlignmentRelativeToPlacementTarget =
							(HorizontalAlignment)args.NewValue;
					}
				}
			}
		}

		#endregion

		#region IsDecoupled

		/// <summary>
		/// The name comes from nameof of the IsDecoupled(string) method, giving "IsDecoupled".
		/// </summary>
		public static readonly DependencyProperty IsDecoupledProperty = DependencyProperty.RegisterAttached(nameof(IsDecoupled),
			typeof(bool), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(false, IsDecoupledPropertyChanged));

		/// <summary>
		/// Gets the is decoupled.
		/// </summary>
		/// <param name="obj">The obj.</param>
		[AttachedPropertyBrowsableForChildren()]
		public static bool GetIsDecoupled(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsDecoupledProperty);
		}

		/// <summary>
		/// Sets the is decoupled.
		/// </summary>
		/// <param name="obj">The obj.</param>
		/// <param name="value">if set to <c>true</c> [value].</param>
		public static void SetIsDecoupled(DependencyObject obj, bool value)
		{
			obj.SetValue(IsDecoupledProperty, value);
		}

		/// <summary>
		/// Is decoupled property changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void IsDecoupledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			// Decoupling also sets the popup's StayVisible to the same value. Decoupled hints
			// survive CloseAllVisibleHints unless their type is text-only.
			if (sender != null)
			{
				if (sender.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, sender);
					if (hint != null)
					{
						hint.IsDecoupled = (bool)args.NewValue;
						hint.Popup.StayVisible = (bool)args.NewValue;
					}
				}
			}
		}

		#endregion

		#region HasFullSizeGif

		/// <summary>
		/// HasFullSizeGif defaults to true, unlike the other bool attached properties here, which
		/// default to false.
		/// </summary>
		public static readonly DependencyProperty HasFullSizeGifProperty = DependencyProperty.RegisterAttached("HasFullSizeGif",
			typeof(bool), typeof(SiCFeatureHintManager), new FrameworkPropertyMetadata(true, HasFullSizeGifPropertyChanged));

		/// <summary>
		/// Gets has featurehint full image size.
		/// </summary>
		/// <param name="obj">The obj.</param>
		[AttachedPropertyBrowsableForChildren()]
		public static bool GetHasFullSizeGif(DependencyObject obj)
		{
			return (bool)obj.GetValue(HasFullSizeGifProperty);
		}

		/// <summary>
		/// Sets if featurehint has full image size.
		/// </summary>
		/// <param name="obj">The obj.</param>
		/// <param name="value">if set to <c>true</c> [value].</param>
		public static void SetHasFullSizeGif(DependencyObject obj, bool value)
		{
			obj.SetValue(HasFullSizeGifProperty, value);
		}

		/// <summary>
		/// Has featurehint full image size property changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
		private static void HasFullSizeGifPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			if (sender != null)
			{
				if (sender.GetValue(HintIdProperty) is string id)
				{
					var hint = Instance.GetHintFromId(id, sender);
					if (hint != null)
					{
						hint.HasFullSizeGif = (bool)args.NewValue;
					}
				}
			}
		}


		#endregion
	}
}
