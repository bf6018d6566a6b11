/*
 * Holds the first and last used control point numbers as two settable integers. Both start at -1
 * and change only when a caller assigns them; nothing here checks their range or that first comes
 * before last.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Telerik.Windows.Controls.UI.Carousel
{
    internal class CarouselPathItemArrangement
    {
        #region public int FirstUsedControlPoint

        private int firstUsedControlPoint;

        public int FirstUsedControlPoint
        {
            get { return firstUsedControlPoint; }
            set { firstUsedControlPoint = value; }
        }

        #endregion

        #region public int LastUsedControlPoint

        private int lastUsedControlPoint;

        public int LastUsedControlPoint
        {
            get { return lastUsedControlPoint; }
            set { lastUsedControlPoint = value; }
        }

        #endregion

        #region ctor

        public CarouselPathItemArrangement()
        {
            // Both fields start at -1 rather than the int default of 0, so an unassigned value
            // stays apart from any non-negative position.
            this.firstUsedControlPoint = -1;
            this.lastUsedControlPoint = -1;
        } 

        #endregion
    }

}
