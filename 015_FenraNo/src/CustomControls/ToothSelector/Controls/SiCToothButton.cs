using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using FenraNo.CustomControls.ToothSelector.Model;
using FenraNo.Manager;
using T = FenraNo.CustomControls.ToothSelector.Model.SiEToothSelectionState;


namespace FenraNo.CustomControls.ToothSelector.Controls
{
    /// <summary>
    /// Stellt einen Button für die Zahnauswahl dar.
    /// </summary>
    /// <seealso cref="System.Windows.Controls.Primitives.ButtonBase" />
    public class SiCToothButton : ButtonBase
    {
        #region Fields

        #region Dependency Properties

        #region HasLayerWithRestoration

        /// <summary>Die <see cref="DependencyProperty"/> <see cref="HasLayerWithRestoration"/>. </summary>
        public static readonly DependencyProperty HasLayerWithRestorationrProperty = DependencyProperty.Register("HasLayerWithRestoration", typeof(bool), typeof(SiCToothButton), new FrameworkPropertyMetadata(false));

        #endregion HasLayerWithRestoration

        #region VirtualLayerHintMargin

        /// <summary>Die <see cref="DependencyProperty"/> <see cref="VirtualLayerHintMargin"/>. </summary>
        public static readonly DependencyProperty VirtualLayerHintMarginProperty = DependencyProperty.Register("VirtualLayerHintMargin", typeof(Thickness), typeof(SiCToothButton), new FrameworkPropertyMetadata(new Thickness(0.0), null, CoerceVirtualLayerHintMargin));

        #endregion VirtualLayerHintMargin

        #region VirtualLayerHintPosX

        /// <summary>Die <see cref="DependencyProperty"/> <see cref="VirtualLayerHintPosX"/>. </summary>
        public static readonly DependencyProperty VirtualLayerHintPosXProperty =
          DependencyProperty.Register("VirtualLayerHintPosX", typeof(double), typeof(SiCToothButton), new FrameworkPropertyMetadata(0.0));

        #endregion VirtualLayerHintPosX

        #region VirtualLayerHintPosY

        /// <summary>Die <see cref="DependencyProperty"/> <see cref="VirtualLayerHintPosY"/>. </summary>
        public static readonly DependencyProperty VirtualLayerHintPosYProperty =
          DependencyProperty.Register("VirtualLayerHintPosY", typeof(double), typeof(SiCToothButton), new FrameworkPropertyMetadata(0.0));

        #endregion VirtualLayerHintPosY

        #region IsGroupHighlighted

        /// <summary>Die <see cref="DependencyProperty"/> <see cref="IsGroupHighlighted"/>. </summary>
        public static readonly DependencyProperty IsGroupHighlightedProperty =
          DependencyProperty.Register("IsGroupHighlighted", typeof(bool), typeof(SiCToothButton), new FrameworkPropertyMetadata(false));

        #endregion IsGroupHighlighted

        #endregion Dependency Properties

        #endregion Fields

        #region Properties

        #region Dependency Property Wrappers

        #region HasLayerWithRestoration

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der festlegt, ob dieser entsprechende Zahn eine Ebene mit einer Restauration vorweisen kann.
        /// </summary>
        /// <value>
        /// 	<see langword="true"/> wenn der entsprechende Zahn eine Ebene mit einer Restauration vorweist, ansonsten <see langword="false"/>.
        /// </value>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt, ob dieser entsprechende Zahn eine Ebene mit einer Restauration vorweisen kann.")]
        public bool HasLayerWithRestoration
        {
            get => (bool)GetValue(HasLayerWithRestorationrProperty);
            set => SetValue(HasLayerWithRestorationrProperty, value);
        }

        #endregion HasLayerWithRestoration

        #region VirtualLayerHintMargin

        /// <summary>
        /// Gibt zurück oder setzt eine Margin für das Icon, das als Hinweis für das Vorhandensein von mehreren Ebenen angezeigt wird.
        /// </summary>
        /// <value>Gibt die Margin für das Icon, das als Hinweis für das Vorhandensein von mehreren Ebenen angezeigt wird, zurück oder setzt diese.</value>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description(
          "Gibt zurück oder setzt eine Margin für das Icon, das als Hinweis für das Vorhandensein von mehreren Ebenen angezeigt wird."
          )]
        public Thickness VirtualLayerHintMargin
        {
            get => (Thickness)GetValue(VirtualLayerHintMarginProperty);
            private set => SetValue(VirtualLayerHintMarginProperty, value);
        }

        /// <summary>
        /// Korrigiert den Wert für <see cref="VirtualLayerHintMargin"/>.
        /// </summary>
        /// <param name="d">Die <see cref="DependencyObject"/>, für die der Wert korrigiert werden soll.</param>
        /// <param name="baseValue">Der zu korrigierende Wert.</param>
        /// <returns>Der korrigierte Wert.</returns>
        private static object CoerceVirtualLayerHintMargin(DependencyObject d, object baseValue)
        {
            // Ermitteln des X/Y-Wertes
            double xOffset = (double)d.GetValue(VirtualLayerHintPosXProperty);
            double yOffset = (double)d.GetValue(VirtualLayerHintPosYProperty);

            // Erstellen der Position
            Thickness margin = new Thickness(0.0);

            // Wert korrigieren
            if (xOffset < 0.0)
            {
                margin.Left = xOffset;
            }
            else if (xOffset > 0.0)
            {
                margin.Right = -xOffset;
            }

            // Wert korrigieren
            if (yOffset < 0.0)
            {
                margin.Top = yOffset;
            }
            else if (yOffset > 0.0)
            {
                margin.Bottom = -yOffset;
            }

            return margin;
        }

        #endregion VirtualLayerHintMargin

        #region VirtualLayerHintPosX

        /// <summary>
        /// Gibt zurück oder setzt die X-Koordinate der Position des Icon, das als Hinweis für das Vorhandensein von mehreren Ebenen angezeigt wird.
        /// </summary>
        /// <value>Gibt die X-Koordinate der Position des Icon, das als Hinweis für das Vorhandensein von mehreren Ebenen angezeigt wird, zurück oder legt diese fest.</value>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description(
          "Gibt zurück oder setzt die X-Koordinate der Position des Icon, das als Hinweis für das Vorhandensein von mehreren Ebenen angezeigt wird."
          )]
        public double VirtualLayerHintPosX
        {
            get => (double)GetValue(VirtualLayerHintPosXProperty);
            set => SetValue(VirtualLayerHintPosXProperty, value);
        }

        #endregion VirtualLayerHintPosX

        #region VirtualLayerHintPosY

        /// <summary>
        /// Gibt zurück oder setzt die Y-Koordinate der Position des Icon, das als Hinweis für das Vorhandensein von mehreren Ebenen angezeigt wird.
        /// </summary>
        /// <value>Gibt die Y-Koordinate der Position des Icon, das als Hinweis für das Vorhandensein von mehreren Ebenen angezeigt wird, zurück oder legt diese fest.</value>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description(
          "Gibt zurück oder setzt die Y-Koordinate der Position des Icon, das als Hinweis für das Vorhandensein von mehreren Ebenen angezeigt wird."
          )]
        public double VirtualLayerHintPosY
        {
            get => (double)GetValue(VirtualLayerHintPosYProperty);
            set => SetValue(VirtualLayerHintPosYProperty, value);
        }

        #endregion VirtualLayerHintPosY

        #region IsGroupHighlighted

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, ob der entsprechende Zahn als Teil einer Gruppe hervorgehoben werden soll.
        /// </summary>
        /// <value>
        /// 	<see langword="true"/> wenn der entsprechende Zahn als Teil einer Gruppe hervorgehoben werden soll, ansonsten <see langword="false"/>.
        /// </value>
        public bool IsGroupHighlighted
        {
            get => (bool)GetValue(IsGroupHighlightedProperty);
            set => SetValue(IsGroupHighlightedProperty, value);
        }

    #endregion IsGroupHighlighted

    #endregion Dependency Property Wrappers

    #region For context menu support

    /// <summary>
    /// Gibt zurück oder setzt eine <see cref="List"/>, mit allen <see cref="ICommand"/>s der <see cref="ContextMenu"/>.
    /// </summary>
    /// <value>Eine <see cref="List"/>, mit allen <see cref="ICommand"/>s der <see cref="ContextMenu"/>.</value>
    public List<ICommand> ContextMenuCommandList { get; private set; }

        /// <summary>
        /// Wird ausgeführt, wenn der Eintrag einer <see cref="ContextMenu"/> angeklickt wird.
        /// </summary>
        /// <param name="sender">Der Absender der Nachricht.</param>
        /// <param name="e">Die Argumente des Events.</param>
        private void ExecuteContextMenuCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Ermitteln des Commands
            RoutedCommand command = e.Command as RoutedCommand;
            if (command != null)
            {
                // Event auslösen
                SiCToothSelectorController.Instance.NotifyContextMenuCommandClicked(
            (SiCToothSelectorElementRepresentationBase)DataContext, command.Name);
            }
        }

        #endregion For context menu support

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initialisiert die statischen Member der <see cref="SiCToothButton"/>-Klasse.
        /// </summary>
        static SiCToothButton()
        {
            // Define that this type is going to use a key from its own metadata to look up its Style from Generic.xaml
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCToothButton),
              new FrameworkPropertyMetadata(typeof(SiCToothButton)));
        }
        #endregion Constructors

        #region Events

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            this.isMouseOverButton = true;
            if (SiCTouchManager.Instance.IsTouchOptimizationEnabled)
            {
                return;
            }
            ((SiCToothRepresentation)this.DataContext).TooltipData.ToothNumber = this.ToothNumber;
            ((SiCToothRepresentation)this.DataContext).IsMouseOver = true;
            SiCToothSelectorController.Instance.NotifyElementMouseOver((SiCToothRepresentation)this.DataContext);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            this.isMouseOverButton = false;
            if (SiCTouchManager.Instance.IsTouchOptimizationEnabled)
            {
                return;
            }
            ((SiCToothRepresentation)this.DataContext).IsMouseOver = false;
            SiCToothSelectorController.Instance.NotifyElementMouseOver((SiCToothRepresentation)this.DataContext);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (this.isMouseOverButton && !this.isMouseButtonDown)
            {
                this.isMouseButtonDown = true;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Kontextmenü aktualisieren
            bool isContextMenuUpdated = this.UpdateContextMenu(true);
            if (isContextMenuUpdated)
            {
                // Event für das Öffnen und Schließen des Kontextmenüs registrieren
                this.ContextMenu.IsVisibleChanged += this.OnContextMenuOpeningByLeftMouseButton;

                // Kontextmenü anzeigen
                this.ContextMenu.IsOpen = true;
            }
            else
            {
                if (this.isMouseButtonDown && this.isMouseOverButton)
                {
                    // Event auslösen
                    SiCToothSelectorController.Instance.NotifyElementClicked(
            (SiCToothSelectorElementRepresentationBase)this.DataContext, true);
                }
            }
            this.isMouseButtonDown = false;
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            if (this.isMouseOverButton && !this.isMouseButtonDown)
            {
                this.isMouseButtonDown = true;
            }
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            // Kontextmenü aktualisieren
            bool isContextMenuUpdated = this.UpdateContextMenu(false);
            if (!isContextMenuUpdated)
            {
                if (this.isMouseButtonDown && this.isMouseOverButton)
                {
                    // Event auslösen
                    SiCToothSelectorController.Instance.NotifyElementClicked(
                        (SiCToothSelectorElementRepresentationBase)this.DataContext, false);
                }
            }
            this.isMouseButtonDown = false;
        }

        private void OnContextMenuOpeningByLeftMouseButton(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Manuelles Auslösen dieses Events, da es nicht automatisch ausgelöst wird
            this.OnContextMenuOpening(null);

            // Event für das Schließen registrieren
            this.ContextMenu.IsVisibleChanged -= this.OnContextMenuOpeningByLeftMouseButton;
            this.ContextMenu.IsVisibleChanged += this.OnContextMenuClosingByLeftMouseButton;
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            SiCToothRepresentation element = this.DataContext as SiCToothRepresentation;
            if (element != null && element.IsContextMenuEnabled && element.ContextMenuItems != null)
            {
                foreach (SiCContextMenuItem item in element.ContextMenuItems)
                {
                    // Eventhandler registrieren
                    item.MouseEnter += this.MouseOverContextMenuItemHandler;
                    item.MouseLeave += this.MouseOverContextMenuItemHandler;
                }
            }
        }

        private void OnContextMenuClosingByLeftMouseButton(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Manuelles Auslösen dieses Events, da es nicht automatisch ausgelöst wird
            this.OnContextMenuClosing(null);

            // Event für das Schließen deregistrieren
            this.ContextMenu.IsVisibleChanged -= this.OnContextMenuClosingByLeftMouseButton;
        }

        protected override void OnContextMenuClosing(ContextMenuEventArgs e)
        {
            base.OnContextMenuClosing(e);
            SiCToothRepresentation element = this.DataContext as SiCToothRepresentation;
            if (element != null && element.IsContextMenuEnabled && element.ContextMenuItems != null)
            {
                foreach (SiCContextMenuItem item in element.ContextMenuItems)
                {
                    // Eventhandler-Aufrufe behandeln
                    item.MouseEnter -= this.MouseOverContextMenuItemHandler;
                    item.MouseLeave -= this.MouseOverContextMenuItemHandler;
                }
            }
        }

        /// <summary>
        /// Wird ausgelöst, wenn sich die Zahnnummer für den entsprechenden Button ändert.
        /// </summary>
        /// <param name="d">Die Instanz der <see cref="SiCToothButton"/>-Klasse.</param>
        /// <param name="e">Die Argumente des Events.</param>
        protected static void ToothNumberPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SiCToothButton button = d as SiCToothButton;
            if (button != null)
            {
                // Binding für den entsprechenden Zahn setzen
                Binding binding = new Binding(String.Format("Tooths[{0}]", e.NewValue))
                {
                    Source = SiCToothSelectorController.Instance,
                    Mode = BindingMode.OneWay
                };
                button.SetBinding(DataContextProperty, binding);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == SelectionStateProperty || e.Property == ToothRestorationTypeProperty ||
                e.Property == ToothNumberProperty || e.Property == IsMouseOverProperty || e.Property == IsVisibleProperty || e.Property == IsGroupHighlightedProperty)
            {
                // Hintergrundbilder erneut ermitteln
                this.CoerceValue(MouseOverImageProperty);
                this.CoerceValue(MainImageProperty);
                this.CoerceValue(UnderlayImageProperty);
                this.CoerceValue(BackgroundImageProperty);
                this.CoerceValue(BackgroundImageMarginProperty);

                if (e.Property == ToothRestorationTypeProperty)
                {
                    // Aktuellen Typ hinzufügen
                    this.LastToothRestorationType = this.ToothRestorationType;
                }
            }
            else if (e.Property == VirtualLayerHintPosXProperty || e.Property == VirtualLayerHintPosYProperty)
            {
                // Margin erneut ermitteln
                this.CoerceValue(VirtualLayerHintMarginProperty);
            }
        }

        #endregion Events

        #region Dependency Properties

        #region ToothNumber

        /// <summary>Die <see cref="DependencyProperty"/> <see cref="ToothNumber"/>. </summary>
        public static readonly DependencyProperty ToothNumberProperty =
          DependencyProperty.Register("ToothNumber", typeof(int), typeof(SiCToothButton), new FrameworkPropertyMetadata(-1, ToothNumberPropertyChanged));

        /// <summary>
        /// Gibt zurück oder setzt die Zahnnummer des entsprechenden Buttons.
        /// </summary>
        /// <value>Die Zahnnummer des entsprechenden Buttons.</value>
        public int ToothNumber
        {
            get => (int)GetValue(ToothNumberProperty);
            set => SetValue(ToothNumberProperty, value);
        }

        #endregion ToothNumber

        #region SelectionState

        /// <summary>Die <see cref="DependencyProperty"/> <see cref="SelectionState"/>. </summary>
        public static readonly DependencyProperty SelectionStateProperty =
          DependencyProperty.Register("SelectionState", typeof(SiEToothSelectionState), typeof(SiCToothButton), new FrameworkPropertyMetadata(SiEToothSelectionState.Ignore));

        /// <summary>
        /// Gibt zurück oder setzt den Auswahlzustand des entsprechenden Zahnes.
        /// </summary>
        /// <value>Der Auswahlzustand des entsprechenden Zahnes.</value>
        public SiEToothSelectionState SelectionState
        {
            get => (SiEToothSelectionState)GetValue(SelectionStateProperty);
            set => SetValue(SelectionStateProperty, value);
        }

        #endregion SelectionState

        #region ToothRestorationType

        /// <summary>Die <see cref="DependencyProperty"/> <see cref="ToothRestorationType"/>. </summary>
        public static readonly DependencyProperty ToothRestorationTypeProperty =
          DependencyProperty.Register("ToothRestorationType", typeof(SiEToothRestorationType), typeof(SiCToothButton), new FrameworkPropertyMetadata(SiEToothRestorationType.None));

        /// <summary>
        /// Gibt zurück oder setzt den Restaurationstyp des entsprechenden Zahnes.
        /// </summary>
        /// <value>Der Restaurationstyp des entsprechenden Zahnes.</value>
        public SiEToothRestorationType ToothRestorationType
        {
            get => (SiEToothRestorationType)GetValue(ToothRestorationTypeProperty);
            set => SetValue(ToothRestorationTypeProperty, value);
        }

        #endregion ToothRestorationType

        #region LastToothRestorationType

        /// <summary>Die <see cref="DependencyProperty"/> <see cref="LastToothRestorationType"/>. </summary>
        public static readonly DependencyProperty LastToothRestorationTypeProperty =
          DependencyProperty.Register("LastToothRestorationType", typeof(SiEToothRestorationType), typeof(SiCToothButton), new FrameworkPropertyMetadata(SiEToothRestorationType.None));

        /// <summary>
        /// Gibt den letzten Restaurationstyp für den entsprechenden Zahn zurück.
        /// </summary>
        /// <value>Der letzte Restaurationstyp des entsprechenden Zahnes.</value>
        public SiEToothRestorationType LastToothRestorationType
        {
            get => (SiEToothRestorationType)GetValue(LastToothRestorationTypeProperty);
            set => SetValue(LastToothRestorationTypeProperty, value);
        }

        #endregion LastToothRestorationType

        #region MouseOverImage

        /// <summary>Die <see cref="DependencyProperty"/> <see cref="MouseOverImage"/>. </summary>
        public static readonly DependencyProperty MouseOverImageProperty =
          DependencyProperty.Register("MouseOverImage", typeof(ImageSource), typeof(SiCToothButton), new FrameworkPropertyMetadata(null, null, MouseOverImageCoerceValue));

        /// <summary>
        /// Gibt zurück oder setzt das Hintergrundbild, welches angezeigt werden soll, wenn sich der Mouse-Cursor über dem Button des entsprechenden Zahnes befindet.
        /// </summary>
        /// <value>Das Hintergrundbild, welches angezeigt werden soll, wenn sich der Mouse-Cursor über dem Button des entsprechenden Zahnes befindet.</value>
        public ImageSource MouseOverImage
        {
            get => (ImageSource)GetValue(MouseOverImageProperty);
            set => SetValue(MouseOverImageProperty, value);
        }

        /// <summary>
        /// Korrigiert den Wert für <see cref="MouseOverImage"/>.
        /// </summary>
        /// <param name="d">Die <see cref="DependencyObject"/>, für die der Wert korrigiert werden soll.</param>
        /// <param name="baseValue">Der zu korrigierende Wert.</param>
        /// <returns>Der korrigierte Wert.</returns>
        private static object MouseOverImageCoerceValue(DependencyObject d, object baseValue)
        {
            // Standardwert
            object coercedValue = DependencyProperty.UnsetValue;

            // Button ermitteln
            SiCToothButton tbutton = d as SiCToothButton;
            if (tbutton != null)
            {
                // Modus ermitteln
                bool isCerecMode = SiCToothButton.IsCerecMode();
                bool isMouseOver = tbutton.IsMouseOver || tbutton.IsGroupHighlighted;

                // Bildnamen ermitteln
                string name = null;
                switch (tbutton.ToothRestorationType)
                {
                    case SiEToothRestorationType.None:
                        name = null;
                        break;
                    case SiEToothRestorationType.Preparation:
                    case SiEToothRestorationType.Crown:
                    case SiEToothRestorationType.CrownMultilayer:
                    case SiEToothRestorationType.Inlay:
                    case SiEToothRestorationType.AbutmentMultilayer:
                    case SiEToothRestorationType.Veneer:
                    case SiEToothRestorationType.CrownAbutment:
                    case SiEToothRestorationType.AutoDetect:
                    case SiEToothRestorationType.DentureTooth:
                        name = "ToothGlow";
                        break;
                    case SiEToothRestorationType.Missing:
                    case SiEToothRestorationType.DottedLine:
                        name = "MissingGlow";
                        break;
                    case SiEToothRestorationType.Abutment:
                        name = "AbutmentGlow";
                        break;
                    case SiEToothRestorationType.Pontic:
                    case SiEToothRestorationType.Telescope:
                    case SiEToothRestorationType.Framework:
                    case SiEToothRestorationType.FrameworkPontic:
                        name = tbutton.ToothRestorationType + "Glow";
                        break;
                    case SiEToothRestorationType.ImplantPlanning:
                    case SiEToothRestorationType.ImplantPlanningUnused:
                        if (tbutton.IsLastTypeCrownType() && isMouseOver)
                        {
                            name = "ToothGlow";
                        }
                        else
                        {
                            name = tbutton.ToothRestorationType + "Glow";
                        }
                        break;
                    case SiEToothRestorationType.Bar:
                        name = isCerecMode ? null : "BarGlow";
                        break;
                    case SiEToothRestorationType.BarAbutment:
                        name = isCerecMode ? null : "BarAbutmentGlow";
                        break;
                }

                // Name wurde erstellt?
                if (name != null)
                {
                    // Namen formatieren
                    name = String.Format("IDI_{0}{1}", name, tbutton.ToothNumber);

                    // Ressource ermitteln
                    coercedValue = Application.Current.TryFindResource(new ComponentResourceKey(typeof(SiCToothButton), name));
                }
                else
                {
                    coercedValue = null;
                }
            }
            return coercedValue;
        }

        #endregion MouseOverImage

        #region MainImage

        /// <summary>Die <see cref="DependencyProperty"/> <see cref="MainImage"/>. </summary>
        public static readonly DependencyProperty MainImageProperty =
          DependencyProperty.Register("MainImage", typeof(ImageSource), typeof(SiCToothButton), new FrameworkPropertyMetadata(null, null, MainImageCoerceValue));

        /// <summary>
        /// Gibt zurück oder setzt das Hauptbild, welches angezeigt werden soll.
        /// </summary>
        /// <value>Das Hintergrundbild, welches angezeigt werden soll.</value>
        public ImageSource MainImage
        {
            get => (ImageSource)GetValue(MainImageProperty);
            set => SetValue(MainImageProperty, value);
        }

        /// <summary>
        /// Korrigiert den Wert für <see cref="MainImage"/>.
        /// </summary>
        /// <param name="d">Die <see cref="DependencyObject"/>, für die der Wert korrigiert werden soll.</param>
        /// <param name="baseValue">Der zu korrigierende Wert.</param>
        /// <returns>Der korrigierte Wert.</returns>
        private static object MainImageCoerceValue(DependencyObject d, object baseValue)
        {
            // Standardwert
            object coercedValue = DependencyProperty.UnsetValue;

            // Button ermitteln
            SiCToothButton tbutton = d as SiCToothButton;
            if (tbutton != null)
            {
                // Modus ermitteln
                bool isCerecMode = SiCToothButton.IsCerecMode();
                bool isMouseOver = tbutton.IsMouseOver || tbutton.IsGroupHighlighted;

                // Bildnamen ermitteln
                string name = null;
                string state = null;
                switch (tbutton.SelectionState)
                {
                    case T.Focus:
                        state = isCerecMode ? "P_" : "B_";
                        break;

                    case T.Selected:
                        state = "O_";
                        break;

                    case T.MouseOver:
                        state = "B_";
                        break;

                    default:
                        state = isCerecMode ? "B_" : "";
                        break;
                }
                switch (tbutton.ToothRestorationType)
                {
                    case SiEToothRestorationType.None:
                    case SiEToothRestorationType.Missing:
                    case SiEToothRestorationType.DottedLine:
                        name = null;
                        break;

                    case SiEToothRestorationType.Preparation:
                        name = isCerecMode ? "Crown" : "Preparation";
                        break;

                    case SiEToothRestorationType.Abutment:
                    case SiEToothRestorationType.Inlay:
                    case SiEToothRestorationType.Veneer:
                    case SiEToothRestorationType.CrownAbutment:
                    case SiEToothRestorationType.Pontic:
                    case SiEToothRestorationType.Telescope:
                    case SiEToothRestorationType.Framework:
                    case SiEToothRestorationType.FrameworkPontic:
                        if (state != null)
                        {
                            name = name + state + (isCerecMode || tbutton.ToothRestorationType != SiEToothRestorationType.Pontic ? tbutton.ToothRestorationType.ToString() : "Crown");
                        }
                        break;

                    case SiEToothRestorationType.Crown:
                        if ((tbutton.LastToothRestorationType == SiEToothRestorationType.ImplantPlanning || tbutton.LastToothRestorationType == SiEToothRestorationType.ImplantPlanningUnused) && isMouseOver)
                        {
                            name = name + state + "CrownAbutment";
                        } else if (state != null)
                        {
                            name = name + state + tbutton.ToothRestorationType.ToString();
                        }
                        break;

                    case SiEToothRestorationType.DentureTooth:
                        if (state != null)
                        {
                            name = name + state + SiEToothRestorationType.Crown.ToString();
                        }
                        break;

                    case SiEToothRestorationType.AutoDetect:
                        name = "A_Crown";
                        if (tbutton.SelectionState == SiEToothSelectionState.Selected)
                        {
                            name = "O_Crown";
                        }
                        break;

                    case SiEToothRestorationType.AbutmentMultilayer:
                        if (state != null)
                        {
                            name = state + "Abutment";
                        }
                        break;

                    case SiEToothRestorationType.CrownMultilayer:
                        if (state != null)
                        {
                            name = state + "Framework";
                        }
                        break;

                    case SiEToothRestorationType.ImplantPlanning:
                        if (state != null)
                        {
                            if (tbutton.IsLastTypeCrownType() && isMouseOver)
                            {
                                name = name + state + "CrownAbutment";
                            }
                            else
                            {
                                name = name + state + (isCerecMode ? "" : "InLab") + tbutton.ToothRestorationType.ToString();
                            }
                        }
                        break;

                    case SiEToothRestorationType.ImplantPlanningUnused:
                        if (state != null)
                        {
                            if (tbutton.IsLastTypeCrownType() && isMouseOver)
                            {
                                name = name + state + "CrownAbutment";
                            }
                            else
                            {
                                name = name + state + SiEToothRestorationType.ImplantPlanning.ToString();
                            }
                        }
                        break;
                    case SiEToothRestorationType.Bar:
                    case SiEToothRestorationType.BarAbutment:
                        name = isCerecMode ? null : state + tbutton.ToothRestorationType.ToString();
                        break;
                }

                // Name wurde erstellt?
                if (name != null)
                {
                    // Namen formatieren
                    name = String.Format("IDI_{0}{1}", name, tbutton.ToothNumber);

                    // Ressource ermitteln
                    coercedValue = Application.Current.TryFindResource(new ComponentResourceKey(typeof(SiCToothButton), name));
                }
                else
                {
                    coercedValue = null;
                }
            }
            return coercedValue;
        }

        #endregion MainImage

        #region UnderlayImage

        /// <summary>Die <see cref="DependencyProperty"/> <see cref="UnderlayImage"/>. </summary>
        public static readonly DependencyProperty UnderlayImageProperty =
          DependencyProperty.Register("UnderlayImage", typeof(ImageSource), typeof(SiCToothButton), new FrameworkPropertyMetadata(null, null, UnderlayImageCoerceValue));

        /// <summary>
        /// Gibt zurück oder setzt das Underlay-Hintergrundbild, welches angezeigt werden soll.
        /// </summary>
        /// <value>Das Underlay-Hintergrundbild, welches angezeigt werden soll.</value>
        public ImageSource UnderlayImage
        {
            get => (ImageSource)GetValue(UnderlayImageProperty);
            set => SetValue(UnderlayImageProperty, value);
        }

        /// <summary>
        /// Korrigiert den Wert für <see cref="UnderlayImage"/>.
        /// </summary>
        /// <param name="d">Die <see cref="DependencyObject"/>, für die der Wert korrigiert werden soll.</param>
        /// <param name="baseValue">Der zu korrigierende Wert.</param>
        /// <returns>Der korrigierte Wert.</returns>
        private static object UnderlayImageCoerceValue(DependencyObject d, object baseValue)
        {
            // Standardwert
            object coercedValue = DependencyProperty.UnsetValue;

            // Button ermitteln
            SiCToothButton tbutton = d as SiCToothButton;
            if (tbutton != null)
            {
                // Modus ermitteln
                bool isCerecMode = SiCToothButton.IsCerecMode();
                bool isMouseOver = tbutton.IsMouseOver || tbutton.IsGroupHighlighted;

                // Bildnamen ermitteln
                string name = null;
                string state = null;
                switch (tbutton.SelectionState)
                {
                    case T.Focus:
                        state = isCerecMode ? "P_" : (tbutton.ToothRestorationType == SiEToothRestorationType.Pontic ? "LB_" : "B_");
                        break;

                    case T.Selected:
                        state = "O_";
                        break;

                    default:
                        state = isCerecMode ? "B_" : "";
                        break;
                }
                switch (tbutton.ToothRestorationType)
                {
                    case SiEToothRestorationType.None:
                    case SiEToothRestorationType.Preparation:
                    case SiEToothRestorationType.Abutment:
                    case SiEToothRestorationType.Missing:
                    case SiEToothRestorationType.Pontic:
                    case SiEToothRestorationType.Telescope:
                    case SiEToothRestorationType.Framework:
                    case SiEToothRestorationType.DottedLine:
                    case SiEToothRestorationType.FrameworkPontic:
                    case SiEToothRestorationType.AutoDetect:
                        name = null;
                        break;

                    case SiEToothRestorationType.Crown:
                    case SiEToothRestorationType.DentureTooth:
                        if ((tbutton.LastToothRestorationType == SiEToothRestorationType.ImplantPlanning || tbutton.LastToothRestorationType == SiEToothRestorationType.ImplantPlanningUnused) && isMouseOver)
                        {
                            name = state + "Crown";
                        } else
                        {
                            name = null;
                        }
                        break;

                    case SiEToothRestorationType.Inlay:
                    case SiEToothRestorationType.Veneer:
                        name = isCerecMode ? "Crown" : "Preparation";
                        break;

                    case SiEToothRestorationType.AbutmentMultilayer:
                        if (isMouseOver)
                        {
                            name = state + "Crown";
                        }
                        else
                        {
                            name = null;
                        }
                        break;

                    case SiEToothRestorationType.CrownMultilayer:
                    case SiEToothRestorationType.CrownAbutment:
                        name = state + "Crown";
                        break;

                    case SiEToothRestorationType.ImplantPlanning:
                    case SiEToothRestorationType.ImplantPlanningUnused:
                        if (tbutton.IsLastTypeCrownType() && isMouseOver)
                        {
                            name = state + "Crown";
                        }
                        else
                        {
                            name = null;
                        }
                        break;
                    case SiEToothRestorationType.Bar:
                    case SiEToothRestorationType.BarAbutment:
                        name = isCerecMode ? null : state + tbutton.ToothRestorationType.ToString();
                        break;
                }

                // Name wurde erstellt?
                if (name != null)
                {
                    // Namen formatieren
                    name = String.Format("IDI_{0}{1}", name, tbutton.ToothNumber);

                    // Ressource ermitteln
                    coercedValue = Application.Current.TryFindResource(new ComponentResourceKey(typeof(SiCToothButton), name));
                }
                else
                {
                    coercedValue = null;
                }
            }
            return coercedValue;
        }

        #endregion UnderlayImage

        #region BackgroundImage

        /// <summary>Die <see cref="DependencyProperty"/> <see cref="BackgroundImage"/>. </summary>
        public static readonly DependencyProperty BackgroundImageProperty =
          DependencyProperty.Register("BackgroundImage", typeof(ImageSource), typeof(SiCToothButton), new FrameworkPropertyMetadata(null, null, BackgroundImageCoerceValue));

        /// <summary>
        /// Gibt zurück oder setzt das Hintergrundbild, welches angezeigt werden soll.
        /// </summary>
        /// <value>Das Hintergrundbild, welches angezeigt werden soll.</value>
        public ImageSource BackgroundImage
        {
            get => (ImageSource)GetValue(BackgroundImageProperty);
            set => SetValue(BackgroundImageProperty, value);
        }

        /// <summary>
        /// Korrigiert den Wert für <see cref="BackgroundImage"/>.
        /// </summary>
        /// <param name="d">Die <see cref="DependencyObject"/>, für die der Wert korrigiert werden soll.</param>
        /// <param name="baseValue">Der zu korrigierende Wert.</param>
        /// <returns>Der korrigierte Wert.</returns>
        private static object BackgroundImageCoerceValue(DependencyObject d, object baseValue)
        {
            // Standardwert
            object coercedValue = DependencyProperty.UnsetValue;

            // Button ermitteln
            SiCToothButton tbutton = d as SiCToothButton;
            if (tbutton != null)
            {
                // Bildnamen ermitteln
                string name = null;
                switch (tbutton.ToothRestorationType)
                {
                    case SiEToothRestorationType.None:
                    case SiEToothRestorationType.Preparation:
                    case SiEToothRestorationType.Crown:
                    case SiEToothRestorationType.CrownMultilayer:
                    case SiEToothRestorationType.Inlay:
                    case SiEToothRestorationType.AbutmentMultilayer:
                    case SiEToothRestorationType.Veneer:
                    case SiEToothRestorationType.CrownAbutment:
                    case SiEToothRestorationType.Missing:
                    case SiEToothRestorationType.ImplantPlanning:
                    case SiEToothRestorationType.ImplantPlanningUnused:
                    case SiEToothRestorationType.AutoDetect:
                    case SiEToothRestorationType.Bar:
                    case SiEToothRestorationType.BarAbutment:
                    case SiEToothRestorationType.DentureTooth:
                        name = null;
                        break;
                    case SiEToothRestorationType.Abutment:
                    case SiEToothRestorationType.Pontic:
                    case SiEToothRestorationType.FrameworkPontic:
                        name = tbutton.ToothRestorationType + "Shadow";
                        break;
                    case SiEToothRestorationType.Telescope:
                    case SiEToothRestorationType.Framework:
                        name = "Stump";
                        break;
                    case SiEToothRestorationType.DottedLine:
                        name = "DottedLine";
                        break;
                }

                // Name wurde erstellt?
                if (name != null)
                {
                    // Namen formatieren
                    name = String.Format("IDI_{0}{1}", name, tbutton.ToothNumber);

                    // Ressource ermitteln
                    coercedValue = Application.Current.TryFindResource(new ComponentResourceKey(typeof(SiCToothButton), name));
                }
                else
                {
                    coercedValue = null;
                }
            }
            return coercedValue;
        }

        #endregion BackgroundImage

        #region BackgroundImageMargin

        /// <summary>Die <see cref="DependencyProperty"/> <see cref="BackgroundImageMargin"/>. </summary>
        public static readonly DependencyProperty BackgroundImageMarginProperty =
          DependencyProperty.Register("BackgroundImageMargin", typeof(Thickness), typeof(SiCToothButton), new FrameworkPropertyMetadata(new Thickness(10, 10, -10, -10), null, BackgroundImageMarginCoerceValue));

        /// <summary>
        /// Gibt zurück oder setzt die Margin für das Hintergrundbild, welches angezeigt werden soll.
        /// </summary>
        /// <value>Die Margin für das Hintergrundbild, welches angezeigt werden soll.</value>
        public Thickness BackgroundImageMargin
        {
            get => (Thickness)GetValue(BackgroundImageMarginProperty);
            set => SetValue(BackgroundImageMarginProperty, value);
        }

        /// <summary>
        /// Korrigiert den Wert für <see cref="BackgroundImageMargin"/>.
        /// </summary>
        /// <param name="d">Die <see cref="DependencyObject"/>, für die der Wert korrigiert werden soll.</param>
        /// <param name="baseValue">Der zu korrigierende Wert.</param>
        /// <returns>Der korrigierte Wert.</returns>
        private static object BackgroundImageMarginCoerceValue(DependencyObject d, object baseValue)
        {
            // Standardwert
            object coercedValue = DependencyProperty.UnsetValue;

            // Button ermitteln
            SiCToothButton tbutton = d as SiCToothButton;
            if (tbutton != null)
            {
                // Bildnamen ermitteln
                switch (tbutton.ToothRestorationType)
                {
                    case SiEToothRestorationType.Abutment:
                    case SiEToothRestorationType.FrameworkPontic:
                        coercedValue = new Thickness(0);
                        break;
                    default:
                        coercedValue = new Thickness(10, 10, -10, -10);
                        break;
                }
            }
            return coercedValue;
        }

        #endregion BackgroundImageMargin

        #endregion Dependency Properties

        #region Hilfsmethoden

        /// <summary>
        /// Gibt ob der FenraNo-Modus im CEREC-Modus ist.
        /// </summary>
        /// <returns><see langword="true"/> wenn der FenraNo-Modus im CEREC-Modus ist, ansonsten <see langword="false"/>.</returns>
        private static bool IsCerecMode()
        {
            return SiCToothSelectorController.ToothSelectorDisplayMode == SiEToothSelectorDisplayMode.CERECMode;
        }

        /// <summary>
        /// Gibt ob der aktuelle Restaurationstyp ein Kronentyp ist.
        /// </summary>
        /// <returns><see langword="true"/> wenn es sich um einen Kronentyp handelt, ansonsten <see langword="false"/>.</returns>
        public bool IsLastTypeCrownType()
        {
            return (this.LastToothRestorationType == SiEToothRestorationType.Crown || this.LastToothRestorationType == SiEToothRestorationType.CrownAbutment);
        }

        /// <summary>
        /// Kontextmenü für einen bestimmeten Zahn aktualisieren lassen.
        /// </summary>
        /// <param name="bIsLeftButton">Angabe, ob für die rechte oder linke Maustaste.</param>
        /// <returns><see langword="true"/> wenn das Kontextmenü vorhanden ist, ansonsten <see langword="false"/>.</returns>
        public bool UpdateContextMenu(bool bIsLeftButton)
        {
            bool bHasContextMenu = false;

            SiCToothRepresentation element = this.DataContext as SiCToothRepresentation;
            if (element != null)
            {
                // Neue Items erstellen
                this.ContextMenu = null;
                element.ContextMenuItems = new System.Collections.ObjectModel.ObservableCollection<SiCContextMenuItem>();

                if (element.IsContextMenuEnabled)
                {
                    this.ContextMenuCommandList = new List<ICommand>();
                    // Kontextmenü-Einträge auffüllen
                    foreach (SiCToothSelectorContextMenuCommandInfo contextMenuCommandInfo in element.ContextMenuCommandInfos)
                    {
                        if (contextMenuCommandInfo.IsVisible && (bIsLeftButton == contextMenuCommandInfo.IsLeftCommand))
                        {
                            // Neuen Menüeintrag erstellen
                            SiCContextMenuItem newMenuItem = new SiCContextMenuItem();
                            newMenuItem.IsEnabled = contextMenuCommandInfo.IsEnabled;
                            newMenuItem.Header = contextMenuCommandInfo.Text;
                            RoutedCommand routedCommand = new RoutedCommand(newMenuItem.Header.ToString(), typeof(SiCToothButton));
                            int nIndex = this.ContextMenuCommandList.Count;
                            this.ContextMenuCommandList.Add(routedCommand);
                            newMenuItem.CommandBindings.Add(new CommandBinding(this.ContextMenuCommandList[nIndex], this.ExecuteContextMenuCommand));
                            string strMenuItemCommand = "ContextMenuCommandList[" + nIndex + "]";
                            BindingOperations.SetBinding(newMenuItem, MenuItem.CommandProperty, new Binding(strMenuItemCommand) { Source = this, Mode = BindingMode.OneWay });

                            // Neuen Menüeintrag zur Liste hinzufügen
                            element.ContextMenuItems.Add(newMenuItem);
                        }
                    }
                    if (element.ContextMenuItems != null && element.ContextMenuItems.Count > 0)
                    {
                        // Kontextmenü erstellen
                        this.ContextMenu = new SiCContextMenu();
                        this.ContextMenu.DataContext = element;
                        this.ContextMenu.ItemsSource = element.ContextMenuItems;
                        bHasContextMenu = true;
                    }
                }
            }
            return bHasContextMenu;
        }

        /// <summary>
        /// Eventhandler für das Mouse-Over-Event
        /// </summary>
        /// <param name="sender">Der Element, welcher das Event ausgelöst hat.</param>
        /// <param name="e">Die Eventargumente.</param>
        private void MouseOverContextMenuItemHandler(object sender, MouseEventArgs e)
        {
            SiCContextMenuItem menuItem = sender as SiCContextMenuItem;
            if (menuItem != null)
            {
                SiCToothRepresentation element = menuItem.DataContext as SiCToothRepresentation;
                if (element != null)
                {
                    foreach (SiCToothSelectorContextMenuCommandInfo contextMenuCommandInfo in element.ContextMenuCommandInfos)
                    {
                        if (menuItem.Header.Equals(contextMenuCommandInfo.Text))
                        {
                            foreach (uint nAffectedToothNumber in contextMenuCommandInfo.AffectedToothNumbers)
                            {
                                int nToothIndex = (int)nAffectedToothNumber;
                                SiCToothSelectorController.Instance.Tooths[nToothIndex].IsGroupHighlighted = menuItem.IsMouseOver;
                            }
                            break;
                        }
                    }
                }
            }
            e.Handled = true;
        }

        #endregion Hilfsmethoden

        #region Variables

        /// <summary>
        /// Statusvariable zur Ermittlung, ob sich die Maustaste aktuell über dem Button befindet.
        /// </summary>
        private bool isMouseOverButton;

        /// <summary>
        /// Statusvariable zur Ermittlung, ob die Maustaste aktuell gedrückt wird.
        /// </summary>
        private bool isMouseButtonDown;

        #endregion Variables
    }
}
