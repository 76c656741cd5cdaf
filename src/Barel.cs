/*
 * Falling power-up capsule: it drops at 100 px per second, loops a seven-frame animation, and
 * marks itself Gone with a sound when it leaves the bottom of the playfield. The paddle handles
 * catching it and applying barelType.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Arkanoid
{
    class Barel : BasicItem
    {
        public BarelType barelType;
        Velocity velocity = new Velocity();
        Microsoft.Xna.Framework.Audio.SoundBank soundBank;

        public Barel(float _x, float _y, Texture2D frames, BarelType bType, Offset _of, Microsoft.Xna.Framework.Audio.SoundBank _sb):base(_x, _y, frames, 52, 25, _of)
        {
            velocity.X = 50;
            velocity.Y = 100;
            barelType = bType;
            soundBank = _sb;
        }

        public void Upadate(double elapsedTime)
        {
            Y += velocity.Y * (float)elapsedTime;

            if (Y + height > (695 + offset.Y))
            {
                Gone = true;
                soundBank.PlayCue("SND28 (2)");
            }

            // Frames 0 to 6 advance every 0.04 s and then wrap to 0.
            if (LastTime > 0.04)
            {
                if (ActualFrame < 6)
                    ActualFrame++;
                else
                    ActualFrame = 0;
                LastTime = 0;
            }
            LastTime += elapsedTime;
        }

        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // Each frame occupies a 25 px row, but only its top 23 px are drawn.
            spriteBatch.Draw(frames, new Vector2(x, y), new Rectangle(0, height*ActualFrame, width, height-2), Color.White);
        }


    }
}
