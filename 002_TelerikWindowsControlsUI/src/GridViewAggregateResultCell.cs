/*
 * A cell that shows an aggregate result through two dependency properties, the AggregateResult to
 * display and an AggregateName. When the template is applied and a result is present,
 * AggregateName is bound one-way to the result's FunctionName and follows it. If no result is set
 * at that moment, the name keeps whatever value was set directly.
 */
using System.Windows;
using Telerik.Windows.Controls.Core.Data.Grouping;
using System.Windows.Data;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// A customizable cell used in the <see cref="RadGridView" /> presenter for showing aggregate results.
    /// </summary>
    public class GridViewAggregateResultCell : GridViewCellBase
    {

        #region Construction

        static GridViewAggregateResultCell()
        {
            // Registered without metadata, so AggregateName defaults to null.
            AggregateNameProperty = DependencyProperty.Register("AggregateName", typeof(string), typeof(GridViewAggregateResultCell));

            AggregateResultProperty = DependencyProperty.Register("AggregateResult", typeof(AggregateResult), typeof(GridViewAggregateResultCell), new UIPropertyMetadata(null));

            // The default style key points at this type, so the style defined for this cell type
            // is used rather than the base cell's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewAggregateResultCell), new FrameworkPropertyMetadata(typeof(GridViewAggregateResultCell)));
        }
        public GridViewAggregateResultCell()
        {
        }
        #endregion

        #region Properties
        public string AggregateName
        {
            get { return (string)GetValue(GridViewAggregateResultCell.AggregateNameProperty); }
            set { SetValue(GridViewAggregateResultCell.AggregateNameProperty, value); }
        }
        public AggregateResult AggregateResult
        {
            get { return (AggregateResult)GetValue(GridViewAggregateResultCell.AggregateResultProperty); }
            set { SetValue(GridViewAggregateResultCell.AggregateResultProperty, value); }
        }

        public static readonly DependencyProperty AggregateNameProperty;
        public static readonly DependencyProperty AggregateResultProperty;


        #endregion

        #region Public Methods
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.AggregateResult != null)
            {
                Binding binding = new Binding("AggregateName");
                binding.Source = this.AggregateResult;
                // Replaces the path "AggregateName" given to the constructor, so the property read
                // from the result is FunctionName.
                binding.Path.Path = "FunctionName";
                binding.Mode = BindingMode.OneWay;
                // Setting the binding replaces any local value of AggregateName, and this happens
                // on every template application.
                BindingOperations.SetBinding(this, GridViewAggregateResultCell.AggregateNameProperty, binding);
            }
        }
        #endregion
    }
}
