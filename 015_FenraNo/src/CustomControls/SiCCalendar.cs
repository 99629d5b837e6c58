using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Month calendar that selects a date range with two clicks: the first click starts the range, moving over the days
    /// highlights it, the second click ends it. Two calendars can share one range (see <see cref="SiCFilterDateControl"/>).
    /// </summary>
    public class SiCCalendar : Calendar
    {
        private List<DateTime> _savedSelectedDates = new List<DateTime>();

        public SiCCalendar()
        {
            SelectionMode = CalendarSelectionMode.SingleRange;
        }

        /// <summary>
        /// Raised when a click starts or ends a range selection.
        /// </summary>
        public event EventHandler InSelectionModeChanged;

        /// <summary>
        /// Raised when the mouse moves over a day while a range is being selected.
        /// </summary>
        public event EventHandler DayButtonHasMouseOver;

        /// <summary>
        /// The day clicked last.
        /// </summary>
        public DateTime? ClickedDate { get; set; }

        /// <summary>
        /// The day under the mouse while a range is being selected.
        /// </summary>
        public DateTime? HighlightedDate { get; set; }

        /// <summary>
        /// <c>true</c> when the range was started in this calendar.
        /// </summary>
        public bool HasFirstSelection { get; set; }

        /// <summary>
        /// <c>true</c> between the first and the second click.
        /// </summary>
        public bool InSelectionMode { get; set; }

        public void TemporarilySaveSelectedDates()
        {
            _savedSelectedDates = SelectedDates.ToList();
        }

        public void ResetSelectedDates()
        {
            SelectedDates.Clear();
            if (_savedSelectedDates.Count > 0)
            {
                SelectedDates.AddRange(_savedSelectedDates.Min(), _savedSelectedDates.Max());
            }
        }

        public void ClearSelectedDates()
        {
            _savedSelectedDates.Clear();
            SelectedDates.Clear();
            ClickedDate = null;
            HighlightedDate = null;
            HasFirstSelection = false;
            InSelectionMode = false;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            DateTime? date = GetDayUnderMouse(e);
            if (date == null)
            {
                base.OnPreviewMouseLeftButtonDown(e);
                return;
            }

            e.Handled = true;
            if (!InSelectionMode)
            {
                TemporarilySaveSelectedDates();
                SelectedDates.AddRange(date.Value, date.Value);
                HasFirstSelection = true;
                InSelectionMode = true;
            }
            else
            {
                if (HasFirstSelection && ClickedDate != null)
                {
                    SelectedDates.AddRange(ClickedDate.Value, date.Value);
                }
                else
                {
                    SelectedDates.Clear();
                }
                InSelectionMode = false;
            }
            ClickedDate = date;
            HighlightedDate = null;
            InSelectionModeChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            DateTime? date = GetDayUnderMouse(e);
            if (!InSelectionMode || date == null || date == HighlightedDate)
            {
                return;
            }

            HighlightedDate = date;
            if (HasFirstSelection && ClickedDate != null)
            {
                SelectedDates.AddRange(ClickedDate.Value, date.Value);
            }
            else
            {
                SelectedDates.Clear();
            }
            DayButtonHasMouseOver?.Invoke(this, EventArgs.Empty);
        }

        private DateTime? GetDayUnderMouse(MouseEventArgs e)
        {
            Visual source = e.OriginalSource as Visual;
            CalendarDayButton dayButton = source == null ? null : SiCVisualTreeTools.FindParent<CalendarDayButton>(source, true);
            return dayButton != null && dayButton.IsEnabled && !dayButton.IsBlackedOut ? dayButton.DataContext as DateTime? : null;
        }
    }
}
