/*
 * Holds the keys for localized strings and objects and routes every lookup to SRLoader<SR> under
 * the fixed namespace in defaultNamespace. The constants are grouped by control: designer
 * categories, then calendar, numeric up-down, grid and combo box keys. Callers pass one of these
 * constants to GetString or GetObject, optionally with format arguments. The text returned comes
 * from the resources, not from the constant itself.
 */
using System.Resources;

namespace Telerik.Windows.Controls.UI
{
    internal class SR
    {
        // General
        internal const string ObservableCollectionReentrancyNotAllowed = "ObservableCollectionReentrancyNotAllowed";

        /// <summary>
        /// Designer category keys. Each value equals its constant's name, and it is the value, not
        /// the constant's name, that is looked up.
        /// </summary>
        internal const string AppearanceCategory = "AppearanceCategory";
        internal const string BehaviorCategory = "BehaviorCategory";
        internal const string BrushesCategory = "BrushesCategory";
        internal const string CommonCategory = "CommonCategory";
        internal const string ContentCategory = "ContentCategory";
        internal const string LayoutCategory = "LayoutCategory";
        internal const string MiscCategory = "MiscCategory";
        internal const string TextCategory = "TextCategory";
        internal const string TransformCategory = "TransformCategory";

        // Datagrouping
        internal const string RepeatedGroupDescriptionNotAllowed = "RepeatedGroupDescriptionNotAllowed";

        // CalendarControl
        internal const string CalendarDayMonthNamesFormatInvalidValue = "CalendarDayMonthNamesFormatInvalidValue";
        /// <summary>
        /// Calendar keys for descriptions and invalid-value messages; most values repeat their
        /// constant's name.
        /// </summary>
        internal const string CalendarAreDatesInPastSelectableDescription = "CalendarAreDatesInPastSelectableDescription";
        internal const string CalendarGetDayNamesInvalidDaynamesFormat = "CalendarGetDayNamesInvalidDaynamesFormat";
        internal const string CalendarMonthViewHeaderText = "CalendarMonthViewHeaderText";
        internal const string CalendarOnAreDatesInPastSelectableChangedInvalidValue = "CalendarOnAreDatesInPastSelectableChangedInvalidValue";
        internal const string CalendarOnDisplayDateChangedInvalidValue = "CalendarOnDisplayDateChangedInvalidValue";
        internal const string CalendarOnDisplayDateEndChangedInvalidValue = "CalendarOnDisplayDateEndChangedInvalidValue";
        internal const string CalendarOnDisplayDateStartChangedInvalidValue = "CalendarOnDisplayDateStartChangedInvalidValue";
        internal const string CalendarOnFirstDayOfWeekChangedInvalidValue = "CalendarOnFirstDayOfWeekChangedInvalidValue";
        internal const string CalendarOnMonthViewHeaderTextChangedInvalidValue = "CalendarOnMonthViewHeaderTextChangedInvalidValue";
        internal const string CalendarOnSelectableDateEndChangedInvalidValue = "CalendarOnSelectableDateEndChangedInvalidValue";
        internal const string CalendarOnSelectableDateStartChangedInvalidValue = "CalendarOnSelectableDateStartChangedInvalidValue";
        internal const string CalendarOnSelectedDateChangedInvalidValue = "CalendarOnSelectedDateChangedInvalidValue";
        internal const string CalendarOnSelectedDatesChangedReadOnly = "CalendarOnSelectedDatesChangedReadOnly";
        internal const string CalendarDayNamesFormatDescription = "CalendarDayNamesFormatDescription";
        internal const string CalendarDayStyleDescription = "CalendarDayStyleDescription";
        internal const string CalendarDisplayDateDescription = "CalendarDisplayDateDescription";
        /// <summary>
        /// This key, unlike its neighbours, has no Description suffix in either its name or its
        /// value.
        /// </summary>
        internal const string CalendarDisplayDateStart = "CalendarDisplayDateStart";
        internal const string CalendarDisplayDateEndDescription = "CalendarDisplayDateEndDescription";
        internal const string CalendarDisplayModeDescription = "CalendarDisplayModeDescription";
        internal const string CalendarFirstDayOfWeekDescription = "CalendarFirstDayOfWeekDescription";
        internal const string CalendarHeaderVisibilityDescription = "CalendarHeaderVisibilityDescription";
        internal const string CalendarIsReadOnlyDescription = "CalendarIsReadOnlyDescription";
        internal const string CalendarIsTodayHighlightedDescription = "CalendarIsTodayHighlightedDescription";
        internal const string CalendarIsEnabledDescription = "CalendarIsEnabledDescription";
        internal const string CalendarSelectedDateDescription = "CalendarSelectedDateDescription";
        internal const string CalendarMonthStyleDescriptions = "CalendarMonthStyleDescriptions";
        internal const string CalendarMonthViewHeaderTextDescription = "CalendarMonthViewHeaderTextDescription";
        internal const string CalendarSelectionModeDescription = "CalendarSelectionModeDescription";
        internal const string CalendarSelectedDatesDescription = "CalendarSelectedDatesDescription";
        /// <summary>
        /// These two constants end in Description but their key strings do not, so the lookup uses
        /// "CalendarSelectableDateStart" and "CalendarSelectableDateEnd".
        /// </summary>
        internal const string CalendarSelectableDateStartDescription = "CalendarSelectableDateStart";
        internal const string CalendarSelectableDateEndDescription = "CalendarSelectableDateEnd";
        internal const string CalendarCultureDescription = "CalendarCultureDescription";

        // RadNumericUpDown
        internal const string NumericUpDownContentTextDescription = "NumericUpDownContentTextDescription";
        /// <summary>
        /// Numeric up-down keys: property descriptions here, then further descriptions, then
        /// message keys.
        /// </summary>
        internal const string NumericUpDownNumericUnitDescription = "NumericUpDownNumericUnitDescription";
        internal const string NumericUpDownValueDescription = "NumericUpDownValueDescription";

        internal const string NumericUpDownDelayDescription = "NumericUpDownDelayDescription";
        internal const string NumericUpDownRepeatIntervalDescription = "NumericUpDownRepeatIntervalDescription";
        internal const string NumericUpDownValueFormatDescription = "NumericUpDownValueFormatDescription";

        internal const string NumericUpDownInvalidTemplateObjectsException = "NumericUpDownInvalidTemplateObjectsException";
        internal const string NumericUpDownInvalidValueFormatException = "NumericUpDownInvalidValueFormatException";
        internal const string NumericUpDownValueChangedEventDescription = "NumericUpDownValueChangedEventDescription";
        internal const string NumericUpDownDelayNonNegativeException = "NumericUpDownDelayNonNegativeException";
        internal const string NumericUpDownRepeatIntervalNonNegativeException = "NumericUpDownRepeatIntervalNonNegativeException";

        internal const string NumericUpDownNumberFormatInfoInvalidException = "NumericUpDownNumberFormatInfoInvalidException";
        internal const string NumericUpDownNumberFormatInfoDescription = "NumericUpDownNumberFormatInfoDescription";

        internal const string NumericUpDownIsEditableDescription = "NumericUpDownIsEditableDescription";
        internal const string NumericUpDownAutoReverseDescription = "NumericUpDownAutoReverseDescription";        
        /// <summary>
        /// The last key in this group ends in Property rather than Description, in both its name
        /// and its value.
        /// </summary>
        internal const string NumericUpDownChangeAccelerationProperty = "NumericUpDownChangeAccelerationProperty";

        //DataGrid
        internal const string NotAllowedEditorSettings = "NotAllowedEditorSettings";

        //RadComboBox
        internal const string CannotUseItemsSource = "CannotUseItemsSource";
        /// <summary>
        /// Combo box keys, used with the constant above.
        /// </summary>
        internal const string ItemsSourceInUse = "ItemsSourceInUse";

        /// <summary>
        /// Every lookup passes this namespace together with the key, so all keys in this class are
        /// resolved under one namespace.
        /// </summary>
        private const string defaultNamespace = "Telerik.Windows.Controls.UI";

        /// <summary>
        /// Returns the resource object for a key, unlike GetString, which returns text.
        /// </summary>
        public static object GetObject(string name)
        {
            return Telerik.Windows.Controls.Core.SRLoader<SR>.GetObject(defaultNamespace, name);
        }

        /// <summary>
        /// Returns the localized text for a key as it is stored, with no formatting applied.
        /// </summary>
        public static string GetString(string name)
        {
            return Telerik.Windows.Controls.Core.SRLoader<SR>.GetString(defaultNamespace, name);
        }

        /// <summary>
        /// Format arguments are passed through to the loader along with the key. A call with no
        /// arguments binds to the overload above, because C# prefers the non-params form.
        /// </summary>
        public static string GetString(string name, params object[] args)
        {
            return Telerik.Windows.Controls.Core.SRLoader<SR>.GetString(defaultNamespace, name, args);
        }

        /// <summary>
        /// Each read asks the loader for the ResourceManager again; nothing is cached in this
        /// class.
        /// </summary>
        public static ResourceManager Resources
        {
            get
            {
                return Telerik.Windows.Controls.Core.SRLoader<SR>.GetResources(defaultNamespace);
            }
        }
    }
}
