/*
 * Displays one grid field and switches it between showing its value and hosting an editor in the
 * template's PART_EditorPresenter. Every change of IsInEditMode passes through a coerce callback
 * that raises the start, cancel and validation routed events and may refuse the new value. The
 * change callback then copies the mode onto the Field, registers or clears the cell as the grid's
 * CellInEditMode, and shows or hides the editor. CommitEdit writes the editor's value to the Field
 * only after validation passes. When the cell gets focus, it first commits or cancels the grid's
 * previously edited cell according to the edited row's ActionOnLostFocus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Controls.Core.Data;
using Telerik.Windows.Controls.Core;
using System.Windows.Threading;

namespace Telerik.Windows.Controls.UI.Cells {
    /// <summary>
    /// The template is expected to supply a ContentPresenter under this name. Without it the cell
    /// still changes mode, but the editor is never displayed, because SetEditorContent ignores a
    /// missing presenter.
    /// </summary>
    [TemplatePart(Name = PART_EDITOR_PRESENTER_TEMPLATE_NAME, Type = typeof(ContentPresenter))]
    public class GridViewCell : GridViewCellBase {
        /// <summary>
        /// The commands the key handler maps to: commit and cancel, bound on Loaded to Enter and
        /// Escape.
        /// </summary>
        private enum CellAction {
            None = 0,
            Commit = 1,
            Cancel = 2
        }

        private const string PART_EDITOR_PRESENTER_TEMPLATE_NAME = "PART_EditorPresenter";

        /// <summary>
        /// Both callbacks shape every assignment. IsInEditModeChanging may turn the requested value
        /// back into the current one, and IsInEditModeChanged runs only when the coerced value
        /// differs from the old one.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register(
            "IsInEditMode",
            typeof( bool ),
            typeof( GridViewCell ),
            new FrameworkPropertyMetadata( false, new PropertyChangedCallback( IsInEditModeChanged ), new CoerceValueCallback( IsInEditModeChanging ) ) );

        public static readonly DependencyProperty ColumnNameProperty = DependencyProperty.Register(
            "ColumnName",
            typeof( string ),
            typeof( GridViewCell ),
            new UIPropertyMetadata( string.Empty, null ) );

        /// <summary>
        /// This bubbling event is raised first when an edit is requested. If a handler cancels it,
        /// PreviewEditStart is never raised. It is registered under the name BeforeEditStarting.
        /// </summary>
        internal static readonly RoutedEvent RequestEditStartingEvent = EventManager.RegisterRoutedEvent(
            "BeforeEditStarting", RoutingStrategy.Bubble, typeof( EventHandler<FieldCancelRoutedEventArgs> ), typeof( GridViewCell ) );

        /// <summary>
        /// Occurs when an edit session is about to be started.
        /// </summary>
        public static readonly RoutedEvent PreviewEditStartEvent = EventManager.RegisterRoutedEvent(
            "PreviewEditStart", RoutingStrategy.Tunnel, typeof( EventHandler<FieldCancelRoutedEventArgs> ), typeof( GridViewCell ) );

        /// <summary>
        /// Occurs when an edit session has not been allowed to be started by the user.
        /// </summary>
        internal static readonly RoutedEvent EditStartingCanceledEvent = EventManager.RegisterRoutedEvent(
            "EditStartingCanceled", RoutingStrategy.Bubble, typeof( EventHandler<FieldCancelRoutedEventArgs> ), typeof( GridViewCell ) );

        /// <summary>
        /// Occurs when a current active edit session is about to be canceled.
        /// </summary>
        public static readonly RoutedEvent PreviewEditCancelEvent = EventManager.RegisterRoutedEvent(
            "PreviewEditCancel", RoutingStrategy.Tunnel, typeof( EventHandler<FieldCancelRoutedEventArgs> ), typeof( GridViewCell ) );

        /// <summary>
        /// Occurs when a current active edit session is not allowed to be canceled by the user.
        /// </summary>
        internal static readonly RoutedEvent EditCanceledEvent = EventManager.RegisterRoutedEvent(
            "EditCanceled", RoutingStrategy.Bubble, typeof( EventHandler<FieldCancelRoutedEventArgs> ), typeof( GridViewCell ) );

        /// <summary>
        /// Occurs when data needs to be validated.
        /// </summary>
        public static readonly RoutedEvent PreviewValidateEvent = EventManager.RegisterRoutedEvent(
            "PreviewValidate", RoutingStrategy.Tunnel, typeof( EventHandler<FieldValidatingRoutedEventArgs> ), typeof( GridViewCell ) );

        /// <summary>
        /// Occurs when the data is validated.
        /// </summary>
        internal static readonly RoutedEvent ValidationPassedEvent = EventManager.RegisterRoutedEvent(
            "Validated", RoutingStrategy.Bubble, typeof( EventHandler<FieldValidatingRoutedEventArgs> ), typeof( GridViewCell ) );

        /// <summary>
        /// Occurs when an edit session is ended. It occurs only once if the data grid has been validated and the data record is already created.
        /// </summary>
        public static readonly RoutedEvent EditEndedEvent = EventManager.RegisterRoutedEvent(
            "EditEnded", RoutingStrategy.Bubble, typeof( EventHandler<FieldRoutedEventArgs> ), typeof( GridViewCell ) );

        /// <summary>
        /// Occurs when all cells of the editted row have been committed.
        /// </summary>
        internal static readonly RoutedEvent EditCommittedEvent = EventManager.RegisterRoutedEvent(
            "AfterEditEnded", RoutingStrategy.Bubble, typeof( EventHandler<FieldRoutedEventArgs> ), typeof( GridViewCell ) );

        /// <summary>
        /// Set in OnApplyTemplate. It stays null until a template is applied, and also when the
        /// template lacks the part.
        /// </summary>
        private ContentPresenter partEditorPresenter;
        /// <summary>
        /// Factory set in the constructor. Editor returns whatever it yields, which is null when
        /// the cell's field has no GridViewDataColumn.
        /// </summary>
        private Func<GridViewCellEditor> editorLoader;
        /// <summary>
        /// True only while OnApplyTemplate runs, so editor swaps triggered then are posted to the
        /// dispatcher by ModifyCellTemplate.
        /// </summary>
        private bool isApplyingTemplate;
        /// <summary>
        /// Both keys are assigned on Loaded and hold the default Key value until then.
        /// </summary>
        private Key keyCommit;
        private Key keyCancel;
        /// <summary>
        /// Set by CommitEdit around its exit from edit mode, so the coerce step accepts leaving
        /// without raising the cancel events.
        /// </summary>
        private bool suppressEditCancellingEvent;
        private GridViewItemsControl parentGrid;
        private RadRowItem parentRow;

        /// <summary>
        /// Points the default style lookup at this type so that a theme style keyed by GridViewCell
        /// applies.
        /// </summary>
        static GridViewCell() {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( GridViewCell ), new FrameworkPropertyMetadata( typeof( GridViewCell ) ) );
        }

        /// <summary>
        /// Looks up and caches the nearest RadRowItem ancestor, falling back to the nearest
        /// GridViewNewRow. A failed lookup leaves the field null, so the next access searches the
        /// visual tree again.
        /// </summary>
        private RadRowItem ParentRow {
            get {
                if( this.parentRow == null ) {
                    this.parentRow = this.GetVisualParent<RadRowItem>();
                    if( this.parentRow == null ) {
                        this.parentRow = this.GetVisualParent<GridViewNewRow>();
                    }
                }
                return this.parentRow;
            }
        }

        /// <summary>
        /// Caches the nearest GridViewItemsControl ancestor. While none is found it stays null, and
        /// the methods that need a grid skip their grid work.
        /// </summary>
        private GridViewItemsControl ParentGrid {
            get {
                if( this.parentGrid == null ) {
                    this.parentGrid = this.GetVisualParent<GridViewItemsControl>();
                }

                return this.parentGrid;
            }
        }

        public bool IsInEditMode {
            get { return ( bool )this.GetValue( GridViewCell.IsInEditModeProperty ); }
            set { this.SetValue( GridViewCell.IsInEditModeProperty, value ); }
        }

        public string ColumnName {
            get { return ( string )this.GetValue( ColumnNameProperty ); }
            set { this.SetValue( ColumnNameProperty, value ); }
        }

        public GridViewCellEditor Editor {
            get {
                return this.editorLoader();
            }
        }


        /// <summary>
        /// Returns the Field's descriptor only when it is a GridViewDataColumn, otherwise null.
        /// Editor creation depends on this value.
        /// </summary>
        private GridViewDataColumn DataColumn {
            get {
                if( this.Field != null ) {
                    IDataFieldDescriptor descriptor = this.Field.FieldDescriptor;
                    if( descriptor is GridViewDataColumn )
                        return descriptor as GridViewDataColumn;
                }
                return null;
            }
        }

        #region Events
        /// <summary>
        /// Occurs when the edit action is requested.
        /// </summary>
        internal event EventHandler<FieldCancelRoutedEventArgs> RequestEditStarting {
            add {
                this.AddHandler( RequestEditStartingEvent, value );
            }
            remove {
                this.RemoveHandler( RequestEditStartingEvent, value );
            }
        }

        /// <summary>
        /// Occurs when an edit session is about to be started.
        /// </summary>
        public event EventHandler<FieldCancelRoutedEventArgs> PreviewEditStart {
            add {
                this.AddHandler( PreviewEditStartEvent, value );
            }
            remove {
                this.RemoveHandler( PreviewEditStartEvent, value );
            }
        }

        /// <summary>
        /// Occurs when an edit session has not been allowed to be started by the user.
        /// </summary>
        internal event EventHandler<FieldCancelRoutedEventArgs> EditStartingCancelled {
            add {
                this.AddHandler( EditStartingCanceledEvent, value );
            }
            remove {
                this.RemoveHandler( EditStartingCanceledEvent, value );
            }
        }

        /// <summary>
        /// Occurs when a current active edit session is about to be canceled.
        /// </summary>
        public event EventHandler<FieldCancelRoutedEventArgs> PreviewEditCancel {
            add {
                this.AddHandler( PreviewEditCancelEvent, value );
            }
            remove {
                this.RemoveHandler( PreviewEditCancelEvent, value );
            }
        }

        /// <summary>
        /// Occurs when a current active edit session is not allowed to be canceled by the user.
        /// </summary>
        internal event EventHandler<FieldCancelRoutedEventArgs> EditCancelled {
            add {
                this.AddHandler( EditCanceledEvent, value );
            }
            remove {
                this.RemoveHandler( EditCanceledEvent, value );
            }
        }

        /// <summary>
        /// Occurs when data needs to be validated.
        /// </summary>
        public event EventHandler<FieldValidatingRoutedEventArgs> PreviewValidate {
            add {
                this.AddHandler( PreviewValidateEvent, value );
            }
            remove {
                this.RemoveHandler( PreviewValidateEvent, value );
            }
        }

        /// <summary>
        /// Occurs when the data is validated.
        /// </summary>
        internal event EventHandler<FieldValidatingRoutedEventArgs> ValidationPassed {
            add {
                this.AddHandler( ValidationPassedEvent, value );
            }
            remove {
                this.RemoveHandler( ValidationPassedEvent, value );
            }
        }

        /// <summary>
        /// Occurs when an edit session is ended. It occurs only once if the data grid has been validated and the data record is already created.
        /// </summary>
        public event EventHandler<FieldRoutedEventArgs> EditEnded {
            add {
                this.AddHandler( EditEndedEvent, value );
            }
            remove {
                this.RemoveHandler( EditEndedEvent, value );
            }
        }

        /// <summary>
        /// Occurs when all cells of the editted row have been committed.
        /// </summary>
        internal event EventHandler<FieldRoutedEventArgs> EditCommitted {
            add {
                this.AddHandler( EditCommittedEvent, value );
            }
            remove {
                this.RemoveHandler( EditCommittedEvent, value );
            }
        }
        #endregion

        public GridViewCell() {
            // Hooks the key handler for the cell's lifetime. The editor is not built here;
            // CreateCellEditor is handed to LazyLoader.New instead.
            this.editorLoader = LazyLoader.New<GridViewCellEditor>( () => this.CreateCellEditor() );
            this.KeyDown += this.GridViewCell_KeyDown;
            
        }

        /// <summary>
        /// Commit goes through validation in CommitEdit. Cancel only requests leaving edit mode,
        /// which the cancel events can still refuse.
        /// </summary>
        void GridViewCell_KeyDown( object sender, KeyEventArgs e ) {
            if( e.Key == this.keyCommit ) {
                this.HandleCellKeyCommand( CellAction.Commit );
            } else if( e.Key == this.keyCancel ) {
                this.HandleCellKeyCommand( CellAction.Cancel );
            }
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            // The flag is set before syncing, so any ShowEditor or HideEditor caused by the sync
            // is posted to the dispatcher. Run at once, it would act before the presenter lookup
            // below and then be cleared by SetEditorContent(null).
            this.isApplyingTemplate = true;
            // The Field's mode wins. For example, a Field already in edit mode puts a freshly
            // templated cell back into edit mode, subject to coercion.
            if( this.Field != null && this.IsInEditMode != this.Field.IsInEditMode ) {
                this.IsInEditMode = this.Field.IsInEditMode;
            }

            this.partEditorPresenter = this.Template.FindName( PART_EDITOR_PRESENTER_TEMPLATE_NAME, this ) as ContentPresenter;

            // The presenter starts empty. A deferred ShowEditor, if one was posted, fills it
            // afterwards at Render priority.
            this.SetEditorContent( null );
            this.isApplyingTemplate = false;
        }

        private void SetEditorContent( object content ) {
            if( this.partEditorPresenter != null )
                this.partEditorPresenter.Content = content;
        }

        /// <summary>
        /// Only moves focus to the cell; the base handler is not called.
        /// </summary>
        protected override void OnMouseLeftButtonDown( MouseButtonEventArgs e ) {
            if( !this.IsFocused ) {
                this.Focus();
            }
        }

        protected override void OnInitialized( EventArgs e ) {
            base.OnInitialized( e );
            this.Loaded += GridViewCell_Loaded;
            this.Unloaded += GridViewCell_Unloaded;
        }

        protected override void OnGotFocus( RoutedEventArgs e ) {
            base.OnGotFocus( e );

            // The cell is its own focus scope only while focused. HandleLostFocus then acts on the
            // grid's CellInEditMode and RowInEditMode, not on this cell's own mode.
            FocusManager.SetIsFocusScope( this, true );
            this.HandleLostFocus();
        }

        protected override void OnLostFocus( RoutedEventArgs e ) {
            base.OnLostFocus( e );
            FocusManager.SetIsFocusScope( this, false );
        }

        protected override void OnPreviewMouseDoubleClick( MouseButtonEventArgs e ) {
            // Enters edit mode on a double click; the base handler is not called.
            this.GridViewCellMouseDoubleClickHandler();
        }

        internal void GridViewCellMouseDoubleClickHandler() {
            // Does nothing when no editor can be built. Setting IsInEditMode only requests the
            // change and coercion may refuse it, yet the selection still moves to this field and
            // its record.
            if( this.Editor != null ) {
                if( !this.IsInEditMode ) {
                    this.IsInEditMode = true;
                }

                if( this.Field != null ) {
                    Selection selection = this.Field.Record.RecordManager.Selection;
                    this.UpdateSelection( this.Field.Record, selection );
                }
            }


        }

        public bool CommitEdit() {
            if( this.IsInEditMode ) {
                // Without a parent grid the cell just leaves edit mode and reports success,
                // skipping validation.
                if( this.ParentGrid == null ) {
                    this.IsInEditMode = false;
                    return true;
                }

                // The validation result is stored on the Field, so a failed value blocks later
                // edits elsewhere through PreviouslyEditedCellHasInvalidContent.
                this.Field.IsContentValid = this.PerformValidation();
                if( this.Field.IsContentValid ) {
                    this.Field.Value = this.Editor.Value;
                    // Leaving here is a commit, not a cancel. The flag makes
                    // ValidateEditModeChange accept false without raising PreviewEditCancel, and
                    // it is reset right after because coercion runs inside the setter.
                    this.suppressEditCancellingEvent = true;
                    this.IsInEditMode = false;
                    this.suppressEditCancellingEvent = false;

                    // In row validation mode no EditEnded is raised here.
                    if( this.ParentRow.ValidationMode == Core.ValidationMode.Cell ) {
                        this.RaiseEventEditEnded();
                    }
                }
            }

            // When the cell was not in edit mode, this returns the Field's last stored validity
            // unchanged.
            return this.Field.IsContentValid;
        }

        public void CancelEdit() {
            // Only a request. ValidateEditModeChange raises PreviewEditCancel and EditCanceled,
            // and a handler that cancels either one keeps the cell in edit mode.
            this.IsInEditMode = false;
        }

        private void ModifyCellTemplate( Action executeAction ) {
            // While the template is being applied, the action is posted at Render priority. It
            // then runs after OnApplyTemplate has found the presenter and cleared it.
            if( !this.isApplyingTemplate )
                executeAction();
            else
                this.Dispatcher.BeginInvoke( DispatcherPriority.Render, executeAction );
        }

        private void HideEditor() {
            // Resets the editor to the Field's value, so uncommitted typing is dropped. After a
            // commit both already hold the same value. The selection's current field is then
            // cleared.
            this.Editor.Value = this.Field.Value;
            Selection selection = this.Field.Record.RecordManager.Selection;
            selection.CurrentField = null;
            this.SetEditorContent( null );
        }

        private void ShowEditor() {
            // The editor gets the Field as its DataContext and starts from the stored value. The
            // selection's current field is set before the editor enters the presenter.
            this.Editor.DataContext = this.Field;

            this.Editor.Value = this.Field.Value;

            if( this.Field != null ) {
                Selection selection = this.Field.Record.RecordManager.Selection;
                selection.CurrentField = this.Field;
            }

            this.SetEditorContent( this.Editor );
        }

        private GridViewCellEditor CreateCellEditor() {
            // Returns null when the field is not described by a GridViewDataColumn, which leaves
            // Editor null.
            GridViewDataColumn column = this.DataColumn;
            if( column != null ) {
                if( column.EditorSettings != null ) {
                    // A column's own editor settings take precedence over the text box fallback
                    // below.
                    return ( GridViewCellEditor )column.EditorSettings.CreateEditor();
                } else {
                    // Settings bind the editor's Value to its TextBox; a column with no DataType
                    // edits text.
                    return ( GridViewCellEditor )new TextBoxEditorSettings { DataType = column.DataType ?? typeof( string ) }.CreateEditor();
                }
            }
            return null;
        }

        private void UpdateSelection( Record row, Selection selection ) {
            // A null record leaves the selection untouched.
            if( row != null ) {
                selection.CurrentField = this.Field;
                selection.CurrentRecord = row;
            }
        }

        private bool ValidateEditModeChange( bool newValue ) {
            // Returns the value IsInEditMode will actually take. An unchanged request passes
            // through. Entering needs CanSwitchToEditMode to succeed, and then focuses the cell.
            // Leaving returns false (accepted) when CommitEdit suppressed the events or when no
            // cancel handler objected. If PreviewEditCancel or EditCanceled was cancelled, it
            // returns true and the cell stays in edit mode.
            bool commitChanges = newValue;
            if( this.IsInEditMode != newValue ) {
                if( newValue ) {
                    commitChanges = this.CanSwitchToEditMode();
                    if( commitChanges && !this.IsFocused ) {
                        this.Focus();
                    }
                } else {
                    if( suppressEditCancellingEvent ) {
                        commitChanges = false;
                    } else {
                        commitChanges = !this.RaiseEventEditCanceling();
                    }
                }
            }
            return commitChanges;
        }

        private bool CanSwitchToEditMode() {
            // Checks run in order: a read-only field, then an invalid value left in the grid's
            // edited cell, and only then the start events. Handlers are therefore not asked when
            // the edit is refused anyway.
            if( this.IsReadOnly() ) {
                return false;
            } else if( this.PreviouslyEditedCellHasInvalidContent() ) {
                return false;
            }

            return this.RaiseEventEditStarting();
        }

        private bool IsReadOnly() {
            // Without a Field the cell never counts as read-only.
            return this.Field != null && this.Field.FieldDescriptor.IsReadOnly;
        }

        internal void HandleLostFocus() {
            // Runs when this cell gets focus, and does nothing unless the cell is inside a grid
            // that has a row in edit mode. The row's ActionOnLostFocus then decides whether the
            // grid's edited cell is committed, cancelled or left alone.
            if( this.ParentGrid == null )
                return;

            if( this.ParentGrid.RowInEditMode == null )
                return;

            switch( this.ParentGrid.RowInEditMode.ActionOnLostFocus ) {
                case ActionOnLostFocus.None:
                    break;
                case ActionOnLostFocus.CommitEdit:
                    this.TryCommitPreviousEdit();
                    break;
                case ActionOnLostFocus.CancelEdit:
                    this.TryCancelPreviousEdit();
                    break;
            }
        }

        private void TryCommitPreviousEdit() {
            // The mode is read before the cell commits. In cell mode only the cell commits. In row
            // mode the edited row also commits, but only when focus moved to a cell of another
            // record.
            Core.ValidationMode validationMode = this.ParentGrid.RowInEditMode.ValidationMode;

            this.CommitEditedCell();

            if( validationMode == Core.ValidationMode.Row )
                this.CommitEditedRow();
        }

        private void TryCancelPreviousEdit() {
            // Asks the edited cell to leave edit mode. If a cancel handler refused, that cell
            // still reports edit mode and takes the focus scope back from this cell.
            var previousEditedCell = this.ParentGrid.CellInEditMode;
            if( previousEditedCell != null ) {
                previousEditedCell.IsInEditMode = false;

                if( previousEditedCell.IsInEditMode ) {
                    FocusManager.SetIsFocusScope( this, false );
                    FocusManager.SetIsFocusScope( previousEditedCell, true );
                }
            }
        }

        private void CommitEditedRow() {
            if( this.EditedRowLostFocus() ) {
                this.ParentGrid.RowInEditMode.CommitEdit();
            }
        }

        private bool EditedRowLostFocus() {
            // True when focus arrived in a cell whose record differs, by reference, from the
            // record of the row being edited.
            return this.ParentGrid.RowInEditMode != null &&
                                this.ParentGrid.RowInEditMode.Record != this.Field.Record;
        }

        private void CommitEditedCell() {
            // The commit may fail validation. That cell then stays in edit mode, and
            // CanSwitchToEditMode refuses new edits until its content is valid.
            if( this.ParentGrid.CellInEditMode != null ) {
                this.ParentGrid.CellInEditMode.CommitEdit();
            }
        }

        private void HandleCellKeyCommand( CellAction cellAction ) {
            switch( cellAction ) {
                case CellAction.Commit:
                    this.CommitEdit();
                    break;
                case CellAction.Cancel:
                    this.CancelEdit();
                    break;
                default:
                    break;
            }
        }

        private bool PreviouslyEditedCellHasInvalidContent() {
            // Blocks a new edit while the grid's edited cell holds content that failed validation.
            // Without a grid there is nothing to check.
            if( this.ParentGrid == null )
                return false;
            else if( this.ParentGrid.CellInEditMode != null && !this.ParentGrid.CellInEditMode.Field.IsContentValid ) {
                return true;
            }
            return false;
        }

        private static object IsInEditModeChanging( DependencyObject cell, object newValue ) {
            GridViewCell gridCell = ( GridViewCell )cell;
            // The returned boxed bool becomes the value IsInEditMode takes.
            return gridCell.ValidateEditModeChange( ( bool )newValue );
        }

        private static void IsInEditModeChanged( DependencyObject target, DependencyPropertyChangedEventArgs e ) {
            GridViewCell gridViewCell = ( GridViewCell )target;

            // The Field is synced before the editor is toggled.
            GridViewCell.SynchronizeEditModeWithDataCell( gridViewCell );

            GridViewCell.ToggleEditor( gridViewCell );
        }

        private static void SynchronizeEditModeWithDataCell( GridViewCell gridViewCell ) {
            // Copies only on a difference, so a change that started from the Field does not write
            // to it again.
            if( gridViewCell.Field.IsInEditMode != gridViewCell.IsInEditMode ) {
                gridViewCell.Field.IsInEditMode = gridViewCell.IsInEditMode;
            }
        }

        private static void ToggleEditor( GridViewCell gridViewCell ) {
            // Entering registers the cell with the grid before the editor is shown, and leaving
            // hides the editor before clearing the grid's slot. The editor swaps may be deferred
            // by ModifyCellTemplate, but the grid registration never is.
            if( gridViewCell.IsInEditMode ) {
                SetCellInEditMode( gridViewCell );
                gridViewCell.ModifyCellTemplate( () => gridViewCell.ShowEditor() );
            } else {
                gridViewCell.ModifyCellTemplate( () => gridViewCell.HideEditor() );
                RemoveFromEditedCells( gridViewCell );
            }
        }

        private static void SetCellInEditMode( GridViewCell gridViewCell ) {
            // The grid holds one CellInEditMode, and registering this cell replaces any previous
            // one.
            if( gridViewCell.ParentGrid != null ) {
                gridViewCell.ParentGrid.CellInEditMode = gridViewCell;
            }
        }

        private static void RemoveFromEditedCells( GridViewCell gridViewCell ) {
            if( gridViewCell.ParentGrid != null ) {
                gridViewCell.ParentGrid.CellInEditMode = null;
            }
        }

        /// <summary>
        /// Raises EventStrategy.
        /// </summary>
        internal bool RaiseEventEditStarting() {
            // The three stages share one args object that carries the Field's stored value and the
            // editor's value. RequestEditStarting bubbles first. If it was not cancelled,
            // PreviewEditStart tunnels, and if that one was cancelled, EditStartingCanceled
            // bubbles to report it. The method returns true only when neither of the first two was
            // cancelled.
            FieldCancelRoutedEventArgs fieldArgs =
                new FieldCancelRoutedEventArgs( this.Field, this.Field.Value, this.Editor.Value );
            fieldArgs.RoutedEvent = GridViewCell.RequestEditStartingEvent;
            fieldArgs.Source = this;
            this.RaiseEvent( fieldArgs );

            if( !fieldArgs.Cancel ) {
                fieldArgs.RoutedEvent = GridViewCell.PreviewEditStartEvent;
                this.RaiseEvent( fieldArgs );
                if( !fieldArgs.Cancel ) {
                    return true;
                }

                fieldArgs.RoutedEvent = GridViewCell.EditStartingCanceledEvent;
                this.RaiseEvent( fieldArgs );
            }
            return false;
        }

        /// <summary>
        /// Raises EventStrategy.
        /// </summary>
        internal bool RaiseEventEditCanceling() {
            // PreviewEditCancel tunnels first, and EditCanceled bubbles only if it was not
            // cancelled, with the same args reused. The method returns true, letting the cell
            // leave edit mode, only when neither was cancelled.
            FieldCancelRoutedEventArgs fieldArgs =
                new FieldCancelRoutedEventArgs( this.Field, this.Field.Value, this.Editor.Value );
            fieldArgs.RoutedEvent = GridViewCell.PreviewEditCancelEvent;
            fieldArgs.Source = this;
            this.RaiseEvent( fieldArgs );

            if( !fieldArgs.Cancel ) {
                fieldArgs.RoutedEvent = GridViewCell.EditCanceledEvent;
                this.RaiseEvent( fieldArgs );
                if( !fieldArgs.Cancel ) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Raises EventStrategy.
        /// </summary>
        /// Validates provided value
        /// <returns>Returns if value is valid.</returns>
        private bool PerformValidation() {
            // A null ValidationResult counts as valid. In cell mode a second, bubbling Validated
            // pass can still reject the value through the same args. In row mode the preview
            // result alone decides, and any other mode fails.
            FieldValidatingRoutedEventArgs fieldArgs =
                new FieldValidatingRoutedEventArgs( this.Field, this.Field.Value, this.Editor.Value );
            fieldArgs.RoutedEvent = GridViewCell.PreviewValidateEvent;
            fieldArgs.Source = this;
            this.RaiseEvent( fieldArgs );

            if( fieldArgs.ValidationResult == null || fieldArgs.ValidationResult.IsValid ) {
                switch( this.ParentRow.ValidationMode ) {
                    case Core.ValidationMode.Cell:
                        fieldArgs.RoutedEvent = GridViewCell.ValidationPassedEvent;
                        this.RaiseEvent( fieldArgs );
                        if( fieldArgs.ValidationResult == null || fieldArgs.ValidationResult.IsValid ) {
                            return true;
                        }
                        break;
                    case Core.ValidationMode.Row:
                        return true;
                    default:
                        break;
                }
            }
            return false;
        }

        internal void RaiseEventEditEnded() {
            // Without a Field nothing is raised. EditEnded is raised for any Field, while
            // EditCommitted follows only when there is a parent row in cell validation mode.
            if( this.Field != null ) {
                FieldRoutedEventArgs fieldArgs = new FieldRoutedEventArgs( this.Field, this.Field.Value, this.Editor.Value );
                fieldArgs.RoutedEvent = GridViewCell.EditEndedEvent;
                fieldArgs.Source = this;

                this.RaiseEvent( fieldArgs );
                if( this.ParentRow == null )
                    return;

                if( this.ParentRow.ValidationMode == Core.ValidationMode.Cell ) {
                    fieldArgs.RoutedEvent = GridViewCell.EditCommittedEvent;
                    this.RaiseEvent( fieldArgs );
                }


            }
        }

        private void GridViewCell_Loaded( object sender, RoutedEventArgs e ) {
            // The keys are set here rather than in the constructor. Subscribing to the Field lets
            // it ask the cell to change mode.
            this.keyCommit = Key.Enter;
            this.keyCancel = Key.Escape;

            if( this.Field != null ) {
                this.Field.RequestIsInEditModeChange += new Field.RequestIsInEditModeChangeHandler( this.Cell_RequestIsInEditModeChange );
            }
        }

        private void GridViewCell_Unloaded( object sender, RoutedEventArgs e ) {
            if( this.Field != null ) {
                // A new delegate over the same method and target compares equal, so this removes
                // the handler added on Loaded.
                this.Field.RequestIsInEditModeChange -= new Field.RequestIsInEditModeChangeHandler( this.Cell_RequestIsInEditModeChange );
            }
        }

        private bool Cell_RequestIsInEditModeChange( bool newValue ) {
            // Returns the mode after coercion, so the caller learns whether its request was
            // refused. For example, asking for true on a read-only field returns false.
            if( newValue == this.IsInEditMode ) {
                return newValue;
            } else {
                this.IsInEditMode = newValue;
                return this.IsInEditMode;
            }

        }
    }
}
