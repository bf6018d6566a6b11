/*
 * Lists resource keys, where each constant's value equals its own name, and offers static lookups.
 * Each lookup passes a key, together with one fixed namespace string, to `SRLoader<SR>`.
 * `SRDescriptionAttribute` resolves its descriptions through `GetString` here.
 */
namespace Telerik.Windows.Controls.Core
{
    using System.Resources;

    internal class SR
    {
        /// <summary>ObservableCollection reentrancy not allowed.</summary>
        internal const string ObservableCollectionReentrancyNotAllowed = "ObservableCollectionReentrancyNotAllowed";

        /// <summary>Layout</summary>
        internal const string AppearanceCategory = "AppearanceCategory";

        /// <summary>Behavior</summary>
        internal const string BehaviorCategory = "BehaviorCategory";

        /// <summary>Brushes</summary>
        internal const string BrushesCategory = "BrushesCategory";

        /// <summary>Common</summary>
        internal const string CommonCategory = "CommonCategory";

        /// <summary>Content</summary>
        internal const string ContentCategory = "ContentCategory";

        /// <summary>Layout</summary>
        internal const string LayoutCategory = "LayoutCategory";

        /// <summary>Misc</summary>
        internal const string MiscCategory = "MiscCategory";

        /// <summary>Text</summary>
        internal const string TextCategory = "TextCategory";

        /// <summary>Transform</summary>
        internal const string TransformCategory = "TransformCategory";

        /// <summary>RepeatedGroupDescriptionNotAllowed</summary>
        internal const string RepeatedGroupDescriptionNotAllowed = "RepeatedGroupDescriptionNotAllowed";

        /// <summary>
        /// Every member below passes this same value, so all lookups from this class use one
        /// namespace argument.
        /// </summary>
        private const string defaultNamespace = "Telerik.Windows.Controls.Core";

        /// <summary>
        /// This returns the resource as an object, for values that need not be text.
        /// </summary>
        public static object GetObject(string name)
        {
            return SRLoader<SR>.GetObject(defaultNamespace, name);
        }
        public static string GetString(string name)
        {
            return SRLoader<SR>.GetString(defaultNamespace, name);
        }
        /// <summary>
        /// This overload forwards `args` to `SRLoader` along with the key, for resources that take
        /// values.
        /// </summary>
        public static string GetString(string name, params object[] args)
        {
            return SRLoader<SR>.GetString(defaultNamespace, name, args);
        }

        /// <summary>
        /// Returns the `ResourceManager` that `SRLoader` gives for the default namespace, for
        /// callers that look up resources directly.
        /// </summary>
        public static ResourceManager Resources
        {
            get { return SRLoader<SR>.GetResources(defaultNamespace); }
        }
    }
}
