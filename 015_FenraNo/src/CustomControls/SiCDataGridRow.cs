using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Basisklasse für eine DataGridRow, welche ein Fading der DataGridRowPresenter-Selektion ermöglicht.
    /// </summary>
    [TemplatePart(Name = TemplatePartNameFadingRectangle, Type = typeof(Rectangle))]
    public class SiCDataGridRow : DataGridRow
    {
        /// <summary>
        /// Dependency Property, worüber das Fading gestartet bzw. nachvollzogen werden kann.
        /// </summary>
        public static readonly DependencyProperty SetFadingSwitchProperty =
            DependencyProperty.Register("SetFadingSwitch", typeof(bool), typeof(SiCDataGridRow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SetFadingSwitchPropertyChanged));

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der wie ein Tastschalter zu bedienen ist. Ein Setzen
        /// der Property auf <c>True</c> bewirkt das animierte Fading der Selektions-Border.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der wie ein Tastschalter zu bedienen ist. Ein Setzen der Property auf <c>True</c> bewirkt das animierte Fading der Selektions-Border.")]
        public bool SetFadingSwitch
        {
            get => (bool)GetValue(SetFadingSwitchProperty);
            set => SetValue(SetFadingSwitchProperty, value);
        }

        /// <summary>
        /// <see cref="EventHandler"/> bei Änderung des Wertes der <see cref="SetFadingSwitch"/>-Property.
        /// </summary>
        /// <param name="sender">Der Sender der Änderung.</param>
        /// <param name="args">Die aufgetretene Änderung.</param>
        private static void SetFadingSwitchPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is SiCDataGridRow item)
            {
                if (args.NewValue is true)
                {
                    if (item.IsLoaded)
                    {
                        item.Fading();
                    }
                    else
                    {
                        item._startFadingOnLoaded = true;
                    }

                    // Um 'Tastschalterverhalten' zu erzielen, soll die Property == false gesetzt
                    // werden. Um im kompromisslosen MVVM-Stil bleiben zu können, wird hierzu der
                    // Dispatcher der Row verwendet.
                    item.Dispatcher.BeginInvoke(new Action(() => item.SetCurrentValue(SetFadingSwitchProperty, false)), DispatcherPriority.Send);
                }
            }
        }

        /// <summary>
        /// Dependency Property, welche zum Raisen eines Doppelklicks verwendet wird.
        /// </summary>
        public static readonly DependencyProperty MouseDoubleClickCommandProperty =
            DependencyProperty.Register("MouseDoubleClickCommand", typeof(ICommand), typeof(SiCDataGridRow));

        /// <summary>
        /// Gibt zurück oder setzt ein Command welches für die Row ausgeführt wird, sobald
        /// man doppelt darauf klickt.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt ein Command welches für die Row ausgeführt wird, sobald man doppelt darauf klickt.")]
        public ICommand MouseDoubleClickCommand
        {
            get => (ICommand)GetValue(MouseDoubleClickCommandProperty);
            set => SetValue(MouseDoubleClickCommandProperty, value);
        }

        /// <summary>
        /// Dependency Property welche zum Highlighten der Zelle verwendet wird.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty =
            DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(SiCDataGridRow), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Property mit dem die Zelle per Binding gehighlighted werden kann indem der Mouseover aktiviert wird.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Property mit dem die Zelle per Binding gehighlighted werden kann indem der Mouseover aktiviert wird.")]
        public bool IsHighlighted
        {
            get => (bool)GetValue(IsHighlightedProperty);
            set => SetValue(IsHighlightedProperty, value);
        }

        /// <summary>
        /// <see cref="DependencyProperty"/> welche die Wirkung von Mausklicks unterdrückt.
        /// Die Operation muss wiederum in der <see cref="SiCDataGrid"/> umgesetzt sein.
        /// </summary>
        public static readonly DependencyProperty SuppressMouseClicksProperty =
            DependencyProperty.Register("SuppressMouseClicks", typeof(bool), typeof(SiCDataGridRow), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Property mit der Mausklicks wirkungslos bleiben sollen. Sinnvoll falls ein 'Disabled'-Zustand
        /// nur simuliert werden soll. Muss in <see cref="SiCDataGrid"/> umgesetzt werden.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Property mit der Mausklicks wirkungslos bleiben sollen. Sinnvoll falls ein 'Disabled'-Zustand nur simuliert werden soll. Muss in SiCDataGrid umgesetzt werden.")]
        public bool SuppressMouseClicks
        {
            get => (bool)GetValue(SuppressMouseClicksProperty);
            set => SetValue(SuppressMouseClicksProperty, value);
        }

        /// <summary>
        /// <see cref="DependencyProperty"/> welche die Wirkung der Operationen 'Select', 'Deselect' und
        /// 'SelectAll' und deren Aufrufmechaniken unterdrückt.
        /// <para />
        /// Diese Property wird verwendet, um beim Setzen der Col- bzw. Rowheader den Datagrid-internen
        /// 'Sonderbehandlungsmodus' zu unterdrücken. Das hat folgende Auswirkungen:
        /// - Während die Property true ist, können Selektionen in der UI auf folgende Arten nicht ausgelöst werden:
        /// |--> Ctrl+Klick, Shift+Klick, Enter, Ctrl+A <--|
        /// - In den unteren Methoden kann die Property gecheckt werden, um das vollständige Unterdrücken der Operation zu ermöglichen.
        /// |--> Select, Deselect, SelectAll <--|
        /// </summary>
        public static readonly DependencyProperty SuppressSelectionChangeProperty =
            DependencyProperty.Register("SuppressSelectionChange", typeof(bool), typeof(SiCDataGridRow), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// If true, changes to the row selection state shall be suppressed. Needs to be implemented in
        /// <see cref="SiCDataGrid"/>.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("If true, changes to the row selection state shall be suppressed. Needs to be implemented in SiCDataGrid.")]
        public bool SuppressSelectionChange
        {
            get => (bool)GetValue(SuppressSelectionChangeProperty);
            set => SetValue(SuppressSelectionChangeProperty, value);
        }

        /// <summary>
        /// Name des Parts, in welchem das Fading stattfindet.
        /// </summary>
        private const string TemplatePartNameFadingRectangle = "PART_FadingRectangle";

        /// <summary>
        /// Dauer des Storyboard-Animation des Fadings in Millisekunden.
        /// </summary>
        private const double FadingAnimationDuration = 750;

        /// <summary>
        /// Der Part, in welchem das Fading stattfindet.
        /// </summary>
        private Rectangle _fadingRectangle;

        /// <summary>
        /// Marker, ob das Fading beim Laden der Row durchgeführt werden soll.
        /// </summary>
        private bool _startFadingOnLoaded;

        /// <summary>
        /// Konstruktor der <see cref="SiCDataGridRow"/> Klasse.
        /// </summary>
        public SiCDataGridRow()
        {
            Loaded += SiCDataGridRow_Loaded;
        }

        /// <summary>
        /// Static constructor of <see cref="SiCDataGridRow"/>.
        /// </summary>
        static SiCDataGridRow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCDataGridRow), new FrameworkPropertyMetadata(typeof(SiCDataGridRow)));
        }

        /// <summary>
        /// Durchführung des 'Fadings'.
        /// </summary>
        private void Fading()
        {
            if (_fadingRectangle != null)
            {
                // Sichtbar machen.
                _fadingRectangle.Visibility = Visibility.Visible;

                // Storyboard und DoubleAnimation erstellen.
                Storyboard storyboard = new Storyboard
                {
                    FillBehavior = FillBehavior.Stop
                };
                storyboard.Completed += FadeInAnimationStoryboard_Completed;

                DoubleAnimation doubleAnimation = new DoubleAnimation(_fadingRectangle.Opacity, 0, new Duration(TimeSpan.FromMilliseconds(FadingAnimationDuration)));
                Storyboard.SetTarget(doubleAnimation, _fadingRectangle);
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(OpacityProperty));

                storyboard.Children.Add(doubleAnimation);
                storyboard.Begin();
            }
        }

        /// <summary>
        /// Raisen des <see cref="MouseDoubleClickCommandProperty"/>-Commands.
        /// </summary>
        private void RaiseMouseDoubleClickCommand()
        {
            if (MouseDoubleClickCommand != null)
            {
                if (MouseDoubleClickCommand.CanExecute(null))
                {
                    MouseDoubleClickCommand.Execute(null);
                }
            }
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _fadingRectangle = GetTemplateChild(TemplatePartNameFadingRectangle) as Rectangle;
        }

        /// <inheritdoc />
        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDoubleClick(e);

            RaiseMouseDoubleClickCommand();
        }

        /// <summary>
        /// <see cref="EventHandler"/> beim Beenden der Animation des 'Fadings'.
        /// </summary>
        /// <param name="sender">Der Sender der Änderung.</param>
        /// <param name="e">Die Event-Argumente.</param>
        private void FadeInAnimationStoryboard_Completed(object sender, EventArgs e)
        {
            if (_fadingRectangle != null)
            {
                // Unsichtbar machen.
                _fadingRectangle.Visibility = Visibility.Collapsed;
            }

            if (sender is Storyboard storyboard)
            {
                storyboard.Completed -= FadeInAnimationStoryboard_Completed;
            }
        }

        /// <summary>
        /// <see cref="System.Windows.RoutedEventHandler" /> für Loaded-Event der Row.
        /// </summary>
        /// <param name="sender">Die Instanz, die das Event ausgelöst hat.</param>
        /// <param name="e">Die aktuellen Ereignisdaten.</param>
        private void SiCDataGridRow_Loaded(object sender, RoutedEventArgs e)
        {
            // Wenn die Row gerade initialisiert wurde, liegt das Laden manchmal noch vor dem Databinding
            // und somit beim Laden der Row-Visuals noch nicht die nötigen Daten vor. So dass die interaktivere Option
            // des Starten des Fadings verwendet wird.
            // Background verwenden, da es bei Send-Priority auch Situationen gab, in denen das Fading nicht funktionierte.
            if (_startFadingOnLoaded)
            {
                Dispatcher.BeginInvoke(new Action(Fading), DispatcherPriority.Background);
                _startFadingOnLoaded = false;
            }
        }
    }
}
