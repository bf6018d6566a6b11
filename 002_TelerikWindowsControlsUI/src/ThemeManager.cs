/*
 * Keeps a list of themes that starts with two built-in entries added by the static constructor.
 * The first read of AllThemes scans the assemblies already loaded for theme assemblies, skipping
 * design-time ones, and registers each extracted theme whose name is new. GetTheme first looks a
 * name up in the list. On a miss it loads the theme from a XAML path or by name, and it falls back
 * to the first stored theme when loading fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Resources;
using System.Windows;
using Telerik.Windows.Controls.Core;
using System.Reflection;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Gets the themes that could be used in the <see cref="RadGridView"/>
    /// </summary>
    public static class ThemeManager
    {
        static ThemeManager()
        {
            LoadDefaultThemes();
        }

        /// <summary>
        /// Set after the first AllThemes read, so the assembly scan runs only once.
        /// </summary>
        private static bool ThemesLoaded;

        /// <summary>
        /// The built-in themes are added first, so index 0 is always the first built-in theme,
        /// which GetTheme uses as its fallback.
        /// </summary>
        internal static List<Theme> ThemeStorage = new List<Theme>();

        private static void LoadDefaultThemes()
        {
            ThemeStorage.AddRange(new Theme[]
                                      {
                                          new Theme("Telerik", "Telerik.Windows.Controls.UI;;;component\\Themes/GridView/Telerik/TableView.xaml"), 
                                          new Theme("Vista", "Telerik.Windows.Controls.UI;;;component\\Themes/GridView/Vista/TableView.xaml")
                                      });
        }

        /// <summary>
        /// Gets all the <see cref="Theme"/>s that are registered in the ThemeManager.
        /// </summary>
        /// <returns>A generic list containing all the found themes.</returns>
        public static ReadOnlyCollection<Theme> AllThemes
        {
            get
            {
                // Each read wraps the live list without copying it, so themes registered later
                // also appear through an earlier wrapper.
                return new ReadOnlyCollection<Theme>(GetAllThemes());
            }
        }

        private static List<Theme> GetAllThemes()
        {
            if (!ThemesLoaded)
            {
                LoadThemes();
            }

            ThemesLoaded = true;
            return ThemeStorage;
        }

        private static void LoadThemes()
        {
            // Only the assemblies loaded at the moment of the scan are examined; assemblies loaded
            // after the first AllThemes read are not scanned.
            foreach (Assembly loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var assemblyName = new PartialTrustAssemblyName(loadedAssembly.FullName).Name;
                // Contains matches the prefix anywhere in the assembly's simple name, not just at
                // the start.
                if (assemblyName.Contains(Theme.AssemblyPrefix()))
                {
                    // Exclude designtime assemblies and accidentally loaded specific controls assemblies.
                    if (!assemblyName.EndsWith(".design", StringComparison.CurrentCultureIgnoreCase))
                    {
                        Theme theme = Theme.ExtractTheme(loadedAssembly);
                        if (theme != null)
                            RegisterTheme(theme);
                    }
                }
            }
        }

        /// <summary>
        /// For unit tests
        /// </summary>
        internal static void ResetThemes()
        {
            ThemeStorage.Clear();
            LoadDefaultThemes();
        }

        /// <summary>
        /// Gets a <see cref="Theme"/> by its name.
        /// </summary>
        /// <param name="themeName">Name of the theme.</param>
        /// <returns>The result <see cref="Theme"/>.</returns>
        public static Theme GetTheme(string themeName)
        {
            // A theme loaded below is returned but not added to ThemeStorage, so a later call with
            // the same name loads it again.
            Theme theme = FindByName(themeName);
            if (theme != null)
                return theme;

            Theme result = null;
            // Names ending in .xaml, compared ignoring case, are treated as paths to an external
            // theme file.
            if (themeName.EndsWith(".xaml", StringComparison.CurrentCultureIgnoreCase))
            {
                result = ExternalTheme.LoadTheme(themeName);

            }
            else
            {
                result = Theme.LoadTheme(themeName);
            }
            if (result != null)
            {
                return result;
            }
            else
            {
                return ThemeStorage[0];
            }
        }

        private static Theme FindByName(string themeName)
        {
            foreach (Theme theme in ThemeStorage)
            {
                // String equality here is ordinal and case-sensitive, so two names that differ
                // only in case count as different themes.
                if (theme.Name == themeName)
                {
                    return theme;
                }
            }

            return null;
        }

        /// <summary>
        /// The first theme registered under a name wins, and later themes with the same name are
        /// ignored.
        /// </summary>
        internal static void RegisterTheme(Theme newTheme)
        {
            Theme theme = FindByName(newTheme.Name);
            if (theme != null)
            {
                return;
            }

            ThemeStorage.Add(newTheme);
        }
    }
}
