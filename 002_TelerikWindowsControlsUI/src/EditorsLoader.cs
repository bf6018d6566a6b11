using System;
using System.Collections.Generic;
using System.Text;
using Telerik.Windows.Controls.Core;

namespace Telerik.Windows.Controls.UI
{
    public class EditorsLoader
    {
        private Func<Dictionary<Type, Pair<Type, bool>>> defaultSettingsLoader;

        private Dictionary<Type, Pair<Type, bool>> DefaultEditorSettings
        {
            get
            {
                return this.defaultSettingsLoader();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EditorsLoader" /> class.
        /// </summary>
        public EditorsLoader()
        {
            this.defaultSettingsLoader = LazyLoader.New(() => LoadDefaultSettings());
        }

        private static Dictionary<Type, Pair<Type, bool>> LoadDefaultSettings()
        {
            Dictionary<Type, Pair<Type, bool>> defaultEditorSettings = new Dictionary<Type, Pair<Type, bool>>();

            Type[] knownTypes = new Type[]
            {
                typeof(bool),
                typeof(DateTime)
            };

            foreach (Type itemType in knownTypes)
            {
                defaultEditorSettings[itemType] = new Pair<Type, bool>(GetEditorType(itemType), false);
            }

            return defaultEditorSettings;
        }

        private static Type GetEditorType(Type dataType)
        {
            if (dataType == typeof(bool))
            {
                return typeof(CheckBoxEditorSettings);
            }
            else if (dataType == typeof(DateTime))
            {
                return typeof(TextBoxEditorSettings);
            }
            else
            {
                return typeof(TextBoxEditorSettings);
            }
        }

        /// <summary>
        /// Allows registration of default editor for certain type.
        /// </summary>
        /// <param name="dataType">Type to be registered.</param>
        /// <param name="editorSettingsType">Type of editor settings to be used by default for certain data type.</param>
        public void RegisterDefaultEditor(Type dataType, Type editorSettingsType)
        {
            if (!typeof(IEditorSettings).IsAssignableFrom(editorSettingsType))
            {
                throw new NotAllowedEditorSettingsException(SR.GetString("NotAllowedEditorSettings"));
            }

            this.DefaultEditorSettings[dataType] = new Pair<Type, bool>(editorSettingsType, true);
        }

        /// <summary>
        /// Restores all default editors to their initial values.
        /// </summary>
        public void RestoreDefaultEditors()
        {
            foreach (KeyValuePair<Type, Pair<Type, bool>> setting in this.DefaultEditorSettings)
            {
                if (setting.Value.Second)
                {
                    setting.Value.First = GetEditorType(setting.Key);
                }
            }
        }

        /// <summary>
        /// Creates editor settings for a given data type.
        /// </summary>
        /// <param name="dataType">Data type that specified the needs of editor settings.</param>
        /// <returns>Appropriate editor settings when the editor settings served is unknown, the method returns null.</returns>
        public IEditorSettings CreateEditorSettings(Type dataType)
        {
            Type settingsType = null;

            if (this.DefaultEditorSettings.ContainsKey(dataType))
            {
                settingsType = this.DefaultEditorSettings[dataType].First;
            }
            else
            {
                settingsType = typeof(TextBoxEditorSettings);
            }

            IEditorSettings editorSettings = Activator.CreateInstance(settingsType) as IEditorSettings;
            editorSettings.DataType = dataType;

            return editorSettings;
        }
    }
}
