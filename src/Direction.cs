/*
 * Four sides; Ball uses them for neighbour lookups and for choosing bounce axes.
 */
namespace Arkanoid
{
    public enum Direction
    {
        Left,
        Right,
        Up,
        Down
    }
}
