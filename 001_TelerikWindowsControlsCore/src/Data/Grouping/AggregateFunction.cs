using System.Linq;
using Telerik.Windows.Controls.Core.Data.Grouping;

namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    /// <summary>
    /// Provides a base class for creating aggregate functions. This class is abstract.
    /// </summary>
    public abstract class AggregateFunction
    {
        /// <summary>
        /// Gets or sets the caption of the aggregate.
        /// </summary>
        /// <remarks>
        /// The caption is intended for using in the user interface as a label of the aggregate.
        /// </remarks>
        public string Caption { get; set; }

        /// <summary>
        /// Gets or sets the name of the aggregate.
        /// </summary>
        /// <remarks>
        /// This is an identifier that is specific to the aggregate functions calculated for a group. 
        /// Use this identifier to access an aggregate calculated for a group.
        /// </remarks>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the source field. The source field is path to the data property from which values will be taken for the calculation during the expression evaluation.
        /// </summary>
        public string SourceField { get; set; }

        /// <summary>
        /// When implemented in inheriting classes executes a calculation over a specified group.
        /// </summary>
        /// <param name="targetGroup">The group for which the aggregate will be calculated.</param>
        /// <returns>Returns an object representing the calculation result.</returns>
        public abstract AggregateResult Calculate(GroupRecord targetGroup);
    }
}
