/*
 * Keeps a grid's column list and, when it was built with an owning grid, prepares each data column
 * as it is added or replaced. It sets the column's owner, fills in its read-only flag and data
 * type from the table definition, and copies appearance values from the owning grid.
 * RefreshColumnAppearance repeats the appearance copy for all current data columns. Explicit
 * IList<IFieldDescriptor> members expose the same columns as field descriptors by casting them to
 * and from GridViewColumn.
 */
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Telerik.Windows.Controls.Core.Data;
using Telerik.Windows.Controls.Core;

namespace Telerik.Windows.Controls.UI
{
	public sealed class GridViewColumnCollection : RadObservableCollection<GridViewColumn>, IList<IFieldDescriptor>
	{
		/// <summary>
		/// Null when the parameterless constructor is used, and then all column preparation is
		/// skipped.
		/// </summary>
		private GridViewDataControl owner;
		private GridViewTableDefinition gridViewTableDefinition;

		public GridViewColumnCollection()
		{
		}

		public GridViewColumnCollection(GridViewDataControl owner, GridViewTableDefinition gridViewTableDefinition)
		{
			this.owner = owner;
			this.gridViewTableDefinition = gridViewTableDefinition;
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(e);

			if (this.owner == null)
				return;

			// Only added or replaced items are prepared; removed or moved columns keep whatever
			// owner and values they already had.
			if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
			{
				foreach (IFieldDescriptor item in e.NewItems)
				{
					// Columns that are not GridViewDataColumn pass through untouched.
					GridViewDataColumn dataColumn = item as GridViewDataColumn;
					if (dataColumn != null)
					{
						dataColumn.Owner = this.owner;

						// The read-only flag is inherited only while the column's own value still
						// comes from its default. For example, with a read-only definition, a
						// column that never set IsReadOnly becomes read-only, but one explicitly
						// set to false stays editable.
						if (dataColumn.IsReadOnly != this.gridViewTableDefinition.IsReadOnly && DependencyPropertyHelper.GetValueSource(dataColumn, GridViewDataColumn.IsReadOnlyProperty).BaseValueSource == BaseValueSource.Default)
						{
							dataColumn.IsReadOnly = this.gridViewTableDefinition.IsReadOnly;
						}

						// A data type the column already has is kept; otherwise it is looked up in
						// the table definition by the column's UniqueName.
						if (dataColumn.DataType == null)
							dataColumn.DataType = this.gridViewTableDefinition.GetTypeByUniqueName(dataColumn.UniqueName);

						this.SetColumnAppearanceProperties(dataColumn);
					}
				}
			}
		}

		private void SetColumnAppearanceProperties(GridViewDataColumn dataColumn)
		{
			this.SetColumnAppearanceProperty(dataColumn, GridViewColumn.BackgroundProperty, GridViewDataControl.ColumnBackgroundProperty);
			this.SetColumnAppearanceProperty(dataColumn, GridViewColumn.VerticalGridlinesBrushProperty, GridViewDataControl.VerticalGridlinesBrushProperty);
			this.SetColumnAppearanceProperty(dataColumn, GridViewColumn.VerticalGridlinesThicknessProperty, GridViewDataControl.VerticalGridlinesThicknessProperty);
			this.SetColumnAppearanceProperty(dataColumn, GridViewColumn.VerticalGridLinesVisibilityProperty, GridViewDataControl.VerticalGridLinesVisibilityProperty);
		}

		/// <summary>
		/// Copies the grid's value only when the column has no value of its own and the grid has
		/// one. SetCurrentValue leaves the column's value source at Default, so a later refresh can
		/// overwrite the copied value again.
		/// </summary>
		private void SetColumnAppearanceProperty(GridViewDataColumn dataColumn, DependencyProperty property, DependencyProperty sourceProperty)
		{
			if (DependencyPropertyHelper.GetValueSource(dataColumn, property).BaseValueSource == BaseValueSource.Default
				&& DependencyPropertyHelper.GetValueSource(this.owner, sourceProperty).BaseValueSource != BaseValueSource.Default)

				dataColumn.SetCurrentValue(property, this.owner.GetValue(sourceProperty));
		}

		internal void RefreshColumnAppearance()
		{
			// A child definition's columns, which a child grid shows, have no owner to copy from.
			if (this.owner == null)
				return;

			foreach (GridViewDataColumn dataColumn in this.OfType<GridViewDataColumn>())
			{
				this.SetColumnAppearanceProperties(dataColumn);
			}
		}
        
		#region IList<IFieldDescriptor> Members

		/// <summary>
		/// Each IFieldDescriptor member casts directly to GridViewColumn, so passing any other
		/// descriptor type throws InvalidCastException.
		/// </summary>
		int IList<IFieldDescriptor>.IndexOf(IFieldDescriptor item)
		{
			return this.IndexOf((GridViewColumn)item);
		}

		void IList<IFieldDescriptor>.Insert(int index, IFieldDescriptor item)
		{
			this.Insert(index, (GridViewColumn)item);
		}

		void IList<IFieldDescriptor>.RemoveAt(int index)
		{
			this.RemoveAt(index);
		}

		IFieldDescriptor IList<IFieldDescriptor>.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				this[index] = (GridViewColumn)value;
			}
		}

		#endregion

		#region ICollection<IFieldDescriptor> Members

		void ICollection<IFieldDescriptor>.Add(IFieldDescriptor item)
		{
			this.Add((GridViewColumn)item);
		}

		void ICollection<IFieldDescriptor>.Clear()
		{
			this.Clear();
		}

		bool ICollection<IFieldDescriptor>.Contains(IFieldDescriptor item)
		{
			return this.Contains((GridViewColumn)item);
		}

		/// <summary>
		/// No bounds check is made: the array must have room for Count entries starting at
		/// arrayIndex.
		/// </summary>
		void ICollection<IFieldDescriptor>.CopyTo(IFieldDescriptor[] array, int arrayIndex)
		{
			for (int i = 0; i < this.Count; i++)
			{
				array[arrayIndex + i] = this[i];
			}
		}

		int ICollection<IFieldDescriptor>.Count
		{
			get
			{
			  return this.Count;
			}
		}

		bool ICollection<IFieldDescriptor>.IsReadOnly
		{
			get
			{
				return false;
			}
		}

		bool ICollection<IFieldDescriptor>.Remove(IFieldDescriptor item)
		{
			return this.Remove((GridViewColumn)item);
		}

		#endregion

		#region IEnumerable<IFieldDescriptor> Members

		IEnumerator<IFieldDescriptor> IEnumerable<IFieldDescriptor>.GetEnumerator()
		{
			foreach (var column in this)
			{
				yield return column;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion
	}
}
