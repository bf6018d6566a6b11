/*
 * Editor settings that create a new editor of type T on each CreateEditor call. When that editor
 * is a GridViewCellEditor, it gets these settings, including the stored DataType.
 */
using System;

using System.Windows;


namespace Telerik.Windows.Controls.UI
{
    public class EditorSettings<T> : DependencyObject, IEditorSettings where T: ICellEditor, new()
    {
        private Type dataType;

        static EditorSettings()
        {
        }

        #region IEditorSettings Members

        public ICellEditor CreateEditor()
        {
            ICellEditor editor = new T();
            // Editors that are not a GridViewCellEditor get no link back to these settings.
            GridViewCellEditor gridCellEditor = editor as GridViewCellEditor;
            if( gridCellEditor != null )
                gridCellEditor.EditorSettings = this;
            return editor;
        }

        #endregion
        public Type DataType
        {
            get
            {
                return this.dataType;
            }
            set
            {
                this.dataType = value;
            }
        }
    }

    public class TextBoxEditorSettings : EditorSettings<GridViewTextBoxEditor>
    {
    }
}
