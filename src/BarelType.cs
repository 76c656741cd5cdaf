/*
 * Seven kinds a BarelType can name, among them Glue, Laser, Slow and TripleBall.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Arkanoid
{
    enum BarelType
    {
        BonusLevel,
        Extendent,
        Glue,
        Laser,
        Live,
        Slow,
        TripleBall
    }
}
