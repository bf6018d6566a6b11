/*
 * Shows one data field as cell content and keeps it current. Assigning Field subscribes to the
 * field's PropertyChanged and shows its value. Every change re-renders the value through the
 * column's DataFormatString, and unloading the cell drops the subscription. Each measure pass also
 * measures the cell's visual tree with unbounded space and reports the widest element to the
 * owning GridViewDataColumn as its autofit width. Text alignment is taken from the column only
 * once, at initialization, so a Field assigned later does not change it.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// A customizable cell used in the <see cref="RadGridView" /> for showing data.
    /// </summary>
    public class GridViewCellBase : ContentControl
    {
        #region Fields

        private Field field;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the field.
        /// </summary>
        /// <value>The field.</value>
        public Field Field
        {
            get
            {
                return this.field;
            }
            set
            {
                // Reassigning the same Field does nothing, so one field never gets the handler
                // twice; a different field first causes the old one's handler to be detached.
                if (this.field != value)
                {
                    this.UnhookFieldEvents();
                    this.field = value;
                    this.HookFieldEvents();
                }
            }
        }        

        #endregion Properties

        #region Public Methods

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Unloading detaches the handler, so the field's event no longer references this cell;
            // loading again attaches it again.
            this.Loaded += new RoutedEventHandler(this.RadItem_Loaded);
            this.Unloaded += new RoutedEventHandler(this.RadItem_Unloaded);
            this.SetTextAlignment();
        }

        private void SetTextAlignment()
        {
            if (this.Field == null)
            {
                return;
            }

            GridViewDataColumn col = this.Field.FieldDescriptor as GridViewDataColumn;
            if (col != null)
            {
                TextBlock.SetTextAlignment(this, col.TextAlignment);
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void RadItem_Loaded(object sender, RoutedEventArgs e)
        {
            this.UnhookFieldEvents();
            this.HookFieldEvents();
        }

        private void HookFieldEvents()
        {
            if (this.field != null)
            {
                this.field.PropertyChanged += new PropertyChangedEventHandler(field_PropertyChanged);
                // Content holds the formatted value, not the raw one, and is refreshed both
                // here and in field_PropertyChanged.
                this.Content = this.ApplyFormatExpression(this.field.Value);
            }
        }

        private void RadItem_Unloaded(object sender, RoutedEventArgs e)
        {
            this.UnhookFieldEvents();
        }

        private void UnhookFieldEvents()
        {
            if (this.field != null)
            {
                this.field.PropertyChanged -= field_PropertyChanged;
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the field control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the field, whatever its name, re-reads Field.Value and
            // formats it again.
            this.Content = this.ApplyFormatExpression(this.Field.Value);
        }

        internal object ApplyFormatExpression(object value)
        {
            // A null DataFormatString shows the value as is, and a null value becomes an empty
            // string in every branch. For example, format "{0:N2}" with value 1234.5 under an
            // en-US culture gives "1,234.50".
            if (this.Field.FieldDescriptor.DataFormatString != null)
            {
                try
                {
                    return string.Format(CultureInfo.CurrentCulture, this.Field.FieldDescriptor.DataFormatString, new object[] { value });
                }
                catch (FormatException)
                {
                    // Reached when the format string is malformed or refers to an argument index
                    // above 0, such as "{1}"; the cell then falls back to the unformatted value.
                    return value ?? string.Empty;
                }
                catch (ArgumentNullException)
                {
                    return value ?? string.Empty;
                }
            }
            else
            {
                return value ?? string.Empty;
            }
        }

        private void SetAutoFitWidth()
        {
            if (this.Field == null)
            {
                return;
            }

            // The search starts at zero, so a cell with no visual children reports a width of 0.
            double autofitWidth = GetAutofitWidth(this, 0);
            IFieldDescriptor fd = this.Field.FieldDescriptor;
            // Only data columns receive the width; other descriptor kinds are ignored.
            if (fd is GridViewDataColumn)
            {
                ((GridViewDataColumn)fd).SetAutofitWidth(autofitWidth);
            }
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            // The cell's own desired size comes from the base measure; the autofit walk runs
            // afterwards and does not change the returned size.
            System.Windows.Size retValue = base.MeasureOverride(constraint);

            this.SetAutoFitWidth();

            return retValue;
        }

        /// <summary>
        /// Walks the visual tree depth first and returns the largest DesiredSize.Width among all
        /// descendants of the element, not counting the element itself. For example, a Border 40
        /// wide that holds a TextBlock 120 wide yields 120.
        /// </summary>
        private static double GetAutofitWidth(FrameworkElement visual, double maxWidthSoFar)
        {
            double localMax = maxWidthSoFar;

            int numChildrenToIterateThrough = VisualTreeHelper.GetChildrenCount(visual);
            for (int i = 0; i < numChildrenToIterateThrough; ++i)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(visual, i) as FrameworkElement;
                if (child == null)
                {
                    // The loop stops at the first child that is not a FrameworkElement, so that
                    // child's later siblings are not measured.
                    break;
                }

                // Measuring against float.MaxValue gives each child its natural width; that
                // DesiredSize stands until the next layout pass measures it again with the real
                // constraint.
                child.Measure(new System.Windows.Size(float.MaxValue, float.MaxValue));

                if (child != null && (child.DesiredSize.Width > localMax))
                {
                    localMax = child.DesiredSize.Width;
                }

                double currentValue = GridViewCellBase.GetAutofitWidth(child, localMax);
                if (currentValue > localMax)
                {
                    localMax = currentValue;
                }
            }

            return localMax;
        }

        #endregion Private Methods
    }
}
