/*
 * The calendar that the date picker opens. It is WPF's Calendar, which shows a month and selects a
 * date, with the picker's own events and the properties that Calendar lacks: SelectionChanged,
 * DisplayDateChanged and DisplayModeChanged carry this library's event data; DisplayMode takes this
 * library's CalendarMode (Decade shows as Year); past dates and dates outside SelectableDateStart
 * and SelectableDateEnd become blackout dates, which cannot be selected; Culture sets the language
 * the calendar formats with; HeaderVisibility shows or hides the header; IsReadOnly keeps the user
 * from changing the selection; MonthViewHeaderText formats the month view's header.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Telerik.Windows.Controls.Core;
using Calendar = System.Windows.Controls.Calendar;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents a calendar that shows a month and selects a date.
    /// </summary>
    public class RadCalendar : Calendar
    {
        #region Dependency properties

        /// <summary>
        /// Identifies the AreDatesInPastSelectable dependency property.
        /// </summary>
        public static readonly DependencyProperty AreDatesInPastSelectableProperty = DependencyProperty.Register(
            "AreDatesInPastSelectable",
            typeof(bool),
            typeof(RadCalendar),
            new PropertyMetadata(true, OnSelectableRangeChanged));

        /// <summary>
        /// Identifies the SelectableDateStart dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectableDateStartProperty = DependencyProperty.Register(
            "SelectableDateStart",
            typeof(DateTime?),
            typeof(RadCalendar),
            new PropertyMetadata(null, OnSelectableRangeChanged));

        /// <summary>
        /// Identifies the SelectableDateEnd dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectableDateEndProperty = DependencyProperty.Register(
            "SelectableDateEnd",
            typeof(DateTime?),
            typeof(RadCalendar),
            new PropertyMetadata(null, OnSelectableRangeChanged));

        /// <summary>
        /// Identifies the Culture dependency property.
        /// </summary>
        public static readonly DependencyProperty CultureProperty = DependencyProperty.Register(
            "Culture",
            typeof(CultureInfo),
            typeof(RadCalendar),
            new PropertyMetadata(null, OnCultureChanged));

        /// <summary>
        /// Identifies the DisplayMode dependency property.
        /// </summary>
        public static new readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register(
            "DisplayMode",
            typeof(CalendarMode),
            typeof(RadCalendar),
            new PropertyMetadata(CalendarMode.Month, OnDisplayModePropertyChanged));

        /// <summary>
        /// Identifies the HeaderVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.Register(
            "HeaderVisibility",
            typeof(Visibility),
            typeof(RadCalendar),
            new PropertyMetadata(Visibility.Visible, OnHeaderChanged));

        /// <summary>
        /// Identifies the IsReadOnly dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly",
            typeof(bool),
            typeof(RadCalendar),
            null);

        /// <summary>
        /// Identifies the MonthViewHeaderText dependency property.
        /// </summary>
        public static readonly DependencyProperty MonthViewHeaderTextProperty = DependencyProperty.Register(
            "MonthViewHeaderText",
            typeof(string),
            typeof(RadCalendar),
            new PropertyMetadata(null, OnHeaderChanged));

        #endregion

        private CalendarItem calendarItem;

        #region Events

        /// <summary>
        /// Occurs when the selected date changes.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// Occurs when the displayed date changes.
        /// </summary>
        public new event EventHandler<CalendarDateChangedEventArgs> DisplayDateChanged;

        /// <summary>
        /// Occurs when the calendar's view changes.
        /// </summary>
        public new event EventHandler<CalendarModeChangedEventArgs> DisplayModeChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether dates before today can be selected.
        /// </summary>
        public bool AreDatesInPastSelectable
        {
            get { return (bool)this.GetValue(RadCalendar.AreDatesInPastSelectableProperty); }
            set { this.SetValue(RadCalendar.AreDatesInPastSelectableProperty, value); }
        }

        /// <summary>
        /// Gets or sets the first date that can be selected.
        /// </summary>
        public DateTime? SelectableDateStart
        {
            get { return (DateTime?)this.GetValue(RadCalendar.SelectableDateStartProperty); }
            set { this.SetValue(RadCalendar.SelectableDateStartProperty, value); }
        }

        /// <summary>
        /// Gets or sets the last date that can be selected.
        /// </summary>
        public DateTime? SelectableDateEnd
        {
            get { return (DateTime?)this.GetValue(RadCalendar.SelectableDateEndProperty); }
            set { this.SetValue(RadCalendar.SelectableDateEndProperty, value); }
        }

        /// <summary>
        /// Gets or sets the culture for the date format and the names of days and months.
        /// </summary>
        public CultureInfo Culture
        {
            get { return (CultureInfo)this.GetValue(RadCalendar.CultureProperty); }
            set { this.SetValue(RadCalendar.CultureProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the calendar shows a month or a year.
        /// </summary>
        public new CalendarMode DisplayMode
        {
            get { return (CalendarMode)this.GetValue(RadCalendar.DisplayModeProperty); }
            set { this.SetValue(RadCalendar.DisplayModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the visibility of the calendar's header.
        /// </summary>
        public Visibility HeaderVisibility
        {
            get { return (Visibility)this.GetValue(RadCalendar.HeaderVisibilityProperty); }
            set { this.SetValue(RadCalendar.HeaderVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user is kept from changing the selection.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)this.GetValue(RadCalendar.IsReadOnlyProperty); }
            set { this.SetValue(RadCalendar.IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Gets or sets the format of the month view's header: {0} is the month's name and {1} the year.
        /// </summary>
        public string MonthViewHeaderText
        {
            get { return (string)this.GetValue(RadCalendar.MonthViewHeaderTextProperty); }
            set { this.SetValue(RadCalendar.MonthViewHeaderTextProperty, value); }
        }

        #endregion

        /// <summary>
        /// Determines whether a date can be selected in the calendar: it lies within the display and
        /// selectable ranges, and not in the past when past dates are not selectable.
        /// </summary>
        public static bool IsValidDate(RadCalendar calendar, DateTime? date)
        {
            if (!date.HasValue)
            {
                return false;
            }

            DateTime day = date.Value.Date;
            return !(calendar.DisplayDateStart.HasValue && day < calendar.DisplayDateStart.Value.Date)
                && !(calendar.DisplayDateEnd.HasValue && day > calendar.DisplayDateEnd.Value.Date)
                && !(calendar.SelectableDateStart.HasValue && day < calendar.SelectableDateStart.Value.Date)
                && !(calendar.SelectableDateEnd.HasValue && day > calendar.SelectableDateEnd.Value.Date)
                && !(!calendar.AreDatesInPastSelectable && day < DateTime.Today);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.calendarItem = this.GetTemplateChild("PART_CalendarItem") as CalendarItem;
            if (this.calendarItem != null)
            {
                this.calendarItem.ApplyTemplate();
            }

            this.UpdateHeader();
        }

        #region Event adapters

        protected override void OnSelectedDatesChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDatesChanged(e);
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, e);
            }
        }

        protected override void OnDisplayDateChanged(System.Windows.Controls.CalendarDateChangedEventArgs e)
        {
            base.OnDisplayDateChanged(e);
            this.UpdateHeader();
            if (this.DisplayDateChanged != null)
            {
                this.DisplayDateChanged(this, new CalendarDateChangedEventArgs(e.RemovedDate, e.AddedDate));
            }
        }

        protected override void OnDisplayModeChanged(System.Windows.Controls.CalendarModeChangedEventArgs e)
        {
            base.OnDisplayModeChanged(e);
            CalendarMode oldMode = ToCalendarMode(e.OldMode);
            CalendarMode newMode = ToCalendarMode(e.NewMode);
            this.SetCurrentValue(RadCalendar.DisplayModeProperty, newMode);
            this.UpdateHeader();
            if (this.DisplayModeChanged != null && oldMode != newMode)
            {
                this.DisplayModeChanged(this, new CalendarModeChangedEventArgs(oldMode, newMode));
            }
        }

        #endregion

        #region Read-only

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (this.IsReadOnly && e.OriginalSource is DependencyObject && ((DependencyObject)e.OriginalSource).GetVisualParent<CalendarDayButton>() != null)
            {
                e.Handled = true;
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (this.IsReadOnly)
            {
                e.Handled = true;
            }

            base.OnPreviewKeyDown(e);
        }

        #endregion

        private static CalendarMode ToCalendarMode(System.Windows.Controls.CalendarMode mode)
        {
            return mode == System.Windows.Controls.CalendarMode.Month ? CalendarMode.Month : CalendarMode.Year;
        }

        private static void OnDisplayModePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadCalendar calendar = (RadCalendar)sender;
            if (ToCalendarMode(((Calendar)calendar).DisplayMode) != (CalendarMode)e.NewValue)
            {
                ((Calendar)calendar).DisplayMode = (CalendarMode)e.NewValue == CalendarMode.Month
                    ? System.Windows.Controls.CalendarMode.Month
                    : System.Windows.Controls.CalendarMode.Year;
            }
        }

        private static void OnCultureChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CultureInfo culture = (CultureInfo)e.NewValue;
            RadCalendar calendar = (RadCalendar)sender;
            if (culture != null)
            {
                calendar.Language = XmlLanguage.GetLanguage(culture.IetfLanguageTag);
            }
            else
            {
                calendar.ClearValue(FrameworkElement.LanguageProperty);
            }
        }

        private static void OnHeaderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((RadCalendar)sender).UpdateHeader();
        }

        /// <summary>
        /// Past dates and dates outside the selectable range become blackout dates. A selected date
        /// that is no longer selectable is cleared first, since a blackout date cannot stay selected.
        /// </summary>
        private static void OnSelectableRangeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadCalendar calendar = (RadCalendar)sender;
            if (calendar.SelectedDate.HasValue && !IsValidDate(calendar, calendar.SelectedDate))
            {
                calendar.SelectedDate = null;
            }

            calendar.BlackoutDates.Clear();
            if (!calendar.AreDatesInPastSelectable)
            {
                calendar.BlackoutDates.AddDatesInPast();
            }

            if (calendar.SelectableDateStart.HasValue && calendar.SelectableDateStart.Value.Date > DateTime.MinValue)
            {
                calendar.BlackoutDates.Add(new CalendarDateRange(DateTime.MinValue, calendar.SelectableDateStart.Value.Date.AddDays(-1)));
            }

            if (calendar.SelectableDateEnd.HasValue && calendar.SelectableDateEnd.Value.Date < DateTime.MaxValue.Date)
            {
                calendar.BlackoutDates.Add(new CalendarDateRange(calendar.SelectableDateEnd.Value.Date.AddDays(1), DateTime.MaxValue));
            }
        }

        /// <summary>
        /// Shows or hides the header's buttons, and in the month view replaces the header's text
        /// with MonthViewHeaderText formatted with the month's name and the year.
        /// </summary>
        private void UpdateHeader()
        {
            if (this.calendarItem == null || this.calendarItem.Template == null)
            {
                return;
            }

            foreach (string part in new[] { "PART_HeaderButton", "PART_PreviousButton", "PART_NextButton" })
            {
                UIElement element = this.calendarItem.Template.FindName(part, this.calendarItem) as UIElement;
                if (element != null)
                {
                    element.Visibility = this.HeaderVisibility;
                }
            }

            Button headerButton = this.calendarItem.Template.FindName("PART_HeaderButton", this.calendarItem) as Button;
            if (headerButton != null && this.MonthViewHeaderText != null && this.DisplayMode == CalendarMode.Month)
            {
                DateTimeFormatInfo format = (this.Culture ?? CultureInfo.CurrentCulture).DateTimeFormat;
                headerButton.Content = string.Format(format, this.MonthViewHeaderText, format.GetMonthName(this.DisplayDate.Month), this.DisplayDate.Year);
            }
        }
    }
}
