/*
 * A laser beam fired from the paddle. It is made at screen coordinates, flies up at 600 px per
 * second, and is Gone once it leaves the playfield or meets a brick or a monster.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Arkanoid
{
    class Laser : BasicItem
    {
        Velocity velocity = new Velocity();
        Microsoft.Xna.Framework.Audio.SoundBank soundBank;

        public Laser(float _x, float _y, Texture2D _frames, Offset _of, Microsoft.Xna.Framework.Audio.SoundBank _sb)
        {
            x = _x;
            y = _y;
            frames = _frames;
            width = 20;
            height = 30;
            offset = _of;
            velocity.Y = 600;
            soundBank = _sb;
        }

        /// <summary>
        /// Moves the beam up by speed times elapsed time; at 60 updates a second that is 10 px a
        /// frame. It is marked Gone once its top passes 20 px below the playfield top, which is
        /// offset.Y + 20.
        /// </summary>
        public void Upadate(double elapsedTime)
        {
            Y -= velocity.Y * (float)elapsedTime;

            if (Y < (20 + offset.Y))
                Gone = true;
        }

        /// <summary>
        /// A brick is struck as the ball strikes it; a monster is destroyed for 200 points.
        /// </summary>
        public void CheckCollisions(List<Monster> monsters, List<Brick> bricks, ref long score)
        {
            // The beam's rectangle is built once, with its position rounded to whole pixels. It is
            // then tested against the rounded rectangle of each brick and each monster.
            Rectangle beam = new Rectangle(Convert.ToInt32(X), Convert.ToInt32(Y), width, height);
            foreach (Brick brick in bricks)
            {
                // A beam strikes at most one target. Once Gone it stops checking, so over two
                // bricks it affects only the first in list order, and after striking a brick it
                // skips the monsters.
                if (Gone)
                    return;
                if (!brick.hit && beam.Intersects(new Rectangle(Convert.ToInt32(brick.X), Convert.ToInt32(brick.Y), brick.Width, brick.Height)))
                {
                    // Hard bricks and bricks with hits left play the same cue, but only the latter
                    // flash and count down. A brick with hits 1 therefore breaks on the second
                    // beam, when hits is already 0.
                    if (brick.hardOne)
                        soundBank.PlayCue("SND20 (2)");
                    else if (brick.hits > 0)
                    {
                        brick.HitNotDestroyed = true;
                        brick.hits--;
                        soundBank.PlayCue("SND20 (2)");
                    }
                    else
                    {
                        brick.hit = true;
                        soundBank.PlayCue("SND12");
                    }
                    Gone = true;
                }
            }
            foreach (Monster monster in monsters)
            {
                if (Gone)
                    return;
                if (!monster.hit && beam.Intersects(new Rectangle(Convert.ToInt32(monster.X), Convert.ToInt32(monster.Y), monster.Width, monster.Height)))
                {
                    monster.hit = true;
                    monster.ActualFrame = 0;
                    monster.actualFrame2 = 0;
                    // Score is passed by reference, so the 200 points go straight into the
                    // caller's variable.
                    score += 200;
                    Gone = true;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(frames, new Vector2(x, y), Color.White);
        }
    }
}
