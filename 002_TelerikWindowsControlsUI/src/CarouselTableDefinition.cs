/*
 * Describes the data shape of a RadCarousel's items: it reports no field descriptors of its own,
 * hands out plain FieldDescriptor objects on request, and passes the carousel it was built for
 * down to every child definition it creates.
 */
using Telerik.Windows.Controls.Core.Data;
using System.Collections.Generic;
namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Describes the RadCarousel items.
    /// </summary>
    public class CarouselTableDefinition : TableDefinition
    {
        /// <summary>
        /// Carousel this definition was built for; it stays null when the public constructor is
        /// used.
        /// </summary>
        private RadCarousel radCarousel;
        /// <summary>
        /// Initializes a new instance of the CarouselTableDefinition class.
        /// </summary>
        public CarouselTableDefinition() { }
        internal CarouselTableDefinition(RadCarousel carousel)
        {
            this.RadCarousel = carousel;
        }
        private RadCarousel RadCarousel
        {
            get { return this.radCarousel; }
            set
            {
                // Assigning the same instance again leaves the field untouched.
                if (this.radCarousel == value)
                {
                    return;
                }
                this.radCarousel = value;
            }
        }
        /// <summary>
        /// Gets a list of all field descriptors for the described IDataItemSource.
        /// </summary>
        /// <returns>A list of field descriptors. </returns>
        public override IList<IFieldDescriptor> CreateFieldDescriptors()
        {
            // A fresh empty list on every call, so callers get no fields from here.
            return new List<IFieldDescriptor>();
        }
        /// <summary>
        /// Creates a new IDataFieldDescriptor object as a child of the described IDataItemSource.
        /// </summary>
        /// <returns>A new IDataFieldDescriptor object.</returns>
        public override IDataFieldDescriptor CreateDataFieldDescriptor()
        {
            return new FieldDescriptor();
        }
        /// <summary>
        /// This method is called to create a definition for a child data item type. 
        /// </summary>
        /// <returns>Creates a new CarouselTableDefinition</returns>
        protected override TableDefinition CreateChildTableDefinition()
        {
            // The child carries this definition's carousel, so a whole chain of definitions refers
            // to one control.
            return new CarouselTableDefinition(this.RadCarousel);
        }
    }
}
