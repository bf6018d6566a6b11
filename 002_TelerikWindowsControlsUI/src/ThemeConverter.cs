/*
 * Converts between Theme and string for XAML and property grids, and offers the names in
 * ThemeManager.AllThemes as the standard values. A string that is a pack URI or a rooted path
 * becomes an ExternalTheme, and any other string is looked up by name through
 * ThemeManager.GetTheme. A Theme converts back to its Name.
 */
using System;
namespace Telerik.Windows.Controls.UI
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;


    public class ThemeConverter : TypeConverter
    {
        private IList<Theme> themes;
        public ThemeConverter()
        {
        }

        /// <summary>
        /// Fetched from ThemeManager on first use and cached for this converter's lifetime, so
        /// themes registered later do not appear in its list.
        /// </summary>
        private IList<Theme> Themes
        {
            get
            {
                if( themes == null )
                    themes = ThemeManager.AllThemes;

                return themes;
            }
        }

        #region TypeConverter Members

        public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
        {
            return true;
        }

      public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
         System.Collections.ArrayList list = new System.Collections.ArrayList();
         foreach (Theme t in this.Themes)
         {
            list.Add(t.Name);
         }

         return new StandardValuesCollection(list);
      }

        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            if( sourceType == typeof( string ) )
                return true;
            else
                return base.CanConvertFrom( context, sourceType );
        }

        public override object ConvertFrom( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value )
        {
            if( value is string )
            {
                string uriString = value as string;
                if( uriString.ToLower( System.Globalization.CultureInfo.CurrentCulture ).StartsWith( "pack://", StringComparison.CurrentCultureIgnoreCase )
                    || Path.IsPathRooted( uriString ) )
                {
                    // The theme is named after the last path segment; for example,
                    // "C:\themes\Dark.xaml" gives "Dark.xaml".
                    return new ExternalTheme( Path.GetFileName( value as string ), uriString );
                }
                else
                    return ThemeManager.GetTheme( value.ToString() );
            }
            else
                return base.ConvertFrom( context, culture, value );
        }

        public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
            if( destinationType == typeof( string ) )
                return true;
            else
                return base.CanConvertTo( context, destinationType );
        }

        public override object ConvertTo( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType )
        {
            // Only a Theme turns into a string this way, through ToString, which returns Name; any
            // other value or target type goes to the base converter.
            if( destinationType == typeof( string ) && value is Theme )
                return value.ToString();
            else
                return base.ConvertTo( context, culture, value, destinationType );
        }

        #endregion
    }
}
