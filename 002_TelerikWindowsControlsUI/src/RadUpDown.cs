using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Core;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents a control with increase and decrease buttons that increment or decrement a value.
    /// </summary>
    public class RadUpDown : RangeBase, IThemable
    {
        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.UI.RadUpDown.IncreaseButtonContentTemplate"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty IncreaseButtonContentTemplateProperty =
            DependencyProperty.Register("IncreaseButtonContentTemplate", typeof(DataTemplate), typeof(RadUpDown), null);

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.UI.RadUpDown.DecreaseButtonContentTemplate"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty DecreaseButtonContentTemplateProperty =
            DependencyProperty.Register("DecreaseButtonContentTemplate", typeof(DataTemplate), typeof(RadUpDown), null);

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.UI.RadUpDown.Delay"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty DelayProperty = 
            DependencyProperty.Register("Delay", typeof(int), typeof(RadUpDown), new PropertyMetadata(new PropertyChangedCallback(OnDelayChanged)));


        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.UI.RadUpDown.RepeatInterval"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty RepeatIntervalProperty =
            DependencyProperty.Register("RepeatInterval", typeof(int), typeof(RadUpDown), new PropertyMetadata(new PropertyChangedCallback(OnRepeatIntervalChanged)));

        
        private static DependencyProperty AutoReverseProperty =
            DependencyProperty.Register("AutoReverse", typeof(bool), typeof(RadUpDown), new PropertyMetadata((PropertyChangedCallback)null));

        
        private static DependencyProperty ChangeAccelerationProperty =
            DependencyProperty.Register("ChangeAcceleration", typeof(bool), typeof(RadUpDown), new PropertyMetadata((PropertyChangedCallback)null));

        private RepeatButton increase;
        private RepeatButton decrease;

        private const int defaultDelay = 250;
        private const int defaultRepeatInterval = 250;
        private int consecutiveClicks = 0;
        private DateTime lastClick = DateTime.Now;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Telerik.Windows.Controls.UI.RadUpDown"/> class.
        /// </summary>
        public RadUpDown()
        {
            this.DefaultStyleKey = typeof(RadUpDown);
            this.Delay = defaultDelay;
            this.RepeatInterval = defaultRepeatInterval;
            this.AutoReverse = false;
            this.ChangeAcceleration = false;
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

            if (this.increase != null)
            {
                this.increase.Click -= RepeatButtonClick;
            }
            if (this.decrease != null)
            {
                this.decrease.Click -= RepeatButtonClick;
            }
            this.Increase = (RepeatButton)this.GetTemplateChild("increase");
            this.decrease = (RepeatButton)this.GetTemplateChild("decrease");

            if (this.increase != null && this.decrease != null)
            {
                this.increase.Click += new RoutedEventHandler(this.RepeatButtonClick);
                this.decrease.Click += new RoutedEventHandler(this.RepeatButtonClick);
            }
            else
            {
                throw new ArgumentException("NumericUpDownInvalidTemplateObjectsException");
            }
        }

        internal void ChangeValue(double step)
        {
            double newValue = this.Value + step;
            if (newValue <= this.Maximum && newValue >= this.Minimum)
            {
                this.Value += step;
            }
            else
            {
                if (this.AutoReverse)
                {
                    if (newValue > this.Maximum)
                    {
                        double additional = newValue - this.Maximum;
                        this.Value = this.Minimum + additional - 1;
                    }
                    else
                    {
                        double additional = this.Minimum - newValue;
                        this.Value = this.Maximum - additional + 1;
                    }
                }
            }
        }

        private void RepeatButtonClick(object sender, RoutedEventArgs e)
        {
            int multiplier = 0;
            if ((sender as RepeatButton).Name == "increase")
            {
                multiplier = 1;
            }
            else
            {
                multiplier = -1;
            }

            if (this.ChangeAcceleration)
            {
                if ((DateTime.Now - this.lastClick).TotalMilliseconds < 200 + this.RepeatInterval)
                {
                    this.consecutiveClicks++;
                }
                else
                {
                    this.consecutiveClicks = 0;
                }

                if (this.consecutiveClicks >= 20)
                {
                    this.ChangeValue(multiplier * LargeChange);
                }
                else
                {
                    this.ChangeValue(multiplier * SmallChange);
                }

                this.lastClick = DateTime.Now;
            }
            else
            {
                ChangeValue(multiplier * SmallChange);
            }
        }

        /// <summary>
        /// Gets and sets the content template for the IncreaseButton element.
        /// </summary>
        public DataTemplate IncreaseButtonContentTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(IncreaseButtonContentTemplateProperty);
            }
            set
            {
                this.SetValue(IncreaseButtonContentTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets and sets the content template for the DecreaseButton element.
        /// </summary>
        public DataTemplate DecreaseButtonContentTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(DecreaseButtonContentTemplateProperty);
            }
            set
            {
                this.SetValue(DecreaseButtonContentTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets and sets the amount of time, in milliseconds, that the button must be pressed
        /// before it starts to repeat.
        /// </summary>
        [SRCategory("MiscCategory")]
        [DefaultValue(defaultDelay)]
        [SRDescription("NumericUpDownDelayDescription")]
        public int Delay
        {
            get
            {
                return (int)this.GetValue(DelayProperty);
            }
            set
            {
                this.SetValue(DelayProperty, value);
            }
        }

        private static void OnDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadUpDown upDown = d as RadUpDown;

            if ((int)e.NewValue < 0)
            {
                throw new ArgumentException(
                    SR.GetString("NumericUpDownDelayNonNegativeException"),
                    "e");
            }

            if (upDown.increase != null && upDown.decrease != null)
            {
                upDown.increase.Delay = (int)e.NewValue;
                upDown.decrease.Delay = (int)e.NewValue;
            }
        }

        /// <summary>
        /// Gets and sets the amount of time, in milliseconds, that the button repeats
        /// when it is held down.
        /// </summary>
        [DefaultValue(defaultRepeatInterval)]
        [SRDescription("NumericUpDownRepeatIntervalDescription")]
        [SRCategory("MiscCategory")]
        public int RepeatInterval
        {
            get
            {
                return (int)this.GetValue(RepeatIntervalProperty);
            }
            set
            {
                this.SetValue(RepeatIntervalProperty, value);
            }
        }

        private static void OnRepeatIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadUpDown upDown = d as RadUpDown;

            if ((int)e.NewValue < 0)
            {
                throw new ArgumentException(
                    SR.GetString("NumericUpDownRepeatIntervalNonNegativeException"),
                    "e");
            }

            if (upDown.increase != null && upDown.decrease != null)
            {
                upDown.increase.Interval = (int)e.NewValue;
                upDown.decrease.Interval = (int)e.NewValue;
            }
        }

        /// <summary>
        /// Gets and sets a value that indicates whether the <see cref="P:System.Windows.Controls.Primitives.RangeBase.Value"/> property
        /// wraps around between the <see cref="P:System.Windows.Controls.Primitives.RangeBase.Minimum"/> property and the <see cref="P:System.Windows.Controls.Primitives.RangeBase.Maximum"/> property
        /// when <see cref="P:System.Windows.Controls.Primitives.RangeBase.Value"/> exceeds its limits.
        /// </summary>
        [SRDescription("NumericUpDownAutoReverseDescription")]
        [DefaultValue(false)]
        [SRCategory("BehaviorCategory")]
        public bool AutoReverse
        {
            get
            {
                return (bool)this.GetValue(AutoReverseProperty);
            }
            set
            {
                this.SetValue(AutoReverseProperty, value);
            }
        }

        /// <summary>
        /// Gets and sets a value that indicates whether the <see cref="P:System.Windows.Controls.Primitives.RangeBase.Value"/> property
        /// changes faster when the increase/decrease buttons are held down.
        /// </summary>
        [SRCategory("BehaviorCategory")]
        [DefaultValue(false)]
        [SRDescription("NumericUpDownChangeAccelerationProperty")]
        public bool ChangeAcceleration
        {
            get
            {
                return (bool)this.GetValue(ChangeAccelerationProperty);
            }
            set
            {
                this.SetValue(ChangeAccelerationProperty, value);
            }
        }

        /// <summary>
        /// Gets and sets the increase button of the control.
        /// </summary>
        protected RepeatButton Increase
        {
            get
            {
                return this.increase;
            }
            set
            {
                this.increase = value;
            }
        }

        /// <summary>
        /// Gets and sets the decrease button of the control.
        /// </summary>
        protected RepeatButton Decrease
        {
            get
            {
                return this.decrease;
            }
            set
            {
                this.decrease = value;
            }
        }

        /// <summary>
        /// Resets the theme back to its effective value.
        /// </summary>
        /// <param name="element"></param>
        public void ResetTheme(FrameworkElement element)
        { }
    }
}
