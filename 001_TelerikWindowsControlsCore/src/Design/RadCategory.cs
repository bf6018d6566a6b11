namespace Telerik.Windows.Controls.Core.Design
{
    /// <summary>
    /// Contains the names of the designer categories used by the controls.
    /// </summary>
    public static class RadCategory
    {
        public const string Appearance = "AppearanceCategory";
        public const string Behavior = "BehaviorCategory";
        public const string Brushes = "BrushesCategory";
        public const string Common = "CommonCategory";
        public const string Content = "ContentCategory";
        public const string Layout = "LayoutCategory";
        public const string Misc = "MiscCategory";
        public const string Text = "TextCategory";
        public const string Transform = "TransformCategory";
    }
}
