/*
 * Loads localized strings and objects from the "<namespace>.Strings" resources in the assembly of
 * T. One loader holding one ResourceManager is created lazily per closed type T and shared by
 * every static accessor. The formatting overload of GetString shortens long string arguments
 * before formatting. Lookups pass a null culture, which ResourceManager treats as the current UI
 * culture.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Resources;

namespace Telerik.Windows.Controls.Core
{
    /// <summary>
    /// Reads strings from Core assembly-specific resource .
    /// </summary>
    /// <typeparam name="T">Type from assembly where Strings.resx is defined.</typeparam>
    public class SRLoader<T>
    {
        /// <summary>
        /// Static in a generic class, so each closed type T has its own loader.
        /// </summary>
        private static SRLoader<T> loader;
        private ResourceManager resources;
        private static object internalSyncObject;

        private SRLoader(string defaultNamespace)
        {
            this.resources = new ResourceManager(
                string.Format(CultureInfo.CurrentCulture, "{0}.Strings", defaultNamespace), typeof(T).Assembly);
        }

        /// <summary>
        /// Double-checked creation under a lock, so concurrent first calls build one loader. The
        /// first call's defaultNamespace fixes the resource name, and later calls with another
        /// namespace get that same loader.
        /// </summary>
        private static SRLoader<T> GetLoader(string defaultNamespace)
        {
            if (SRLoader<T>.loader == null)
            {
                lock (SRLoader<T>.InternalSyncObject)
                {
                    if (SRLoader<T>.loader == null)
                    {
                        SRLoader<T>.loader = new SRLoader<T>(defaultNamespace);
                    }
                }
            }

            return SRLoader<T>.loader;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
        public static object GetObject(string defaultNamespace, string name)
        {
            SRLoader<T> loader = SRLoader<T>.GetLoader(defaultNamespace);

            if (loader == null)
                return null;

            return loader.resources.GetObject(name, SRLoader<T>.Culture);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
        public static string GetString(string defaultNamespace, string name)
        {
            SRLoader<T> loader = SRLoader<T>.GetLoader(defaultNamespace);

            if (loader == null)
                return null;

            return loader.resources.GetString(name, SRLoader<T>.Culture);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
        public static string GetString(string defaultNamespace, string name, params object[] args)
        {
            SRLoader<T> loader = SRLoader<T>.GetLoader(defaultNamespace);

            if (loader == null)
                return null;

            string resourceString = loader.resources.GetString(name, SRLoader<T>.Culture);
            // Without arguments the string is returned unformatted, so any braces in it stay as
            // they are.
            if (args == null || args.Length <= 0)
                return resourceString;

            // Strings over 1024 characters are cut to 1021 plus "...", exactly 1024. The shortened
            // strings are written back into args.
            for (int i = 0; i < args.Length; ++i)
            {
                string arg = args[i] as string;
                if (arg != null && (arg.Length > 1024))
                {
                    args[i] = arg.Substring(0, 1021) + "...";
                }
            }

            // Formats with the current culture, while the lookup itself used the UI culture.
            return string.Format(CultureInfo.CurrentCulture, resourceString, args);
        }

        private static CultureInfo Culture
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// CompareExchange installs the lock object only if none exists yet, so every thread locks
        /// the same instance.
        /// </summary>
        private static object InternalSyncObject
        {
            get
            {
                if (SRLoader<T>.internalSyncObject == null)
                {
                    System.Threading.Interlocked.CompareExchange(ref SRLoader<T>.internalSyncObject, new object(), null);
                }
                return SRLoader<T>.internalSyncObject;
            }
        }

        /// <summary>
        /// Returns the shared loader's ResourceManager directly.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
        public static ResourceManager GetResources(string defaultNamespace)
        {
            return SRLoader<T>.GetLoader(defaultNamespace).resources;
        }
    }
}
