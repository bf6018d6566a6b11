/*
 * Description attribute whose text is a resource key, turned into display text through
 * SR.GetString the first time Description is read.
 */
using System;
using System.ComponentModel;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Used to replace the description attribute with a localized string.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class SRDescriptionAttribute : DescriptionAttribute
    {
        public SRDescriptionAttribute(string description) : base(description)
        {
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                // The flag is set before the lookup, and the lookup result overwrites
                // DescriptionValue, so every later read returns the stored text without looking it
                // up again.
                if (!this.replaced)
                {
                    this.replaced = true;
                    DescriptionValue = SR.GetString(base.Description);
                }
                return base.Description;
            }
        }

        private bool replaced;
    }
}
