namespace Telerik.Windows.Controls.Core.Data
{
    #region Namespaces.

    #endregion

    /// <summary>
    /// Represents a collection for pairs of <see cref="IFieldDescriptor" />- <see cref="string" /> instances.
    /// </summary>
    public class FieldDescriptorNamePairCollection : RadCollection<FieldDescriptorNamePair>
    { }
}
