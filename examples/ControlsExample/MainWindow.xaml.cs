/*
 * Fills a demo window's controls with in-memory sample data. One list of orders feeds a grid
 * grouped by region, a carousel and a product list, while a separate DataSet of two related tables
 * feeds a second grid. The constructor calls InitializeComponent first because every control it
 * assigns to is created from the XAML in that call.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls.Core.Data;
using Telerik.Windows.Controls.Core.Data.Grouping.Aggregates;
using Telerik.Windows.Controls.UI;

namespace ControlsExample
{
    public class Order
    {
        public string Product { get; set; }
        public string Region { get; set; }
        public decimal Price { get; set; }
    }

    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();

            // The one list instance is handed to the grid, the carousel and the product
            // projection, so all three show these four orders.
            var orders = new List<Order>
            {
                new Order { Product = "Apples", Region = "North", Price = 3.5m },
                new Order { Product = "Pears", Region = "North", Price = 4.25m },
                new Order { Product = "Plums", Region = "South", Price = 2.75m },
                new Order { Product = "Cherries", Region = "South", Price = 6m },
            };

            this.OrdersGrid.ItemsSource = orders;
            var byRegion = new RadGroupDescription("Region");
            // Each region group gets the mean of Price under the name AveragePrice; for this data
            // North would be (3.5 + 4.25) / 2 = 3.875 and South (2.75 + 6) / 2 = 4.375.
            byRegion.AggregateFunctions.Add(new AverageFunction("AveragePrice", "Price", "Average price"));
            this.OrdersGrid.GroupDescriptions.Add(byRegion);
            this.Themes.ItemsSource = ThemeManager.AllThemes;

            this.CustomersGrid.ItemsSource = CreateCustomers();
            this.OrdersCarousel.ItemsSource = orders;
            // Select is lazy, so product names are read from the orders each time the control
            // enumerates the sequence.
            this.Products.ItemsSource = orders.Select(order => order.Product);
        }

        private static DataSet CreateCustomers()
        {
            var data = new DataSet();
            DataTable customers = data.Tables.Add("Customers");
            customers.Columns.Add("CustomerID", typeof(int));
            customers.Columns.Add("Name", typeof(string));
            customers.Rows.Add(1, "Contoso");
            customers.Rows.Add(2, "Fabrikam");

            DataTable orders = data.Tables.Add("Orders");
            orders.Columns.Add("CustomerID", typeof(int));
            orders.Columns.Add("Product", typeof(string));
            orders.Rows.Add(1, "Apples");
            orders.Rows.Add(1, "Pears");
            orders.Rows.Add(2, "Plums");

            // The relation links each order row to the customer row with the same CustomerID,
            // giving customer 1 two orders and customer 2 one; adding it also puts a unique
            // constraint on Customers.CustomerID, so a duplicate ID added later throws.
            data.Relations.Add("CustomerOrders", customers.Columns["CustomerID"], orders.Columns["CustomerID"]);
            return data;
        }
    }
}
