using System;

namespace Telerik.Windows.Controls.Core
{
    public static class LazyLoader
    {
        /// <summary>
        /// Defines a Func&lt;T&gt; delegate that caches its return value.
        /// </summary>
        /// <param name="func">Initialization method for the FuncCache.</param>
        public static FuncCache<T> New<T>(Func<T> func)
        {
            return new FuncCache<T>(func);
        }
    }
}
