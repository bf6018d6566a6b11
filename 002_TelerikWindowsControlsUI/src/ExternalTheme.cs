/*
 * A theme whose resources come from a caller-supplied XAML stream or from a resource URI.
 * LoadResources uses the stream if one was given. Otherwise it builds a Uri from ResourceUri, and
 * in a designer it rewrites site-of-origin pack URIs to the folder of the project owning the
 * active Visual Studio document, which it finds through DTE automation. LoadTheme is the factory
 * that maps a theme name to a component-resource theme, a loose-file theme or null.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.IO;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using EnvDTE;

namespace Telerik.Windows.Controls.UI
{
    public class ExternalTheme : Theme
    {
        /// <summary>
        /// Set only by the stream constructor; when present it takes precedence over ResourceUri.
        /// </summary>
        private Stream xamlStream;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalTheme"/> class.
        /// </summary>
        public ExternalTheme()
            : base(string.Empty, string.Empty)
        {
        }

        public ExternalTheme(string name, Stream xamlStream)
            : base(name, string.Empty)
        {
            this.xamlStream = xamlStream;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalTheme"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="location">The location.</param>
        public ExternalTheme(string name, string location)
            : base(name, location)
        {
        }

        public override string ToString()
        {
            return this.ResourceUri;
        }

        /// <summary>
        /// Load the theme.
        /// </summary>
        protected override ResourceDictionary LoadResources()
        {
            // The name is required even when a stream was supplied.
            if (string.IsNullOrEmpty(Name))
            {
                throw new ArgumentException("Must provide a theme name.");
            }

            if (this.xamlStream != null)
            {
                XamlReader reader = new XamlReader();
                // The root element read from the stream is cast to ResourceDictionary, so any
                // other root type throws InvalidCastException.
                return (ResourceDictionary)reader.LoadAsync(this.xamlStream);
            }
            else
            {
                if (string.IsNullOrEmpty(ResourceUri))
                {
                    throw new ArgumentException("Must provide a theme resource URI.");
                }

                Uri resource = new Uri(ResourceUri, UriKind.RelativeOrAbsolute);

                // The URI is rewritten only inside a designer and only for site-of-origin URIs; a
                // null result from the helper keeps the original URI.
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject()) && ResourceUri.Contains("siteoforigin"))
                {
                    Uri tempSource = this.GetDesignTimeStreamLocation();
                    
                    if (tempSource != null)
                    {
                        resource = tempSource;
                    }
                }

                ResourceDictionary theme = new ResourceDictionary();

                // Setting Source loads the dictionary at once. Web and missing-directory failures
                // return null instead of a theme, and other exceptions, such as a missing file,
                // propagate.
                try
                {
                    theme.Source = resource;
                }
                catch (System.Net.WebException)
                {
                    return null;
                }
                catch (System.IO.DirectoryNotFoundException)
                {
                    return null;
                }
                

                return theme;
            }

            
        }

        private Uri GetDesignTimeStreamLocation()
        {
            Uri source = null;
            
            try
            {
                // GetActiveObject throws COMException when no matching Visual Studio instance is
                // running; the catch below turns that into a null result.
                DTE dte = (DTE)System.Runtime.InteropServices.Marshal.GetActiveObject("VisualStudio.DTE.9.0");

                if(dte != null)
                {
                    // Uses the directory of the project that contains the document open in the
                    // editor.
                    string projFilePath = System.IO.Path.GetDirectoryName(dte.ActiveDocument.ProjectItem.ContainingProject.FullName);

                    string stringUri = this.ResourceUri;
                    stringUri = stringUri.Replace("pack://siteoforigin:,,,", projFilePath);

                    source = new Uri(stringUri, UriKind.RelativeOrAbsolute);
                }
            }
            catch(System.Runtime.InteropServices.COMException)
            {
            }

            return source;
        }

        /// <summary>
        /// Creates a theme for a component resource path or a loose XAML file name.
        /// </summary>
        internal static Theme LoadTheme(string themeName)
        {
            // The uppercase copy is used only for the checks; results keep the caller's original
            // casing.
            string upperName = themeName.ToUpperInvariant();
            bool isLooseXaml = upperName.EndsWith(".XAML", StringComparison.Ordinal) && !upperName.StartsWith("PACK://", StringComparison.Ordinal);
            // Matches a backslash or a slash after ";component", and this check wins over the
            // loose-file check. For example, "Asm;component\Themes\Blue.xaml" yields a theme named
            // "Blue.xaml" with the location unchanged.
            bool isComponentResource = upperName.Contains(";COMPONENT\\") || upperName.Contains(";COMPONENT/");

            if (isComponentResource)
            {
                string fileName = System.IO.Path.GetFileName(themeName);
                return new ExternalTheme(fileName, themeName);
            }
            else if (isLooseXaml)
            {
                string location = "pack://siteoforigin:,,,/" + themeName;
                return new ExternalTheme(themeName, location);
            }
            else
            {
                // Pack URIs without a component path, and names not ending in .xaml, produce no
                // theme.
                return null;
            }
        }
    }
}
