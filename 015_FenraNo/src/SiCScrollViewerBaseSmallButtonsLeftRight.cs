using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using FenraNo.Commands;

namespace FenraNo
{
    /// <summary>
    /// Basis-Implementierung für SiCScrollViewer Kinder, die linke und rechte Buttons zum Scrollen haben.
    /// </summary>
    [TemplatePart(Name = TemplatePartNameSiCScrollViewerButtonSmallLeft, Type = typeof(ButtonBase))]
    [TemplatePart(Name = TemplatePartNameSiCScrollViewerButtonSmallRight, Type = typeof(ButtonBase))]
    public class SiCScrollViewerBaseSmallButtonsLeftRight : SiCScrollViewerBase
    {
        private const string TemplatePartNameSiCScrollViewerButtonSmallLeft = @"PART_ToLeftButton";
        private const string TemplatePartNameSiCScrollViewerButtonSmallRight = @"PART_ToRightButton";

        private int _leftRightButtonClickCounter = 0;

        private ICommand _toLeftButtonCommand;
        private ICommand _toRightButtonCommand;

        private ButtonBase _toLeftButton;
        private ButtonBase _toRightButton;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft LeftButtonSingleClickCommand an.
        /// </summary>
        public static readonly DependencyProperty LeftButtonSingleClickCommandProperty;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft RightButtonSingleClickCommand an.
        /// </summary>
        public static readonly DependencyProperty RightButtonSingleClickCommandProperty;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft IsRightButtonActive an.
        /// </summary>
        public static readonly DependencyProperty IsRightButtonActiveProperty;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft IsLeftButtonActive an.
        /// </summary>
        public static readonly DependencyProperty IsLeftButtonActiveProperty;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft IsTopShadowVisible an.
        /// </summary>
        public static readonly DependencyProperty IsTopShadowVisibleProperty;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft UseCustomCommandOnSingleClick an.
        /// </summary>
        public static readonly DependencyProperty UseCustomCommandOnSingleClickProperty;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft CustomSpeed an.
        /// </summary>
        public static readonly DependencyProperty CustomSpeedProperty;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft IsMandatoryHiddenLeft an.
        /// </summary>
        public static readonly DependencyProperty IsMandatoryHiddenLeftProperty;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft IsMandatoryHiddenRight an.
        /// </summary>
        public static readonly DependencyProperty IsMandatoryHiddenRightProperty;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft ScrollableWidthToHorizontalOffsetRatio an.
        /// </summary>
        public static readonly DependencyProperty ScrollableWidthToHorizontalOffsetRatioProperty;

        /// <summary>
        /// Überschreibt standardmäßig die Scroll-Funktionalität des linken Buttons, damit eine geänderte Geschwindigkeit genutzt werden kann. 
        /// </summary>
        public ICommand ToLeftButtonCommand
        {
            get
            {
                if (this._toLeftButtonCommand == null)
                {
                    this._toLeftButtonCommand = new SiCRelayCommand(this.ExecuteToLeftButtonCommand, this.CanExecuteToLeftButtonCommand);
                }

                return this._toLeftButtonCommand;
            }
        }

        /// <summary>
        /// Überschreibt standardmäßig die Scroll-Funktionalität des rechten Buttons, damit eine geänderte Geschwindigkeit genutzt werden kann. 
        /// </summary>
        public ICommand ToRightButtonCommand
        {
            get
            {
                if (this._toRightButtonCommand == null)
                {
                    this._toRightButtonCommand = new SiCRelayCommand(this.ExecuteToRightButtonCommand, this.CanExecuteToRightButtonCommand);
                }

                return this._toRightButtonCommand;
            }
        }

        /// <summary>
        /// Command für einzelnen Click auf den linken Button. Wird nur verwendet wenn UseCustomCommandOnSingleClick=true.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Command für einzelnen Click auf den linken Button. Wird nur verwendet wenn UseCustomCommandOnSingleClick=true.")]
        public ICommand LeftButtonSingleClickCommand
        {
            get
            {
                return (ICommand)this.GetValue(LeftButtonSingleClickCommandProperty);
            }
            set
            {
                this.SetValue(LeftButtonSingleClickCommandProperty, value);
            }
        }

        /// <summary>
        /// Command für einzelnen Click auf den rechten Button. Wird nur verwendet wenn UseCustomCommandOnSingleClick=true.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Command für einzelnen Click auf den rechten Button. Wird nur verwendet wenn UseCustomCommandOnSingleClick=true.")]
        public ICommand RightButtonSingleClickCommand
        {
            get
            {
                return (ICommand)this.GetValue(RightButtonSingleClickCommandProperty);
            }
            set
            {
                this.SetValue(RightButtonSingleClickCommandProperty, value);
            }
        }

        /// <summary>
        /// Property für den rechten Button.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Property für den rechten Button.")]
        public bool IsRightButtonActive
        {
            get
            {
                return (bool)this.GetValue(IsRightButtonActiveProperty);
            }
            set
            {
                this.SetValue(IsRightButtonActiveProperty, value);
            }
        }

        /// <summary>
        /// Property für den linken Button.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Property für den linken Button.")]
        public bool IsLeftButtonActive
        {
            get
            {
                return (bool)this.GetValue(IsLeftButtonActiveProperty);
            }
            set
            {
                this.SetValue(IsLeftButtonActiveProperty, value);
            }
        }

        /// <summary>
        /// Property für die Buttons.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Property für die Buttons.")]
        public bool IsTopShadowVisible
        {
            get
            {
                return (bool)this.GetValue(IsTopShadowVisibleProperty);
            }
            set
            {
                this.SetValue(IsTopShadowVisibleProperty, value);
            }
        }

        /// <summary>
        /// Wenn true kann über die Commands LeftButtonSingleClickCommand und RightButtonSingleClickCommand eine Aktion
        /// ausgelöst werden.
        /// (Beispielsweise das Selektieren des in der jeweiligen Richtung nächsten Elements, vgl. NOVA-25495).
        /// Nur dann werden die beiden Commands angebunden.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Wenn true kann über die Commands LeftButtonSingleClickCommand und RightButtonSingleClickCommand eine Aktion ausgelöst werden." +
                                                            "(Beispielsweise das Selektieren des in der jeweiligen Richtung nächsten Elements, vgl. NOVA-25495)." +
                                                            "Nur dann werden die beiden Commands angebunden.")]
        public bool UseCustomCommandOnSingleClick
        {
            get
            {
                return (bool)this.GetValue(UseCustomCommandOnSingleClickProperty);
            }
            set
            {
                this.SetValue(UseCustomCommandOnSingleClickProperty, value);
            }
        }

        /// <summary>
        /// Gibt an, mit welcher Geschwindigkeit auf Grundlage des Standard Scrollwerts gescrollt werden soll (2 = doppelte Geschwindigkeit etc).
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt an, mit welcher Geschwindigkeit auf Grundlage des Standard Scrollwerts gescrollt werden soll (2 = doppelte Geschwindigkeit etc).")]
        public int CustomSpeed
        {
            get
            {
                return (int)this.GetValue(CustomSpeedProperty);
            }
            set
            {
                this.SetValue(CustomSpeedProperty, value);
            }
        }

        /// <summary>
        /// Gibt an, ob sich ein Pflichtfled links außerhalb des sichtbaren Bereiches befindet.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt an, ob sich ein Pflichtfled links außerhalb des sichtbaren Bereiches befindet.")]
        public bool IsMandatoryHiddenLeft
        {
            get
            {
                return (bool)this.GetValue(IsMandatoryHiddenLeftProperty);
            }
            set
            {
                this.SetValue(IsMandatoryHiddenLeftProperty, value);
            }
        }

        /// <summary>
        /// Gibt an, ob sich ein Pflichtfled rechts außerhalb des sichtbaren Bereiches befindet.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt an, ob sich ein Pflichtfled rechts außerhalb des sichtbaren Bereiches befindet.")]
        public bool IsMandatoryHiddenRight
        {
            get
            {
                return (bool)this.GetValue(IsMandatoryHiddenRightProperty);
            }
            set
            {
                this.SetValue(IsMandatoryHiddenRightProperty, value);
            }
        }

        /// <summary>
        /// Gibt das Verhältnis zwischen ScrollableWidth minus HorizontalOffset an.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt das Verhältnis zwischen ScrollableWidth minus HorizontalOffset an.")]
        public double ScrollableWidthToHorizontalOffsetRatio
        {
            get
            {
                return (double)this.GetValue(ScrollableWidthToHorizontalOffsetRatioProperty);
            }
            set
            {
                this.SetValue(ScrollableWidthToHorizontalOffsetRatioProperty, value);
            }
        }

        /// <summary>
        /// Initializes the <see cref="SiCScrollViewerBaseSmallButtonsLeftRight"/> class.
        /// </summary>
        static SiCScrollViewerBaseSmallButtonsLeftRight()
        {
            LeftButtonSingleClickCommandProperty = DependencyProperty.Register("LeftButtonSingleClickCommand", typeof(ICommand), typeof(SiCScrollViewerBaseSmallButtonsLeftRight), new FrameworkPropertyMetadata(null));
            RightButtonSingleClickCommandProperty = DependencyProperty.Register("RightButtonSingleClickCommand", typeof(ICommand), typeof(SiCScrollViewerBaseSmallButtonsLeftRight), new FrameworkPropertyMetadata(null));
            IsRightButtonActiveProperty = DependencyProperty.Register("IsRightButtonActive", typeof(bool), typeof(SiCScrollViewerBaseSmallButtonsLeftRight), new FrameworkPropertyMetadata(true));
            IsLeftButtonActiveProperty = DependencyProperty.Register("IsLeftButtonActive", typeof(bool), typeof(SiCScrollViewerBaseSmallButtonsLeftRight), new FrameworkPropertyMetadata(true));
            IsTopShadowVisibleProperty = DependencyProperty.Register("IsTopShadowVisible", typeof(bool), typeof(SiCScrollViewerBaseSmallButtonsLeftRight), new FrameworkPropertyMetadata(false));
            UseCustomCommandOnSingleClickProperty = DependencyProperty.Register("UseCustomCommandOnSingleClick", typeof(bool), typeof(SiCScrollViewerBaseSmallButtonsLeftRight), new FrameworkPropertyMetadata(false));
            CustomSpeedProperty = DependencyProperty.Register("CustomSpeed", typeof(int), typeof(SiCScrollViewerBaseSmallButtonsLeftRight), new FrameworkPropertyMetadata(-1));
            IsMandatoryHiddenLeftProperty = DependencyProperty.Register("IsMandatoryHiddenLeft", typeof(bool), typeof(SiCScrollViewerBaseSmallButtonsLeftRight), new FrameworkPropertyMetadata(false));
            IsMandatoryHiddenRightProperty = DependencyProperty.Register("IsMandatoryHiddenRight", typeof(bool), typeof(SiCScrollViewerBaseSmallButtonsLeftRight), new FrameworkPropertyMetadata(false));
            ScrollableWidthToHorizontalOffsetRatioProperty = DependencyProperty.Register("ScrollableWidthToHorizontalOffsetRatio", typeof(double), typeof(SiCScrollViewerBaseSmallButtonsLeftRight), new FrameworkPropertyMetadata(0.0));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCScrollViewerBaseSmallButtonsLeftRight), new FrameworkPropertyMetadata(typeof(SiCScrollViewerBaseSmallButtonsLeftRight)));
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="SiCScrollViewerBaseSmallButtonsLeftRight"/> Klasse.
        /// </summary>
        public SiCScrollViewerBaseSmallButtonsLeftRight() : base()
        {
            // Der statische Descriptor hält die Buttons und das Control fest, solange die Handler angehängt sind.
            this.Loaded += (sender, e) => { this.RemoveButtonHandlers(); this.AddButtonHandlers(); };
            this.Unloaded += (sender, e) => this.RemoveButtonHandlers();
        }

        /// <summary>
        /// Hängt die IsPressed-Handler an den linken und rechten Button.
        /// </summary>
        private void AddButtonHandlers()
        {
            if (null != this._toLeftButton)
            {
                DependencyPropertyDescriptor.FromProperty(ButtonBase.IsPressedProperty, typeof(ButtonBase)).AddValueChanged(this._toLeftButton, this.OnToLeftButtonIsPressedChanged);
            }

            if (null != this._toRightButton)
            {
                DependencyPropertyDescriptor.FromProperty(ButtonBase.IsPressedProperty, typeof(ButtonBase)).AddValueChanged(this._toRightButton, this.OnToRightButtonIsPressedChanged);
            }
        }

        /// <summary>
        /// Entfernt die IsPressed-Handler vom linken und rechten Button.
        /// </summary>
        private void RemoveButtonHandlers()
        {
            if (null != this._toLeftButton)
            {
                DependencyPropertyDescriptor.FromProperty(ButtonBase.IsPressedProperty, typeof(ButtonBase)).RemoveValueChanged(this._toLeftButton, this.OnToLeftButtonIsPressedChanged);
            }

            if (null != this._toRightButton)
            {
                DependencyPropertyDescriptor.FromProperty(ButtonBase.IsPressedProperty, typeof(ButtonBase)).RemoveValueChanged(this._toRightButton, this.OnToRightButtonIsPressedChanged);
            }
        }

        /// <summary>
        /// CommandCallBack für linken Button.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteToLeftButtonCommand(object parameter)
        {
            var returnValue = true;

            // Button nur enabled, wenn noch nach links gescrollt werden kann.
            if (this.CustomSpeed != -1 && this.HorizontalOffset <= 0)
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// CommandCallBack für linken Button.
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteToLeftButtonCommand(object obj)
        {
            this._leftRightButtonClickCounter++;

            // Leider verwendet SiCButton nicht den CommandManager, daher funktioniert die Property NeedsToScroll nicht (NOVA-18806)
            // Daher wird trotzdem ScrollLeft ausgeführt, wenn nicht mehr ist, nach Links zu scrollen ist, das macht aber nichts
            if (this._leftRightButtonClickCounter > 1 || this.UseCustomCommandOnSingleClick == false)
            {
                ScrollBar.LineLeftCommand.Execute(null, this);

                if (this.CustomSpeed != -1)
                {
                    for (var i = 0; i < this.CustomSpeed - 1; i++)
                    {
                        ScrollBar.LineLeftCommand.Execute(null, this);
                    }
                }
            }
        }

        /// <summary>
        /// CommandCallBack für rechten Button.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteToRightButtonCommand(object parameter)
        {
            var returnValue = true;

            // Button nur enabled, wenn noch nach rechts gescrollt werden kann.
            if (this.CustomSpeed != -1 && this.HorizontalOffset >= this.ScrollableWidth)
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// CommandCallBack für rechten Button.
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteToRightButtonCommand(object obj)
        {
            this._leftRightButtonClickCounter++;

            // Leider verwendet SiCButton nicht den CommandManager, daher funktioniert die Property NeedsToScroll nicht (NOVA-18806)
            // Daher wird trotzdem ScrollRight ausgeführt, wenn nicht mehr nach rechts zu scrollen ist, das macht aber nichts
            if (this._leftRightButtonClickCounter > 1 || this.UseCustomCommandOnSingleClick == false)
            {
                ScrollBar.LineRightCommand.Execute(null, this);

                if (this.CustomSpeed != -1)
                {
                    for (var i = 0; i < this.CustomSpeed - 1; i++)
                    {
                        ScrollBar.LineRightCommand.Execute(null, this);
                    }
                }
            }
        }

        /// <summary>
        /// Überschreibt die Funkltionalität von OnApplyTemplate, sorgt für eine Anbindung an den linken und rechten Button (gemäß 
        /// dessen Implementierung im vom momentan einzigen Kind, dem SiCScrollViewer). 
        /// Hier gibt es den Unterschied, dass es an die eigene Implementierung der Commands bindet, damit die Scroll-Geschwindigkeit geändert werden kann.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.RemoveButtonHandlers();

            this._toLeftButton = this.GetTemplateChild(TemplatePartNameSiCScrollViewerButtonSmallLeft) as ButtonBase;
            this._toRightButton = this.GetTemplateChild(TemplatePartNameSiCScrollViewerButtonSmallRight) as ButtonBase;

            this.AddButtonHandlers();
        }

        /// <summary>
        /// Zählt den Counter für linken Button mit (-> fall Click).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnToLeftButtonIsPressedChanged(object sender, EventArgs e)
        {
            if (!this._toLeftButton.IsPressed)
            {
                if (this.LeftButtonSingleClickCommand != null && this._leftRightButtonClickCounter == 1)
                {
                    this.LeftButtonSingleClickCommand.Execute(null);
                }

                this._leftRightButtonClickCounter = 0;
            }
        }

        /// <summary>
        /// Zählt den Counter für rechten Button mit (-> fall Click).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnToRightButtonIsPressedChanged(object sender, EventArgs e)
        {
            if (!this._toRightButton.IsPressed)
            {
                if (this.RightButtonSingleClickCommand != null && this._leftRightButtonClickCounter == 1)
                {
                    this.RightButtonSingleClickCommand.Execute(null);
                }

                this._leftRightButtonClickCounter = 0;
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Wird bei genau diesen beiden Properties die Ratio aktualisiert.
            if (e.Property.Name == "ScrollableWidth")
            {
                this.ScrollableWidthToHorizontalOffsetRatio = (this.ScrollableWidth - this.HorizontalOffset);

                // Bei jeder Größenänderung müssen die Commands updatet werden.
                CommandManager.InvalidateRequerySuggested();
            }
            else if (e.Property.Name == "HorizontalOffset")
            {
                this.ScrollableWidthToHorizontalOffsetRatio = (this.ScrollableWidth - this.HorizontalOffset);
            }
        }
    }
}
