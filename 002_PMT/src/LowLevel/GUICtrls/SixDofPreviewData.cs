/*
 * Holds one xbot's ID and a preview pose made of three position values and three rotation values,
 * all doubles.
 */
namespace NORDATIX
{
    public struct SixDofPreviewData
    {
        public int XBotID { get; set; }
        public double PreviewX { get; set; }
        public double PreviewY { get; set; }
        public double PreviewZ { get; set; }
        public double PreviewRx { get; set; }
        public double PreviewRy { get; set; }
        public double PreviewRz { get; set; }
    }
}
