/*
 * Drives a monster that falls through the level, wanders sideways along bricks, sometimes climbs,
 * and explodes once hit. Upadate must run every frame with the current bricks. It picks a
 * direction from the flags right, left and up using brick contact tests, moves by elapsed time,
 * and advances either the walking or the explosion animation. The monster becomes Gone when it
 * drops below the playfield or its explosion ends; hit is set from outside, by the paddle.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Arkanoid
{
    enum PositionOnBu
    {
        Bottom, Up
    }

    class Monster : BasicItem
    {
        Texture2D explosionFrames;
        Texture2D explosionFrames2;
        bool right;
        /// <summary>
        /// Direction flags; right and left both false means no horizontal heading has been chosen
        /// yet.
        /// </summary>
        bool down = true;
        bool up;
        bool left;
        /// <summary>
        /// Horizontal turnaround limits, shifted by the level offset in the constructor.
        /// </summary>
        public Int32 rbound = 580;
        public Int32 lbound = 20;
        Velocity velocity = new Velocity();
        /// <summary>
        /// Horizontal pixels travelled since the last turn, used to decide whether to start
        /// climbing.
        /// </summary>
        float distance;
        public bool hit;
        /// <summary>
        /// Frame index into the second explosion sheet; it counts up once ActualFrame passes 20.
        /// </summary>
        public Int32 actualFrame2;
        Microsoft.Xna.Framework.Audio.SoundBank soundBank;

        public Monster(Int32 _x, Int32 _y,bool direction, Texture2D _monsterFrames, Texture2D _explosionFrames1, Texture2D _explosionFrames2, Offset _of, Microsoft.Xna.Framework.Audio.SoundBank _sb):base(_x,_y, _monsterFrames, 60, 60, _of)
        {
            velocity.X = 65;
            velocity.Y = 80;
            right = direction;
            explosionFrames = _explosionFrames1;
            explosionFrames2 = _explosionFrames2;
            height = 60;
            rbound += offset.X;
            lbound += offset.X;
            soundBank = _sb;
        }

        public void Upadate(double elapsedTime,List<Brick> bricks)
        {
            if (!hit)
            {
                // While not climbing, the monster falls at 80 px/s until it overlaps a brick. On
                // landing it picks a side if it has none: left when Next returns 6 to 9, about 40
                // percent of the time, otherwise right.
                if (!CheckForCollision(bricks) && !up)
                    y += velocity.Y * (float)elapsedTime;
                else if (CheckForCollision(bricks) && !up)
                {
                    down = false;
                    if (right == left)
                    {
                        Random random = new Random();
                        if (random.Next(0, 10) > 5)
                            left = true;
                        else
                            right = true;
                    }
                }
                if (up && !hit)
                {
                    // Climbing stops at the top of the playfield or when a brick is touched.
                    if (y < (10 + offset.Y) || CheckForCollision(bricks))
                    {
                        up = false;
                        if (right == left)
                        {
                            Random random = new Random();
                            if (random.Next(0, 10) > 5)
                                left = true;
                            else
                                right = true;
                        }
                    }
                }
                // A brick pressed against the moving side, or passing a bound, reverses the
                // monster. If it travelled less than 100 px since its previous turn, it is hemmed
                // in; with the same 40 percent chance, it then stops moving sideways and climbs
                // instead.
                if ((!hit && right && !CheckIfRight(bricks)) || x > rbound)
                {
                    right = false;
                    left = true;
                    if (distance < 100 && distance!=0)
                    {
                        Random random = new Random();
                        if (random.Next(0, 10) > 5)
                        {
                            up = true;
                            right = left = false;
                        }
                    }
                    // Cleared on every turn, so the next test measures only the new stretch.
                    distance = 0;
                }
                else if ((!hit && left && !CheckIfLeft(bricks)) || x < lbound)
                {
                    left = false;
                    right = true;
                    if (distance < 100 && distance!=0)
                    {
                        Random random = new Random();
                        if (random.Next(0, 10) > 5)
                        {
                            up = true;
                            right = left = false;
                        }
                    }
                    distance = 0;
                }
            }
            // distance grows by the same positive amount in either direction.
            if (!hit && right)
            {
                X += velocity.X * (float)elapsedTime;
                distance += velocity.X * (float)elapsedTime;
            }

            if (!hit && left)
            { 
                X-=velocity.X * (float)elapsedTime;
                distance += velocity.X * (float)elapsedTime;
            }
            if (!hit && up)
                Y -= velocity.Y * (float)elapsedTime;

            // Below 695 px past the offset, the monster is out of play.
            if (this.Y + height > (695+offset.Y))
            {
                this.Gone = true;
                soundBank.PlayCue("SND28 (2)");
            }
             
            if (!hit)
            {
                // Walking uses 20 frames, 0 to 19, switched every 0.035 s.
                if (LastTime > 0.035)
                {
                    if (ActualFrame < 19)
                        ActualFrame++;
                    else
                    {
                        ActualFrame = 0;
                        actualFrame2 = 0;
                    }
                    LastTime = 0;
                }
            }
            else
                if (LastTime > 0.035)
                {
                    // Once hit, ActualFrame runs on to 41, and actualFrame2 counts alongside it
                    // from frame 20. The two explosion sheets thus play back to back before the
                    // monster is removed.
                    if (ActualFrame < 41)
                    {
                        ActualFrame++;
                        if (actualFrame2 < 20 && ActualFrame >= 20)
                            actualFrame2++;
                    }
                    else
                    {
                        ActualFrame = 0;
                        actualFrame2 = 0;
                        Gone = true;
                    }
                    LastTime = 0;
                }
            // Time is added after the step check, so a step runs on the first call after more than
            // 0.035 s has accumulated.
            LastTime += elapsedTime;
        }

        private bool CheckIfLeft(List<Brick> bricks)
        {
            foreach (Brick brick in bricks)
            {
                // Returns false, meaning blocked, when a brick's right edge lies in the 2 px band
                // starting at the monster's left edge and the two overlap vertically. The 1 px
                // trims let the monster pass bricks it only touches above or below.
                if (brick.X+brick.Width>=x && brick.X + brick.Width<x + 2 && y - 1 < brick.Y + brick.Height && y + height - 1 > brick.Y)
                    return false;
            }
            return true;
        }

       private bool CheckIfRight(List<Brick> bricks)
       {
            foreach (Brick brick in bricks)
            {
                // Mirror test: the monster is blocked when its right edge lies within 2 px at or
                // past a brick's left edge.
                if (this.x + width >= brick.X && this.x + width < brick.X + 2 && this.y - 1 < brick.Y + brick.Height && this.y + height - 1 > brick.Y )
                    return false;
            }
            return true;
       }

       private bool CheckForCollision(List<Brick> bricks)
       {
           foreach (Brick brick in bricks)
           {
               // Positions are rounded to whole pixels and compared as System.Drawing rectangles;
               // any overlapping brick counts as a collision.
               System.Drawing.Rectangle brickBox = new System.Drawing.Rectangle(
                    Convert.ToInt32(Math.Round(brick.X)), Convert.ToInt32(Math.Round(brick.Y)),
                    brick.Width, brick.Height);
               System.Drawing.Rectangle monsterBox = new System.Drawing.Rectangle(
                   Convert.ToInt32(Math.Round(this.X)),Convert.ToInt32( Math.Round(this.Y)), this.Width,
                   this.Height);
               if (brickBox.IntersectsWith(monsterBox))
                   return true;
           }
           return false;
       }

        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // Walk frames are 60 px rows of the sheet. Explosion frames are 100 by 100 rows, 40 px
            // larger than the monster, and are drawn from the same top-left corner.
            if(!hit)
                spriteBatch.Draw(frames, new Vector2(X, Y), new Rectangle(0, 60 * ActualFrame, width, height), Color.White);
            else
                if (ActualFrame < 20)
                    spriteBatch.Draw(explosionFrames, new Vector2(X, Y), new Rectangle(0, 100 * ActualFrame, width+40, height+40), Color.White);
                else
                    spriteBatch.Draw(explosionFrames2, new Vector2(X, Y), new Rectangle(0, 100 * actualFrame2, width + 40, height + 40), Color.White);
        }
    }
}
