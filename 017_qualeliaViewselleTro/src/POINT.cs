/*
 * Integer x/y point; a System.Drawing.Point converts to it implicitly, copying X and Y.
 */
namespace qualelia.View.selleTro
{
    public struct POINT
    {
        public int x;
        public int y;
        public POINT(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator POINT(System.Drawing.Point p)
        {
            return new POINT(p.X, p.Y);
        }
    }
}
