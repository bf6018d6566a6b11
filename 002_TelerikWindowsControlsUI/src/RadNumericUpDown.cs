/*
 * Turns a double Value into display text and lets the user edit it in a templated TextBox. Changes
 * to Value, ValueFormat, NumberFormatInfo and, in Numeric mode, NumericUnit each call SetContent,
 * which writes the read-only ContentText; its change callback then copies that text into the
 * TextBox. While the box has focus it shows the raw number, key presses are filtered and the main
 * window's mouse wheel steps the value. When the box loses focus, the text is parsed, clamped to
 * Minimum and Maximum, and stored as Value. OnApplyTemplate throws unless the template supplies
 * the TextBox part.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Controls.Core;


namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents a control with increase and decrease buttons that increment or decrement a numeric value.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Review needed.")]
    public class RadNumericUpDown : RadUpDown
    {
        #region Dependency property fields

        /// <summary>
        /// Identifies the <see cref="RadNumericUpDown.ContentText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTextProperty;

        /// <summary>
        /// Identifies the <see cref="RadNumericUpDown.NumericUnit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NumericUnitProperty;

        /// <summary>
        /// Identifies the <see cref="RadNumericUpDown.ValueFormat"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueFormatProperty;

        /// <summary>
        /// Identifies the <see cref="RadNumericUpDown.NumberFormatInfo"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NumberFormatInfoProperty;

        /// <summary>
        /// Registered without a change callback, so a new value only takes effect at the next key
        /// press or focus change, where the handlers read it.
        /// </summary>
        private static DependencyProperty IsEditableProperty;

        #endregion DependencyProperty fields

        /// <summary>
        /// Identifies the <see cref="RadNumericUpDown.ContentText"/> dependency property.
        /// </summary>
#pragma warning disable 1591
        private static readonly DependencyPropertyKey ContentTextPropertyKey;
#pragma warning restore 1591 

        /// <summary>
        /// Gets a value that represents the result of formating 'Value' property.
        /// </summary>
        [DefaultValue("")]
        [SRDescription("NumericUpDownContentTextDescription")]
        [SRCategory("MiscCategory")]
        public string ContentText
        {
            get
            {
                return (string)this.GetValue(ContentTextProperty);
            }
            // Writes through the private key because the property is registered read-only, so code
            // outside this class can't set it with SetValue.
            internal set
            {
                this.SetValue(ContentTextPropertyKey, value);
            }
        }

        /// <summary>
        /// Fires only when the text actually differs, and before the template is applied textBox is
        /// null, so the text is only stored.
        /// </summary>
        private static void OnContentTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadNumericUpDown upDown = d as RadNumericUpDown;
            if (upDown.textBox != null)
            {
                upDown.textBox.Text = upDown.ContentText;
            }
        }

        /// <summary>
        /// The template part named "textbox". It is replaced on each OnApplyTemplate, and
        /// SetContentWithoutFormatting assumes it is already set.
        /// </summary>
        private TextBox textBox;

        /// <summary>
        /// Gets and sets the string that is placed behind the formatted value, such as the currency sign.
        /// </summary>
        [SRDescription("NumericUpDownNumericUnitDescription")]
        [SRCategory("MiscCategory")]
        [DefaultValue(null)]
        public string NumericUnit
        {
            get
            {
                return (string)this.GetValue(NumericUnitProperty);
            }
            set
            {
                this.SetValue(NumericUnitProperty, value);
            }
        }

        /// <summary>
        /// Reformats only in Numeric mode. SetContent still appends the unit in Currency and
        /// Percentage modes, but there a unit change shows only at the next Value, format or
        /// culture change.
        /// </summary>
        private static void OnNumericUnitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadNumericUpDown upDown = d as RadNumericUpDown;
            Debug.Assert(upDown != null, "Sender should be of type RadNumericUpDown");

            if (upDown.ValueFormat == ValueFormat.Numeric)
            {
                upDown.SetContent(upDown.Value);
            }
        }

        /// <summary>
        /// Gets and sets a value that indicates whether the <see cref="T:Telerik.Windows.Controls.UI.RadNumericUpDown"/> will output value as Numeric, Currency or Percentage.
        /// </summary>
        [DefaultValue(ValueFormat.Numeric)]
        [SRCategory("MiscCategory")]
        [SRDescription("NumericUpDownValueFormatDescription")]
        public ValueFormat ValueFormat
        {
            get
            {
                return (ValueFormat)this.GetValue(ValueFormatProperty);
            }
            set
            {
                this.SetValue(ValueFormatProperty, value);
            }
        }

        private static void OnValueFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadNumericUpDown upDown = d as RadNumericUpDown;
            Debug.Assert(upDown != null, "Sender should be of type RadNumericUpDown");

            // Runs after the new value has taken effect, so the exception comes after the property
            // already holds the rejected value.
            if (!IsValueFormatValid((ValueFormat)e.NewValue))
            {
                throw new ArgumentException(
                    SR.GetString("NumericUpDownInvalidValueFormatException"),
                    "e");
            }

            upDown.SetContent(upDown.Value);
        }

        /// <summary>
        /// Gets and sets the culture-specific formatting information.
        /// </summary>
        [SRDescription("NumericUpDownNumberFormatInfoDescription")]
        [DefaultValue(null)]
        [SRCategory("AppearanceCategory")]
        public NumberFormatInfo NumberFormatInfo
        {
            get
            {
                return (NumberFormatInfo)this.GetValue(NumberFormatInfoProperty);
            }
            set
            {
                this.SetValue(NumberFormatInfoProperty, value);
            }
        }
        private static void OnNumberFormatInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadNumericUpDown upDown = d as RadNumericUpDown;
            Debug.Assert(upDown != null, "Sender should be of type RadNumericUpDown");

            NumberFormatInfo numberFormatInfo = e.NewValue as NumberFormatInfo;

            try
            {
                // Formatting a sample integer rejects only a provider that throws while
                // formatting. A null value passes, because Int32.ToString with a null provider
                // uses the current culture.
                string test = 100.ToString(numberFormatInfo);
            }
            catch
            {
                throw new ArgumentException(
                    SR.GetString("NumericUpDownNumberFormatInfoInvalidException"),
                    "e");
            }

            upDown.SetContent(upDown.Value);
        }

        /// <summary>
        /// Gets or sets a value that indicates if the <see cref="T:Telerik.Windows.Controls.UI.RadNumericUpDown"/> can accept input from users.
        /// </summary>
        [SRDescription("NumericUpDownIsEditableDescription")]
        [SRCategory("BehaviorCategory")]
        [DefaultValue(true)]
        public bool IsEditable
        {
            get
            {
                return (bool)this.GetValue(IsEditableProperty);
            }
            set
            {
                this.SetValue(IsEditableProperty, value);
            }
        }

        /// <summary>
        /// None of these registrations passes a default value, so each property starts at its
        /// type's default until the instance constructor sets ValueFormat, IsEditable and
        /// NumberFormatInfo.
        /// </summary>
        static RadNumericUpDown()
        {
            NumericUnitProperty = DependencyProperty.Register(
                 "NumericUnit",
                 typeof(string),
                 typeof(RadNumericUpDown),
                 new PropertyMetadata(new PropertyChangedCallback(OnNumericUnitChanged)));

            ValueFormatProperty = DependencyProperty.Register(
                "ValueFormat",
                typeof(ValueFormat),
                typeof(RadNumericUpDown),
                new PropertyMetadata(new PropertyChangedCallback(OnValueFormatChanged)));

            NumberFormatInfoProperty = DependencyProperty.Register(
                "NumberFormatInfo",
                typeof(NumberFormatInfo),
                typeof(RadNumericUpDown),
                new PropertyMetadata(new PropertyChangedCallback(OnNumberFormatInfoChanged)));

            IsEditableProperty = DependencyProperty.Register(
                "IsEditable",
                typeof(bool),
                typeof(RadNumericUpDown),
                new PropertyMetadata((PropertyChangedCallback)null));

            ContentTextPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
                "ContentText",
                typeof(string),
                typeof(RadNumericUpDown),
                new PropertyMetadata(new PropertyChangedCallback(OnContentTextChanged)));

            // Must come after the key is registered. The public identifier is taken from the key,
            // so GetValue and the private SetValue refer to the same property.
            ContentTextProperty = ContentTextPropertyKey.DependencyProperty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Telerik.Windows.Controls.UI.RadNumericUpDown"/> class.
        /// </summary>
        public RadNumericUpDown()
        {
            this.DefaultStyleKey = typeof(RadNumericUpDown);
            this.ValueFormat = ValueFormat.Numeric;
            this.IsEditable = true;
            // ValueChanged comes from RangeBase and fires after each effective change of Value,
            // including the changes OnValueChanged makes itself.
            this.ValueChanged += OnValueChanged;
            // Clone gives this control its own writable copy, so digits or symbols can be changed
            // without touching the culture. Setting it runs OnNumberFormatInfoChanged, which
            // formats Value.
            this.NumberFormatInfo = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
        }

        /// <summary>
        /// Rounds Value to the digit count the current format keeps, then formats it. Example:
        /// Numeric mode with NumberDecimalDigits 2 and new value 3.14159; the invariant string
        /// splits into "3" and "14159", and since 5 &gt; 2 Value becomes 3.14. That assignment
        /// raises ValueChanged again, and on that pass "14" fits, so only SetContent runs.
        /// </summary>
        private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            string[] numberParts = e.NewValue.ToString(CultureInfo.InvariantCulture).Split('.');
            int decimalDigits = 0;

            switch (this.ValueFormat)
            {
                case ValueFormat.Currency:
                    decimalDigits = this.NumberFormatInfo.CurrencyDecimalDigits;
                    break;
                case ValueFormat.Numeric:
                    decimalDigits = this.NumberFormatInfo.NumberDecimalDigits;
                    break;
                case ValueFormat.Percentage:
                    // The value is shown times 100, so it keeps two more digits than are shown.
                    decimalDigits = this.NumberFormatInfo.PercentDecimalDigits + 2;
                    break;
            }

            // A whole number prints without '.', and so does a value in exponent form such as
            // 1E-05. These split into one piece and are never rounded.
            if (numberParts.Length > 1)
            {
                if (numberParts[1].Length > decimalDigits)
                {
                    // Math.Round rounds midpoints to even by default. For Percentage with
                    // PercentDecimalDigits 2 it keeps 4 digits, so 0.123456 becomes 0.1235 and
                    // shows as 12.35 percent.
                    this.Value = Math.Round(this.Value, decimalDigits);
                }
            }

            this.SetContent(this.Value);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        /// <remarks>
        /// Overrides to this method typically contain some activities like:
        /// -Obtaining instances of named elements in a template
        /// -Logic that relies on the existence of template parts.
        /// </remarks>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detaches from the TextBox of an earlier template before the new part is looked up,
            // so a reapplied template doesn't leave the old box wired to this control.
            if (this.textBox != null)
            {
                this.textBox.GotFocus -= OnTextBoxGotFocus;
                this.textBox.LostFocus -= OnTextBoxLostFocus;
                this.textBox.KeyDown -= OnTextBoxKeyDown;
            }
            // A direct cast, so a part named "textbox" that isn't a TextBox throws
            // InvalidCastException rather than reaching the null check.
            this.textBox = (TextBox)this.GetTemplateChild("textbox");

            if (this.textBox != null)
            {
                this.textBox.GotFocus += OnTextBoxGotFocus;
                // PreviewKeyDown runs before the TextBox handles the key, so setting Handled in
                // OnTextBoxKeyDown keeps a blocked character from being typed.
                this.textBox.PreviewKeyDown += OnTextBoxKeyDown;
                this.textBox.LostFocus += OnTextBoxLostFocus;
            }
            else
            {
                throw new ArgumentException("NumericUpDownInvalidTemplateObjectsException");
            }

            // Keeps the box writable whatever the template says; IsEditable is enforced by the key
            // filter instead.
            this.textBox.IsReadOnly = false;

            this.SetContent(this.Value);
        }

        /// <summary>
        /// Example: Numeric mode, value 1234.5, two decimal digits, group separator "," and unit
        /// "kg" gives "1,234.50 kg". Percentage multiplies by 100, so 0.25 with two percent digits
        /// shows 25.00 with the percent symbol placed by the info's percent pattern.
        /// </summary>
        private void SetContent(double value)
        {
            // The empty string is used only when ValueFormat is none of the three members, and
            // .NET treats it as the general "G" format.
            string format = "";

            switch (this.ValueFormat)
            {
                case ValueFormat.Numeric:
                    format = "N";
                    break;
                case ValueFormat.Currency:
                    format = "C";
                    break;
                case ValueFormat.Percentage:
                    format = "P";
                    break;
            }

            string result = value.ToString(format, this.NumberFormatInfo);

            if (!string.IsNullOrEmpty(this.NumericUnit))
            {
                // The unit is added after a single space whatever the format, including Currency,
                // where the currency symbol is already present.
                result += string.Format(CultureInfo.CurrentCulture, " {0}", this.NumericUnit);
            }

            this.ContentText = result;
        }

        private void SetContentWithoutFormatting(string value)
        {
            // Relies on OnContentTextChanged copying the text into the box synchronously, so the
            // selection below covers the new text and typing replaces it.
            this.ContentText = value;
            this.textBox.Select(0, this.textBox.Text.Length);
        }

        private static bool IsValueFormatValid(ValueFormat value)
        {
            // Compares against the three named members, so any other integer cast to ValueFormat
            // is rejected.
            return value == ValueFormat.Currency ||
                value == ValueFormat.Numeric ||
                value == ValueFormat.Percentage;
        }

        private void OnRootVisualMouseWheel(object sender, MouseWheelEventArgs e)
        {
            int steps;
            // Integer division turns the delta into whole lines. With MouseWheelDeltaForOneLine
            // 120, a delta of 240 gives two SmallChange steps up and -120 gives one step down. A
            // partial delta such as 60 gives 0 and no change.
            bool positive = (e.Delta / Mouse.MouseWheelDeltaForOneLine > 0);
            if (positive)
            {
                for (steps = 0; steps < Math.Abs(e.Delta / Mouse.MouseWheelDeltaForOneLine); steps++)
                {
                    this.ChangeValue(this.SmallChange);
                }
            }
            else
            {
                for (steps = 0; steps < Math.Abs(e.Delta / Mouse.MouseWheelDeltaForOneLine); steps++)
                {
                    this.ChangeValue( - this.SmallChange);
                }
            }
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = this.OnTextBoxKeyDownInternal(e.Key);
        }

        /// <summary>
        /// Returns true to mark the key handled, which stops it reaching the TextBox. False lets
        /// the TextBox process it normally.
        /// </summary>
        internal bool OnTextBoxKeyDownInternal(Key key)
        {
            double result;

            // A lone minus sign is kept so the user can go on typing a negative number. Any other
            // text that doesn't parse, including empty text, is replaced by the raw current Value
            // and selected.
            if (this.textBox.Text != "-")
            if (!double.TryParse(this.textBox.Text, NumberStyles.Any, this.NumberFormatInfo, out result))
            {
                this.SetContentWithoutFormatting(this.Value.ToString(this.NumberFormatInfo));
            }     

            switch (key)
            {
                case Key.Up:
                    // ChangeValue applies the step only inside Minimum and Maximum, or wraps when
                    // AutoReverse is set. The resulting ValueChanged puts formatted text into the
                    // box even while it has focus.
                    ChangeValue(SmallChange);
                    return true;
                case Key.Down:
                    ChangeValue(-SmallChange);
                    return true;
                case Key.PageUp:
                    ChangeValue(LargeChange);
                    return true;
                case Key.PageDown:
                    ChangeValue(-LargeChange);
                    return true;
                case Key.Enter:
                    // Moving focus to the increase button makes the TextBox lose focus, so
                    // OnTextBoxLostFocus parses and commits the typed text. Escape does the same,
                    // so it doesn't discard the edit.
                    this.Increase.Focus();
                    return true;
                case Key.Escape:
                    this.Increase.Focus();
                    return true;
                case Key.Back:
                case Key.Delete:
                    if (!IsEditable)
                    {
                        return true;
                    }
                    break;
                // Tab and the arrow keys always pass through, even when the control isn't
                // editable, so the caret can still move.
                case Key.Tab:
                case Key.Right:
                    break;
                case Key.Left:
                    break;
                case Key.C:
                    // A bare C is blocked but Ctrl+C passes, so copying works even when the
                    // control isn't editable.
                    if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0)
                    {
                        return true;
                    }
                    break;
                case Key.Decimal:
                case Key.OemPeriod:
                // These keys pass whatever the culture's decimal separator is. A separator the
                // NumberFormatInfo doesn't accept makes the text unparsable, and it is reset at
                // the next key press.
                case Key.OemComma:
                    if (!IsEditable)
                    {
                        return true;
                    }
                    break;
                case Key.Subtract:
                case Key.OemMinus:
                    if (!IsEditable)
                    {
                        return true;
                    }
                    break;
                case Key.V:
                    if (IsEditable)
                    {
                        // Paste needs both IsEditable and Ctrl held. Pasted text isn't checked
                        // until the next key press or loss of focus.
                        if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                    break;
                case Key.End:
                case Key.Home:
                // Home and End share this branch, so they are blocked like any other non-digit
                // key. Only the key is checked, not modifiers, so Shift with a top-row digit still
                // reaches the TextBox.
                default:
                    if (this.IsEditable)
                    {
                        if (!IsKeyNumeric(key))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }

                    break;
            }
            return false;
        }

        private static bool IsKeyNumeric(Key key)
        {
            // Relies on D0 to D9 and NumPad0 to NumPad9 each being a contiguous run in the Key
            // enum.
            if((key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9))
            {
                return true;
            }
            else
            {
                return false;
            }  
        }


        private void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // With no main window, wheel stepping is not enabled.
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.MouseWheel += new MouseWheelEventHandler(OnRootVisualMouseWheel);
            }

            if (this.IsEditable)
            {
                // Shows Value in the general format, without group separators, currency symbol or
                // unit, so it can be edited and parsed back.
                this.SetContentWithoutFormatting(this.Value.ToString(this.NumberFormatInfo));
            }
        }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (Application.Current.MainWindow != null)
            {
                // Removes a new delegate for the same method and target, which matches the one
                // added in OnTextBoxGotFocus.
                Application.Current.MainWindow.MouseWheel -= new MouseWheelEventHandler(OnRootVisualMouseWheel);
            }

            if(this.IsEditable)
            {
                double newValue;
                // NumberStyles.Any also accepts group separators, currency symbols and
                // parentheses. Text in which they don't match this NumberFormatInfo fails and is
                // reverted to the formatted Value.
                if(double.TryParse(this.textBox.Text, NumberStyles.Any, this.NumberFormatInfo, out newValue))
                {
                    if (newValue != this.Value)
                    {
                        if (newValue > this.Maximum || newValue < this.Minimum)
                        {
                            if (newValue > this.Maximum)
                            {
                                // Assigning an unchanged Value raises no ValueChanged, so the text
                                // is reformatted directly. Example: with Maximum 100 and Value
                                // already 100, typing 150 would otherwise leave "150" in the box;
                                // from Value 50 it becomes 100.
                                if (this.Value == this.Maximum)
                                {
                                    this.SetContent(this.Value);
                                }
                                else
                                {
                                    this.Value = this.Maximum;                                    
                                }
                            }
                            else 
                            {
                                if (this.Value == this.Minimum)
                                {
                                    this.SetContent(this.Value);
                                }
                                else
                                {
                                    this.Value = this.Minimum;
                                }
                            }
                        }
                        else
                        {
                            this.Value = newValue;
                        }
                    }
                    else
                    {
                        // Same number as before, so no ValueChanged will fire; reformatting here
                        // replaces the raw editing text.
                        this.SetContent(this.Value);
                    }
                }
                else
                {
                    this.SetContent(this.Value);
                }
            }
        }
    }
}
