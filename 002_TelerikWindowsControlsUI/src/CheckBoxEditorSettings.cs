/*
 * Gives GridViewCheckBoxEditor a concrete settings type; everything else comes from the
 * EditorSettings base.
 */
namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Provides configuration settings for check box editors.
    /// </summary>
    public class CheckBoxEditorSettings : EditorSettings<GridViewCheckBoxEditor>
    {
        public CheckBoxEditorSettings()
        { }
    }
}
