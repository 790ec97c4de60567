/*
 * One reading shown on a screen: X and Y locate the item's centre as fractions of the screen.
 */
namespace StackedGraphics
{
    public class DrawStackedItemInfo
    {
        public float X;
        public float Y;
        public DataRecordType dataRecordType;
    }
}
