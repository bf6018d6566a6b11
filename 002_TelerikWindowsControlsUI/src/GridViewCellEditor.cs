/*
 * Base editor control for grid cells. It exposes the edited value as the Value dependency
 * property, finds the template's "PART_EditorControl" element and moves focus into it once loaded.
 * It raises EditModeChanged when keyboard focus leaves the editor and everything inside it.
 * Derived editors bind their inner control in OnApplyTemplate after calling this base, so
 * EditorElement is already set when they run. OriginalValue and EditorSettings are plain storage
 * with no logic here.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Security.Permissions;
using Telerik.Windows.Controls.Core;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Base class for providing editing experience. Derived classes
    /// create <see cref="Control"/> instances with custom logic and look. 
    /// </summary>    
    public class GridViewCellEditor : Control, ICellEditor
    {
        #region Fields

        /// <summary>
        /// Value is typed as object with default metadata: it defaults to null and has no coercion
        /// or change callback.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
            "Value",
            typeof(object),
            typeof(GridViewCellEditor),
            new FrameworkPropertyMetadata());

        private DependencyObject editorElement;
        /// <summary>
        /// Backing delegate for the explicit EditModeChanged accessors; adding the same handler
        /// twice makes it run twice.
        /// </summary>
        private EventHandler<EventArgs> editModeChanged;
        /// <summary>
        /// Nothing in this class assigns it; it is read and written only through OriginalValue.
        /// </summary>
        private object originalValue;
        private IEditorSettings editorSettings;

        #endregion

        #region Public interface

        /// <summary>
        /// Occurs when the EditMode of the editor control has changed.
        /// </summary>
        public event EventHandler<EventArgs> EditModeChanged 
        {
            add
            {
                this.editModeChanged += value;
            }
            remove
            {
                this.editModeChanged -= value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the element that is inside this editor.
        /// </summary>
        protected internal DependencyObject EditorElement
        {
            get
            {
                return this.editorElement;
            }
        }

        /// <summary>
        /// Gets the original value, which is the value when the editor was loaded.
        /// </summary>
        internal object OriginalValue
        {
            get
            {
                return this.originalValue;
            }
            set
            {
                this.originalValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the value for the <see cref="GridViewCellEditor"/>.
        /// </summary>
        public object Value
        {
            get
            {
                return this.GetValue(GridViewCellEditor.ValueProperty);
            }
            set
            {
                this.SetValue(GridViewCellEditor.ValueProperty, value);
            }
        }

        internal IEditorSettings EditorSettings
        {
            get
            {
                return this.editorSettings;
            }
            set
            {
                this.editorSettings = value;
            }
        }
        #endregion

        #region Public Overrides

        /// <summary>
        /// Called when the Template's tree is generated.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Null when the template has no element of that name or it is not a DependencyObject;
            // the Loaded handler checks for that.
            this.editorElement = this.GetTemplateChild("PART_EditorControl") as DependencyObject;
            // Focus is moved in Loaded rather than here, once the editor is part of the loaded
            // visual tree.
            this.Loaded += new RoutedEventHandler(GridViewCellEditor_Loaded);
        }

        void GridViewCellEditor_Loaded(object sender, RoutedEventArgs e)
        {
            if(this.editorElement != null)
            {
                this.editorElement.Focus();
            }
        }

        #endregion

        #region EventsHandling

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            // Only a loss of focus counts. NewValue false means focus is no longer on the editor
            // or on any element inside it, so moving between parts of the editor raises nothing.
            if ((bool)e.NewValue == false)
            {
                this.OnEditModeChanged(EventArgs.Empty);
            }
        }

        #endregion

        #region Overrideable Events

        /// <summary>
        /// Raises the <see cref="GridViewCellEditor.EditModeChanged"/> event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnEditModeChanged(EventArgs e)
        {
            // Raising is skipped when nobody has subscribed; the sender is always this editor.
            if (this.editModeChanged != null)
            {
                this.editModeChanged(this, e);
            }
        }

        #endregion
    }
}
