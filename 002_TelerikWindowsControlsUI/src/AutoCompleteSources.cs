/*
 * Flag values for where suggestions come from; ItemsAndExternal is 3, the bitwise OR of Items (1)
 * and External (2).
 */
using System;

namespace Telerik.Windows.Controls.UI
{
    [Flags]
    public enum AutoCompleteSources
    {
        Items = 1,
        External = 2,
        ItemsAndExternal = 3
    }
}
