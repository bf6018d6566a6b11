/*
 * Category attribute that treats its category text as a key and uses the string SR.GetString
 * returns for that key as the category name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Telerik.Windows.Controls.UI {

    [AttributeUsage( AttributeTargets.All )]
    public sealed class SRCategoryAttribute : CategoryAttribute {
        public SRCategoryAttribute( string category )
            : base( category ) {
        }

        protected override string GetLocalizedString( string value ) {
            return SR.GetString( value );
        }
    }
}
