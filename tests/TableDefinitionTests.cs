/*
 * Checks how a table definition derives its item type and property descriptors from different data
 * sources: object lists, object-typed collections, strings, DataTable, DataView, XML node lists
 * and a DataSet. The nested Definition turns automatic field descriptors off and creates none, so
 * the tests look only at ItemType and Properties as read from DataSource. The second test also
 * shows that a schema attached by validation sets the type and value an XML child property
 * reports.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using Telerik.Windows.Controls.Core.Data;
using Xunit;

namespace Controls.Tests
{
    public class TableDefinitionTests
    {
        private class Definition : TableDefinition
        {
            public Definition(object dataSource)
            {
                // Automatic field descriptors are off and CreateFieldDescriptors returns an empty
                // list, so only the source's item type and properties are examined.
                this.AutoGenerateFieldDescriptors = false;
                this.DataSource = dataSource;
            }

            public override IList<IFieldDescriptor> CreateFieldDescriptors()
            {
                return new List<IFieldDescriptor>();
            }

            public override IDataFieldDescriptor CreateDataFieldDescriptor()
            {
                return null;
            }

            protected override TableDefinition CreateChildTableDefinition()
            {
                return new Definition(null);
            }
        }

        public class Person
        {
            public string Name { get; set; }
            public int Age { get; set; }
        }

        /// <summary>
        /// Names come back in the definition's order, so the asserts check that order too, such as
        /// Name before Age as declared in Person.
        /// </summary>
        private static string[] Names(TableDefinition definition)
        {
            return definition.Properties.Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();
        }

        [Fact]
        public void BoundSourceGivesItemTypeAndProperties()
        {
            var objects = new Definition(new List<Person> { new Person { Name = "Ann", Age = 3 } });
            Assert.Equal(typeof(Person), objects.ItemType);
            Assert.Equal(new[] { "Name", "Age" }, Names(objects));

            // The collection's element type is object, yet the item type comes out as Person, so
            // the type is read from the items themselves.
            var items = new Definition(new ObservableCollection<object> { new Person { Name = "Ann", Age = 3 } });
            Assert.Equal(typeof(Person), items.ItemType);
            Assert.Equal(new[] { "Name", "Age" }, Names(items));

            // Strings give one descriptor with the fixed name asserted below and none of the
            // string's own properties such as Length.
            var strings = new Definition(new List<string> { "Ann" });
            Assert.Equal(typeof(string), strings.ItemType);
            Assert.Equal(new[] { "This is a fake property. The values are supposed to be retrieved from the underlying PropertyDescriptor." }, Names(strings));

            var table = new DataTable("People");
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("City", typeof(string));
            table.Rows.Add(1, "Oslo");
            // A DataTable gives DataRow items with one property per column, in column order; its
            // DefaultView gives DataRowView items with the same columns.
            var rows = new Definition(table);
            Assert.Equal(typeof(DataRow), rows.ItemType);
            Assert.Equal(new[] { "Id", "City" }, Names(rows));

            var view = new Definition(table.DefaultView);
            Assert.Equal(typeof(DataRowView), view.ItemType);
            Assert.Equal(new[] { "Id", "City" }, Names(view));
            // A new DataView has no table, and it gives no properties.
            Assert.Empty(new Definition(new DataView()).Properties);

            var document = new XmlDocument();
            document.LoadXml("<people><person><name>Ann</name><age>3</age></person></people>");
            // Element children give XmlNode items whose properties are the person's child element
            // names, each an XmlNodePropertyDescriptor.
            var nodes = new Definition(document.DocumentElement.ChildNodes);
            Assert.Equal(typeof(XmlNode), nodes.ItemType);
            Assert.Equal(new[] { "name", "age" }, Names(nodes));
            Assert.IsType<XmlNodePropertyDescriptor>(nodes.Properties[0]);

            var set = new Definition(new DataSet());
            // A DataSet gives no item type and no properties.
            Assert.Null(set.ItemType);
            Assert.Empty(set.Properties);
        }

        [Fact]
        public void TypedXmlChildReadsItsValueOrNullWhenMissing()
        {
            var document = new XmlDocument();
            // The schema types age as xs:int and makes it optional; Validate(null), which throws
            // on any validation error, attaches that type information to the loaded nodes.
            document.Schemas.Add(null, XmlReader.Create(new StringReader(
                "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='people'><xs:complexType><xs:sequence>" +
                "<xs:element name='person' maxOccurs='unbounded'><xs:complexType><xs:sequence>" +
                "<xs:element name='name' type='xs:string'/><xs:element name='age' type='xs:int' minOccurs='0'/>" +
                "</xs:sequence></xs:complexType></xs:element></xs:sequence></xs:complexType></xs:element></xs:schema>")));
            document.LoadXml("<people><person><name>Ann</name><age>3</age></person><person><name>Bo</name></person></people>");
            document.Validate(null);
            var nodes = new Definition(document.DocumentElement.ChildNodes);
            PropertyDescriptor age = nodes.Properties["age"];

            // age reports int rather than string, returns the int 3 for the first person and null
            // for the second, which has no age element.
            Assert.Equal(typeof(int), age.PropertyType);
            Assert.Equal(3, age.GetValue(document.DocumentElement.ChildNodes[0]));
            Assert.Null(age.GetValue(document.DocumentElement.ChildNodes[1]));
        }
    }
}
