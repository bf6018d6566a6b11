/*
 * Measures a drawn Path and divides it into evenly spaced control points that carousel items snap
 * to. The constructor flattens the geometry, sums its length and places itemsOnPath + 2 points at
 * fractions from 0 to 1, with the two end points left out of the visible count. Lookups
 * binary-search the sorted point array with ControlPointComparer. GetControlPoint and
 * IsControlPoint need an exact match, while the left and right searches return the next point on
 * either side, which PathAnimation uses to step items.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Telerik.Windows.Controls.UI.Carousel
{
    internal class CarouselPath
    {
        internal const double FirstPathFraction = 0;
        internal const double LastPathFraction = 1;

        private int itemsOnPath;
        private Path path;
        private double pathLength;
        private double itemDistance;

        private PathGeometry flatPathGeometry;
        private ControlPoint[] controlPoints;

        public Path Path
        {
            get { return this.path; }
        }
        public int ItemsOnPath
        {
            get { return this.itemsOnPath; }
        }
        public PathGeometry FlatPathGeometry
        {
            get { return this.flatPathGeometry; }
        }
        internal ControlPoint[] ControlPoints
        {
            get { return this.controlPoints; }
        }

        public CarouselPath(Path path, int itemsOnPath)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            // Zero is accepted and yields only the two end points.
            if (itemsOnPath < 0)
                throw new ArgumentException("Number must be positive", "itemsOnPath");

            this.itemsOnPath = itemsOnPath;
            this.path = path;
            this.flatPathGeometry = path.Data.GetFlattenedPathGeometry();
            this.pathLength = CarouselPath.CalculateLength(this.flatPathGeometry);
            // itemsOnPath + 1 gaps separate itemsOnPath + 2 points. With 3 items on a path 200
            // long, the gap is 50 and the points sit at 0, 0.25, 0.5, 0.75 and 1.
            this.itemDistance = this.pathLength / (itemsOnPath + 1);    
            this.controlPoints = CreateControlPoints(itemsOnPath + 2);
        }

        private ControlPoint[] CreateControlPoints(int numberOfPoints)
        {
            ControlPoint[] controlPoints = new ControlPoint[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
            {
                // Fractions are rounded to three places, so with 2 items they are 0, 0.333, 0.667
                // and 1, and exact lookups must use the rounded values. Points are created in
                // ascending order, which the binary searches rely on.
                double pathFraction = Math.Round((this.itemDistance * i) / this.pathLength, 3);
                controlPoints.SetValue(new ControlPoint(pathFraction), i);

            }

            return controlPoints;
        }
        internal static double CalculateLength(PathGeometry geometry)
        {
            if (geometry == null)
                throw new ArgumentNullException("geometry");

            double length = 0;
            foreach (PathFigure figure in geometry.Figures)
                length += CalculateLength(figure);

            return length;
        }
        internal static double CalculateLength(PathFigure figure)
        {
            double length = 0;
            Point previous = figure.StartPoint;
            foreach (PathSegment segment in figure.Segments)
            {
                // Only line segments are measured, each from where the one before ended; any other
                // segment type throws.
                if (segment is PolyLineSegment)
                    length += CalculateLength(segment as PolyLineSegment, ref previous);
                else if (segment is LineSegment)
                    length += CalculateLength(segment as LineSegment, ref previous);
                else
                    throw new InvalidOperationException("Segment is not supported");
            }

            return length;
        }
        internal static double CalculateLength(LineSegment segment, ref Point startPoint)
        {
            Vector vector = Point.Subtract(segment.Point, startPoint);
            startPoint = segment.Point;
            return vector.Length;
        }
        internal static double CalculateLength(PolyLineSegment segment, ref Point startPoint)
        {
            Point previous = startPoint;
            double length = 0;
            foreach (Point current in segment.Points)
            {
                Vector previousVector = new Vector(previous.X, previous.Y);
                Vector currentVector = new Vector(current.X, current.Y);

                Vector difference = Vector.Subtract(currentVector, previousVector);

                length += difference.Length;
                previous = current;
            }

            startPoint = previous;
            return length;
        }
        public ControlPoint FindLeftNearestControlPoint(double pathFraction)
        {
            int index = CarouselPath.FindLeftNearestControlPoint(this.controlPoints, pathFraction);
            if (index != -1)
                return this.controlPoints[index];
            else
                return null;
        }
        public ControlPoint FindRightNearestControlPoint(double pathFraction)
        {
            int index = CarouselPath.FindRightNearestControlPoint(this.controlPoints, pathFraction);
            if (index != -1)
                return this.controlPoints[index];
            else
                return null;
        }
        public static int FindLeftNearestControlPoint(ControlPoint[] controlPoints, double pathFraction)
        {
            int result = -1;

            // On a miss, BinarySearch returns the complement of the first larger point's index,
            // and Math.Abs(index) - 1 recovers that index. With points 0, 0.25, 0.5, 0.75 and 1,
            // fraction 0.6 gives -4, so next is 3 and the left point is 2 (0.5). An exact 0.5
            // gives index 2 and left 1. At or before 0 there is no left point, and -1 results.
            int index = FindNearestControlPointIndex(pathFraction, controlPoints);
            if (index < 0)
            {
                int next = Math.Abs(index) - 1;
                if (next - 1 >= 0)
                    result = next - 1;
            }
            else
            {
                if (index - 1 >= 0)
                    result = index - 1;
            }

            return result;
        }
        public static int FindRightNearestControlPoint(ControlPoint[] controlPoints, double pathFraction)
        {
            int result = -1;

            int index = FindNearestControlPointIndex(pathFraction, controlPoints);
            if (index < 0)
            {
                int next = Math.Abs(index) - 1;
                // Fraction 0.6 gives next 3, the 0.75 point, and an exact 0.5 also gives 3. At 1
                // or beyond, the candidate equals Length and -1 results.
                if (next < controlPoints.Length)
                    result = next;
            }
            else
            {
                if (index + 1 < controlPoints.Length)
                    result = index + 1;
            }

            return result;
        }
        private static int FindNearestControlPointIndex(double pathFraction, ControlPoint[] controlPoints)
        {
            ControlPoint key = new ControlPoint(pathFraction);
            ControlPointComparer comparer = new ControlPointComparer();
            return Array.BinarySearch(controlPoints, key, comparer);
        }
        public int GetControlPointIndex(double pathFraction)
        {
            ControlPoint key = new ControlPoint(pathFraction);
            ControlPointComparer comparer = new ControlPointComparer();
            int index = Array.BinarySearch(this.controlPoints, key, comparer);

            // Only an exact match counts; the complement returned for a miss becomes -1.
            if (index < 0)
                return -1;
            else
                return index;
        }
        public ControlPoint GetControlPoint(double pathFraction)
        {
            ControlPoint result = null;

            int index = this.GetControlPointIndex(pathFraction);
            if (index != -1)
                result = this.controlPoints[index];

            return result;
        }
        public bool IsControlPoint(double pathFraction)
        {
            int index = this.GetControlPointIndex(pathFraction);
            if (index >= 0)
                return true;

            return false;
        }
        public int GetVisibleControlPointCount()
        {
            // The end points at fractions 0 and 1 are left out, so this equals itemsOnPath.
            return this.controlPoints.Length - 2;
        }
    }
}
