namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Defines an aggregate function of type SUM.
    /// </summary>
    public class SumFunction : AggregateFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SumFunction"/> class.
        /// </summary>
        public SumFunction()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SumFunction"/> class.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="calculationField">The calculation field.</param>
        /// <param name="caption">The function caption.</param>
        public SumFunction(string propertyName, string calculationField, string caption)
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

            AggregateResult result = new AggregateResult(0, 0, this.Caption, this.Name);

            decimal sum = Convert.ToDecimal(result.Value, CultureInfo.CurrentCulture);

            IEnumerable<AggregateResult> aggregateResults = targetGroup.GetChildAggregateResults(this);

            foreach (AggregateResult aggregateResult in aggregateResults)
            {
                sum += Convert.ToDecimal(aggregateResult.Value, CultureInfo.CurrentCulture);
                result.ItemCount += aggregateResult.ItemCount;
            }

            result.Value = sum;

            return result;
        }
    }
}
