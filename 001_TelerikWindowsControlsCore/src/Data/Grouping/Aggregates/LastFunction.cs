namespace Telerik.Windows.Controls.Core.Data.Grouping.Aggregates
{
	using System.Collections.Generic;

	/// <summary>
	/// Represents an aggregate function that provides the last value for a specified group.
	/// </summary> 
	/// <seealso cref="AggregateResult"/>
	public class LastFunction : AggregateFunction
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="LastFunction" /> class.
        /// </summary>
        public LastFunction()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LastFunction" /> class.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="calculationField">The calculation field.</param>
        /// <param name="caption">The caption.</param>
        public LastFunction(string propertyName, string calculationField, string caption)
        {
            this.Name = propertyName;
            this.SourceField = calculationField;
            this.Caption = caption;
        }

        /// <summary>
        /// Executes a calculation over a specified group.
        /// </summary>
        /// <param name="targetGroup">The group for which the aggregate will be calculated.</param>
        public override Telerik.Windows.Controls.Core.Data.Grouping.AggregateResult Calculate(GroupRecord targetGroup)
        {
            if (this.SourceField == null) return null;

            IList<AggregateResult> childResults = targetGroup.GetChildAggregateResults(this);
            return childResults[childResults.Count - 1];
        }
	}
}
