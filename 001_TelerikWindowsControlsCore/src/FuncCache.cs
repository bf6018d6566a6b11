/*
 * Wraps a delegate so that it runs at most once on success and later calls return the stored
 * result. The implicit conversion lets an instance be passed wherever a Func<T> is expected.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Telerik.Windows.Controls.Core
{
    /// <summary>
    /// Defines a Func&lt;T&gt; delegate that caches its return value.
    /// </summary>
    public class FuncCache<T>
    {
        private Func<T> func;
        private T cache;

        public FuncCache(Func<T> func)
        {
            this.func = func;
        }

        private T Value()
        {
            if (this.func != null)
            {
                // The result is stored before the delegate is dropped, so if the delegate throws,
                // func stays set and the next call retries.
                this.cache = this.func();
                this.func = null;
            }
            return this.cache;
        }

        [SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates")]
        public static implicit operator Func<T>(FuncCache<T> funcCache)
        {
            // Each conversion creates a new delegate, but all of them read the same instance's
            // cache.
            return new Func<T>(funcCache.Value);
        }
    }
}
