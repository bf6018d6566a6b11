/*
 * Aggregate that, when a source field is set, takes its result from the group's child aggregate
 * results instead of reading values itself.
 */
using Telerik.Windows.Controls.Core.Data.Grouping;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.Core.Data.Grouping.Aggregates
{
    /// <summary>
    /// Represents the First aggregate function. It returns the first value of the specified field.
    /// </summary>
    public class FirstFunction : AggregateFunction
    {
        #region ctor

        public FirstFunction()
        {
        }

        public FirstFunction(string propertyName, string calculationField, string caption)
        {
            this.Name = propertyName;
            this.SourceField = calculationField;
            this.Caption = caption;
        }
        #endregion

        public override AggregateResult Calculate(GroupRecord targetGroup)
        {
            // Without a source field there is no value to take, so no result is produced.
            if (this.SourceField == null)
                return null;

            // Index 0 takes the first of the child results the group returns for this function.
            return targetGroup.GetChildAggregateResults(this)[0];
        }
    }
}
