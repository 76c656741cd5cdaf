/*
 * Moves and collides a single 15-by-15 ball. Speeds are kept as magnitudes in velocity, and the
 * four left/right/up/down flags give their signs. Update runs one frame: it times slow mode, keeps
 * a glued ball on the paddle and bounces off the walls. It then sweeps the move in fifths against
 * unhit bricks and lets CheckCollisionWithBricks and CheckSpanishCollisions swap flags and damage
 * at most one brick, before pulling the ball back to a clear point. CheckForCollisions takes the
 * paddle, monsters and score: it picks new speeds from where the ball lands on the paddle, glues
 * it when the paddle has glue, and reverses off monsters for 200 points each. Prepare seats the
 * ball before play and Release launches it, while lastHitTime, speed and the hit-animation state
 * carry across all these calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Arkanoid
{
    /// <summary>
    /// Velocity components are only magnitudes; every bounce works by swapping the paired direction
    /// flags, and speeds are set, not negated.
    /// </summary>
    class Ball : BasicItem
    {
        /// <summary>
        /// Limits for the ball's top-left X and Y on the unshifted field; the constructor adds
        /// offset to each, and Update compares X and Y against them before moving. lowerBound is a
        /// loss line, not a wall.
        /// </summary>
        public int leftBound = 20;
        public int rightBound = 610;
        public int upperBound = 20;
        public int lowerBound = 660;
        /// <summary>
        /// Direction flags held in pairs: one of left/right and one of up/down is meant to be true.
        /// Update picks its movement branch from the pairs, so with no pair matched the ball
        /// neither moves nor tests bricks that frame.
        /// </summary>
        public bool left = true;
        public bool right = false;
        public bool up = true;
        public bool down = false;
        /// <summary>
        /// Set when HitTheBrick destroys a brick; the end of Update runs the frame animation while
        /// it is set and clears it when the frames return to 0.
        /// </summary>
        bool hit = false;

        public bool slow = false;
        /// <summary>
        /// Time accumulated since slow mode began; Update ends slow mode once this exceeds 10.
        /// </summary>
        public double LastSlowTime = 0;

        /// <summary>
        /// True while the hit animation counts frames up, false while it counts back down.
        /// </summary>
        bool animateUp = true;
        //vector
        public Velocity velocity = new Velocity();
        /// <summary>
        /// Speeds saved when the glue paddle catches the ball; Reset and the slow-mode timeout copy
        /// them back, and an X of 0 is read as nothing saved.
        /// </summary>
        public Velocity lastVelocity = new Velocity();

        Palette paletka;
        /// <summary>
        /// While true, Update pins X to paletka.X + gluedPosition so the ball rides the paddle;
        /// Prepare and the glue branch set it, and Release clears it.
        /// </summary>
        public bool przyklejony = false;
        public bool isTriple = false;
        /// <summary>
        /// Horizontal distance from the paddle's left edge to the ball's X while glued.
        /// </summary>
        float gluedPosition;
        Texture2D shadow;
        SoundBank soundBank;

        /// <summary>
        /// Position at the start of the current move; CheckSpanishCollisions takes the travel
        /// direction from the change since then, and Update puts the ball back relative to it after
        /// a brick hit.
        /// </summary>
        float lastx, lasty;
        /// <summary>
        /// Time since the last paddle contact or soft-brick hit. CheckCollisionWithBricks adds to
        /// it, and once it passes 10 Update re-rolls both speeds.
        /// </summary>
        double lastHitTime;
        /// <summary>
        /// speed rises by one per paddle or monster hit and is added to the speeds chosen by the
        /// paddle and Release; it wraps to 0 above 100 in CheckForCollisions and above 80 in
        /// CheckCollisionWithBricks. rspeed is raised by RandomizeSpeeds and wrapped there and in
        /// HitTheBrick.
        /// </summary>
        int speed, rspeed;
        /// <summary>
        /// Shared collision sphere of radius 7.5, half the 15-pixel ball; each test first sets its
        /// centre to the top-left position plus 7.5.
        /// </summary>
        Microsoft.Xna.Framework.BoundingSphere ballSphere;
        Brick lastTouchedBrick;

        /// <summary>
        /// Starts at 250 on both speed axes, heading up-left from the flag defaults, with the glue
        /// point at the middle of the paddle. The bounds are shifted by the field offset here and
        /// nowhere else.
        /// </summary>
        public Ball(float _X, float _Y, Texture2D _shadow, Palette p, bool triple, Texture2D f, Offset _of, SoundBank sbank)
            : base(_X, _Y, f, 15, 15, _of)
        {
            shadow = _shadow;
            velocity.X = 250;
            velocity.Y = 250;

            paletka = p;
            gluedPosition = p.Width / 2;

            isTriple = triple;

            //offsets
            leftBound += offset.X;
            rightBound += offset.X;
            upperBound += offset.Y;
            lowerBound += offset.Y;

            soundBank = sbank;

            // DoThisCollide and CheckCollisionWithBricks move this centre to the ball's middle
            // before every use.
            ballSphere = new Microsoft.Xna.Framework.BoundingSphere(new Vector3(x,y,0), 7.5f);
        }

        /// <summary>
        /// Seats the ball on the paddle for a new launch: glued, stopped, at Y 635 plus offset and
        /// 44 pixels right of the paddle's left edge. Only Release starts it moving again.
        /// </summary>
        public void Prepare()
        {
            slow = false;
            przyklejony = true;
            velocity.X = velocity.Y = 0;
            Y = 635 + offset.Y;
            gluedPosition = 44;
            X = paletka.X + gluedPosition;
        }

        /// <summary>
        /// Ends slow mode at once; the speeds saved at glue time come back only when lastVelocity.X
        /// is non-zero, otherwise the current speeds remain.
        /// </summary>
        public void Reset()
        {
            slow = false;
            if (lastVelocity.X != 0)
            {
                velocity.X = lastVelocity.X;
                velocity.Y = lastVelocity.Y;
            }
            LastSlowTime = 0;
            
        }

        /// <summary>
        /// Tests a candidate top-left position by moving the shared ballSphere there and scanning
        /// for any brick not yet destroyed that overlaps it, returning at the first match. The
        /// sphere is left at the candidate, so CheckCollisionWithBricks re-centres it before
        /// resolving.
        /// </summary>
        private bool DoThisCollide(float x, float y, List<Brick> bricks)
        {
            ballSphere.Center.X = x + 7.5f;
            ballSphere.Center.Y = y + 7.5f;
            for (int i = 0; i < bricks.Count; i++)
            {
                if (ballSphere.Intersects(bricks[i].bBox) && !bricks[i].hit)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The order of steps is fixed: slow-mode timer, glue tracking, wall and floor checks on
        /// the position left by the previous frame, the swept move with brick resolution, the idle
        /// speed re-roll, then the hit animation. Paddle and monster contact are handled in
        /// CheckForCollisions.
        /// </summary>
        public void Update(double elapsedTime, ref List<Brick> bricks)
        {
            if (slow)
            {
                // Slow mode lasts until more than 10 time units have accumulated; then the saved
                // speeds come back, or 250 on both axes when nothing was saved.
                if (this.LastSlowTime > 10)
                {
                    if (lastVelocity.X != 0)
                    {
                        velocity.X = lastVelocity.X;
                        velocity.Y = lastVelocity.Y;
                    }
                    else
                    {
                        velocity.X = velocity.Y = 250;
                    }
                    slow = false;
                    LastSlowTime = 0;
                }
                else
                {
                    LastSlowTime += elapsedTime;
                }
            }

            // The glued ball follows the paddle, and lastHitTime is held at 0 so the idle re-roll
            // below does not change speeds while it waits.
            if (przyklejony)
            {
                X = paletka.X + gluedPosition;
                lastHitTime = 0;
            }

            // Wall hits assign the direction outright instead of swapping it, so a ball still past
            // a wall on the next frame keeps heading back in; the cue plays on each such frame and
            // the last touched brick is forgotten.
            if (X <= leftBound)
            {
                left = false;
                right = true;
                soundBank.PlayCue("bounce");
                lastTouchedBrick = null;
            }
            if (X >= rightBound)
            {
                right = false;
                left = true;
                soundBank.PlayCue("bounce");
                lastTouchedBrick = null;
            }

            // Only the top edge bounces; the bottom edge is handled as a loss below.
            if (Y <= upperBound)
            {
                up = false;
                down = true;
                soundBank.PlayCue("bounce");
                lastTouchedBrick = null;
            }
            // Crossing lowerBound marks the ball Gone, parks it at 300, 635 plus offset and sets
            // it heading up. The move below still runs this frame from the parked spot.
            if (Y >= lowerBound)
            {
                up = true;
                down = false;

                X = 300 + offset.X;
                Y = 635 + offset.Y;
                Gone = true;
            }

            // Distances for this frame as positive magnitudes; the branch below applies the signs.
            // E.g. speeds of 250 and an elapsedTime of 0.016 give 4 on each axis.
            float newx = (velocity.X * (float)elapsedTime);
            float newy = (velocity.Y * (float)elapsedTime);
            // Start of the move, kept so the ball can be put back after a brick hit and so the
            // collision ray has a direction.
            lastx = x;
            lasty = y;

            float stepX, stepY, pathX, pathY;
            bool collidedAtStart, collidedOnPath;

            // Up-left sweep; the other three branches repeat it with the signs of their direction.
            // The path is sampled in fifths: with newx 4 the samples fall near 0.8, 1.6, 2.4 and
            // 3.2, and sampling stops once pathX reaches newx. If newx is 0 the loop never runs
            // and the full move is applied directly, with only CheckCollisionWithBricks testing
            // the end point.
            if (left && up)
            {
                float freeX = 0, freeY = 0;
                stepX = newx / 5;
                stepY = newy / 5;
                collidedAtStart = false;
                collidedOnPath = false;

                pathY = stepY;
                pathX = stepX;

                while (pathX < newx)
                {
                    // The unmoved start is tested on every pass; if it already overlaps a brick
                    // the sweep stops at once and the ball is later set one step from the start.
                    if (DoThisCollide(lastx, lasty, bricks))
                    {
                        collidedAtStart = true;
                        break;
                    }
                    // The ball is placed at the first overlapping sample so the brick resolution
                    // below sees it touching the brick.
                    if (DoThisCollide(lastx - pathX, lasty - pathY, bricks))
                    {
                        x -= pathX;
                        y -= pathY;
                        collidedOnPath = true;
                        break;
                    }
                    // The last sample found clear, one step behind the current one; on the first
                    // pass it is 0, so a hit at the first sample later returns the ball to its
                    // start.
                    freeX = pathX - stepX;
                    freeY = pathY - stepY;
                    pathY += stepY;
                    pathX += stepX;
                }
                // With no overlap on the path the whole move is applied, including the tail beyond
                // the last sample.
                if (!collidedOnPath)
                {
                    x -= newx; 
                    y -= newy;
                }

                // Resolution runs at the touching or fully moved position and swaps direction
                // flags for at most one brick.
                CheckCollisionWithBricks(bricks, elapsedTime);

                // Both pull-backs use this branch's signs, fixed before resolution swapped the
                // flags: a start overlap leaves the ball one step from lastx along the old path, a
                // path hit leaves it at the last clear sample.
                if (collidedAtStart)
                {
                    x = lastx - stepX;
                    y = lasty - stepY;
                }
                if (collidedOnPath)
                {
                    x = lastx - freeX;
                    y = lasty - freeY;
                }
            }
            else if (left && down)
            {
                // Down-left variant: X samples are subtracted, Y samples added.
                float freeX = 0, freeY = 0;
                stepX = newx / 5;
                stepY = newy / 5;
                collidedOnPath = false;
                collidedAtStart = false;

                pathY = stepY;
                pathX = stepX;

                while (pathX < newx)
                {
                    if (DoThisCollide(lastx, lasty, bricks))
                    {
                        collidedAtStart = true;
                        break;
                    }
                    if (DoThisCollide(lastx - pathX, lasty + pathY, bricks))
                    {
                        x -= pathX;
                        y += pathY;
                        collidedOnPath = true;
                        break;
                    }
                    freeX = pathX - stepX;
                    freeY = pathY - stepY;
                    pathY += stepY;
                    pathX += stepX;
                }
                if (!collidedOnPath)
                {
                    x -= newx;
                    y += newy;
                }

                CheckCollisionWithBricks(bricks, elapsedTime);

                if (collidedAtStart)
                {
                    x = lastx - stepX;
                    y = lasty + stepY;
                }
                if (collidedOnPath)
                {
                    x = lastx - freeX;
                    y = lasty + freeY;
                }
            }
            else if (right && up)
            {
                // Up-right variant: X samples are added, Y samples subtracted.
                float freeX = 0, freeY = 0;
                stepX = newx / 5;
                stepY = newy / 5;
                collidedOnPath = false;
                collidedAtStart = false;

                pathY = stepY;
                pathX = stepX;

                while (pathX < newx)
                {
                    if (DoThisCollide(lastx, lasty, bricks))
                    {
                        collidedAtStart = true;
                        break;
                    }
                    if (DoThisCollide(lastx + pathX, lasty - pathY, bricks))
                    {
                        x += pathX;
                        y -= pathY;
                        collidedOnPath = true;
                        break;
                    }
                    freeX = pathX - stepX;
                    freeY = pathY - stepY;
                    pathY += stepY;
                    pathX += stepX;
                }
                if (!collidedOnPath)
                {
                    x += newx;
                    y -= newy;
                }

                CheckCollisionWithBricks(bricks, elapsedTime);

                if (collidedAtStart)
                {
                    x = lastx + stepX;
                    y = lasty - stepY;
                }
                if (collidedOnPath)
                {
                    x = lastx + freeX;
                    y = lasty - freeY;
                }
            }
            else if (right && down)
            {
                // Down-right variant: both samples are added.
                float freeX = 0, freeY = 0;
                stepX = newx / 5;
                stepY = newy / 5;
                collidedOnPath = false;
                collidedAtStart = false;
                pathY = stepY;
                pathX = stepX;

                while (pathX < newx)
                {
                    if (DoThisCollide(lastx, lasty, bricks))
                    {
                        collidedAtStart = true;
                        break;
                    }
                    if (DoThisCollide(lastx + pathX, lasty + pathY, bricks))
                    {
                        x += pathX;
                        y += pathY;
                        collidedOnPath = true;
                        break;
                    }
                    freeX = pathX - stepX;
                    freeY = pathY - stepY;
                    pathY += stepY;
                    pathX += stepX;
                }
                if (!collidedOnPath)
                {
                    x += newx;
                    y += newy;
                }

                CheckCollisionWithBricks(bricks, elapsedTime);

                if (collidedAtStart)
                {
                    x = lastx + stepX;
                    y = lasty + stepY;
                }
                if (collidedOnPath)
                {
                    x = lastx + freeX;
                    y = lasty + freeY;
                }
            }

            // After more than 10 time units without a paddle or soft-brick hit, both speeds are
            // re-rolled from Game1.RandomBetween(200, 280), cut to whole numbers, and the timer
            // restarts.
            if (lastHitTime > 10)
            {
                velocity.Y = (int)Game1.RandomBetween(200, 280);
                velocity.X = (int)Game1.RandomBetween(200, 280);
                lastHitTime = 0;
            }

            // Each call after LastTime passes 0.0025 moves the frame one step, up from 0 toward 5
            // and then back down. The call that reaches 5 also steps it back to 4, and when the
            // count returns to 0 hit is cleared and the animation resets for the next brick.
            if (hit)
            {
                LastTime += elapsedTime;
                if (LastTime > 0.0025)
                {
                    if (ActualFrame < 5 && animateUp == true)
                    {
                        ActualFrame += 1;
                    }
                    if (ActualFrame == 5)
                    {
                        animateUp = false;
                    }
                    if (ActualFrame > 0 && animateUp != true)
                    {
                        ActualFrame -= 1;
                    }

                    if (animateUp == false && ActualFrame == 0)
                    {
                        hit = false;
                        ActualFrame = 0;
                        animateUp = true;
                    }
                }
            }
        }

        /// <summary>
        /// Box overlap test of a 15 by 15 square at _X, _Y against each brick's rectangle,
        /// destroyed bricks included; true at the first overlap.
        /// </summary>
        private bool MinimizeIntersetion(List<Brick> bricks, int _X, int _Y)
        {
            foreach (Brick brick in bricks)
            {
                if (_X < brick.X + brick.Width && _X + 15 > brick.X && _Y < brick.Y + brick.Height && _Y + 15 > brick.Y)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The frame sheet is a column of 15 by 15 cells, so ActualFrame picks the cell starting at
        /// row 15 * ActualFrame.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(frames, new Vector2(x, y),
              new Rectangle(0, 15 * ActualFrame, 15, 15),
              Color.White);
        }

        // kilka ifów - paletka / przyklejony
        internal void CheckForCollisions(ref List<Brick> bricks, Palette paletka, ref List<Monster> monsters, ref long score)
        {
            // Paddle contact needs horizontal overlap and the ball's bottom edge strictly inside
            // the top 15 pixels of the paddle. A paddle hit returns early, so monsters are not
            // tested in that call.
            if (X < paletka.X + paletka.Width && X + 15 > paletka.X && Y + Height > paletka.Y && Y + Height < paletka.Y + 15)
            {
                lastTouchedBrick = null;
                // Each paddle hit adds one to speed, which is folded into the speeds chosen below.
                speed += 1;
                soundBank.PlayCue("SND20 (2)");

                // Glue catches the ball: current speeds are saved to lastVelocity for Reset and
                // the slow timeout, the ball stops on top of the paddle, and its offset from the
                // paddle's left edge is kept for Update.
                if (paletka.glue == true)
                {
                    przyklejony = true;
                    lastVelocity.X = velocity.X;
                    lastVelocity.Y = velocity.Y;
                    velocity.X = 0;
                    velocity.Y = 0;
                    this.y = paletka.Y - 15;
                    gluedPosition = Math.Abs(paletka.X - this.x);
                }
                
                else
                {
                    // Distance from the paddle's left edge to near the ball's centre, x + 7, made
                    // positive by Math.Abs. E.g. paddle X 100 and ball x 143 give |100 - 150| =
                    // 50.
                    float middleBallPosition = Math.Abs(paletka.X - (this.x + 7));

                    // The zones are separate ifs whose ranges touch but never overlap, so exactly
                    // one applies; nearer the centre the exit has more vertical and less
                    // horizontal speed, so the ball leaves steeper.
                    if (paletka.extend == true)
                    {
                        // Fully extended paddle with fixed pixel limits: edges at 6 or less and
                        // 119 or more, outer bands 6–30 and 95–119, middle bands 30–50 and 74–95,
                        // centre 50–74. E.g. a distance of 60 lands in the centre and gives Y from
                        // 280 + speed and X from 180 + speed.
                        if (paletka.extending == false)
                        {
                            if (middleBallPosition >= 0 && middleBallPosition <= 6)
                            {
                                this.BounceFromLeft();
                            }

                            if (middleBallPosition >= 119)
                            {
                                this.BounceFromRight();
                            }

                            // big position 
                            if ((middleBallPosition > 6 && middleBallPosition <= 30) || (middleBallPosition >= 95 && middleBallPosition < 119))
                            {
                                // Slow mode ignores speed and uses small fixed speeds with a
                                // random offset from RandomBetween(-8, 8).
                                if (slow == false)
                                {
                                    this.velocity.Y = 240 + this.speed + (int)Game1.RandomBetween(0, 30);
                                    this.velocity.X = 230 + this.speed + (int)Game1.RandomBetween(0, 10);
                                }
                                else
                                {
                                    this.velocity.X = 70 + (int)Game1.RandomBetween(-8, 8);
                                    this.velocity.Y = 70 + (int)Game1.RandomBetween(-8, 8);
                                }

                            }

                            //bounce best
                            if ((middleBallPosition > 30 && middleBallPosition <= 50) || (middleBallPosition >= 74 && middleBallPosition < 95))
                            {
                                // Middle bands: Y from 270 + speed, X from 190 + speed, each
                                // shifted by a small random amount.
                                if (slow == false)
                                {
                                    this.velocity.Y = 270 + this.speed + (int)Game1.RandomBetween(0, 20);
                                    this.velocity.X = 190 + this.speed - (int)Game1.RandomBetween(0, 10);
                                }
                                else
                                {
                                    this.velocity.X = 40 + (int)Game1.RandomBetween(-8, 8);
                                    this.velocity.Y = 70 + (int)Game1.RandomBetween(-8, 8);
                                }
                            }

                            if (middleBallPosition > 50 && middleBallPosition < 74)
                            {
                                // Centre band: the steepest exit.
                                if (slow == false)
                                {
                                    this.velocity.Y = 280 + this.speed + (int)Game1.RandomBetween(0, 20);
                                    this.velocity.X = 180 + this.speed - (int)Game1.RandomBetween(0, 10);
                                }
                                else
                                {
                                    this.velocity.X = 35 + (int)Game1.RandomBetween(-8, 8);
                                    this.velocity.Y = 80 + (int)Game1.RandomBetween(-8, 8);
                                }
                            }
                        }
                        else
                        {
                            // While the paddle is changing size, the zones scale with its current
                            // width: part is a fifth of Width, and each test measures from the
                            // paddle's right edge to the ball's left X. E.g. Width 100 gives part
                            // 20: within 6 of either end bounces off that edge, under 20 from an
                            // end is an outer band, 20 to 40 a middle band. Anything else,
                            // including exact boundary values, falls to the centre case.
                            float part = paletka.Width / 5;

                            // A small distance from the right edge means the ball is at the
                            // paddle's right end, hence BounceFromRight; a distance close to Width
                            // means the left end.
                            if (((paletka.X + paletka.Width) - this.X) < 6)
                            {
                                this.BounceFromRight();
                            }
                            else if (((paletka.X + paletka.Width) - this.X) > paletka.Width - 6)
                            {
                                this.BounceFromLeft();
                            }

                            // big position 
                            else if ((((paletka.X + paletka.Width) - this.X) < part && ((paletka.X + paletka.Width) - this.X) > 6)
                                || ((paletka.X + paletka.Width) - this.X) > paletka.Width - part
                                && ((paletka.X + paletka.Width) - this.X) < paletka.Width - 6)
                            {
                                if (slow == false)
                                {
                                    this.velocity.Y = 240 + this.speed + (int)Game1.RandomBetween(0, 30);
                                    this.velocity.X = 230 + this.speed + (int)Game1.RandomBetween(0, 10);
                                }
                                else
                                {
                                    this.velocity.X = 70 + (int)Game1.RandomBetween(-8, 8);
                                    this.velocity.Y = 70 + (int)Game1.RandomBetween(-8, 8);
                                }

                            }

                            //bounce best
                            else if ((((paletka.X + paletka.Width) - this.X) > part
                                && ((paletka.X + paletka.Width) - this.X) < part + part)
                                || ((paletka.X + paletka.Width) - this.X) < paletka.Width - part
                                && ((paletka.X + paletka.Width) - this.X) > paletka.Width - part - part)
                            {
                                if (slow == false)
                                {
                                    this.velocity.Y = 270 + this.speed + (int)Game1.RandomBetween(0, 20);
                                    this.velocity.X = 190 + this.speed - (int)Game1.RandomBetween(0, 10);
                                }
                                else
                                {
                                    this.velocity.X = 40 + (int)Game1.RandomBetween(-8, 8);
                                    this.velocity.Y = 70 + (int)Game1.RandomBetween(-8, 8);
                                }
                            }
                            else
                            {
                                if (slow == false)
                                {
                                    this.velocity.Y = 280 + this.speed + (int)Game1.RandomBetween(0, 20);
                                    this.velocity.X = 180 + this.speed - (int)Game1.RandomBetween(0, 10);
                                }
                                else
                                {
                                    this.velocity.X = 35 + (int)Game1.RandomBetween(-8, 8);
                                    this.velocity.Y = 80 + (int)Game1.RandomBetween(-8, 8);
                                }
                            }
                        }
                    }

                    else
                    {
                        // Normal-width paddle with fixed pixel limits: edges at 6 or less and 88
                        // or more, outer bands 6–25 and 69–88, middle bands 25–38 and 56–69,
                        // centre 38–56.
                        if (middleBallPosition >= 0 && middleBallPosition <= 6)
                        {
                            this.BounceFromLeft();
                        }

                        if (middleBallPosition >= 88)
                        {
                            this.BounceFromRight();
                        }

                        // big position 
                        if ((middleBallPosition > 6 && middleBallPosition <= 25) || (middleBallPosition >= 69 && middleBallPosition < 88))
                        {
                            if (slow == false)
                            {
                                this.velocity.Y = 240 + this.speed + (int)Game1.RandomBetween(0, 30);
                                this.velocity.X = 230 + this.speed + (int)Game1.RandomBetween(0, 10);
                            }
                            else
                            {
                                this.velocity.X = 70 + (int)Game1.RandomBetween(-8, 8);
                                this.velocity.Y = 70 + (int)Game1.RandomBetween(-8, 8);
                            }

                        }

                        //bounce best
                        if ((middleBallPosition > 25 && middleBallPosition <= 38) || (middleBallPosition >= 56 && middleBallPosition < 69))
                        {
                            if (slow == false)
                            {
                                this.velocity.Y = 270 + this.speed + (int)Game1.RandomBetween(0, 20);
                                this.velocity.X = 190 + this.speed - (int)Game1.RandomBetween(0, 10);
                            }
                            else
                            {
                                this.velocity.X = 40 + (int)Game1.RandomBetween(-8, 8);
                                this.velocity.Y = 70 + (int)Game1.RandomBetween(-8, 8);
                            }
                        }

                        if (middleBallPosition > 38 && middleBallPosition < 56)
                        {
                            if (slow == false)
                            {
                                this.velocity.Y = 280 + this.speed + (int)Game1.RandomBetween(0, 20);
                                this.velocity.X = 180 + this.speed - (int)Game1.RandomBetween(0, 10);
                            }
                            else
                            {
                                this.velocity.X = 35 + (int)Game1.RandomBetween(-8, 8);
                                this.velocity.Y = 80 + (int)Game1.RandomBetween(-8, 8);
                            }
                        }
                    }
                }

                // speed wraps to 0 once it passes 100, which bounds how much it adds to later
                // speeds.
                if (speed > 100)
                {
                    speed = 0;
                }

                // Every paddle contact, glued or not, leaves the ball heading up with the idle
                // timer restarted; the horizontal flags change only through the edge bounces.
                down = false;
                up = true;
                lastHitTime = 0;
                return;
            }

            // Monsters not yet hit are tested with integer rectangles; the loop does not stop at a
            // hit, so several monsters can be struck and scored in one call.
            for (int i = 0; i < monsters.Count; i++)
            {
                Rectangle monsterBox = new Rectangle(Convert.ToInt32(monsters[i].X), Convert.ToInt32(monsters[i].Y), monsters[i].Width, monsters[i].Height);
                Rectangle ballBox = new Rectangle(Convert.ToInt32(X), Convert.ToInt32(Y), Width, Height);
                // The four distances compare monster edges with the opposite ball edges, and the
                // smallest absolute one picks the axis to reverse. With deep at 15, iLeft becomes
                // monster right edge minus X, iRight monster left edge minus (X + 15), iDown
                // monster bottom minus Y and iUp monster top minus (Y + 15).
                float deep = 15;
                if (!monsters[i].hit)
                {
                    if (monsterBox.Intersects(ballBox))
                    {
                        soundBank.PlayCue("bounce");
                        speed += 1;
                        float iLeft, iRight, iUp, iDown;
                        iLeft = (monsters[i].X + monsters[i].Width) - ((X + 15) - deep);
                        iRight = monsters[i].X - (X + deep);
                        iDown = (monsters[i].Y + monsters[i].Height) - ((Y + 15) - deep);
                        iUp = monsters[i].Y - (Y + deep);

                        //left
                        if (Math.Abs(iLeft) < Math.Abs(iRight) && Math.Abs(iLeft) < Math.Abs(iDown) && Math.Abs(iLeft) < Math.Abs(iUp))
                        {
                            bool temp = right;
                            right = left;
                            left = temp;

                            monsters[i].hit = true;
                            monsters[i].ActualFrame = 0;
                            monsters[i].actualFrame2 = 0;
                            score += 200;

                        }

                        else if (Math.Abs(iRight) < Math.Abs(iDown) && Math.Abs(iRight) < Math.Abs(iUp))
                        {
                            bool temp = right;
                            right = left;
                            left = temp;

                            monsters[i].hit = true;
                            monsters[i].ActualFrame = 0;
                            monsters[i].actualFrame2 = 0;
                            score += 200;
                        }
                        else
                        {
                            if (Math.Abs(iDown) < Math.Abs(iUp))
                            {
                                bool temp = up;
                                up = down;
                                down = temp;

                                monsters[i].hit = true;
                                monsters[i].ActualFrame = 0;
                                monsters[i].actualFrame2 = 0;
                                score += 200;
                            }
                            else
                            {
                                bool temp = up;
                                up = down;
                                down = temp;

                                monsters[i].hit = true;
                                monsters[i].ActualFrame = 0;
                                monsters[i].actualFrame2 = 0;
                                score += 200;
                            }
                        }

                        // Same wrap of speed as after a paddle hit.
                        if (speed > 100)
                        {
                            speed = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the ball lands on the paddle's right end. A ball moving left is sent right
        /// with both speeds nudged by RandomBetween(-8, 8). One already moving right keeps its
        /// direction but takes a flat exit: Y 160 + speed less up to 40, and X 260 + speed plus up
        /// to 40. Slow mode uses fixed small values instead.
        /// </summary>
        private void BounceFromRight()
        {
            if(left)
            {
                bool temp = left;
                left = right;
                right = temp;
                if (!this.slow)
                {
                    this.velocity.Y += (int)Game1.RandomBetween(-8, 8);
                    this.velocity.X += (int)Game1.RandomBetween(-8, 8);
                }
                else
                {
                    this.velocity.X = 70 + (int)Game1.RandomBetween(-8, 8);
                    this.velocity.Y = 70 + (int)Game1.RandomBetween(-8, 8);
                }
            }
            else if (right)
            {
                if (!this.slow)
                {
                    this.velocity.Y = 160 + this.speed - (int)Game1.RandomBetween(0, 40);
                    this.velocity.X = 260 + this.speed + (int)Game1.RandomBetween(0, 40);
                }
                else
                {
                    this.velocity.X = 70 + (int)Game1.RandomBetween(-8, 8);
                    this.velocity.Y = 40 + (int)Game1.RandomBetween(-8, 8);
                }
            }
        }

        /// <summary>
        /// Mirror of BounceFromRight for the paddle's left end: a ball moving right is turned left
        /// and nudged, and one already moving left takes the flat exit.
        /// </summary>
        private void BounceFromLeft()
        {
            if (left)
            {
                if (!this.slow)
                {
                    this.velocity.Y = 160 + this.speed - (int)Game1.RandomBetween(0, 40);
                    this.velocity.X = 260 + this.speed + (int)Game1.RandomBetween(0, 40);
                }
                else
                {
                    this.velocity.X = 70 + (int)Game1.RandomBetween(-8, 8);
                    this.velocity.Y = 40 + (int)Game1.RandomBetween(-8, 8);
                }
            }
            else if (right)
            {
                bool temp = left;
                left = right;
                right = temp;
                if (!this.slow)
                {
                    this.velocity.Y += (int)Game1.RandomBetween(-8, 8);
                    this.velocity.X += (int)Game1.RandomBetween(-8, 8);
                }
                else
                {
                    this.velocity.X = 70 + (int)Game1.RandomBetween(-8, 8);
                    this.velocity.Y = 70 + (int)Game1.RandomBetween(-8, 8);
                }
            }
        }

        /// <summary>
        /// Resolves the ball against one brick. It returns 0 when the brick's box and the sphere do
        /// not meet, 1 when a direction flag was swapped and the brick hit, and 3 when they meet
        /// but no face test matched. Only the vertical flag picks the face tested first: moving
        /// down tests the brick's top edge, moving up its bottom edge.
        /// </summary>
        public byte CheckSpanishCollisions(Microsoft.Xna.Framework.BoundingSphere sphere, Brick brick, List<Brick> bricks)
        {
            Microsoft.Xna.Framework.Vector2 center = new Vector2(x + 7.5f, y + 7.5f);
            Microsoft.Xna.Framework.Vector2 lastCenter = new Vector2(lastx + 7.5f, lasty + 7.5f);


            // Travel direction from the previous position to the current one; the ray starts at
            // the current centre and points along it.
            Microsoft.Xna.Framework.Vector2 ballDirection = Microsoft.Xna.Framework.Vector2.Normalize(center - lastCenter);

            Microsoft.Xna.Framework.Ray r = new Microsoft.Xna.Framework.Ray(new Microsoft.Xna.Framework.Vector3(center, 0),
                                                                            new Microsoft.Xna.Framework.Vector3(ballDirection, 0));

            // One-pixel strips along the brick's edges, in order left, right, top, bottom.
            Microsoft.Xna.Framework.BoundingBox[] sides = new Microsoft.Xna.Framework.BoundingBox[] {  /* Brick walls left, right */ 
                                                                                                        new Microsoft.Xna.Framework.BoundingBox(new Microsoft.Xna.Framework.Vector3(brick.X, brick.Y, 0), 
                                                                                                        new Microsoft.Xna.Framework.Vector3(brick.X + 1, brick.Y + brick.Height, 0)),
                                                                                                        new Microsoft.Xna.Framework.BoundingBox(new Microsoft.Xna.Framework.Vector3(brick.X + brick.Width - 1, brick.Y, 0), 
                                                                                                        new Microsoft.Xna.Framework.Vector3(brick.X + brick.Width, brick.Y + brick.Height, 0)),              
                                                                                                        new Microsoft.Xna.Framework.BoundingBox(new Microsoft.Xna.Framework.Vector3(brick.X, brick.Y, 0), 
                                                                                                        new Microsoft.Xna.Framework.Vector3(brick.X + brick.Width, brick.Y + 1, 0)),
                                                                                                        new Microsoft.Xna.Framework.BoundingBox(new Microsoft.Xna.Framework.Vector3(brick.X, brick.Y + brick.Height - 1, 0), 
                                                                                                        new Microsoft.Xna.Framework.Vector3(brick.X + brick.Width, brick.Y + brick.Height, 0))
                                                                                                    };

            if (brick.bBox.Intersects(sphere))
            {
                // Lines through the brick's edges: the top and bottom planes are y = Min.Y and y =
                // Max.Y, and the side planes x = Min.X and x = Max.X. Ray.Intersects gives null
                // when the ray never reaches a plane.
                Microsoft.Xna.Framework.Plane top = new Microsoft.Xna.Framework.Plane(Microsoft.Xna.Framework.Vector3.Down, brick.bBox.Min.Y);
                Microsoft.Xna.Framework.Plane bottom = new Microsoft.Xna.Framework.Plane(Microsoft.Xna.Framework.Vector3.Down, brick.bBox.Max.Y);
                Microsoft.Xna.Framework.Plane leftPlane = new Microsoft.Xna.Framework.Plane(Microsoft.Xna.Framework.Vector3.Left, brick.bBox.Min.X);
                Microsoft.Xna.Framework.Plane rightPlane = new Microsoft.Xna.Framework.Plane(Microsoft.Xna.Framework.Vector3.Left, brick.bBox.Max.X);

                
                if (down)
                {
                    // The ray reaching the top edge line counts as striking the top face, unless a
                    // brick sits right above.
                    float? topCollision = r.Intersects(top);
                    if (topCollision != null)
                    {
                        // A brick touching this one from above covers its top face, so the hit is
                        // treated as a side hit and only the horizontal flags swap.
                        if (HasNeighbours(Direction.Up, brick, bricks))
                        {
                            bool temp = right;
                            right = left;
                            left = temp;

                            this.HitTheBrick(brick);
                            return 1;
                        }
                        // Otherwise a second ray goes from the ball's centre toward the fixed
                        // point brick.X + 26.5, brick.Y + 10.5. Crossing the top strip sides[2]
                        // reverses vertical motion; missing it reverses horizontal motion.
                        // ballSphere holds the current centre, set by CheckCollisionWithBricks.
                        Microsoft.Xna.Framework.Vector2 ballCenter = new Vector2(ballSphere.Center.X, ballSphere.Center.Y);
                        Microsoft.Xna.Framework.Vector2 brickUpSideCenter = new Vector2(brick.X + 26.5f, brick.Y + 10.5f);

                        Microsoft.Xna.Framework.Vector2 norm = Microsoft.Xna.Framework.Vector2.Normalize(brickUpSideCenter - ballCenter);

                        Microsoft.Xna.Framework.Ray rFloat = new Microsoft.Xna.Framework.Ray(new Microsoft.Xna.Framework.Vector3(ballCenter, 0),
                                                                                    new Microsoft.Xna.Framework.Vector3(norm, 0));

                        float? sideCollision = rFloat.Intersects(sides[2]);
                        if (sideCollision != null)
                        {
                            bool temp = up;
                            up = down;
                            down = temp;

                            this.HitTheBrick(brick);
                            return 1;
                        }
                        {
                            // Reached whenever the aimed ray misses the top strip.
                            bool temp = right;
                            right = left;
                            left = temp;

                            this.HitTheBrick(brick);
                            return 1;
                        }
                    }

                    else
                    {
                        // No top crossing: a ball moving left is tested against the brick's right
                        // edge line and one moving right against its left edge line, and a
                        // crossing reverses horizontal motion.
                        if (left == true)
                        {
                            float? sideCollision = r.Intersects(rightPlane);
                            if (sideCollision != null)
                            {
                                bool temp = right;
                                right = left;
                                left = temp;

                                this.HitTheBrick(brick);
                                return 1;
                            }
                        }

                        else if (right == true)
                        {
                            float? sideCollision = r.Intersects(leftPlane);
                            if (sideCollision != null)
                            {
                                {
                                    bool temp = right;
                                    right = left;
                                    left = temp;

                                    this.HitTheBrick(brick);
                                    return 1;
                                }
                            }
                        }
                    }
                    // Touching but no face matched: nothing changes and CheckCollisionWithBricks
                    // goes on to the next brick.
                    return 3;
                }

                else if (up)
                {
                    // Moving up mirrors the downward case with the bottom edge line, the neighbour
                    // below and the bottom strip sides[3].
                    float? topCollision = r.Intersects(bottom);
                    if (topCollision != null)
                    {
                        if (HasNeighbours(Direction.Down, brick, bricks))
                        {
                            bool temp = right;
                            right = left;
                            left = temp;

                            this.HitTheBrick(brick);
                            return 1;
                        }
                        Microsoft.Xna.Framework.Vector2 ballCenter = new Vector2(ballSphere.Center.X, ballSphere.Center.Y);
                        Microsoft.Xna.Framework.Vector2 brickUpSideCenter = new Vector2(brick.X + 26.5f, brick.Y + 10.5f);

                        Microsoft.Xna.Framework.Vector2 norm = Microsoft.Xna.Framework.Vector2.Normalize(brickUpSideCenter - ballCenter);

                        Microsoft.Xna.Framework.Ray rFloat = new Microsoft.Xna.Framework.Ray(new Microsoft.Xna.Framework.Vector3(ballCenter, 0),
                                                                                    new Microsoft.Xna.Framework.Vector3(norm, 0));

                        float? sideCollision = rFloat.Intersects(sides[3]);
                        if (sideCollision != null)
                        {
                            bool temp = up;
                            up = down;
                            down = temp;

                            this.HitTheBrick(brick);
                            return 1;
                        }
                        {
                            bool temp = right;
                            right = left;
                            left = temp;

                            this.HitTheBrick(brick);
                            return 1;
                        }
                    }

                    else
                    {
                        if (left == true)
                        {
                            float? sideCollision = r.Intersects(rightPlane);
                            if (sideCollision != null)
                            {
                                bool temp = right;
                                right = left;
                                left = temp;

                                this.HitTheBrick(brick);
                                return 1;
                            }
                        }

                        else if (right == true)
                        {
                            float? sideCollision = r.Intersects(leftPlane);
                            if (sideCollision != null)
                            {
                                bool temp = right;
                                right = left;
                                left = temp;

                                this.HitTheBrick(brick);
                                return 1;
                            }
                        }
                    }
                    return 3;
                }
            }
            // Also reached when neither vertical flag is set.
            return 0;
        }

        /// <summary>
        /// Soft bricks lose one from hits per strike while hits is above 0, and are destroyed on
        /// the strike after it reaches 0, so hits of 2 takes three strikes. Destroying a brick
        /// starts the ball's hit animation and removes the brick from later collision tests. Hard
        /// bricks are never damaged and do not restart lastHitTime.
        /// </summary>
        private void HitTheBrick(Brick brick)
        {
            if (brick.hardOne == false)
            {
                if (brick.hits > 0)
                {
                    brick.HitNotDestroyed = true;
                    brick.hits--;
                    soundBank.PlayCue("SND20 (2)");
                    lastTouchedBrick = brick;
                }
                else
                {
                    brick.hit = true;
                    this.hit = true;
                    soundBank.PlayCue("SND12");
                    lastTouchedBrick = null;
                }
                lastHitTime = 0;
            }
            else
            {
                soundBank.PlayCue("SND20 (2)");
                lastTouchedBrick = brick;
            }

            // rspeed wraps to 0 once it passes 80.
            if (rspeed > 80)
            {
                rspeed = 0;
            }
        }

        /// <summary>
        /// Swaps the flags of one axis: Left and Right both reverse horizontal motion, and Up and
        /// Down both reverse vertical motion.
        /// </summary>
        private void ProcessBounce(Direction direction)
        {
            switch (direction)
            {
                case Direction.Left:
                    {
                        bool temp = left;
                        left = right;
                        right = temp;
                        return;
                    }
                case Direction.Right:
                    {
                        bool temp = left;
                        left = right;
                        right = temp;
                        return;
                    }
                case Direction.Up:
                    {
                        bool temp = up;
                        up = down;
                        down = temp;
                        return;
                    }
                case Direction.Down:
                    {
                        bool temp = up;
                        up = down;
                        down = temp;
                        return;
                    }
            }
        }

        /// <summary>
        /// Reverses the axis of the struck side, and also the other axis when the brick has a
        /// touching neighbour on that side; then nudges X speed and damages the brick.
        /// </summary>
        private void TryChangeCourse(Direction direction, Brick brick, List<Brick> bricks)
        {
            switch (direction)
            {
                case Direction.Left:
                    {
                        if (!HasNeighbours(Direction.Left, brick, bricks))
                        {
                            this.ProcessBounce(Direction.Right);
                            this.RandomizeSpeeds();
                            this.HitTheBrick(brick);
                            return;
                        }
                        this.ProcessBounce(Direction.Right);
                        this.ProcessBounce(Direction.Up);
                        RandomizeSpeeds();

                        HitTheBrick(brick);
                        return;
                    }
                case Direction.Right:
                    {
                        if (!HasNeighbours(Direction.Right, brick, bricks))
                        {
                            this.ProcessBounce(Direction.Right);
                            this.RandomizeSpeeds();
                            this.HitTheBrick(brick);
                            return;
                        }
                        this.ProcessBounce(Direction.Right);
                        this.ProcessBounce(Direction.Up);
                        RandomizeSpeeds();

                        HitTheBrick(brick);
                        return;
                    }
                case Direction.Up:
                    {
                        if (!HasNeighbours(Direction.Up, brick, bricks))
                        {
                            this.ProcessBounce(Direction.Up);
                            this.RandomizeSpeeds();
                            this.HitTheBrick(brick);
                            return;
                        }
                        this.ProcessBounce(Direction.Up);
                        this.ProcessBounce(Direction.Right);
                        RandomizeSpeeds();

                        HitTheBrick(brick);
                        return;
                    }
                case Direction.Down:
                    {
                        if (!HasNeighbours(Direction.Down, brick, bricks))
                        {
                            this.ProcessBounce(Direction.Up);
                            this.RandomizeSpeeds();
                            this.HitTheBrick(brick);
                            return;
                        }
                        this.ProcessBounce(Direction.Up);
                        this.ProcessBounce(Direction.Right);
                        RandomizeSpeeds();

                        HitTheBrick(brick);
                        return;
                    }
            }
        }

        /// <summary>
        /// Centres ballSphere on the current position, then resolves bricks in list order, skipping
        /// destroyed ones, so at most one brick is struck per move and earlier bricks in the list
        /// take precedence. Results 0 and 3 keep the scan going.
        /// </summary>
        private void CheckCollisionWithBricks(List<Brick> bricks, double time)
        {
            ballSphere.Center.X = x + 7.5f;
            ballSphere.Center.Y = y + 7.5f;

            for (int i = 0; i < bricks.Count; i++)
            {
                if (!bricks[i].hit)
                {
                    byte result = CheckSpanishCollisions(ballSphere, bricks[i], bricks);

                    //BREAK - we do not want to detect collisions for brick we can't even see!
                    if (result == 1) // 1 == hit brick
                    {
                        break;
                    }
                }
            }

            // speed wraps to 0 above 80 here.
            if (speed > 80)
            {
                speed = 0;
            }

            // Grows on each frame in which a movement branch runs; paddle contact and soft-brick
            // hits reset it.
            lastHitTime += time;
        }

        /// <summary>
        /// Raises or lowers X speed by 2: up when Game1.RandomBetween(0, 5) returns more than 3,
        /// down otherwise. rspeed counts calls and wraps above 60.
        /// </summary>
        private void RandomizeSpeeds()
        {
            rspeed += 1;
            if (Game1.RandomBetween(0, 5) > 3)
            {
                this.velocity.X += 2;
            }
            else
            {
                this.velocity.X -= 2;
            }

            if (rspeed > 60)
            {
                rspeed = 0;
            }
        }

        /// <summary>
        /// Looks for another brick touching currentBrick on the given side, skipping the brick
        /// itself by Equals. Left and right need the same Y and edges that meet exactly; up and
        /// down need the same X and a one-pixel gap. E.g. a brick at Y 50 with Height 20 has a Down
        /// neighbour only at Y 71. Destroyed bricks still count.
        /// </summary>
        public static bool HasNeighbours(Direction direction, Brick currentBrick, List<Brick> bricks)
        {
            for (int i = 0; i < bricks.Count; i++)
            {
                if (!bricks[i].Equals(currentBrick))
                {
                    switch (direction)
                    {
                        case Direction.Left:
                            {
                                if (bricks[i].X + bricks[i].Width == currentBrick.X && bricks[i].Y == currentBrick.Y)
                                {
                                    return true;
                                }
                                break;
                            }
                        case Direction.Right:
                            {
                                if (bricks[i].X == currentBrick.X + currentBrick.Width && bricks[i].Y == currentBrick.Y)
                                {
                                    return true;
                                }
                                break;
                            }

                        case Direction.Up:
                            {
                                if (bricks[i].Y + bricks[i].Height + 1 == currentBrick.Y && currentBrick.X == bricks[i].X)
                                {
                                    return true;
                                }
                                break;
                            }
                        case Direction.Down:
                            {
                                if (currentBrick.Y + currentBrick.Height + 1 == bricks[i].Y && currentBrick.X == bricks[i].X)
                                {
                                    return true;
                                }
                                break;
                            }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unglues the ball and launches it upward toward a random side.
        /// </summary>
        internal void Release()
        {
            this.przyklejony = false;

            Random r = new Random();
            // Random.Next(100) gives 0 to 99, so values 51 to 99 send the ball left and 0 to 50
            // send it right.
            if (r.Next(100) > 50)
            {
                this.left = true;
                this.right = false;
            }
            else
            {
                this.left = false;
                this.right = true;
            }
            this.up = true;
            this.down = false;

            // Either way the launch is steep: Y is 280 + speed plus up to RandomBetween(0, 20),
            // and X is 120 + speed less up to RandomBetween(0, 10).
            if (lastVelocity.X != 0)
            {
                this.velocity.Y = 280 + this.speed + (int)Game1.RandomBetween(0, 20);
                this.velocity.X = 120 + this.speed - (int)Game1.RandomBetween(0, 10);
            }
            else
            {
                this.velocity.Y = 280 + this.speed + (int)Game1.RandomBetween(0, 20);
                this.velocity.X = 120 + this.speed - (int)Game1.RandomBetween(0, 10);
            }
        }
    }
}
