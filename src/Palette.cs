/*
 * Models the player paddle: it moves by absolute position or by keyboard direction inside
 * horizontal bounds, animates a widening effect, and draws one of three looks depending on the
 * active power-up. CheckForCollisions is where it meets the rest of the game: it tests the paddle
 * against falling capsules and monsters, applies each capsule's effect to the paddle and balls,
 * and reports outcomes back through ref flags and counters that the caller must act on. Reset runs
 * before most power-ups so that only one paddle mode is active at a time.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Arkanoid
{
    class Palette : BasicItem
    {
        /// <summary>
        /// Horizontal limits in screen space; both include the level offset, so the playfield spans
        /// 20 to 626 pixels past offset.X.
        /// </summary>
        public Int32 leftBound;
        public Int32 rightBound;
        public bool laser;
        public bool glue;
        public bool extend;
        /// <summary>
        /// extend marks the widened mode; extending stays true only while the growth animation is
        /// still running.
        /// </summary>
        public bool extending;

        Texture2D Laser;
        Texture2D[] extendent;

        /// <summary>
        /// Set by the constructor, and by Move(Int32) whenever a position is accepted.
        /// </summary>
        int xBackup;
        int yBackup;

        Microsoft.Xna.Framework.Audio.SoundBank soundBank;
        /// <summary>
        /// Keyboard speed in pixels per second; the constructor sets it to 380.
        /// </summary>
        Velocity v = new Velocity();

        public Palette(Int32 _x, Int32 _y, Texture2D b, Texture2D l, Texture2D[] ex, Offset _of, Microsoft.Xna.Framework.Audio.SoundBank _sb) : 
            base(_x, _y, b, 94, 20, _of)
        {
            leftBound = 20 + offset.X;
            rightBound = 626 + offset.X;
            width = 94;
            height = 20;
            Laser = l;
            extendent = ex;
            this.xBackup = _x;
            this.yBackup = _y;
            v.X = 380;

            this.soundBank = _sb;
        }

        public override void Update(double elapsedTime)
        {
            // Animation steps happen only after more than 0.04 s has accumulated in LastTime, so
            // the growth rate does not depend on frame rate.
            if (this.LastTime > 0.04)
            {
                // Each step widens the paddle by one pixel; starting from 94, it reaches 123 after
                // 29 steps, roughly 1.2 s.
                if (this.extend && this.extending && this.ActualFrame < 29)
                {
                    this.ActualFrame += 1;
                    this.width += 1;
                }
                else if(this.ActualFrame == 29)
                {
                    // Once frame 29 is reached, the width is pinned to 123 and the frame counter
                    // is cleared for reuse.
                    width = 123;
                    this.extending = false;
                    this.ActualFrame = 0;
                }
                this.LastTime = 0d;
            }
            else
                this.LastTime += elapsedTime;
        }

        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // Modes are checked in the order laser, extend, normal; Reset keeps only one flag set
            // when a capsule is caught.
            if (this.laser)
                spriteBatch.Draw(this.Laser, new Vector2(this.x, this.y), new Rectangle(0, 0, 113, 39), Color.White);
            else if (this.extend)
            {
                if (this.extending)
                {
                    // While growing, the paddle is drawn as three pieces: a fixed left cap, plus
                    // middle and right parts shifted right by ActualFrame, so the sprite widens in
                    // step with width.
                    spriteBatch.Draw(this.extendent[0], new Vector2(this.X, this.Y), Color.White);
                    spriteBatch.Draw(this.extendent[1], new Vector2(this.X + 15f + this.ActualFrame, this.Y + 1f), Color.White);
                    spriteBatch.Draw(this.extendent[2], new Vector2(this.X + 40f + this.ActualFrame, this.Y), Color.White);
                }
                else
                    spriteBatch.Draw(this.extendent[3], new Vector2(this.x, this.y), new Rectangle(0, 0, 142, 32), Color.White);
            }
            else
	            spriteBatch.Draw(frames, new Vector2(x, y), Color.White);
        }

        /// <summary>
        /// Returns the paddle to its plain state: all power-up flags cleared, size back to 94 by
        /// 20, growth animation stopped and the right bound restored.
        /// </summary>
        public void Reset()
        {
            laser = false;
            glue = false;
            extend = false;
            width = 94;
            height = 20;
            this.extending = false;
            this.ActualFrame = 0;
            this.rightBound = 626 + offset.X;
        }

        /// <summary>
        /// Absolute positioning: a position whose whole width lies strictly inside the bounds is
        /// taken as is. A position at or past the left bound snaps to it, and one whose right edge
        /// would reach the right bound snaps so the right edge sits on that bound.
        /// </summary>
        public void Move(Int32 x)
        {
            if (x > this.leftBound && x + this.width < this.rightBound)
            {
                this.X = x;
                this.xBackup = x;
            }
            if (x <= this.leftBound)
                this.X = this.leftBound;
            if (x + this.width >= this.rightBound)
                this.X = this.rightBound - this.width;
        }

        /// <summary>
        /// Keyboard movement scaled by elapsed time; at 380 px/s, a 0.02 s frame moves the paddle
        /// 7.6 px. The bound is checked before the step, so one step can carry the paddle a few
        /// pixels past it.
        /// </summary>
        public void Move(bool left, float time)
        {
            if (this.x > this.leftBound && left)
                this.x -= this.v.X * time;
            if (this.x + this.width < this.rightBound && !left)
                this.x += this.v.X * time;
        }

        /// <summary>
        /// Results leave through the ref parameters. An extra-life capsule raises lives. The flags
        /// tball, bonus, bloom and barelBloom are raised for the caller to handle. score gains 100
        /// per capsule and 200 per monster.
        /// </summary>
        public void CheckForCollisions(List<Monster> monsters, List<Barel> barels, List<Ball> balls, ref Int32 lives, ref bool tball, ref Int64 score, ref bool bonus, ref bool bloom, ref bool barelBloom)
        {
            for (int j = 0; j < barels.Count; j++)
            {
                // Gone capsules are skipped so that each is collected once.
                Rectangle barelBox = new Rectangle(Convert.ToInt32(barels[j].X), Convert.ToInt32(barels[j].Y), barels[j].Width, barels[j].Height);
                Rectangle paddleBox = new Rectangle(Convert.ToInt32(this.X), Convert.ToInt32(this.Y), this.width, this.height);
                if (barelBox.Intersects(paddleBox) && !barels[j].Gone)
                {
                    this.soundBank.PlayCue("SND17");
                    if (barels[j].barelType == BarelType.Slow)
                    {
                        foreach (Ball ball in balls)
                        {
                            // Glued balls keep their speed; every other ball stores its current
                            // velocity in lastVelocity, unless it is slowed already, and is then
                            // forced to 70 on both axes.
                            if (!ball.przyklejony)
                            {
                                if (!ball.slow)
                                {
                                    ball.lastVelocity.X = ball.velocity.X;
                                    ball.lastVelocity.Y = ball.velocity.Y;
                                }
                                ball.slow = true;
                                ball.velocity.X = 70;
                                ball.velocity.Y = 70;
                            }
                        }
                        this.Reset();
                    }
                    if (barels[j].barelType == BarelType.Glue)
                    {

                        // Reset clears glue first, so glue is set again afterwards; any slowed
                        // balls are put back through their own Reset.
                        this.Reset();
                        foreach (Ball ball in balls)
                        {
                            if (ball.slow == true)
                                ball.Reset();
                        }
                        this.glue = true;
                    }
                    if (barels[j].barelType == BarelType.Live)
                        lives++;
                    if (barels[j].barelType == BarelType.TripleBall)
                    {
                        // The glue test comes before Reset because Reset clears the flag; glued
                        // balls are released and slowed ones reset, so the new power-up starts
                        // from a plain state.
                        if (this.glue)
                            foreach (Ball ball in balls)
                            {
                                if (ball.przyklejony)
                                    ball.Release();
                                if (ball.slow == true)
                                    ball.Reset();
                            }
                        this.Reset();
                        tball = true;
                    }
                    if (barels[j].barelType == BarelType.Laser)
                    {
                        if (glue)
                            foreach (Ball ball in balls)
                            {
                                if (ball.przyklejony)
                                    ball.Release();
                                if (ball.slow == true)
                                    ball.Reset();
                            }
                        this.Reset();
                        this.laser = true;
                    }
                    // Ignored while the paddle is already extended, so a second wide-paddle
                    // capsule does not restart the growth; it still scores and plays the sound.
                    if (barels[j].barelType == BarelType.Extendent && !extend)
                    {
                        if (glue)
                            foreach (Ball ball in balls)
                            {
                                if (ball.przyklejony)
                                    ball.Release();
                                if (ball.slow == true)
                                    ball.Reset();
                            }
                       
                        this.Reset();
                        this.extend = true;
                        this.extending = true;
                    }
                    if (barels[j].barelType == BarelType.BonusLevel)
                    {
                        if (glue)
                            foreach (Ball ball in balls)
                            {
                                if (ball.przyklejony)
                                    ball.Release();
                                if (ball.slow == true)
                                    ball.Reset();
                            }
                        this.Reset();
                        bonus = true;
                    }
                    // These steps apply to every capsule type: the caller is signalled, points are
                    // added and the capsule is marked Gone.
                    barelBloom = true;
                    score += 100;
                    barels[j].Gone = true;
                }
            }
            for (int i = 0; i < monsters.Count; i++)
            {
                Rectangle monsterBox = new Rectangle(Convert.ToInt32(monsters[i].X), Convert.ToInt32(monsters[i].Y), monsters[i].Width, monsters[i].Height);
                Rectangle paddleBox = new Rectangle(Convert.ToInt32(this.X), Convert.ToInt32(this.Y), this.width, this.height);
                // hit is set once, so a monster scores only on its first contact; Monster.Upadate
                // then plays its explosion.
                if (!monsters[i].hit && monsterBox.Intersects(paddleBox))
                {
                    monsters[i].hit = true;
                    score += 200;
                    bloom = true;
                }
            }
        }
    }
}
