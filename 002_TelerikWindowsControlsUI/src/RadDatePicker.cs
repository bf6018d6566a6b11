using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents a control used to input date.
    /// </summary>
    [DefaultEvent("DateSelected")]
    [DefaultProperty("SelectedDate")]
    public class RadDatePicker : Control, IThemable
    {
        /// <summary>
        /// Used to track whether the calendar portion of the DatePicker control is open.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty = 
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(RadDatePicker), new UIPropertyMetadata(false, OnIsDropDownOpenChanged));

        private RadCalendar calendar;
        private Popup popup;
        private ToggleButton toggleButtonElement;
        private TextBox inputBox;
        private EventHandler<SelectionChangedEventArgs> selectionChanged;
        private EventHandler<CalendarDateChangedEventArgs> calendarDateChangedHandler;
        private EventHandler<CalendarModeChangedEventArgs> calendarModeChangedHandler;
        private FormatInfo formatInfo;
        private DateTimeParser dateTimeParser;
        private StateFlags flags = new StateFlags();
        
        private StateFlags Flags { get { return flags; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadDatePicker"/> class.
        /// </summary>
        public RadDatePicker()
        {
            this.DisplayDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            KeyboardNavigation.SetIsTabStop(this, false);
        }

        internal RadCalendar Calendar
        {
            get
            {
                return this.calendar;
            }
        }
        
        /// <summary>
        /// Invoked before the OnKeyDown event.
        /// </summary>
        /// <param name="e">
        /// The event data for the System.Windows.Input.Keyboard.PreviewKeyDown attached event. The event data reports
        /// that the user has pressed a key on the keyboard.
        /// </param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up ||
               e.Key == Key.Down || e.Key == Key.Home || e.Key == Key.End)
            {
                this.Flags.HasSelectionKeyBeenPressed = true;
            }
            
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Invoked when an unhandled System.Windows.Input.Keyboard.KeyDown attached event
        /// reaches an element in its route that is derived from this class. Implement this
        /// method to add class handling for this event.
        /// </summary>
        /// <param name="e">
        /// The System.Windows.Input.KeyEventArgs that contains the event data.
        /// </param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            this.Flags.HasSelectionKeyBeenPressed = false;
            if (e.Key == Key.F4)
            {
                this.IsDropDownOpen = !this.IsDropDownOpen;
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                if (this.IsDropDownOpen)
                {
                    this.IsDropDownOpen = false;
                }
                else
                {
                    ParseDateAndUpdateTextBox();
                }
            }
            else if (e.Key == Key.Escape && this.IsDropDownOpen)
            {
                this.IsDropDownOpen = false;
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }
        
        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code
        /// or internal processes (such as a rebuilding layout pass) call System.Windows.Controls.Control.ApplyTemplate().
        /// In simplest terms, this means the method is called just before a UI element
        /// displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.Flags.HasCalendar)
            {
                this.calendar.SelectionChanged -= new EventHandler<SelectionChangedEventArgs>(calendar_SelectionChanged);                
                this.calendar.DisplayDateChanged -= new EventHandler<CalendarDateChangedEventArgs>(calendar_DisplayDateChanged);
                this.calendar.DisplayModeChanged -= new EventHandler<CalendarModeChangedEventArgs>(calendar_DisplayModeChanged);
            }

            if (this.Flags.HasPopup)
            {
                this.popup.Closed -= new EventHandler(popup_Closed);
                this.popup.Opened -= new EventHandler(popup_Opened);
            }

            if (this.Flags.HasTextBox)
            {
                this.inputBox.LostFocus -= new RoutedEventHandler(inputBox_LostFocus);
            }

            this.calendar = GetTemplateChild("CalendarElement") as RadCalendar;
            this.popup = GetTemplateChild("PART_Popup") as Popup;
            this.toggleButtonElement = GetTemplateChild("ToggleButtonElement") as ToggleButton;
            this.inputBox = GetTemplateChild("InputBox") as TextBox;

            this.Flags.HasCalendar = this.calendar != null;
            this.Flags.HasPopup = this.popup != null;
            this.Flags.HasToggleButton = this.toggleButtonElement != null;
            this.Flags.HasTextBox = this.inputBox != null;

            if (this.Flags.HasCalendar)
            {
                this.calendar.SelectionChanged += new EventHandler<SelectionChangedEventArgs>(calendar_SelectionChanged);
                this.calendar.DisplayDateChanged += new EventHandler<CalendarDateChangedEventArgs>(calendar_DisplayDateChanged);
                this.calendar.DisplayModeChanged += new EventHandler<CalendarModeChangedEventArgs>(calendar_DisplayModeChanged);
                SetPropertiesExplicitly();
            }

            if (this.Flags.HasPopup)
            {
                this.popup.Closed += new EventHandler(popup_Closed);
                this.popup.Opened += new EventHandler(popup_Opened);
            }

            if (this.Flags.HasTextBox)
            {
                this.inputBox.LostFocus += new RoutedEventHandler(inputBox_LostFocus);
                this.inputBox.PreviewKeyDown += new KeyEventHandler(inputBox_KeyDown);
            }
            FormatAndApplySelectedDate();
        }

        private void inputBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ParseDateAndUpdateTextBox();
        }

        private void ParseDateAndUpdateTextBox()
        {
            if (Flags.HasTextBox)
            {
                DateTime? parsed = null;
                try
                {
                    formatInfo = new FormatInfo(GetCultureToUse().DateTimeFormat, 2029);
                    dateTimeParser = new DateTimeParser(false, formatInfo);
                    parsed = dateTimeParser.Parse(inputBox.Text).Evaluate(DateTime.Today, formatInfo);
                }
                catch (DateParseException exception)
                {
                    Debug.WriteLine(exception.Message);
                }
                
                if (Flags.HasCalendar)
                {
                    if (parsed == null || !RadCalendar.IsValidDate(calendar, parsed))
                    {
                        parsed = this.calendar.SelectedDate;
                    }
                }
                
                if (Flags.HasCalendar && calendar.SelectedDate != parsed)
                {
                    calendar.SelectedDate = parsed;
                }
                else
                {
                    FormatAndApplyDate(parsed);
                }
            }
        }        

        private void SetPropertiesExplicitly()
        {
            this.calendar.DisplayDate = this.DisplayDate;
            this.calendar.SelectedDate = this.SelectedDate;
        }

        private void calendar_DisplayModeChanged(object sender, CalendarModeChangedEventArgs e)
        {
            if (this.calendarModeChangedHandler != null)
            {
                this.calendarModeChangedHandler(this, e);
            }
        }

        private void calendar_DisplayDateChanged(object sender, CalendarDateChangedEventArgs e)
        {
            this.DisplayDate = this.calendar.DisplayDate;
            if (this.calendarDateChangedHandler != null)
            {
                this.calendarDateChangedHandler(this, e);
            }
        }

        private void inputBox_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void calendar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.Flags.HasSelectionKeyBeenPressed)
            {
                this.Flags.HasSelectionKeyBeenPressed = false;
            }
            else
            {
                this.IsDropDownOpen = false;
            }

            FormatAndApplySelectedDate();
            this.SelectedDate = this.calendar.SelectedDate;
            if (this.selectionChanged != null)
            {
                this.selectionChanged(this, e);
            }
        }
        
        private void popup_Opened(object sender, EventArgs e)
        {
            if (Flags.HasCalendar)
            {
                this.Flags.HasSelectionKeyBeenPressed = false;
                this.calendar.Focus();
                if (this.calendar.SelectedDate.HasValue)
                {
                    this.calendar.DisplayDate = this.calendar.SelectedDate.Value;
                }

                if (this.Flags.HasToggleButton)
                {
                    this.toggleButtonElement.IsHitTestVisible = false;
                }
            }
        }
        
        private void popup_Closed(object sender, EventArgs e)
        {
            if (this.Flags.HasToggleButton)
            {
                this.toggleButtonElement.IsHitTestVisible = true;
            }

            if (Flags.HasTextBox)
            {
                inputBox.Focus();
            }
        }

        private void FormatAndApplySelectedDate()
        {
            if (this.Flags.HasCalendar)
            {
                FormatAndApplyDate(this.calendar.SelectedDate);
            }
        }

        private void FormatAndApplyDate(DateTime? toApply)
        {
            string format = GetFormatToUse();
            IFormatProvider provider = GetCultureToUse().DateTimeFormat;
            
            if (toApply.HasValue)
            {
                SetText(toApply.Value.ToString(format, provider));
            }
            else
            {
                SetText(string.Empty);
            }            
        }

        private string GetFormatToUse()
        {
            return GetCultureToUse().DateTimeFormat.ShortDatePattern;
        }

        private CultureInfo GetCultureToUse()
        {
            return this.Culture ?? CultureInfo.CurrentCulture;
        }

        private void SetText(string text)
        {
            if (this.Flags.HasTextBox)
            {
                this.inputBox.Text = text;
            }
        }        

        #region IsDropDownOpen
        /// <summary>
        /// Gets or sets whether the calendar is open.
        /// </summary>
        public bool IsDropDownOpen
        {
            get
            {
                return (bool)this.GetValue(RadDatePicker.IsDropDownOpenProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.IsDropDownOpenProperty, value);                
            }
        }

        private static void OnIsDropDownOpenChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadDatePicker datePicker = sender as RadDatePicker;
            Debug.Assert(datePicker != null);
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when selection is changed in the DatePicker control.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged
        {
            add
            {
                this.selectionChanged += value;
            }
            remove
            {
                this.selectionChanged -= value;
            }
        }

        /// <summary>
        /// Occurs when display date is changed in the DatePicker control.
        /// </summary>
        public event EventHandler<CalendarDateChangedEventArgs> DisplayDateChanged
        {
            add
            {
                this.calendarDateChangedHandler += value;
            }
            remove
            {
                this.calendarDateChangedHandler -= value;
            }
        }

        /// <summary>
        /// Occurs when the calendar's view changes.
        /// </summary>
        public event EventHandler<CalendarModeChangedEventArgs> DisplayModeChanged
        {
            add
            {
                this.calendarModeChangedHandler += value;
            }
            remove
            {
                this.calendarModeChangedHandler -= value;
            }
        }

        #endregion

        #region AreDatesInPastSelectable
        /// <summary>
        /// Identifies the AreDatesInPastSelectable dependency property.
        /// </summary>
        public static readonly DependencyProperty AreDatesInPastSelectableProperty = DependencyProperty.Register(
            "AreDatesInPastSelectable",
            typeof(bool),
            typeof(RadDatePicker),
            new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets value indicating whether date in past can be selectable in the control.
        /// </summary>
        [SRCategory("BehaviorCategory")]
        [SRDescription("CalendarAreDatesInPastSelectableDescription")]
        [DefaultValue(true)]
        public bool AreDatesInPastSelectable
        {
            get
            {
                return (bool)this.GetValue(RadDatePicker.AreDatesInPastSelectableProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.AreDatesInPastSelectableProperty, value);
            }
        }
        #endregion

        #region Culture
        /// <summary>
        /// Identifies the Culture dependency property.
        /// </summary>
        public static readonly DependencyProperty CultureProperty = DependencyProperty.Register(
            "Culture", 
            typeof(CultureInfo), 
            typeof(RadDatePicker), 
            null);

        /// <summary>
        /// Gets or sets the culture for the date format and other culture related information.
        /// </summary>
        [DefaultValue(null)]
        [SRDescription("CalendarCultureDescription")]
        [SRCategory("AppearanceCategory")]
        public CultureInfo Culture
        {
            get
            {
                return (CultureInfo)this.GetValue(RadDatePicker.CultureProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.CultureProperty, value);
            }
        }
        #endregion

        #region DayMonthNamesFormat
        /// <summary>
        /// Identifies the DayMonthNamesFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty DayMonthNamesFormatProperty = DependencyProperty.Register(
            "DayMonthNamesFormat",
            typeof(NamesFormat),
            typeof(RadDatePicker),
            null);

        /// <summary>
        /// Gets or sets a value that specifies the format of the text in day and month views.
        /// </summary>
        [SRCategory("AppearanceCategory")]
        [SRDescription("CalendarDayNamesFormatDescription")]
        [DefaultValue(NamesFormat.Abbreviated)]
        public NamesFormat DayMonthNamesFormat
        {
            get
            {
                return (NamesFormat)GetValue(RadDatePicker.DayMonthNamesFormatProperty);
            }
            set
            {
                SetValue(RadDatePicker.DayMonthNamesFormatProperty, value);
            }
        }
        #endregion

        #region DayStyle
        /// <summary>
        /// Identifies the DayStyle dependency property.
        /// </summary>    
        public static readonly DependencyProperty DayStyleProperty = DependencyProperty.Register(
            "DayStyle",
            typeof(Style),
            typeof(RadDatePicker),
            null);

        /// <summary>
        /// Gets or sets the style for days in RadDatePicker's RadCalendar.
        /// </summary>
        [SRDescription("CalendarDayStyleDescription")]
        [DefaultValue(null)]
        [SRCategory("AppearanceCategory")]
        public Style DayStyle
        {
            get
            {
                return (Style)this.GetValue(RadDatePicker.DayStyleProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.DayStyleProperty, value);
            }
        }
        #endregion

        #region DisplayDate        
        /// <summary>
        /// Identifies the DisplayDate dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayDateProperty = DependencyProperty.Register(
            "DisplayDate",
            typeof(DateTime),
            typeof(RadDatePicker),
            new PropertyMetadata(OnDisplayDateChanged));

        /// <summary>
        /// Gets or sets the date to display in RadDatePicker's RadCalendar.
        /// </summary>
        [SRDescription("CalendarDisplayDateDescription")]
        [SRCategory("AppearanceCategory")]
        public DateTime DisplayDate
        {
            get
            {
                return (DateTime)this.GetValue(RadDatePicker.DisplayDateProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.DisplayDateProperty, value);
            }
        }

        private static void OnDisplayDateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadDatePicker datePicker = sender as RadDatePicker;
            Debug.Assert(datePicker != null);
            if (datePicker.Flags.HasCalendar)
            {
                datePicker.Calendar.DisplayDate = (DateTime)e.NewValue;
            }            
        }
        #endregion

        #region DisplayDateStart        
        /// <summary>
        /// Identifies the DisplayDateStart dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayDateStartProperty = DependencyProperty.Register(
            "DisplayDateStart",
            typeof(DateTime?),
            typeof(RadDatePicker),
            new PropertyMetadata(null, null, CoerceDate));
        
        /// <summary>
        /// Gets or sets the earliest date that the user can browse to. This is a dependency property.
        /// </summary>
        [SRCategory("BehaviorCategory")]
        [DefaultValue(null)]
        [SRDescription("CalendarDisplayDateStart")]
        public DateTime? DisplayDateStart
        {
            get
            {
                return (DateTime?)GetValue(RadDatePicker.DisplayDateStartProperty);
            }
            set
            {
                SetValue(RadDatePicker.DisplayDateStartProperty, value);
            }
        }
        #endregion

        #region DisplayDateEnd
        /// <summary>
        /// Identifies the DisplayDateEnd dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayDateEndProperty = DependencyProperty.Register(
            "DisplayDateEnd", 
            typeof(DateTime?), 
            typeof(RadDatePicker), 
            new PropertyMetadata(null, null, CoerceDate));
        
        /// <summary>
        /// Gets or sets the last date that the user can browse to. This is a dependency property.
        /// </summary>
        [SRDescription("CalendarDisplayDateEndDescription")]
        [DefaultValue(null)]
        [SRCategory("BehaviorCategory")]
        public DateTime? DisplayDateEnd
        {
            get
            {
                return (DateTime?)GetValue(RadDatePicker.DisplayDateEndProperty);
            }
            set
            {
                SetValue(RadDatePicker.DisplayDateEndProperty, value);
            }
        }
        #endregion

        #region DisplayMode
        /// <summary>
        /// Identifies the DisplayMode dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register(
            "DisplayMode",
            typeof(CalendarMode),
            typeof(RadDatePicker),
            null);
        
        /// <summary>
        /// Gets or sets the mode of RadDatePicker's RadCalendar.
        /// </summary>
        [DefaultValue(CalendarMode.Month)]
        [SRDescription("CalendarDisplayModeDescription")]
        [SRCategory("AppearanceCategory")]
        public CalendarMode DisplayMode
        {
            get
            {
                return (CalendarMode)this.GetValue(RadDatePicker.DisplayModeProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.DisplayModeProperty, value);
            }
        }
        #endregion

        #region FirstDayOfWeek
        /// <summary>
        /// Identifies the FirstDayOfWeek dependency property.
        /// </summary>    
        public static readonly DependencyProperty FirstDayOfWeekProperty = DependencyProperty.Register(
            "FirstDayOfWeek", 
            typeof(DayOfWeek?), 
            typeof(RadDatePicker), 
            null);
        
        /// <summary>
        /// Gets or sets the day of the week in which the calendar starts. This property specifies which day of the
        /// week is displayed first in the day of week labels, in the column labels in the month view, and in the
        /// calendar's calculations.
        /// </summary>        
        [DefaultValue(DayOfWeek.Sunday)]
        [SRCategory("AppearanceCategory")]
        [SRDescription("CalendarFirstDayOfWeekDescription")]
        public DayOfWeek? FirstDayOfWeek
        {
            get
            {
                return (DayOfWeek?)this.GetValue(RadDatePicker.FirstDayOfWeekProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.FirstDayOfWeekProperty, value);
            }
        }
        #endregion

        #region HeaderVisibility
        /// <summary>
        /// Identifies the HeaderVisibility dependency property.
        /// </summary>    
        public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.Register(
            "HeaderVisibility",
            typeof(Visibility),
            typeof(RadDatePicker),
            null);
        
        /// <summary>
        /// Gets or sets the Visibility property for the RadDatePicker's RadCalendar Header.
        /// </summary>
        [SRCategory("AppearanceCategory")]
        [SRDescription("CalendarHeaderVisibilityDescription")]
        [DefaultValue(Visibility.Visible)]
        public Visibility HeaderVisibility
        {
            get
            {
                return (Visibility)this.GetValue(RadDatePicker.HeaderVisibilityProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.HeaderVisibilityProperty, value);
            }
        }
        #endregion

        #region IsReadOnly
        /// <summary>
        /// Identifies the IsReadOnly dependency property.
        /// </summary>        
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly",
            typeof(bool),
            typeof(RadDatePicker),
            null);
        
        /// <summary>
        /// Gets or sets the IsReadOnly of RadDatePicker's RadCalendar.
        /// </summary>
        [SRDescription("CalendarIsReadOnlyDescription")]
        [SRCategory("BehaviorCategory")]
        [DefaultValue(false)]
        public bool IsReadOnly
        {
            get
            {
                return (bool)this.GetValue(RadDatePicker.IsReadOnlyProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.IsReadOnlyProperty, value);
            }
        }
        #endregion

        #region IsTodayHighlighted
        /// <summary>
        /// Identifies the IsTodayHighlighted dependency property.
        /// </summary>    
        public static readonly DependencyProperty IsTodayHighlightedProperty = DependencyProperty.Register(
            "IsTodayHighlighted", 
            typeof(bool), 
            typeof(RadDatePicker), 
            new PropertyMetadata(true));
        
        /// <summary>
        /// Gets or sets the IsTodayHighlighted dependency property
        /// This is a dependency property.
        /// </summary>        
        [SRDescription("CalendarIsTodayHighlightedDescription")]
        [DefaultValue(true)]
        [SRCategory("AppearanceCategory")]
        public bool IsTodayHighlighted
        {
            get
            {
                return (bool)this.GetValue(RadDatePicker.IsTodayHighlightedProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.IsTodayHighlightedProperty, value);
            }
        }
        #endregion

        #region IsEnabled
        /// <summary>
        /// Identifies the IsEnabled dependency property.
        /// </summary>    
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            "IsEnabled", 
            typeof(bool), 
            typeof(RadDatePicker), 
            new PropertyMetadata(true, OnIsEnabledPropertyChanged));
        
        /// <summary>
        /// Gets or sets the IsEnabled of RadDatePicker's RadCalendar.
        /// </summary>
        [SRCategory("BehaviorCategory")]
        [SRDescription("CalendarIsEnabledDescription")]
        [DefaultValue(true)]
        public bool IsEnabled
        {
            get
            {
                return (bool)this.GetValue(RadDatePicker.IsEnabledProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.IsEnabledProperty, value);
            }
        }

        private static void OnIsEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region MonthStyle
        /// <summary>
        /// Identifies the MonthStyle dependency property.
        /// </summary>    
        public static readonly DependencyProperty MonthStyleProperty = DependencyProperty.Register(
            "MonthStyle",
            typeof(Style),
            typeof(RadDatePicker),
            null);
        
        /// <summary>
        /// Gets or sets the style for months in RadDatePicker's RadCalendar.
        /// </summary>
        [SRDescription("CalendarMonthStyleDescriptions")]
        [DefaultValue(null)]
        [SRCategory("AppearanceCategory")]
        public Style MonthStyle
        {
            get
            {
                return (Style)this.GetValue(RadDatePicker.MonthStyleProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.MonthStyleProperty, value);
            }
        }
        #endregion

        #region MonthViewHeaderText
        /// <summary>
        /// Identifies the MonthViewHeaderText dependency property.
        /// </summary>    
        public static readonly DependencyProperty MonthViewHeaderTextProperty = DependencyProperty.Register(
            "MonthViewHeaderText", 
            typeof(string), 
            typeof(RadDatePicker),
            null);
        
        /// <summary>
        /// Gets or sets the dependency property for month view header text. The original value of this property is used as format
        /// for the text. Two replacements are made: {0}: the current month (mmmm); and {1}: the current year (yyyy).
        /// </summary>
        [SRDescription("CalendarMonthViewHeaderTextDescription")]
        [DefaultValue(null)]
        [SRCategory("AppearanceCategory")]
        public string MonthViewHeaderText
        {
            get
            {
                return (string)this.GetValue(RadDatePicker.MonthViewHeaderTextProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.MonthViewHeaderTextProperty, value);
            }
        }
        #endregion

        #region SelectedDate
        /// <summary>
        /// Identifies the SelectedDate dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register(
            "SelectedDate",
            typeof(DateTime?),
            typeof(RadDatePicker),
            new PropertyMetadata(null, OnSelectedDateChanged, CoerceDate));
        
        /// <summary>
        /// Gets or sets the SelectedDate of RadDatePicker's RadCalendar.
        /// </summary>
        [SRDescription("CalendarSelectedDateDescription")]
        [SRCategory("AppearanceCategory")]
        [DefaultValue(null)]
        public DateTime? SelectedDate
        {
            get
            {
                return (DateTime?)this.GetValue(RadDatePicker.SelectedDateProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.SelectedDateProperty, value);
            }
        }

        private static void OnSelectedDateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadDatePicker datePicker = sender as RadDatePicker;
            Debug.Assert(datePicker != null);
            if (datePicker.Flags.HasCalendar)
            {
                datePicker.calendar.SelectedDate = (DateTime?)e.NewValue;
            }
        }
        #endregion

        #region SelectableDateStart
        /// <summary>
        /// Identifies the SelectableDateStart dependency property.
        /// </summary>    
        public static readonly DependencyProperty SelectableDateStartProperty = DependencyProperty.Register(
            "SelectableDateStart", 
            typeof(DateTime?),
            typeof(RadDatePicker),
            new PropertyMetadata(null, null, CoerceDate));
        
        /// <summary>
        /// Gets or sets the SelectableDateStart dependency property.
        /// </summary>
        [DefaultValue(null)]
        [SRCategory("BehaviorCategory")]
        [SRDescription("CalendarSelectableDateStart")]
        public DateTime? SelectableDateStart
        {
            get
            {
                return (DateTime?)this.GetValue(RadDatePicker.SelectableDateStartProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.SelectableDateStartProperty, value);
            }
        }
        #endregion

        #region SelectableDateEnd
        /// <summary>
        /// Identifies the SelectableDateEnd dependency property.
        /// </summary>    
        public static readonly DependencyProperty SelectableDateEndProperty = DependencyProperty.Register(
            "SelectableDateEnd", 
            typeof(DateTime?), 
            typeof(RadDatePicker),
            new PropertyMetadata(null, null, CoerceDate));
        
        /// <summary>
        /// Gets or sets the SelectableDateEnd of RadDatePicker's RadCalendar.
        /// </summary>
        [SRCategory("BehaviorCategory")]
        [DefaultValue(null)]        
        [SRDescription("CalendarSelectableDateEnd")]
        public DateTime? SelectableDateEnd
        {
            get
            {
                return (DateTime?)this.GetValue(RadDatePicker.SelectableDateEndProperty);
            }
            set
            {
                this.SetValue(RadDatePicker.SelectableDateEndProperty, value);
            }
        }
        #endregion

        static RadDatePicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadDatePicker), 
                new FrameworkPropertyMetadata(typeof(RadDatePicker)));
        }

        private static object CoerceDate(DependencyObject sender, object value)
        {
            if (value == null)
                return null;
            return StripDate((DateTime)value);
        }

        private static DateTime StripDate(DateTime date)
        {
            if (date.Millisecond != 0 || date.Second != 0 || date.Minute != 0 || date.Hour != 0)
            {
                return new DateTime(date.Year, date.Month, date.Day);
            }
            else
            {
                return date;
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current object.
        /// </returns>
        public override string ToString()
        {
            if (this.Flags.HasCalendar)
            {
                return this.calendar.ToString();
            }
            else
            {
                return base.ToString();
            }
        }

        #region StateFlags Helper Class

        private class StateFlags
        {
            internal bool HasCalendar;
            internal bool HasTextBox;
            internal bool HasPopup;
            internal bool HasToggleButton;
            internal bool HasSelectionKeyBeenPressed;
        }

        #endregion

        #region IThemable Members

        /// <summary>
        /// Resets the theme of the UI element based on the current theme.
        /// </summary>
        /// <param name="element">The UI element to reset.</param>
        public void ResetTheme(FrameworkElement element)
        {
        }

        #endregion
    }
}
