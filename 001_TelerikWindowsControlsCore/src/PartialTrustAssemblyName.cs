/*
 * Splits an assembly full name into its simple name, version, culture and public key token
 * strings, read once in the constructor and exposed read-only.
 */
namespace Telerik.Windows.Controls.Core
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;




    public sealed class PartialTrustAssemblyName
    {
        private string name;
        private string version;
        private string cultureInfo;
        private string publicKeyToken;

        public PartialTrustAssemblyName(string assemblyFullName)
        {
            int commaIndex = assemblyFullName.IndexOf(',');
            // Without a comma, or with one at the very start, Name stays null.
            if (commaIndex > 0)
            {
                this.name = assemblyFullName.Substring(0, commaIndex);
            }

            // Version needs three or four numeric parts; if the pattern fails, each group's Value
            // is an empty string. For Lib, Version=1.2.3, Culture=neutral, PublicKeyToken=ab12 the
            // parts are 1.2.3, neutral and ab12.
            Match match = Regex.Match(assemblyFullName, @"Version=(?<Version>([0-9]+\.){2}[0-9]+(\.[0-9]+)?),\s+Culture=(?<Culture>.+),\s+PublicKeyToken=(?<PublicKeyToken>[0-9A-Za-z]+)");

            this.version = match.Groups["Version"].Value;
            this.cultureInfo = match.Groups["Culture"].Value;
            this.publicKeyToken = match.Groups["PublicKeyToken"].Value;
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public string Version
        {
            get
            {
                return this.version;
            }
        }

        public string CultureInfo
        {
            get
            {
                return this.cultureInfo;
            }
        }

        public string PublicKeyToken
        {
            get
            {
                return this.publicKeyToken;
            }
        }
    }
}
