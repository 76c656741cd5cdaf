/*
 * Mutable reference type with integer X and Y, both zero until set.
 */
namespace Arkanoid
{
    class Velocity
    {
        public int X;
        public int Y;

        public Velocity()
	{
	}
    }
}
