/*
 * Extends the WPF ComboBox so its editable text is autocompleted from its items, an external
 * string list or both, and the drop-down is filtered down to matching items. In single mode the
 * whole text is completed; in multiple mode only the separator-delimited piece under the caret is
 * copied to a scratch TextBox, completed there and spliced back. Text changes in the template's
 * editable box drive AutoCompleteTextBox, which completes, filters and then selects the matching
 * item. The autoCompleting flag marks changes made by this code so the text and selection handlers
 * do not re-enter each other.
 */
namespace Telerik.Windows.Controls.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Xml;
    using Telerik.Windows.Controls;
    using Telerik.Windows;

    public class RadComboBox : ComboBox, IThemable
    {
        public static readonly DependencyProperty WatermarkTextProperty = DependencyProperty.Register("WatermarkText", typeof(string), typeof(RadComboBox), new UIPropertyMetadata(""));
        public static readonly DependencyProperty IsWatermarkShownProperty = DependencyProperty.Register("IsWatermarkShown", typeof(bool), typeof(RadComboBox), new UIPropertyMetadata(false));
        public static readonly DependencyProperty WatermarkStyleProperty = DependencyProperty.Register("WatermarkStyle", typeof(Style), typeof(RadComboBox), new UIPropertyMetadata(null));
        public static readonly DependencyProperty AutoCompleteModeProperty = DependencyProperty.Register("AutoCompleteMode", typeof(AutoCompleteMode), typeof(RadComboBox), new UIPropertyMetadata(AutoCompleteMode.SingleAutoComplete));
        public static readonly DependencyProperty IsAutoCompleteLimitToListProperty = DependencyProperty.Register("IsAutoCompleteLimitToList", typeof(bool), typeof(RadComboBox), new UIPropertyMetadata(false));
        public static readonly DependencyProperty FilterModeProperty = DependencyProperty.Register("FilterMode", typeof(FilterMode), typeof(RadComboBox), new UIPropertyMetadata(FilterMode.StartsWith));
        /// <summary>
        /// The metadata default is null because a default list in metadata would be one object
        /// shared by all instances; the constructor gives each instance its own separator and
        /// external lists.
        /// </summary>
        public static readonly DependencyProperty AutoCompleteSeparatorsProperty = DependencyProperty.Register("AutoCompleteSeparators", typeof(ICollection<char>), typeof(RadComboBox), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ExternalAutoCompleteSourceProperty = DependencyProperty.Register("ExternalAutoCompleteSource", typeof(IList<string>), typeof(RadComboBox), new UIPropertyMetadata(null));
        public static readonly DependencyProperty AutoCompleteSourceProperty = DependencyProperty.Register("AutoCompleteSource", typeof(AutoCompleteSources), typeof(RadComboBox), new UIPropertyMetadata(AutoCompleteSources.Items));

        /// <summary>
        /// Points the default style key at this type so the theme style for RadComboBox is used
        /// instead of the ComboBox one.
        /// </summary>
        static RadComboBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadComboBox), new FrameworkPropertyMetadata(typeof(RadComboBox)));
        }

        public RadComboBox()
        {
            // Default separators are semicolon and comma; the first one in enumeration order is
            // the one written back when CopyFromDummyToReal rejoins the pieces.
            this.SetValue(AutoCompleteSeparatorsProperty, new List<char>(new char[] { ';', ',' }));
            this.SetValue(ExternalAutoCompleteSourceProperty, new List<string>(8));
        }

        /// <summary>
        /// Outside editable mode this only forwards to the base. Selection changes raised while
        /// autoCompleting come from UpdateSelectedItem setting SelectedIndex; in multiple mode the
        /// full text is saved first so textBox_TextChanged can restore it after the base writes the
        /// item text into the box.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (this.IsEditable && this.textBox != null)
            {
                if (this.autoCompleting)
                {
                    if (this.AutoCompleteMode == AutoCompleteMode.MultipleAutoComplete)
                    {
                        this.SaveTextToMultiSelectDummy();
                    }
                    base.OnSelectionChanged(e);
                }
                else
                {
                    // A user selection in single mode replaces the whole text with the item text
                    // and selects all of it; the flag keeps textBox_TextChanged from
                    // autocompleting that write.
                    if (this.AutoCompleteMode != AutoCompleteMode.MultipleAutoComplete)
                    {
                        if (this.SelectedItem != null)
                        {
                            this.autoCompleting = true;
                            base.OnSelectionChanged(e);
                            this.textBox.Text = GetItemText(this.SelectedItem);
                            this.textBox.SelectAll();
                            this.autoCompleting = false;
                        }
                        else
                            base.OnSelectionChanged(e);
                    }
                    else
                    {
                        // In multiple mode a picked item replaces only the piece under the caret.
                        // Example: text "apple; ban" with the caret in the second piece and
                        // "banana" picked gives "apple; banana", with "banana" selected.
                        if ((e.AddedItems.Count > 0) && (!this.autoCompleting))
                        {
                            // The base sets the text box to the item; the dummy gives the whole text back.
                            this.SaveTextToMultiSelectDummy();
                            this.autoCompleting = true;
                            base.OnSelectionChanged(e);
                            // Clears the saved text in case the base call left the box unchanged
                            // and textBox_TextChanged never consumed it; a leftover value would be
                            // restored on the next programmatic change.
                            this.multiSelectDummy.Text = null;

                            String text = GetItemText(e.AddedItems[0]);
                            // The scratch box stands for the completed piece: the whole item text
                            // with all of it selected, so the spliced piece ends up selected in
                            // the real box.
                            TextBox box = new TextBox() { Text = text, SelectionStart = 0, SelectionLength = text.Length };
                            this.CopyFromDummyToReal(box);

                            this.autoCompleting = false;
                        }
                    }
                }
            }
            else
                base.OnSelectionChanged(e);
        }

        /// <summary>
        /// Handlers are detached from the previous editable box before the new one is looked up, so
        /// reapplying the template leaves no subscriptions on an old box and none twice on the same
        /// one. Without a PART_EditableTextBox part, textBox stays null and every handler guarded
        /// by CanEditTextBox does nothing.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (this.textBox != null)
            {
                this.textBox.TextChanged -= textBox_TextChanged;
                this.textBox.SelectionChanged -= textBox_SelectionChanged;
                this.textBox.PreviewTextInput -= this.textBox_PreviewTextInput;
                DataObject.RemovePastingHandler(this.textBox, PastingHandler);
            }

            this.textBox = (TextBox)this.Template.FindName("PART_EditableTextBox", this);
            if (this.textBox != null)
            {
                this.textBox.TextChanged += textBox_TextChanged;
                this.textBox.SelectionChanged += textBox_SelectionChanged;
                this.textBox.PreviewTextInput += this.textBox_PreviewTextInput;
                DataObject.AddPastingHandler(this.textBox, PastingHandler);
            }

            base.OnApplyTemplate();
        }

        /// <summary>
        /// With limit-to-list in multiple mode, typing a separator is refused unless every
        /// non-blank piece of the resulting text, trimmed of spaces, exactly matches an entry. The
        /// text is rebuilt as it will be after the input, with the selection replaced by the typed
        /// characters. Example: with only "apple" listed, typing ";" after "apple;pear" is refused
        /// because "pear" has no exact match.
        /// </summary>
        private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!CanEditTextBox)
                return;

            if (this.IsAutoCompleteLimitToList && this.AutoCompleteMode == AutoCompleteMode.MultipleAutoComplete
                && this.SeparatorIsPresent(e.Text))
            {
                String itemText = this.textBox.Text;
                itemText = itemText.Remove(this.textBox.SelectionStart, this.textBox.SelectionLength);
                itemText = itemText.Insert(this.textBox.SelectionStart, e.Text);

                foreach (String item in itemText.Split(this.AutoCompleteSeparators.ToArray()))
                {
                    string itemTrimmed = item.Trim(new char[] { ' ' });
                    if (itemTrimmed.Length > 0 )
                    {
                        int exactIndex;
                        String exact;
                        
                        if (!this.GetMatchForText(itemTrimmed, out exactIndex, out exact, AutoCompleteMatchType.Exact, this.AutoCompleteSource))
                        {
                            e.Handled = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With limit-to-list every paste is cancelled, since pasted text would not pass through
        /// the check in textBox_PreviewTextInput.
        /// </summary>
        private void PastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (this.CanEditTextBox && this.IsAutoCompleteLimitToList)
            {
                e.CancelCommand();
            }
        }

        private bool CanEditTextBox
        {
            get { return this.textBox != null && this.IsEditable && !this.IsReadOnly; }
        }

        /// <summary>
        /// Scratch box that keeps the full text and selection of the real box while a base
        /// selection change overwrites it; a non-empty Text means a restore is pending in
        /// textBox_TextChanged.
        /// </summary>
        TextBox multiSelectDummy = new TextBox();
        /// <summary>
        /// Caret position at the last selection change of the real box, shifted into piece
        /// coordinates by CopyFromRealToDummy; compared with the text length to tell whether typing
        /// happened at the end.
        /// </summary>
        internal int prevSelectionStart = 0;
        private bool autoCompleting = false;
        /// <summary>
        /// Whether the drop-down was open before filtering opened it, so that state can be put back
        /// when filtering ends.
        /// </summary>
        private bool dropDownWasOpen = false;
        /// <summary>
        /// Index of the separator-delimited piece the caret is in; CopyFromRealToDummy and
        /// CopyFromDummyToReal index the split text with it.
        /// </summary>
        internal int currentMultiItem = 0;
        
        /// <summary>
        /// Recorded only while the box can be edited; Backspace, the arrow and page keys, and Space
        /// change how completion selects, filters and trims.
        /// </summary>
        private Key lastKeyPressed;

        /// <summary>
        /// Return accepts the completion: the caret moves to the end of the selection, the
        /// drop-down closes, and the key is handled so the base never sees it. Example: "banana"
        /// with "ana" selected from 3 puts the caret at 6.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (CanEditTextBox)
            {
                this.lastKeyPressed = e.Key;
                if (e.Key == Key.Return)
                {
                    this.textBox.Select(this.textBox.SelectionStart + this.textBox.SelectionLength, 0);
                    IsDropDownOpen = false;
                    e.Handled = true;
                    return;
                }
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnDropDownClosed(System.EventArgs e)
        {
            // Filtering collapses non-matching containers; closing the drop-down makes all
            // generated containers visible again.
            if (this.CanEditTextBox)
            {
                this.SetItemsVisibility(System.Windows.Visibility.Visible);
            }

            base.OnDropDownClosed(e);
        }

        /// <summary>
        /// Recomputes which piece the caret is in and records the caret for the next typedAtEnd
        /// check.
        /// </summary>
        void textBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (!this.CanEditTextBox)
                return;

            UpdateCurrentMultiItem();
            this.prevSelectionStart = this.textBox.SelectionStart;
            e.Handled = true;
        }

        void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.CanEditTextBox)
                return;

            // A change made by this code is not autocompleted again; if a restore is pending, the
            // full multi-item text and its selection are put back and the pending text is cleared.
            if (this.autoCompleting)
            {
                if (!string.IsNullOrEmpty(this.multiSelectDummy.Text))
                {
                    this.textBox.Text = this.multiSelectDummy.Text;
                    this.textBox.Select(this.multiSelectDummy.SelectionStart, this.multiSelectDummy.SelectionLength);
                    this.multiSelectDummy.Text = "";
                }
                e.Handled = true;
            }
            else
            {
                autoCompleting = true;

                try
                {
                    if (this.AutoCompleteMode == AutoCompleteMode.SingleAutoComplete)
                    {
                        this.AutoCompleteTextBox(this.textBox);
                    }
                    else if (this.AutoCompleteMode == AutoCompleteMode.MultipleAutoComplete)
                    {
                        // Only the current piece is completed: it is copied to a scratch box,
                        // autocompleted there, and written back only when completion changed its
                        // text.
                        TextBox box = new TextBox();
                        this.UpdateCurrentMultiItem();
                        this.CopyFromRealToDummy(box);
                        string oldText = box.Text;
                        this.AutoCompleteTextBox(box);
                        if (oldText != box.Text)
                            this.CopyFromDummyToReal(box);
                    }
                }
                finally
                {
                    // Keeps the combo box Text in step with the box and clears the flag even if
                    // completion throws, so later edits are not all treated as programmatic.
                    if (this.Text != textBox.Text)
                    {
                        this.Text = textBox.Text;
                    }
                    autoCompleting = false;
                    e.Handled = true;
                }
            }
        }

        private bool SelectionSpansSeveralItems
        {
            get
            {
                return this.textBox.SelectedText.Split(this.AutoCompleteSeparators.ToArray()).Length > 1;
            }
        }

        /// <summary>
        /// When the selection spans pieces the previous index is kept but clamped to the last
        /// piece; otherwise the index is the count of separators before the caret. Example: in
        /// "a;b;c" a caret at 4 leaves "a;b;" before it, three pieces, so the index is 2.
        /// </summary>
        private void UpdateCurrentMultiItem()
        {
            if (SelectionSpansSeveralItems)
            {
                this.currentMultiItem = Math.Min(this.currentMultiItem, this.textBox.Text.Split(this.AutoCompleteSeparators.ToArray()).Length - 1);
            }
            else
            {
                string before = this.textBox.Text.Substring(0, Math.Min(this.textBox.SelectionStart, this.textBox.Text.Length));
                this.currentMultiItem = before.Split(this.AutoCompleteSeparators.ToArray()).Length - 1;
            }
        }

        // The dummy keeps the whole multi-item text while the base selection change overwrites the box.
        private void SaveTextToMultiSelectDummy()
        {
            // The selection is saved with the text so textBox_TextChanged can restore the caret as
            // well.
            this.multiSelectDummy.Text = this.textBox.Text;
            this.multiSelectDummy.SelectionStart = this.textBox.SelectionStart;
            this.multiSelectDummy.SelectionLength = this.textBox.SelectionLength;
        }

        private void CopyFromRealToDummy(TextBox box)
        {
            string text = this.textBox.Text;

            // Offset of the current piece in the full text: the length of each earlier piece plus
            // its one-character separator.
            int before = 0;
            List<string> splitItems = new List<string>(text.Split(this.AutoCompleteSeparators.ToArray()));

            for (int i = 0; i < this.currentMultiItem; i++)
            {
                before += splitItems[i].Length + 1;
            }

            int initialLength = splitItems[this.currentMultiItem].Length;
            string currentWithoutStartSpaces = splitItems[this.currentMultiItem].TrimStart(new char[] { ' ' });
            int currentStartSpace = initialLength - currentWithoutStartSpaces.Length;

            // Spaces around the piece are trimmed, but a Space typed just after the previous caret
            // is put back so it is not lost from the piece.
            box.Text = splitItems[this.currentMultiItem].Trim(new char[] { ' ' });
            
            if (lastKeyPressed == Key.Space && prevSelectionStart == this.textBox.SelectionStart - 1)
            {
                box.Text += " ";
            }

            // Positions are moved into piece coordinates. Example: "apple; ba" with the caret at 9
            // and a previous caret of 8 gives before 6 and one leading space, so
            // prevSelectionStart becomes 1 and, with piece "ba", AutoCompleteTextBox sees typing
            // at the end.
            box.SelectionStart = this.textBox.SelectionStart - before;
            box.SelectionLength = this.textBox.SelectionLength;
            prevSelectionStart -= before + currentStartSpace;
        }

        private void CopyFromDummyToReal(TextBox box)
        {
            string text = this.textBox.Text;
            int before = 0;
            List<string> splitItems = new List<string>(text.Split(this.AutoCompleteSeparators.ToArray()));
            for (int i = 0; i < this.currentMultiItem; i++)
            {
                before += splitItems[i].Length + 1;
            }

            // The piece's own leading and trailing spaces are measured and re-added around the
            // completed text, so the spacing after each separator survives.
            string currentWithoutStart = splitItems[this.currentMultiItem].TrimStart(new char[] { ' ' });
            string currentWithoutEnd = currentWithoutStart.TrimEnd(new char[] { ' ' });
            int addFromBegin = splitItems[this.currentMultiItem].Length - currentWithoutStart.Length;
            int addFromEnd = currentWithoutStart.Length - currentWithoutEnd.Length;            

            string newString = box.Text.PadLeft(box.Text.Length + addFromBegin);
            newString = newString.PadRight(newString.Length + addFromEnd);
            splitItems[this.currentMultiItem] = newString;
            // Pieces are rejoined with the first separator only, so with the default list a comma
            // between pieces becomes a semicolon; with no separators the text is just the first
            // piece.
            var separator = AutoCompleteSeparators.GetEnumerator();
            if (separator.MoveNext())
            {
                this.textBox.Text = String.Join(separator.Current.ToString(), splitItems.ToArray());
            }   
            else
            {
                this.textBox.Text = splitItems[0];
            }
            // The selection is shifted back into full-text coordinates, past the earlier pieces
            // and the re-added leading spaces.
            this.textBox.Select(
                before + box.SelectionStart + addFromBegin,
                box.SelectionLength);
        }

        private void AutoCompleteTextBox(TextBox box)
        {
            string text = box.Text;
            // True when the text is one character longer than the previous caret position, meaning
            // a character was typed at the end; example: previous caret 2 and text "ban".
            bool typedAtEnd = text.Length == this.prevSelectionStart + 1;

            // Blank text is not completed, filtered or matched to an item.
            if (box.Text.Trim(new char[] { ' ' }).Length == 0)
                return;

            if (this.AutoCompleteMode != AutoCompleteMode.None)
            {
                string matchedString;
                int matchedIndex;
                // With limit-to-list, trailing characters are dropped until some entry starts with
                // the rest. GetMatchForText counts empty text as a match, so the loop ends at
                // worst with an empty string, which clears the box. Example: with "banana" listed,
                // "banx" is cut to "ban" and completed to "banana".
                if (this.IsAutoCompleteLimitToList)
                {
                    while (!this.GetMatchForText(text, out matchedIndex, out matchedString, AutoCompleteMatchType.StartsWith, this.AutoCompleteSource))
                    {
                        text = text.Substring(0, text.Length - 1);
                    }
                    box.Text = matchedString;
                }
                else if (typedAtEnd)
                {
                    // An exact match is tried first so a typed entry keeps its own listed form
                    // instead of completing to a longer entry that comes first. Example: with
                    // "Banana" listed before "Ban", typing "ban" gives "Ban".
                    if (this.GetMatchForText(box.Text, out matchedIndex, out matchedString, AutoCompleteMatchType.Exact, this.AutoCompleteSource))
                    {
                        box.Text = matchedString;
                    }
                    else if (this.GetMatchForText(box.Text, out matchedIndex, out matchedString, AutoCompleteMatchType.StartsWith, this.AutoCompleteSource))
                    {
                        box.Text = matchedString;
                    }
                }
            }

            // The drop-down is filtered for StartsWith, and for Contains only when the items are
            // among the sources; matching here runs over the items alone, up to 100 of them.
            if (this.FilterMode == FilterMode.StartsWith
                || (this.FilterMode == FilterMode.Contains && (this.AutoCompleteSource & AutoCompleteSources.Items) == AutoCompleteSources.Items))
            {
                if (typedAtEnd)
                {
                    AutoCompleteMatchType matchType = this.FilterMode == FilterMode.StartsWith ? AutoCompleteMatchType.StartsWith : AutoCompleteMatchType.Contains;
                    List<string> matchedStrings = new List<string>(10);
                    List<int> matchedIndices = new List<int>(10);
                    if (this.GetMatchesForText(text, ref matchedIndices, ref matchedStrings, 100, matchType, AutoCompleteSources.Items))
                    {
                        // The open state is saved before opening so it can be restored once the
                        // text no longer comes from typing at the end.
                        this.dropDownWasOpen = this.IsDropDownOpen;
                        this.IsDropDownOpen = true;
                        this.SetItemsVisibility(Visibility.Collapsed);
                        foreach (int index in matchedIndices)
                        {
                            UIElement container = this.ItemContainerGenerator.ContainerFromIndex(index) as UIElement;
                            // Containers not yet generated are null and are skipped.
                            if (container != null)
                            {
                                container.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    else
                    {
                        this.dropDownWasOpen = false;
                        this.IsDropDownOpen = false;
                    }
                }
                else if (this.lastKeyPressed != Key.Back && this.lastKeyPressed != Key.Down && this.lastKeyPressed != Key.Up
                    && this.lastKeyPressed != Key.PageDown && this.lastKeyPressed != Key.PageUp && !this.IsDropDownOpen)
                {
                    // Edits other than typing at the end, apart from Backspace and the navigation
                    // keys, undo the filter and restore the saved open state, but only while the
                    // drop-down is closed.
                    this.SetItemsVisibility(Visibility.Visible);
                    this.IsDropDownOpen = this.dropDownWasOpen;
                }
            }

            // The possibly shortened typed text is passed so the completed part after it can be
            // selected.
            this.UpdateSelectedItem(text, box);
        }

        /// <summary>
        /// Selects the completed suffix and the matching item once the box holds an entry exactly,
        /// including case; a match differing only in case does nothing. Example: typed "ban"
        /// completed to "banana" selects "nana" from 2 after Backspace, otherwise "ana" from 3.
        /// </summary>
        private void UpdateSelectedItem(string original, TextBox box)
        {
            int matchedIndex;
            string matchedString;
            if (this.GetMatchForText(box.Text, out matchedIndex, out matchedString, AutoCompleteMatchType.Exact, this.AutoCompleteSource))
            {
                if (matchedString == box.Text)
                {
                    if (this.lastKeyPressed == Key.Back)
                    {
                        box.Select(Math.Max(0, original.Length - 1), matchedString.Length - original.Length + 1);
                    }
                    else
                    {
                        box.Select(original.Length, matchedString.Length - original.Length);
                        if ((this.AutoCompleteSource & AutoCompleteSources.Items) == AutoCompleteSources.Items)
                        {
                            // The combined search may have matched an external string with index
                            // -1, so the index is looked up in the items alone; if none matches
                            // there, SelectedIndex becomes -1.
                            if (this.AutoCompleteSource == AutoCompleteSources.ItemsAndExternal)
                            {
                                this.GetMatchForText(box.Text, out matchedIndex, out matchedString, AutoCompleteMatchType.Exact, AutoCompleteSources.Items);
                            }

                            // Setting SelectedIndex raises OnSelectionChanged, which can rewrite
                            // the real box, so its text and selection are saved and put back.
                            string currentText = this.textBox.Text;
                            int selectionStart = this.textBox.SelectionStart;
                            int selectionLength = this.textBox.SelectionLength;
                            this.SelectedIndex = matchedIndex;
                            if (currentText != this.textBox.Text)
                            {
                                this.textBox.Text = currentText;
                                this.textBox.Select(selectionStart, selectionLength);
                            }
                        }
                    }
                }
            }
            else if (this.GetMatchForText(box.Text, out matchedIndex, out matchedString, AutoCompleteMatchType.Contains, this.AutoCompleteSource))
            {
                // Text found only inside an entry leaves the caret after the typed text with
                // nothing selected.
                box.Select(original.Length, 0);
            }
        }

        private void SetItemsVisibility(Visibility visibility)
        {
            foreach (object item in this.Items)
            {
                UIElement container = this.ItemContainerGenerator.ContainerFromItem(item) as UIElement;
                if (container != null)
                {
                    container.Visibility = visibility;
                }
            }
        }

        [Category("AutoComplete")]
        [DefaultValue(typeof(AutoCompleteMode), "SingleAutoComplete")]
        [Description("Gets or sets the AutoComplete behaviour of the RadComboBox.")]
        public AutoCompleteMode AutoCompleteMode
        {
            get { return (AutoCompleteMode)GetValue(AutoCompleteModeProperty); }
            set { this.SetValue(AutoCompleteModeProperty, value); }
        }

        /// <summary>
        /// Read-only; the per-instance list set in the constructor is changed in place.
        /// </summary>
        [Description("Gets or sets the separator used in MultipleAutoComplete mode.")]
        [Category("AutoComplete")]
        [DefaultValue(';')]        
        public ICollection<char> AutoCompleteSeparators
        {
            get { return (ICollection<char>)GetValue(AutoCompleteSeparatorsProperty); }
        }

        [Description("Gets or sets the FilterMode of the RadComboBox DropDown during AutoComplete.")]
        [DefaultValue(typeof(FilterMode), "StartsWith")]
        [Category("AutoComplete")]
        public FilterMode FilterMode
        {
            get { return (FilterMode)GetValue(FilterModeProperty); }
            set { this.SetValue(FilterModeProperty, value); }
        }

        [Description("Controls whether user's input should only be limited to the available items.")]
        [DefaultValue(false)]
        [Category("AutoComplete")]
        public bool IsAutoCompleteLimitToList
        {
            get
            {
                return (bool)GetValue(IsAutoCompleteLimitToListProperty);
            }
            set
            {
                SetValue(IsAutoCompleteLimitToListProperty, value);
            }
        }        

        [Localizability(LocalizationCategory.Text)]
        [Category("Text")]
        [Description("Gets or sets the watermark text.")]
        [DefaultValue("")]
        public string WatermarkText
        {
            get
            {
                return (string)GetValue(WatermarkTextProperty);
            }
            set
            {
                SetValue(WatermarkTextProperty, value);
            }
        }

        [Description("Gets or sets whether a watermark should be shown.")]
        [DefaultValue(false)]
        [Category("Text")]
        public bool IsWatermarkShown
        {
            get
            {
                return (bool)GetValue(IsWatermarkShownProperty);
            }
            set
            {
                SetValue(IsWatermarkShownProperty, value);
            }
        }

        [Browsable(false)]
        public Style WatermarkStyle
        {
            get
            {
                return (Style)GetValue(WatermarkStyleProperty);
            }
            set
            {
                SetValue(WatermarkStyleProperty, value);
            }
        }

        /// <summary>
        /// Read-only; entries go into the list created in the constructor. Their matches report
        /// index -1 because they are not items.
        /// </summary>
        [Category("AutoComplete")]
        [Description("Gets the collection of strings that would be used when AutoCompleting")]
        public IList<string> ExternalAutoCompleteSource
        {
            get { return (IList<string>)GetValue(ExternalAutoCompleteSourceProperty); }
        }

        [Category("AutoComplete")]
        [DefaultValue(AutoCompleteSources.Items)]
        [Description("Gets or sets where would the AutoCompletion get its suggestions from.")]
        public AutoCompleteSources AutoCompleteSource
        {
            get { return (AutoCompleteSources)GetValue(AutoCompleteSourceProperty); }
            set { SetValue(AutoCompleteSourceProperty, value); }
        }

        /// <summary>
        /// The template's editable box, or null when the template has none.
        /// </summary>
        private TextBox textBox;
        /// <summary>
        /// Returns the first match only. Null or empty text counts as a match with an empty string
        /// and index -1, which is what ends the limit-to-list loop in AutoCompleteTextBox.
        /// </summary>
        internal bool GetMatchForText(string text, out int matchedIndex, out string matchedString, AutoCompleteMatchType matchType,
            AutoCompleteSources source)
        {
            if (string.IsNullOrEmpty(text))
            {
                matchedString = "";
                matchedIndex = -1;
                return true;
            }

            List<int> matchedIndices = new List<int>(1);
            List<string> matchedStrings = new List<string>(1);

            if (this.GetMatchesForText(text, ref matchedIndices, ref matchedStrings, 1, matchType, source))
            {
                matchedIndex = matchedIndices[0];
                matchedString = matchedStrings[0];
                return true;
            }
            else
            {
                matchedString = string.Empty;
                matchedIndex = -1;
                return false;
            }
        }

        /// <summary>
        /// Appends to the given lists: external strings first with index -1, then items with their
        /// position, where IndexOf reports the first equal item. The limit is checked after each
        /// candidate, so once external matches fill it the item loop may still add its first item;
        /// GetMatchForText reads only the first entry, so external matches win there.
        /// </summary>
        internal bool GetMatchesForText(string text, ref List<int> matchedIndices, ref List<string> matchedStrings, int itemsToReturn,
           AutoCompleteMatchType matchType, AutoCompleteSources source)
        {
            int totalMatches = 0;
            if ((source & AutoCompleteSources.External) == AutoCompleteSources.External)
            {
                foreach (string item in this.ExternalAutoCompleteSource)
                {
                    if (CanMatchItemText(text, item, matchType))
                    {
                        matchedIndices.Add(-1);
                        matchedStrings.Add(item);
                        totalMatches++;
                    }
                    if (totalMatches >= itemsToReturn)
                        break;
                }
            }

            if ((source & AutoCompleteSources.Items) == AutoCompleteSources.Items)
            {
                foreach (object item in this.Items)
                {
                    String itemAsString = GetItemText(item);
                    if (CanMatchItemText(text, itemAsString, matchType))
                    {
                        matchedIndices.Add(this.Items.IndexOf(item));
                        matchedStrings.Add(itemAsString);
                        totalMatches++;
                    }

                    if (totalMatches >= itemsToReturn)
                        break;
                }
            }

            return totalMatches > 0;
        }

        /// <summary>
        /// All three modes compare case-insensitively under the current culture; StartsWith and
        /// Contains look for needle inside haystack.
        /// </summary>
        private static bool CanMatchItemText(string needle, string haystack, AutoCompleteMatchType matchType)
        {   
            return (matchType == AutoCompleteMatchType.StartsWith && haystack.StartsWith(needle, StringComparison.CurrentCultureIgnoreCase))
                || (matchType == AutoCompleteMatchType.Contains && haystack.IndexOf(needle, StringComparison.CurrentCultureIgnoreCase) != -1)
                || (matchType == AutoCompleteMatchType.Exact && String.Compare(haystack, needle, true, CultureInfo.CurrentCulture) == 0);
        }

        /// <summary>
        /// Text is taken from, in order: a non-empty TextSearch.Text on the item, the combo box's
        /// TextSearch.TextPath walked over the item, a non-empty string Text property, a
        /// ContentControl's string content, then ToString. A path like "Address.City" reads Address
        /// and then City; once a step yields an XmlNode, the rest of the path is used as one XPath
        /// expression.
        /// </summary>
        internal String GetItemText(object item)
        {
            DependencyObject textItem = item as DependencyObject;

            if (textItem != null)
            {
                string text = (string)textItem.GetValue(TextSearch.TextProperty);
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }
            }

            // TextPath is set on the combo box and names a member of each item.
            string path = TextSearch.GetTextPath(this);
            if (!string.IsNullOrEmpty(path))
            {
                List<string> paths = new List<string>(path.Split(new char[] { '.' }));
                object value = item;
                while (paths.Count > 0 && value != null)
                {
                    if (value is XmlNode)
                    {
                        value = EvaluateMember(value, string.Join(".", paths.ToArray()));
                        paths.Clear();
                    }
                    else
                    {
                        value = EvaluateMember(value, paths[0]);
                        paths.RemoveAt(0);
                    }
                }
                // A set path always decides the text; a null result gives an empty string.
                return (value == null) ? "" : value.ToString();
            }

            object result = EvaluateMember(item, "Text");
            if (result is string && !string.IsNullOrEmpty(result as string))
            {
                return result as string;
            }

            ContentControl control = item as ContentControl;
            if (control != null)
            {
                if (control.HasContent && control.Content is string)
                {
                    return control.Content as string;
                }
            }

            return item.ToString();
        }

        /// <summary>
        /// XmlNode parents are queried with XPath first and fall back to reflection when nothing is
        /// found. An index in brackets is split off: "Lines[1]" trims to "Lines[1", splits into
        /// "Lines" and "1", and returns element 1 of the Lines list. Only public instance
        /// properties are read; a missing property, a non-list value or too large an index gives
        /// null.
        /// </summary>
        private static object EvaluateMember(object parent, string memberName)
        {
            XmlNode xmlParent = parent as XmlNode;
            if (xmlParent != null)
            {
                XmlNode node = xmlParent.SelectSingleNode(memberName);
                if (node != null)
                {
                    return node.Value;
                }
            }

            // Check for any indices given as part of the path.
            memberName = memberName.TrimEnd(new char[] { ']' });
            string[] pathParts = memberName.Split(new char[] { '[', ']' });
            bool indexed = false;
            int index = 0;
            if (pathParts.Length > 1)
            {
                indexed = true;
                if (!int.TryParse(pathParts.GetValue(1) as string, out index))
                {
                    throw new ArgumentException("Error in the TextSearch.TextPath property. One of the indices is not an integer.");
                }
                memberName = (string)pathParts.GetValue(0);
            }

            PropertyInfo property = parent.GetType().GetProperty(memberName, BindingFlags.Public | BindingFlags.Instance);
            if (property != null && property.CanRead)
            {
                object value = property.GetValue(parent, null);
                if (indexed)
                {
                    IList collection = value as IList;
                    if (collection != null && collection.Count > index)
                    {
                        return collection[index];
                    }
                    else
                    {
                        // This item could not be indexed.
                        return null;
                    }
                }
                else
                {
                    return value;
                }
            }
            return null;
        }
    
        /// <summary>
        /// True when any configured separator occurs in the text.
        /// </summary>
        protected internal bool SeparatorIsPresent(String text)
        {
            foreach (char separator in this.AutoCompleteSeparators)
            {
                if (text.Contains(separator))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Implemented with an empty body, so resetting the theme does nothing for this control.
        /// </summary>
        public void ResetTheme(FrameworkElement element)
        {
        }
    }
}
