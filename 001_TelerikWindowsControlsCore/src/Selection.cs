/*
 * Tracks the current record and the selected records for a grid and turns mouse presses with
 * modifier keys into selection changes. MouseDown runs SelectRecord, which either extends or
 * shrinks a drag, or applies a plain, Ctrl or Shift press. Shift presses select ranges inside one
 * group or across groups through the FindCommonParent and fill helpers. MouseUp ends the press by
 * resetting the flags these calls share. The SelectedRecords change handler keeps SelectedRecord
 * on the newest entry and moves CurrentRecord with it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Telerik.Windows.Controls.Core.Data;
using Telerik.Windows.Controls.Core.Data.Grouping;

namespace Telerik.Windows.Controls.Core
{
	/// <summary>
	/// The class contains all the logic for selection in the RadGridView. The Selection class maintains access to the
	/// CurrentRecord and all the selected records.
	/// </summary>
	public class Selection : INotifyPropertyChanged
	{
		/// <summary>
		/// Down fills from just after an index to the end of a list; Up fills from the start of the
		/// list to just before it.
		/// </summary>
		internal enum SelectDirection
		{
			Up,
			Down
		}


		/// <summary>
		/// Top-level records, used as the range list for records without a parent group and as the
		/// common parent list when groups meet at root level.
		/// </summary>
		internal IList<Record> rootRecords;

		/// <summary>
		/// When true, ClearOldSelection deselects everything. A plain first press and EndSelection
		/// set it, Ctrl and Shift in multiple mode clear it, and it stops
		/// CleanUpSelectionCollection from trimming.
		/// </summary>
		internal bool hasToClearSelectedRecords;

		/// <summary>
		/// Makes AddToSelectedRecords run once per press; EndSelection resets it.
		/// </summary>
		internal bool hasToInsertIntoSelectedRecords;
		/// <summary>
		/// After one pass of SelectRecord this becomes MultipleSelect, so in single mode later
		/// calls in the same press skip selection until EndSelection sets it back.
		/// </summary>
		internal bool allowSingleRecordSelection = true;
		
		/// <summary>
		/// Modifier of the last SelectRecord call; AddToSelectedRecords uses it to pick the anchor
		/// for the next range.
		/// </summary>
		internal ModifierKeys previousKeyModifier;
		internal ModifierKeys currentKeyModifier;

		/// <summary>
		/// Counts records selected through the plain path since the last EndSelection. Once it is 1
		/// or more, a press without modifiers no longer arms clearing, so further records in the
		/// press are added.
		/// </summary>
		internal int mouseWheelSelectedCount;

		private bool multipleSelect;
		private Record currentRecord;

		private Record selRecord;
		private ObservableCollection<Record> selectedRecords;

		internal Selection(IList<Record> itemsControlRecords)
		{
			this.rootRecords = itemsControlRecords;
		}

		internal Selection()
		{
		}

		internal bool MultipleSelect
		{
			get
			{
				return this.multipleSelect;
			}
			set
			{
				// Turning this off makes SelectionPropertyChanged trim the selection to one
				// record.
				this.multipleSelect = value;

				this.SelectionPropertyChanged(new PropertyChangedEventArgs("MultipleSelect"));
			}
		}

		/// <summary>
		/// Gets and sets the record that the caret is on
		/// </summary>
        public Record CurrentRecord
        {
            get
            {
                return this.currentRecord;
            }
            set
            {
                // The old record loses IsCurrent before the new one gains it, so this setter
                // leaves at most one record marked; null clears the mark.
                if (this.currentRecord != null)
                	this.currentRecord.IsCurrent = false;

                this.currentRecord = value;

				if (value != null)
					this.currentRecord.IsCurrent = true;

                this.SelectionPropertyChanged(new PropertyChangedEventArgs("CurrentRecord"));
            }
        }

		/// <summary>
		/// Gets and sets the record that is selected
		/// </summary>
		public Record SelectedRecord
		{
			get
			{
				return this.selRecord;
			}
			set
			{
				this.selRecord = value;

				this.SelectionPropertyChanged(new PropertyChangedEventArgs("SelectedRecord"));
			}
		}

        public Field CurrentField
        {
            get;
            set;
        }
		/// <summary>
		/// Gets an IList containing the currently selected records
		/// </summary>
		internal ObservableCollection<Record> SelectedRecords
		{
			get
			{
				// Created on first access, and the change handler is attached only then.
				if (this.selectedRecords == null)
				{
					this.selectedRecords = new ObservableCollection<Record>();
					this.selectedRecords.CollectionChanged += selectedRecords_CollectionChanged;
				}

				return this.selectedRecords;
			}
		}

		void selectedRecords_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Runs after every change: single mode trims to the newest entry, and that entry
			// becomes SelectedRecord and CurrentRecord. An empty collection clears SelectedRecord.
			if (this.SelectedRecords.Count > 0)
			{
				this.CleanUpSelectionCollection();

				this.SelectedRecord = this.selectedRecords[this.SelectedRecords.Count - 1];

				if (this.CurrentRecord != this.SelectedRecord)
					this.CurrentRecord = this.SelectedRecord;
			}
			else
				this.SelectedRecord = null;
		}

		private void CleanUpSelectionCollection()
		{
			// Each pass deselects the entry just before the newest, so [A, B, C] ends as [C]. The
			// loop ends only if setting IsSelected to false takes the record out of
			// SelectedRecords.
			if (!this.MultipleSelect && !this.hasToClearSelectedRecords)
				while (this.SelectedRecords.Count > 1)
					this.SelectedRecords[this.SelectedRecords.Count - 2].IsSelected = false;
		}

		/// <summary>
		/// Clears the currently selected records in the Selection. If the <code>HasToClearSelectedRecords</code> flag is set to true.
		/// </summary>
		internal void ClearOldSelection()
		{
			if (this.hasToClearSelectedRecords)
			{
				// Same reliance on deselection removing the record; the flag is disarmed once
				// everything is cleared.
				while (this.SelectedRecords.Count > 0)
					this.SelectedRecords[0].IsSelected = false;
				
				this.hasToClearSelectedRecords = false;
			}
		}

		internal static void SelectSingleRecord(Record record)
		{
			record.IsSelected = true;
		}

		internal static void DeselectSingleRecord(Record record)
		{
			record.IsSelected = false;
		}

		internal ModifierKeys HandleKeyboardModifiers(ModifierKeys currentModifier, Record record)
		{
			// Only multiple mode reacts: Ctrl toggles the record, and Shift selects from the last
			// selected record to this one, then the record itself. Other modifiers change nothing,
			// and the modifier is returned unchanged.
			if (this.MultipleSelect)
			{
				switch (currentModifier)
				{
					case ModifierKeys.Control:
						{
							this.hasToClearSelectedRecords = false;
							if (record.IsSelected)
								DeselectSingleRecord(record);
							else
								SelectSingleRecord(record);
						}
						break;
					case ModifierKeys.Shift:
						{
							this.hasToClearSelectedRecords = false;

							if (record.ParentGroup != null)
								this.AddToSelectedRecords(record.ParentGroup.Records, record);
							else
								this.AddToSelectedRecords(this.rootRecords, record);

							if (!record.IsSelected)
								Selection.SelectSingleRecord(record);
						}
						break;
				}
			}

			return currentModifier;
		}

		private void SelectRecord(ModifierKeys currentModifier, Record current)
		{
			// Moving back onto a record already selected in this press deselects the record added
			// after it, shrinking the drag by one step.
			if (!this.hasToClearSelectedRecords && current.IsSelected)
			{
				int index = SelectedRecords.IndexOf(current);
				if (index < SelectedRecords.Count - 1)
					DeselectSingleRecord(SelectedRecords[index + 1]);
			}
			else
			{
				if (this.allowSingleRecordSelection)
				{
					this.HandleKeyboardModifiers(currentModifier, current);

					// Captured before ClearOldSelection may deselect everything, so a Ctrl press
					// on a selected record in single mode ends with it deselected.
					bool isSelected = current.IsSelected;
					if (currentModifier == ModifierKeys.None && this.mouseWheelSelectedCount < 1)
						this.hasToClearSelectedRecords = true;

					this.ClearOldSelection();

					// Ctrl and Shift in multiple mode were fully handled by
					// HandleKeyboardModifiers, so no further selection is done and the count stays
					// as it is.
					if ((currentModifier == ModifierKeys.Control || currentModifier == ModifierKeys.Shift) && this.MultipleSelect)
					{
						
					}
					else
					{
						if (currentModifier == ModifierKeys.Control && isSelected)
							DeselectSingleRecord(current);
						else
							SelectSingleRecord(current);

						this.mouseWheelSelectedCount++;
					}

					this.allowSingleRecordSelection = this.MultipleSelect;
				}
			}

			// Remembered for AddToSelectedRecords on the next press.
			this.previousKeyModifier = currentModifier;
		}

		internal void AddToSelectedRecords(IList<Record> collection, Record current)
		{
			if (!this.hasToInsertIntoSelectedRecords)
			{
				GroupRecord currentGroup = current.ParentGroup;

				// The old selection is trimmed to an anchor. Trimming to the first and last
				// entries and then dropping index 1 keeps the first one after Shift, the start of
				// that range. Dropping index 0 keeps the last one after Ctrl, the record toggled
				// last.
				if (this.previousKeyModifier == ModifierKeys.Control || this.previousKeyModifier == ModifierKeys.Shift)
				{
					while (this.SelectedRecords.Count > 2)
						DeselectSingleRecord(this.SelectedRecords[1]);

					int index = 0;
					if (this.previousKeyModifier == ModifierKeys.Shift)
						index = 1;

					if (this.SelectedRecords.Count > 1)
						DeselectSingleRecord(this.SelectedRecords[index]);
				}

				// The range runs from the newest selected record to current, either within one
				// list or across groups.
				if (this.SelectedRecords.Count > 0)
				{
                    GroupRecord selectedRecordsGroup = this.SelectedRecords[this.SelectedRecords.Count - 1].ParentGroup;

					if (currentGroup != selectedRecordsGroup)
						this.DifferentGroupsSelection(this.SelectedRecords[this.SelectedRecords.Count - 1], current);
					else
						SameGroupSelection(collection, current);
				}

				this.hasToInsertIntoSelectedRecords = true;
			}
		}

		internal void SameGroupSelection(IList<Record> collection, Record current)
		{
			// Both records must be in collection. Example: anchor at 2 and current at 5 selects 3,
			// 4 and 5; the anchor is already selected.
			int startIndex = collection.IndexOf(this.SelectedRecords[this.SelectedRecords.Count - 1]);
			int endIndex = collection.IndexOf(current);

			int start = startIndex;
			int step = 1;
			if (endIndex < startIndex) step = -1;

			while (start != endIndex)
			{
				start += step;
				if (!collection[start].IsSelected)
					SelectSingleRecord(collection[start]);
			}
		}

		/// <summary>
		/// Climbs both groups one level per call, so both groups must sit at the same depth. It
		/// returns the shared parent group (null for root), the list holding both branches, and
		/// each branch's index in that list.
		/// </summary>
		internal GroupRecord FindCommonParent(GroupRecord startGroup, GroupRecord endGroup, out int startBranchIndex, out int endBranchIndex, out IList<Record> commonParentRecord)
		{
			GroupRecord leftParentGroup = startGroup.ParentGroup;
			GroupRecord rightParentGroup = endGroup.ParentGroup;

			if (leftParentGroup != rightParentGroup)
				return this.FindCommonParent(leftParentGroup, rightParentGroup, out startBranchIndex, out endBranchIndex, out commonParentRecord);
			else
			{
				commonParentRecord = this.rootRecords;
				if (leftParentGroup != null)
					commonParentRecord = leftParentGroup.Records;

				startBranchIndex = commonParentRecord.IndexOf(startGroup);
				endBranchIndex = commonParentRecord.IndexOf(endGroup);

				return leftParentGroup;
			}
		}

		internal void SelectAllRecordsInGroup(GroupRecord @group)
		{
			// Recurses through nested groups until it reaches groups that hold records, and
			// selects every record there.
			if (@group.HasChildGroups)
			{
				foreach (GroupRecord item in @group.Records)
					this.SelectAllRecordsInGroup(item);
			}
			else
			{
				foreach (Record record in @group.Records)
					SelectSingleRecord(record);
			}
		}

		/// <summary>
		/// At each level up from group, selects whole sibling groups after it for Down or before it
		/// for Up. It stops after the level whose parent is branchGroup.
		/// </summary>
		internal void SelectInBranchGroups(GroupRecord branchGroup, GroupRecord group, SelectDirection direction)
		{
			GroupRecord parentOfGroup = group.ParentGroup;
			if (parentOfGroup != null)
			{
				int indexOfGroup = parentOfGroup.Records.IndexOf(group);
				int start = indexOfGroup + 1;
				int end = parentOfGroup.Records.Count;

				if (direction == SelectDirection.Up)
				{
					start = 0;
					end = indexOfGroup;
				}

				for (int i = start; i < end; i++)
					this.SelectAllRecordsInGroup(parentOfGroup.Records[i] as GroupRecord);

				if (parentOfGroup != branchGroup)
					this.SelectInBranchGroups(branchGroup, parentOfGroup, direction);
			}
		}

		internal void PartialSelectRecordsInGroup(GroupRecord branchGroup, Record record, int recordIndex, SelectDirection direction, object commonParent)
		{
			// Example: recordIndex 2 in a group of 5 selects records 3 and 4 going Down, or 0 and
			// 1 going Up.
			int start = recordIndex + 1;
			int end = record.ParentGroup.Records.Count;
			if (direction == SelectDirection.Up)
			{
				start = 0;
				end = recordIndex;
			}

			for (int i = start; i < end; i++)
				SelectSingleRecord(record.ParentGroup.Records[i]);

			// Climbs to select neighbouring groups unless the group's parent is already the common
			// parent or the root.
			if (record.ParentGroup.ParentGroup != commonParent && record.ParentGroup.ParentGroup != null)
				this.SelectInBranchGroups(branchGroup, record.ParentGroup, direction);
		}

		internal void DifferentGroupsSelection(Record startRecord, Record endRecord)
		{
			GroupRecord startRecordGroup = startRecord.ParentGroup;
			GroupRecord endRecordGroup = endRecord.ParentGroup;
			IList<Record> commonParentRecord;

			// By default the anchor side fills downward and the end side upward, so the two fills
			// meet.
			SelectDirection leftSelectDirection = SelectDirection.Down;
			SelectDirection rightSelectDirection = SelectDirection.Up;

			int startRecordIndex = startRecordGroup.Records.IndexOf(startRecord);
			int endRecordIndex = endRecordGroup.Records.IndexOf(endRecord);

			int startFindBranchIndex;
			int endFindBranchIndex;
			GroupRecord commonParent = this.FindCommonParent(startRecordGroup, endRecordGroup, out startFindBranchIndex, out endFindBranchIndex, out commonParentRecord);

			int minIndex = startFindBranchIndex;
			int maxIndex = endFindBranchIndex;

			// When the anchor's branch comes after the end's, the directions swap so both sides
			// still fill toward each other.
			if (startFindBranchIndex > endFindBranchIndex)
			{
				minIndex = endFindBranchIndex;
				maxIndex = startFindBranchIndex;

				leftSelectDirection = SelectDirection.Up;
				rightSelectDirection = SelectDirection.Down;
			}

			// Branches strictly between the two ends are selected whole; for example, ends in
			// branches 1 and 4 select branches 2 and 3 entirely.
			for (int i = minIndex + 1; i < maxIndex; i++)
				this.SelectAllRecordsInGroup(commonParentRecord[i] as GroupRecord);

			this.PartialSelectRecordsInGroup(commonParentRecord[startFindBranchIndex] as GroupRecord, startRecord, startRecordIndex, leftSelectDirection, commonParent);
			// The end record itself is not selected here; HandleKeyboardModifiers selects it after
			// the range.
			this.PartialSelectRecordsInGroup(commonParentRecord[endFindBranchIndex] as GroupRecord, endRecord, endRecordIndex, rightSelectDirection, commonParent);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void MouseUp(Record record)
		{
			this.EndSelection(record);
		}

		private void EndSelection(Record record)
		{
			if (record != null)
			{
				// Arms clearing for the next plain press and reopens both the range insertion and
				// the single selection for it.
				this.hasToClearSelectedRecords = true;
				this.hasToInsertIntoSelectedRecords = false;
				this.allowSingleRecordSelection = true;

				// A drag that selected more than one record is treated like a Shift range, so the
				// next range starts from the drag's first record.
				if (this.mouseWheelSelectedCount > 1)
					this.previousKeyModifier = ModifierKeys.Shift;

				this.mouseWheelSelectedCount = 0;
			}
		}

		protected void SelectionPropertyChanged(PropertyChangedEventArgs e)
		{
			if (this.PropertyChanged != null)
			{
				// With listeners, turning multiple mode off removes the newest entries until only
				// the oldest remains, before the event is raised.
				if (e.PropertyName == "MultipleSelect" && !this.MultipleSelect)
				{
					while (this.SelectedRecords.Count > 1)
					{
						Record record = this.SelectedRecords[this.SelectedRecords.Count - 1];
						record.IsSelected = false;
						this.SelectedRecords.Remove(record);
					}
				}

				this.PropertyChanged(this, e);
			}

			// Repeats the trim for the case with no listeners, again keeping the oldest entry.
			if (e.PropertyName == "MultipleSelect" && !this.MultipleSelect)
			{
				while (this.SelectedRecords.Count > 1)
					this.SelectedRecords[this.SelectedRecords.Count - 1].IsSelected = false;
			}
		}

		internal void MouseDown(Record record, ModifierKeys modifierKeys)
		{
			// Stored before SelectRecord runs, which receives the same value.
			this.currentKeyModifier = modifierKeys;
			this.SelectRecord(this.currentKeyModifier, record);
		}
	}
}
