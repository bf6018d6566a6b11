/*
 * Reuses the DataCellsPresenter cell building for a hierarchy row and only registers its own
 * default style key. The theme can then supply a separate template, which the declared template
 * parts show holds an Expander and a ScrollViewer beside PART_RowGrid.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents an implementation of Control that is a container for the group cells in certain <see cref="GridViewRow"/>, 
    /// but is centered around the <see cref="PART_Expander"/> control, because it is parent to a <see cref="RadGridView"/> instance.
    /// </summary>
    [TemplatePart(Name = "PART_RowGrid", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Expander", Type = typeof(Expander))]
    [TemplatePart(Name = "PART_PartialScrollContainer", Type = typeof(ScrollViewer))]
    public class HierarchyChildPresenter : DataCellsPresenter
    {
        static HierarchyChildPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HierarchyChildPresenter), new FrameworkPropertyMetadata(typeof(HierarchyChildPresenter)));
        }
    }
}
