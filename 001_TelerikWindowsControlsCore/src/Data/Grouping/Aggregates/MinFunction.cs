namespace Telerik.Windows.Controls.Core.Data.Grouping.Aggregates
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Defines an aggregate function of type MIN.
    /// </summary>
    public class MinFunction : AggregateFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MinFunction"/> class.
        /// </summary>
        public MinFunction()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MinFunction"/> class.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="calculationField">The calculation field.</param>
        /// <param name="caption">The function caption.</param>
        public MinFunction(string propertyName, string calculationField, string caption)
        {
            this.Name = propertyName;
            this.SourceField = calculationField;
            this.Caption = caption;
        }

        /// <summary>
        /// Calculates the aggregate function of the specified group.
        /// </summary>
        /// <param name="targetGroup">The target group for evaluation.</param>
        /// <returns>The aggregate result.</returns>
        public override AggregateResult Calculate(GroupRecord targetGroup)
        {
            if (this.SourceField == null)
                return null;


            AggregateResult minAggregateResult = new AggregateResult(null, 0, this.Caption, this.Name);
            Decimal min = new Decimal(0);
            if (minAggregateResult.Value != null)
            {
                min = Convert.ToDecimal(minAggregateResult.Value, CultureInfo.CurrentCulture);
            }
            IEnumerable<AggregateResult> aggregateResults = targetGroup.GetChildAggregateResults(this);

            foreach (AggregateResult aggregateResult in aggregateResults)
            {
                if (minAggregateResult.Value == null || Convert.ToDecimal(aggregateResult.Value, CultureInfo.CurrentCulture) < Convert.ToDecimal(minAggregateResult.Value, CultureInfo.CurrentCulture))
                    minAggregateResult = aggregateResult;
            }

            return minAggregateResult;
        }
    }
}
