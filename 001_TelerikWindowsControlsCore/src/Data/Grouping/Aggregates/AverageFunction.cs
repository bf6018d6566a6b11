/*
 * Computes an average for a group by merging its child aggregate results, weighting each child's
 * value by its item count.
 */
#pragma warning disable 1591

using System;
using System.Globalization;

namespace Telerik.Windows.Controls.Core.Data.Grouping.Aggregates
{
    public class AverageFunction : AggregateFunction
    {
        public AverageFunction()
        {
        }

        public AverageFunction(string propertyName, string sourceField, string caption)
        {
            this.Name = propertyName;
            this.SourceField = sourceField;
            this.Caption = caption;
        }

        public override AggregateResult Calculate(GroupRecord targetGroup)
        {
            // Without a source field, no result is produced.
            if (this.SourceField == null)
            {
                return null;
            }

            AggregateResult result = new AggregateResult(0, 0, this.Caption, this.Name);
            decimal currentAverageValue = Convert.ToDecimal(result.Value, CultureInfo.CurrentCulture);

            var childAggregates = targetGroup.GetChildAggregateResults(this);
            foreach (AggregateResult childAggregate in childAggregates)
            {
                // Running weighted mean. For children (value 2, count 3) and (5, 1), the first
                // step gives 6 / 3 = 2 with count 3, and the second gives (6 + 5) / 4 = 2.75 with
                // count 4. With no children the result keeps value 0 and count 0.
                decimal currentAverage = currentAverageValue * result.ItemCount;
                decimal childAverage = Convert.ToDecimal(childAggregate.Value, CultureInfo.CurrentCulture) * childAggregate.ItemCount;
                currentAverageValue = (currentAverage + childAverage) / (result.ItemCount + childAggregate.ItemCount);
                result.ItemCount += childAggregate.ItemCount;
            }

            result.Value = currentAverageValue;
            return result;
        }
    }

}
#pragma warning restore 1591
