using System.Linq;
using System.Reflection;
using System.Resources;
using Telerik.Windows.Controls.UI;
using Xunit;

namespace Controls.Tests
{
    public class ResourceTests
    {
        // Under Mono a ResourceManager over the UI assembly reads its WPF ThemeInfo attribute and
        // fails, so SR.GetString is out of reach; the resource it loads is read directly.
        [Fact]
        public void EveryUIKeyHasItsString()
        {
            var stream = typeof(SR).Assembly.GetManifestResourceStream("Telerik.Windows.Controls.UI.Strings.resources");
            using (var strings = new ResourceSet(stream))
            {
                var keys = typeof(SR).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => f.IsLiteral && f.Name != "defaultNamespace");
                foreach (var key in keys)
                    Assert.False(string.IsNullOrEmpty(strings.GetString((string)key.GetValue(null))), key.Name);
            }
        }
    }
}
