/*
 * Fills a carousel item's template with one CarouselDataFieldPresenter per field of the DataRecord
 * in its DataContext. Each presenter uses the field's header text as its header and the value's
 * ToString() as its content. Cells are built every time the template is applied, and a template
 * without a Panel named PART_DataFieldsHost shows no fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
	/// Represents the content of a Carousel item
	/// </summary>
	[TemplatePart(Name = PART_DATA_CELLS_HOST_TEMPLATE_NAME, Type = typeof(Panel))]
    public class CarouselDataRecordPresenter : Control
    {
        private const string PART_DATA_CELLS_HOST_TEMPLATE_NAME = "PART_DataFieldsHost";
        private Panel dataCellsHost;

		static CarouselDataRecordPresenter()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CarouselDataRecordPresenter), new FrameworkPropertyMetadata(typeof(CarouselDataRecordPresenter)));
		}

		/// <summary>
		/// Called when the Template's tree is generated.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
            
            this.dataCellsHost = this.Template.FindName(PART_DATA_CELLS_HOST_TEMPLATE_NAME, this) as Panel;
            this.PresentData();

        }

        private void PresentData()
        {
            if (this.dataCellsHost == null)
                return;

            // A DataContext that is null or is not a DataRecord throws InvalidOperationException,
            // so the record must be set before the template is applied.
            DataRecord record = this.DataContext as DataRecord;
            if (record == null)
                throw new InvalidOperationException("Null DataContext");

            this.CreateDataCells(record);
        }

        private void CreateDataCells(DataRecord record)
        {
            foreach (Field field in record.Fields)
            {
                CarouselDataFieldPresenter cell = new CarouselDataFieldPresenter();
                cell.Header = field.FieldDescriptor.HeaderText;
                // A null value leaves Content unset; any other value is shown as its ToString()
                // text, with no DataFormatString applied.
                if (field.Value != null)
                    cell.Content = field.Value.ToString();

                // Cells are appended to the host's existing children; nothing here clears them
                // first.
                this.dataCellsHost.Children.Add(cell);
            }
        }
    }
}
