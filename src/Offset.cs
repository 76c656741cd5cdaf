/*
 * Holds an X and Y pixel shift that places the playfield on screen.
 */
namespace Arkanoid
{
    public struct Offset
    {
        public int X;
        public int Y;

        public Offset(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }
    }
}
