using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using FenraNo.DragDrop;

namespace FenraNo
{
    /// <summary>
    /// Small Buttons (50x50 Templates) des SiCScrollViewers.
    /// </summary>
    public class SiCScrollViewerButtonSmall : SiCScrollViewerButtonBase, SiIDragDropTarget
    {
        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft IsDragMouseOver an.
        /// </summary>
        public static readonly DependencyProperty IsDragMouseOverProperty;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft IsTopShadowVisible an.
        /// </summary>
        public static readonly DependencyProperty IsTopShadowVisibleProperty;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft IsMandatoryHiddenLeft an.
        /// </summary>
        public static readonly DependencyProperty IsMandatoryHiddenLeftProperty;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft IsMandatoryHiddenRight an.
        /// </summary>
        public static readonly DependencyProperty IsMandatoryHiddenRightProperty;

        /// <summary>
        /// Es wird immer noch der verwendete Timer verwendet und nicht der Scroll-Mechanismus, der in 
        /// SiCScrollViewerBase (OnPreviewMouseLeftButtonDown) übernommen wird.
        /// Es wird ein RepeatButton verwendet, die Property RepeatButton.Delay hat einen Defaultwert von 500, 
        /// die Property RepeatButton.Interval von 33, daraus ergibt sich eine Geschwindigkeit:
        /// Geschwindigkeit = SmallChange / RepeatButton.Interval (Angaben in Millisekunden)
        ///  27.09.16 Default-Werte wobei Geschwindigkeit = ItemEdit-Höhe/DragScrollingRefreshTime
        ///  25.11.14 Angepaßt wird die Geschwindigkeit durch DragScrollingRefreshTime. Die Schrittweite
        ///  wird zwischenzeitlich mit 30 statt 50 angegeben, beides sollte aufeinander abgestimmt werden
        /// </summary>
        private const int DragScrollingRefreshTime = 250;

        /// <summary>
        /// Der Timer, der benutzt wird um Drag-Scrolling zu ermöglichen.
        /// wenn der Mauszeiger über diesem Button liegt.
        /// </summary>
        private DispatcherTimer _dragScrollingTimer;

        /// <summary>
        /// Gibt zurück oder setzt (private) einen Wert, der bestimmt, ob die Maus während eines Drag-Vorganges über diesem Element liegt.
        /// </summary>
        [Browsable(true), Description("Gibt zurück oder setzt (private) einen Wert, der bestimmt, ob die Maus während eines Drag-Vorganges über diesem Element liegt.")]
        public bool IsDragMouseOver
        {
            get
            {
                return (bool)GetValue(IsDragMouseOverProperty);
            }
            set
            {
                SetValue(IsDragMouseOverProperty, value);
            }
        }

        /// <summary>
        /// Property für den Button.
        /// </summary>
        public bool IsTopShadowVisible
        {
            get
            {
                return (bool)GetValue(IsTopShadowVisibleProperty);
            }
            set
            {
                SetValue(IsTopShadowVisibleProperty, value);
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
        /// Initializes the <see cref="SiCScrollViewerButtonSmall"/> class.
        /// </summary>
        static SiCScrollViewerButtonSmall()
        {
            IsDragMouseOverProperty = DependencyProperty.Register("IsDragMouseOver", typeof(bool), typeof(SiCScrollViewerButtonSmall), new FrameworkPropertyMetadata(false));
            IsTopShadowVisibleProperty = DependencyProperty.Register("IsTopShadowVisible", typeof(bool), typeof(SiCScrollViewerButtonSmall), new FrameworkPropertyMetadata(false));
            IsMandatoryHiddenLeftProperty = DependencyProperty.Register("IsMandatoryHiddenLeft", typeof(bool), typeof(SiCScrollViewerButtonSmall), new FrameworkPropertyMetadata(false));
            IsMandatoryHiddenRightProperty = DependencyProperty.Register("IsMandatoryHiddenRight", typeof(bool), typeof(SiCScrollViewerButtonSmall), new FrameworkPropertyMetadata(false));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCScrollViewerButtonSmall), new FrameworkPropertyMetadata(typeof(SiCScrollViewerButtonSmall)));
        }

        /// <summary>
        /// Startet den DispatcherTimer für automatische Scrollbewegung, wenn der Drag-Button über diesem zielt.
        /// </summary>
        private void StartDragScrollingTimer()
        {
            if (this._dragScrollingTimer == null)
            {
                this._dragScrollingTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, DragScrollingRefreshTime), DispatcherPriority.Send, DragScrollingTimerTick, this.Dispatcher);
            }
            else
            {
                this._dragScrollingTimer.Start();
            }
        }

        /// <summary>
        /// Stoppt den DispatcherTimer für automatische Scrollbewegung.
        /// </summary>
        private void StopDragScrollingTimer()
        {
            if (this._dragScrollingTimer != null)
            {
                this._dragScrollingTimer.Stop();
                this._dragScrollingTimer = null;
            }
        }

        /// <summary>
        /// Restartet den DispatcherTimer für automatische Scrollbewegung, wenn der Drag-Button über diesem zielt.
        /// </summary>
        private void RestartDragScrollingTimer()
        {
            // bestehenden Timer stoppen
            if (this._dragScrollingTimer != null)
            {
                this._dragScrollingTimer.Stop();
            }

            // und neu starten
            this.StartDragScrollingTimer();
        }

        /// <summary>
        /// CallBack für TickEvent des DispatcherTimers, scrollt solange bis die Maus losgelassen wird.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void DragScrollingTimerTick(object sender, EventArgs args)
        {
            if (this.Command != null && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.Focus();

                // 29.08.12 wenn ICommand Homemade CanExecute nutzen
                // 02.10.12 Überlauf z.B. im Planungsboard verschöbern, daher Max/MinFieldPosition (vgl. auch #1051)
                if (this.Command.CanExecute(null))
                {
                    // jetzt ist eine Fallunterscheidung nicht mehr nötig,
                    // im Gegensatz zur Implementierung in der Basisklasse
                    this.Command.Execute(null);
                }
            }
            else
            {
                // Maus oder Taste losgelassen, Timer ebenfalls stoppen, Overlay entfernen
                this.IsDragMouseOver = false;
                this.StopDragScrollingTimer();
            }
        }

        #region SiIDragDropTarget Member

        /// <summary>
        /// Kn#nen alle Daten abgelegt werden
        /// </summary>
        /// <param name="dragData">die ggf. abzulegenden Daten</param>
        /// <returns>true wenn diese Daten abgelegt/abgedroppt werden können</returns>
        public bool CanDrop(object dragData)
        {
            return false; // Droppen auf Buttons ist niemals erlaubt, nur Scrollen durch Mouse-Over für Drop-Bereiche.
        }

        /// <summary>
        /// Indiziert ein Ereignis, bei dem der Mauszeiger während eines Drag-and-Drop-Vorgangs in den Bereich dieser SiIDragDropTarget-Schnittstelle gezogen wird.
        /// </summary>
        public void OnDragEnter()
        {
            if (!this.IsDragMouseOver)
            {
                this.IsDragMouseOver = true;
                this.StartDragScrollingTimer();
            }
        }

        /// <summary>
        /// Indiziert ein Ereignis, bei dem der Mauszeiger während eines Drag-and-Drop-Vorgangs den Bereich dieser SiIDragDropTarget-Schnittstelle verlässt.
        /// </summary>
        public void OnDragLeave()
        {
            if (this.IsDragMouseOver)
            {
                this.IsDragMouseOver = false;
                this.StopDragScrollingTimer();
            }
        }

        #endregion
    }
}
