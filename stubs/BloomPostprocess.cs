/*
 * Stand-in for the bloom post-process library that the game uses (namespace BloomPostprocess).
 * Bloom is a renderer: this component keeps the settings the game hands it and is switched on and
 * off through Visible, but draws nothing.
 */
using Microsoft.Xna.Framework;

namespace BloomPostprocess
{
    public class BloomSettings
    {
        public readonly string Name;
        public readonly float[] Values;

        public BloomSettings(string name, float a, float b, float c, float d, float e, float f)
        {
            Name = name;
            Values = new float[] { a, b, c, d, e, f };
        }
    }

    public class BloomComponent : DrawableGameComponent
    {
        public BloomSettings Settings;

        public BloomComponent(Game game) : base(game) { }
    }
}
