/*
 * A row container whose total height is its own height plus a 25% margin; unlike the base item its
 * children add nothing, e.g. 40 gives 50.
 */
namespace Planetbase
{
    public class GuiRowItem : GuiWindowItem
    {
        private int mColumns;

        public GuiRowItem(int columns)
        {
            mColumns = columns;
        }

        public override float calculateTotalHeight()
        {
            return mHeight + mHeight * 0.25f;  // bottom margin
        }

        public int getColumns()
        {
            return mColumns;
        }
    }
}
