using System;
using System.Collections.Generic;
using System.Globalization;

namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    /// <summary>
    /// Provides cusom calculations for aggregate results over the records in a group.
    /// </summary>
    public class CountFunction : AggregateFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CountFunction"/> class.
        /// </summary>
        public CountFunction()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CountFunction"/> class.
        /// </summary>
        /// <param name="propertyName">Name of property by which to calculate the aggregates.</param>
        /// <param name="sourceField">Source property for the new <see cref="AggregateFunction"/>.</param>
        /// <param name="caption">Value to apear as caption in the group row.</param>
        public CountFunction(string propertyName, string sourceField, string caption)
        {
            this.Name = propertyName;
            this.SourceField = sourceField;
            this.Caption = caption;
        }
        /// <summary>
        /// Calculates the aggregates for this GroupDescriptor.
        /// </summary>
        /// <param name="targetGroup">The group for wich Aggregates will be calculated.</param>
        /// <returns>The <see cref="AggregateResult"/> for the CountFunction.</returns>
        public override AggregateResult Calculate(GroupRecord targetGroup)
        {
            if (this.SourceField == null)
                return null;

            AggregateResult currentResult = new AggregateResult(0, 0, this.Caption, this.Name);

            decimal result = Convert.ToDecimal(currentResult.Value, CultureInfo.CurrentCulture);

            IEnumerable<AggregateResult> childResults = targetGroup.GetChildAggregateResults(this);

            foreach (AggregateResult groupResult in childResults)
            {
                result += Convert.ToDecimal(groupResult.ItemCount, CultureInfo.CurrentCulture);
                currentResult.ItemCount += groupResult.ItemCount;
            }

            currentResult.Value = result;
            return currentResult;
        }
    }
}
