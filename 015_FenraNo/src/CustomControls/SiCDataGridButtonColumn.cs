/*
 * Builds the cell content for a DataGrid action column: a DockPanel that holds one SiCButton and,
 * outside the Fluent style, two vertical separators. GenerateActionControl creates and wires the
 * panel. Its Loaded and Unloaded handlers add and remove the mouse handlers and the button's
 * IsEnabledChanged handler. Button_IsEnabledChanged switches the tooltip text between Description
 * and DisabledButtonToolTip. The mouse handler marks any left press that does not come from a
 * SiCButton as handled. RowHeightOverride, ToolTipIsBold and ButtonVerticalAlignment are read only
 * while a panel is being built, so later changes do not reach panels that already exist.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using FenraNo.Converter;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Diese Spalte soll einen Button an entsprechender Stelle in DataGrid erstellen.
    /// </summary>
    public class SiCDataGridButtonColumn : SiCDataGridActionColumn
    {
        #region Properties

        /// <summary>
        /// Gibt an, welcher StylePattern gilt. Dieser Wert wird vom ChildControl übergenommen.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty = DependencyProperty.Register("StylePattern", typeof(SiEStylePatternButton), typeof(SiCDataGridButtonColumn),
            new FrameworkPropertyMetadata(SiEStylePatternButton.Default));

        /// <summary>
        /// Gibt zurück oder setzt das visuelle Pattern welches dieser SiCButton annehmen soll.
        /// </summary>
        [System.ComponentModel.Description("Gibt zurück oder setzt das visuelle Pattern welches dieser SiCButton annehmen soll.")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        public SiEStylePatternButton StylePattern
        {
            // StylePattern is only synced onto the button in the non-Fluent layout; in the Fluent
            // layout the button is forced to OnlyContent.
            get { return (SiEStylePatternButton)GetValue(StylePatternProperty); }
            set { SetValue(StylePatternProperty, value); }
        }

        /// <summary>
        /// Setzt den SiCButton.DisabledButtonToolTip
        /// </summary>
        public static readonly DependencyProperty DisabledButtonToolTipProperty =
            DependencyProperty.Register("DisabledButtonToolTip", typeof(string), typeof(SiCDataGridButtonColumn),
            new FrameworkPropertyMetadata(null)
            );
        ///<summary>
        ///ToolTip wenn das Button disabled ist. (Bisher nur für das DeleteButton in PatientList, Bug36163)
        ///</summary>
        [System.ComponentModel.Description("ToolTip wenn das Button disabled ist. (Bisher nur für das DeleteButton in PatientList, Bug36163)")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        public string DisabledButtonToolTip
        {
            // The default null turns off the tooltip swap in Button_IsEnabledChanged. The value is
            // read again on every IsEnabled change, so a change here affects existing buttons.
            get { return (string)GetValue(DisabledButtonToolTipProperty); }
            set { SetValue(DisabledButtonToolTipProperty, value); }
        }

        /// <summary>
        /// Setzt den SiCButton.ToolTipIsBold
        /// </summary>
        public static readonly DependencyProperty ToolTipIsBoldProperty =
            DependencyProperty.Register("ToolTipIsBold", typeof(bool), typeof(SiCDataGridButtonColumn),
            new FrameworkPropertyMetadata(true)
            );
        ///<summary>
        ///Gibt an, ob der ToolTip Text fett gedruckt ist.
        ///</summary>
        [System.ComponentModel.Description("Gibt an, ob der ToolTip Text fett gedruckt ist.")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        public bool ToolTipIsBold
        {
            // The default is true. Only false changes anything: GenerateActionControl then sets
            // the new tooltip's FontWeight to Normal.
            get { return (bool)GetValue(ToolTipIsBoldProperty); }
            set { SetValue(ToolTipIsBoldProperty, value); }
        }

        /// <summary>
        /// Diese Dependency-Property stellt die Height der Zeile auf diesen Wert ein. (Bug44735)
        /// </summary>
        public static readonly DependencyProperty RowHeightOverrideProperty = DependencyProperty.Register("RowHeightOverride", typeof(int), typeof(SiCDataGridButtonColumn),
            new FrameworkPropertyMetadata(-1)
            );

        /// <summary>
        /// Gibt den Benutzerdefinierten Wert für die Zeilenhöhe eines DataGrids an.
        /// </summary>
        [Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("MyDescription")]
        public int RowHeightOverride
        {
            // The default is -1. GenerateActionControl only uses values greater than 0. For
            // example, 30 fixes the panel height at 30, while 0 or -1 binds the height to the
            // row's ActualHeight.
            get { return (int)GetValue(RowHeightOverrideProperty); }
            set { SetValue(RowHeightOverrideProperty, value); }
        }

        /// <summary>
        /// Gibt an, wie der SiCButton.VerticalAlignment sein soll
        /// </summary>
        public static readonly DependencyProperty ButtonVerticalAlignmentProperty = DependencyProperty.Register("ButtonVerticalAlignment", typeof(VerticalAlignment), typeof(SiCDataGridButtonColumn),
        new FrameworkPropertyMetadata(VerticalAlignment.Stretch)
        );

        /// <summary>
        /// Vertikale Ausrichtung des Buttons
        /// </summary>
        [Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Vertikale Ausrichtung des Buttons")]
        public VerticalAlignment ButtonVerticalAlignment
        {
            // The default is Stretch. It is copied to the button once, at creation, and only in
            // the non-Fluent layout.
            get { return (VerticalAlignment)GetValue(ButtonVerticalAlignmentProperty); }
            set { SetValue(ButtonVerticalAlignmentProperty, value); }
        }
        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der FenraNo.CustomControls.SiCDataGridButtonColumn-Klasse.
        /// </summary>
        public SiCDataGridButtonColumn()
        {
        }

        #endregion Constructor

        /// <summary>
        /// Erstellt aus diesen Daten ein FramworkElement. Wer dieses erstellt ist abstrakt.
        /// </summary>
        /// <returns>Ein ButtonDataGridColumn welches im DataGridAction-Bereich eingeblendet werden soll.</returns>
        protected override FrameworkElement GenerateActionControl()
        {
            //das wird nachher zurückgegeben
            DockPanel newDockPanelPanel = new DockPanel();
            // Loaded and Unloaded run each time the panel enters or leaves the visual tree, so the
            // handlers they manage follow the panel's lifetime.
            newDockPanelPanel.Loaded += newDockPanelPanel_Loaded;
            newDockPanelPanel.Unloaded += newDockPanelPanel_Unloaded;
            newDockPanelPanel.Name = "DataGridButtonColumn";
            // Without an IsVisibleBinding the panel keeps its default visibility.
            if (IsVisibleBinding != null)
            {
                SiCDataGridHelper.ApplyBinding(newDockPanelPanel, DockPanel.VisibilityProperty, IsVisibleBinding);
            }

            //das wird gesetzt
            if (RowHeightOverride > 0)
            {
                // A fixed override height replaces the binding to the row height, so the panel
                // does not grow with multi-line rows.
                newDockPanelPanel.Height = RowHeightOverride;
            }
            else
            {
                //Synchronisiert in der Höhe, um nicht leere Button bei Mehrzeilenspalten anzuzeigen 
                Binding newBinding = new Binding(FrameworkElement.ActualHeightProperty.Name);
                // AncestorLevel 1 picks the nearest enclosing SiCDataGridRow. The panel's Height
                // tracks that row's ActualHeight.
                newBinding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(SiCDataGridRow), 1);
                SiCDataGridHelper.ApplyBinding(newDockPanelPanel, DockPanel.HeightProperty, newBinding);
            }

            SiCButton newButton = new SiCButton();
            // This subscribes at creation. newDockPanelPanel_Loaded removes and re-adds the same
            // handler, so the button keeps one subscription.
            newButton.IsEnabledChanged += new DependencyPropertyChangedEventHandler(Button_IsEnabledChanged);
            newButton.IsTabStop = false;
            newButton.IsContentQuadratic = false; // --> Soll keine Ellipse sondern immer ein Viereck im DataGrid sein.
            // The same attached value is set on grid cells, so the button and its cell share this
            // setting.
            newButton.SetValue(SiCFrameworkElementService.PreventVisualEnabledStackingProperty, true);

            // Command and CommandParameter are only bound when the column supplies those bindings;
            // otherwise the button has no command.
            if (CommandBinding != null)
            {
                SiCDataGridHelper.ApplyBinding(newButton, SiCButton.CommandProperty, CommandBinding);
            }
            if (CommandParameterBinding != null)
            {
                SiCDataGridHelper.ApplyBinding(newButton, SiCButton.CommandParameterProperty, CommandParameterBinding);
            }
            // An explicit ContentGeometryBinding wins; otherwise the button's geometry is synced
            // from the column's own ContentGeometry property.
            if (ContentGeometryBinding != null)
            {
                SiCDataGridHelper.ApplyBinding(newButton, SiCButton.ContentGeometryProperty, ContentGeometryBinding);
            }
            else
            {
                SiCDataGridHelper.SyncColumnProperty(this, newButton, SiCButton.ContentGeometryProperty, SiCDataGridButtonColumn.ContentGeometryProperty);
            }

            //Color.Neu
            Binding colorBinding = new Binding(TextElement.ForegroundProperty.Name);
            colorBinding.Mode = BindingMode.OneWay;
            // The button's Foreground is bound one-way to the nearest DataGridCell's Foreground,
            // so the icon colour follows the cell's colour changes.
            colorBinding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridCell), 1);
            SiCDataGridHelper.ApplyBinding(newButton, SiCButton.ForegroundProperty, colorBinding);

            //Create new ToolTip
            SiCToolTip newToolTip = new SiCToolTip();
            if (!ToolTipIsBold)
            {
                newToolTip.FontWeight = FontWeights.Normal;
            }

            // Button_IsEnabledChanged relies on this structure: the ToolTip is a SiCToolTip whose
            // Content is a SiCTextBlock.
            newButton.ToolTip = newToolTip;

            SiCTextBlock newTextBlock = new SiCTextBlock();
            newToolTip.Content = newTextBlock;

            //Neu.Color
            colorBinding = new Binding(TextElement.ForegroundProperty.Name);
            colorBinding.Mode = BindingMode.OneWay;
            // The tooltip text colour is bound to the button's Foreground, except in the Condensed
            // and Fluent styles, where it is left unbound.
            colorBinding.Source = newButton;
            if (SiCThemeSettings.CurrentControlStyle != EControlStyle.Condensed && SiCThemeSettings.CurrentControlStyle != EControlStyle.Fluent)
                SiCDataGridHelper.ApplyBinding(newTextBlock, TextBlock.ForegroundProperty, colorBinding);

            // This sets the starting tooltip text from DescriptionBinding if one is given,
            // otherwise from the column's Description.
            if (DescriptionBinding != null)
            {
                SiCDataGridHelper.ApplyBinding(newTextBlock, TextBlock.TextProperty, DescriptionBinding);
            }
            else
            {
                SiCDataGridHelper.SyncColumnProperty(this, newTextBlock, TextBlock.TextProperty, SiCDataGridButtonColumn.DescriptionProperty);
            }

            if (SiCThemeSettings.CurrentControlStyle == EControlStyle.Fluent)
            {
                // The Fluent layout uses a fixed 40×40 button docked right with no separators. The
                // StylePattern and ButtonVerticalAlignment columns are ignored here.
                newButton.Height = 40;
                newButton.Width = 40;
                newButton.HorizontalContentAlignment = HorizontalAlignment.Center;
                newButton.StylePattern = SiEStylePatternButton.OnlyContent;
                newButton.SetValue(DockPanel.DockProperty, Dock.Right);
            }
            else
            {
                //Left
                SiCHighPerformanceSeparator newHighPerformanceSeparatorLeft = new SiCHighPerformanceSeparator();
                newHighPerformanceSeparatorLeft.CurrentOrientation = System.Windows.Controls.Orientation.Vertical;
                newHighPerformanceSeparatorLeft.SetValue(DockPanel.DockProperty, Dock.Left);
                // The left separator is the panel's first child, and the right separator the
                // second, in this layout.
                newDockPanelPanel.Children.Add(newHighPerformanceSeparatorLeft);

                //Right
                SiCHighPerformanceSeparator newHighPerformanceSeparatorRight = new SiCHighPerformanceSeparator();
                if (HasAdditionalActionOnTheRightBinding != null)
                {
                    // If a HasAdditionalActionOnTheRightBinding is given, it drives the visibility
                    // of the right separator directly.
                    SiCDataGridHelper.ApplyBinding(newHighPerformanceSeparatorRight, SiCHighPerformanceSeparator.VisibilityProperty, HasAdditionalActionOnTheRightBinding);
                }
                else
                {
                    // Otherwise, visibility is bound one-way to this column's
                    // HasAdditionalActionOnTheRight value, through the converter in
                    // BoolToVisibilityInverter mode with Collapsed as the parameter.
                    Binding newBinding = new Binding(SiCDataGridActionColumn.HasAdditionalActionOnTheRightProperty.Name);
                    newBinding.Mode = BindingMode.OneWay;
                    newBinding.Source = this;
                    newBinding.Converter = new SiCUniversalVisibilityConverterExtension(VisibilityConverterMode.BoolToVisibilityInverter);
                    newBinding.ConverterParameter = Visibility.Collapsed;
                    SiCDataGridHelper.ApplyBinding(newHighPerformanceSeparatorRight, SiCHighPerformanceSeparator.VisibilityProperty, newBinding);
                }
                newHighPerformanceSeparatorRight.CurrentOrientation = System.Windows.Controls.Orientation.Vertical;
                newHighPerformanceSeparatorRight.SetValue(DockPanel.DockProperty, Dock.Right);
                newDockPanelPanel.Children.Add(newHighPerformanceSeparatorRight);

                newButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                newButton.VerticalAlignment = ButtonVerticalAlignment;
                // Unlike ButtonVerticalAlignment, the button's StylePattern stays synced with the
                // column.
                SiCDataGridHelper.SyncColumnProperty(this, newButton, SiCButton.StylePatternProperty, StylePatternProperty);
                // The button is added last, after the separators. With the DockPanel's default
                // LastChildFill it takes the width the separators leave.
                newButton.SetValue(DockPanel.DockProperty, Dock.Left);
            }

            //add the Button to the DockPanel
            newDockPanelPanel.Children.Add(newButton);

            //return this, what we created
            return newDockPanelPanel;
        }

        private void newDockPanelPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            // The sender is the panel created in GenerateActionControl. Both mouse events share
            // one handler, so both are detached here.
            DockPanel theDockPanel = sender as DockPanel;
            if (theDockPanel != null)
            {
                theDockPanel.PreviewMouseLeftButtonDown -= newDockPanelPanel_PreviewMouseLeftButtonDown;
                theDockPanel.MouseLeftButtonDown -= newDockPanelPanel_PreviewMouseLeftButtonDown;

                // Children[0] is only a SiCButton when the button is the panel's only child, as in
                // the Fluent layout. Otherwise the cast gives null and the button's handler is
                // left alone.
                SiCButton theSiCButton = (theDockPanel.Children[0] as SiCButton);
                if (theSiCButton != null)
                {
                    theSiCButton.IsEnabledChanged -= new DependencyPropertyChangedEventHandler(Button_IsEnabledChanged);
                }
            }
        }

        private void newDockPanelPanel_Loaded(object sender, RoutedEventArgs e)
        {
            DockPanel theDockPanel = sender as DockPanel;
            if (theDockPanel != null)
            {
                // The same handler serves the tunnelling and the bubbling left-button press, so a
                // press on the panel background is stopped on either route.
                theDockPanel.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(newDockPanelPanel_PreviewMouseLeftButtonDown);
                theDockPanel.MouseLeftButtonDown += new MouseButtonEventHandler(newDockPanelPanel_PreviewMouseLeftButtonDown);

                SiCButton theSiCButton = (theDockPanel.Children[0] as SiCButton);
                if (theSiCButton != null)
                {
                    // Removing before adding keeps exactly one subscription, even though
                    // GenerateActionControl already subscribed and Loaded can fire more than once.
                    theSiCButton.IsEnabledChanged -= new DependencyPropertyChangedEventHandler(Button_IsEnabledChanged);
                    theSiCButton.IsEnabledChanged += new DependencyPropertyChangedEventHandler(Button_IsEnabledChanged);
                }
            }
        }

        /// <summary>
        /// Handler für die Änderung des IsEnabled-Wertes des Buttons
        /// Setzt den Wert des Tooltips auf einen anderen Wert, wenn der Button nicht enabled ist
        /// </summary>
        /// <param name="sender">Der Sender</param>
        /// <param name="e">Die EventArgs</param>
        private void Button_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This returns quietly when the sender is not a SiCButton.
            SiCButton button = sender as SiCButton;
            if (button == null)
                return;

            DockPanel buttonParent = button.Parent as DockPanel;
            // The swap only happens when a disabled tooltip is set, the button is visible, and its
            // parent DockPanel is enabled. A disabled parent leaves the current text unchanged.
            if (DisabledButtonToolTip != null && button.IsVisible && buttonParent != null && buttonParent.IsEnabled)
            {
                // The column's ShowOnDisabled setting is copied to the button, so the disabled
                // tooltip can show while the button cannot be clicked. A false value is never
                // copied back.
                if (ToolTipService.GetShowOnDisabled(this))
                {
                    ToolTipService.SetShowOnDisabled(button, true);
                }

                // This cast chain assumes the tooltip structure built in GenerateActionControl.
                SiCTextBlock toolTip = (button.ToolTip as SiCToolTip).Content as SiCTextBlock;
                // When enabled, the button shows the column's Description. When disabled, it shows
                // DisabledButtonToolTip.
                if (button.IsEnabled)
                    toolTip.Text = this.Description;
                else
                    toolTip.Text = DisabledButtonToolTip;
            }
        }

        /// <summary>
        /// Eventhandler für das Preventing vom Clicken auf den Hintergrund bzw. im SiCDataGridCell
        /// </summary>
        /// <param name="sender">Der Sender</param>
        /// <param name="e">Die EventArgs</param>
        private void newDockPanelPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //Beenden wenn Cell angeklickt wird
            if (e.Source is SiCButton == false)
            {
                // Marking a press that did not come from a SiCButton (the background or a
                // separator) as handled keeps it from reaching further handlers such as the
                // cell's. Presses on the button pass through.
                e.Handled = true;
                return;
            }
        }
    }
}
