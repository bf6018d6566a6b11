/*
 * Computes a maximum aggregate for a group by choosing, among the group's child aggregate results
 * for this function, the one whose value converts to the largest decimal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Telerik.Windows.Controls.Core.Data.Grouping.Aggregates
{
    public class MaxFunction : AggregateFunction
    {
        public MaxFunction()
        {

        }

        public MaxFunction(string propertyName, string calculationField, string caption)
        {
            this.Name = propertyName;
            this.SourceField = calculationField;
            this.Caption = caption;
        }

        /// <summary>
        /// Returns null when no source field is set. While the current result's value is null, the
        /// next child replaces it outright. After that, a child replaces it only when its decimal
        /// value is strictly greater, so ties keep the earlier child. Conversions use the current
        /// culture. With no children, the freshly built result is returned.
        /// </summary>
        public override AggregateResult Calculate(GroupRecord targetGroup)
        {
            if (this.SourceField == null)
                return null;

            AggregateResult result = new AggregateResult(null, 0, this.Caption, this.Name);

            decimal maxValue = 0;
            if (result.Value != null)
            {
                maxValue = Convert.ToDecimal(result.Value, CultureInfo.CurrentCulture);
            }

            IEnumerable<AggregateResult> childResults = targetGroup.GetChildAggregateResults(this);
            foreach (AggregateResult childResult in childResults)
            {
                if (result.Value == null || maxValue < Convert.ToDecimal(childResult.Value, CultureInfo.CurrentCulture))
                {
                    result = childResult;
                    maxValue = Convert.ToDecimal(result.Value, CultureInfo.CurrentCulture);
                }
            }

            return result;
        }
    }
}
