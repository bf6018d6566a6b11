/*
 * A description attribute whose constructor argument is a resource key. The first read of
 * `Description` replaces the key with the result of `SR.GetString`.
 */
namespace Telerik.Windows.Controls.Core
{
    using System;
    using System.ComponentModel;

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SRDescriptionAttribute : DescriptionAttribute
    {
        private bool replaced;

        public SRDescriptionAttribute(string description)
            : base(description) { }

        public override string Description
        {
            get
            {
                // The flag is set before the lookup, so the lookup runs at most once. If
                // `GetString` throws, later reads return the key unchanged.
                if (!this.replaced)
                {
                    this.replaced = true;
                    this.DescriptionValue = SR.GetString(base.Description);
                }
                return base.Description;
            }
        }
    }
}
