/*
 * Describes a named set of XAML resources that come either from an assembly or from an explicit
 * URI. When no URI is set, ResourceUri is derived from the assembly's name, version and public key
 * token. Resources loads the dictionary from that URI on first access and keeps it. LoadTheme
 * loads a theme assembly by name, and ExtractTheme turns an assembly into a Theme and registers it
 * with ThemeManager when no theme of the same name is stored there yet.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using Telerik.Windows.Controls.Core;
using System.Globalization;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// The converter and serializer let XAML and designers write a theme as a plain string.
    /// </summary>
    [TypeConverter( typeof( ThemeConverter ) ), System.Windows.Markup.ValueSerializer( typeof( ThemeValueSerializer ) )]
    public class Theme
    {
        private string name;
        private Assembly assembly;
        private string resourceUri;
        private ResourceDictionary resources;

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public string Name
        {
            get { return name; }
            set { this.name = value; }
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public System.Reflection.Assembly Assembly
        {
            get { return this.assembly; }
            set { this.assembly = value; }
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public string ResourceUri
        {
            get
            {
                // An explicit URI wins; otherwise it is rebuilt from the assembly on each read and
                // never stored.
                if( this.resourceUri == null )
                    return this.UriFromAssembly();
                else
                    return this.resourceUri;
            }
            set { this.resourceUri = value; }
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public ResourceDictionary Resources
        {
            get
            {
                // Loaded once and cached, so later changes to ResourceUri or Assembly do not
                // reload the dictionary.
                if( this.resources == null )
                {
                    this.resources = LoadResources();
                }
                return this.resources;
            }
        }

        /// <summary>
        /// Override to build the dictionary another way; the default relies on ResourceUri
        /// resolving to a XAML resource.
        /// </summary>
        protected virtual ResourceDictionary LoadResources()
        {
            return new ResourceDictionary()
            {
                Source = new Uri( this.ResourceUri, UriKind.RelativeOrAbsolute )
            };
        }

        public Theme( string name, System.Reflection.Assembly assembly )
        {
            this.Name = name;
            this.Assembly = assembly;
        }

        /// <summary>
        /// Leaves Assembly null, so the URI given here is the only source for ResourceUri.
        /// </summary>
        public Theme( string name, string uri )
        {
            this.Name = name;
            this.ResourceUri = uri;
        }

        public override string ToString()
        {
            return this.Name;
        }

        private string UriFromAssembly()
        {
            Core.PartialTrustAssemblyName AssemName = new Core.PartialTrustAssemblyName( this.assembly.FullName );
            string assemblyName = AssemName.Name;
            string assemblyVersion = "V" + AssemName.Version;
            string assemblyPublicKey = AssemName.PublicKeyToken.ToUpper();

            return string.Format( CultureInfo.CurrentCulture, "{0};{1};{2};component\\Themes/{3}.xaml", assemblyName, assemblyVersion, assemblyPublicKey, this.name );
        }

        internal static Theme LoadTheme(string themeName)
        {
            Assembly loadedAssembly;
            try
            {
                // The assembly name is the prefix plus the theme name; for example, prefix "A."
                // and "Dark" load "A.Dark".
                loadedAssembly = Assembly.Load( AssemblyPrefix() + themeName );
            }
            catch( FileNotFoundException )
            {
                // A missing theme assembly yields null; any other load failure propagates to the
                // caller.
                return null;
            }
            return Theme.ExtractTheme( loadedAssembly );
            
        }

        internal static string AssemblyPrefix()
        {
            return new PartialTrustAssemblyName( typeof( ThemeManager ).Assembly.FullName ).Name + ".";
    }

        internal static Theme ExtractTheme(Assembly currentAssembly)
        {
            // Removes the prefix to recover the theme name, so "A.Dark" becomes "Dark".
            string name = ( new PartialTrustAssemblyName( currentAssembly.FullName ) ).Name.Replace( Theme.AssemblyPrefix(), "" );
            Theme t = new Theme( name, currentAssembly );

            bool exists = false;
            foreach( Theme theme in ThemeManager.ThemeStorage )
            {
                if( theme.Name == t.Name )
                    exists = true;
            }

            if( !exists )
            {
                ThemeManager.RegisterTheme( t );
            }

            // The newly built instance is returned even when a same-named theme was already stored
            // and so was not registered again.
            return t;
        }
    }
}
