/*
 * A grid container whose height comes from the first child's height and how many rows the children
 * fill at the given column count.
 */
namespace Planetbase
{
    public class GuiGridItem : GuiWindowItem
    {
        private int mColumns;

        public GuiGridItem(int columns)
        {
            mColumns = columns;
        }

        public override float calculateTotalHeight()
        {
            // Integer division gives the row count: 5 children, 2 columns, height h gives (2+1)*h
            // = 3h, plus 0.25h. Needs at least one child.
            float height = mChildren[0].getHeight() * (mChildren.Count / getColumns() + 1);
            height += mChildren[0].getHeight() * 0.25f; // bottom margin
            return height;
        }

        public int getColumns()
        {
            return mColumns;
        }
    }
}
