namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Allows for comparison of potentially null values. 
    /// Null values are returned as less than non-null values.
    /// </summary>
    /// <typeparam name="TElement">The type of the element.</typeparam>
    internal class NullValuesComparer<TElement> : IComparer<object>, IComparer
    {
        private IComparer<object> nonNullComparer;

        /// <summary>
        /// Initializes a new instance of the <see cref="NullValuesComparer&lt;TElement&gt;"/> class.
        /// </summary>
        /// <param name="nullIncapableComparer">The null incapable comparer.</param>
        public NullValuesComparer(IComparer<object> nullIncapableComparer)
        {
            this.nonNullComparer = nullIncapableComparer;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is a null reference.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to check.</param>
        /// <returns>
        /// True if the specified <see cref="T:System.Object"/> is a null reference; otherwise, false.
        /// </returns>
        private static bool IsNull(object obj)
        {
            if (obj == null || obj == DBNull.Value)
                return true;
            else
                return false;
        }

        #region IComparer<object> Members

        public int Compare(object x, object y)
        {
            bool isNullX = IsNull(x);
            bool isNullY = IsNull(y);

            if (isNullX && isNullY)
                return 0;
            else if (isNullX)
                return -1;
            else if (isNullY)
                return 1;

            return this.nonNullComparer.Compare(x, y);
        }

        #endregion
    }
}
