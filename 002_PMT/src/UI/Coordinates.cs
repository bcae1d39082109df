/*
 * Plain data holders for path geometry: Coordinates stores a position, with X and Y backed by
 * public fields plus four further axis values, and Vector pairs two numbers set at construction.
 */
namespace NORDATIX
{
    public class Coordinates
    {
        public double x;
        public double y;

        public Coordinates() { }
        public Coordinates(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        //Position Coordinates
        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }
        /// <summary>
        /// Neither constructor sets Z or the rotations, so they start at 0.
        /// </summary>
        public double Z { get; set; }
        public double RX { get; set; }
        public double RY { get; set; }
        public double RZ { get; set; }

    }

    public class Vector
    {
        public Vector(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

}
