/*
 * Mutable value pair of height and width, whose constructor takes height before width.
 */
namespace Arkanoid
{
    public struct Resolution
    {
        public int Height;
        public int Width;

        public Resolution(int h, int w)
        {
            this.Height = h;
            this.Width = w;
        }
    }
}
