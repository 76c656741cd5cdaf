/*
 * Covers the core of play: a new game from the first map, the paddle and the stuck ball, bounces,
 * brick hits and scoring, lives, extra-life marks, level changes and the pause menu. Each case
 * starts a game through the menus with Driver. It then moves objects or sets Game1's private
 * fields directly, reaching the wanted case in a few frames instead of playing it out. Positions
 * are screen pixels with the playfield offset already added.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Arkanoid;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    // Jobs 3, 4, 7, 8 and 10: a new game, play, lives, levels and the pause menu.
    public class PlayTests
    {
        [Fact]
        public void NewGameLaysTheFirstMapsBricksWithPaddleAndStuckBall()
        {
            using var d = new Driver();
            d.Menu("New game");
            Assert.Equal(GameState.Game, d.State);
            Assert.Equal(d.Places("Maps/level01.map"), d.Places());
            // levelEnd counts the breakable bricks still standing, leaving hard ones out.
            Assert.Equal(d.Bricks.Count(b => !b.hardOne), d.Get<int>("levelEnd"));
            Ball ball = Assert.Single(d.Balls);
            Assert.True(ball.przyklejony);
            // The stuck ball sits 44 px in from the paddle's left edge and keeps that place while
            // the paddle moves.
            Assert.Equal(d.Paddle.X + 44, ball.X);
        }

        [Fact]
        public void ArrowKeysMoveThePaddleUpToTheWall()
        {
            using var d = new Driver();
            d.Menu("New game");
            float x = d.Paddle.X;
            d.Hold(Keys.Left);
            d.Frames(10);
            Assert.True(d.Paddle.X < x);
            d.Frames(120);
            d.Hold();
            // After 130 frames of Left, the paddle has stopped at most 8 px left of leftBound.
            Assert.InRange(d.Paddle.X, d.Paddle.leftBound - 8, d.Paddle.leftBound);
            Assert.Equal(d.Paddle.X + 44, d.Balls[0].X);
        }

        [Fact]
        public void SpaceReleasesTheBallAndItLeavesByItselfAfterFiveSeconds()
        {
            using var d = new Driver();
            d.Menu("New game");
            d.Press(Keys.Space);
            Assert.False(d.Balls[0].przyklejony);
            float y = d.Balls[0].Y;
            d.Frames(5);
            Assert.True(d.Balls[0].Y < y);

            d.Set("currentLevel", -1);
            d.Press(Keys.Escape);
            d.Menu("End game");
            d.Menu("New game");
            // However long it has gone without a hit, a stuck ball stays on the paddle.
            y = d.Balls[0].Y;
            // The ball's own lastHitTime is a double, while the game's field of the same name is a
            // float.
            typeof(Ball).GetField("lastHitTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(d.Balls[0], 10.5);
            d.Frames(3);
            Assert.Equal(y, d.Balls[0].Y);
            // At 4.99 s since release time was counted, two more frames pass 5 s and the ball is
            // let go.
            d.Set("lastReleaseTime", 4.99);
            d.Frames(2);
            Assert.False(d.Balls[0].przyklejony);
        }

        [Fact]
        public void BallBouncesOffTheWallAndThePaddle()
        {
            using var d = new Driver();
            d.Menu("New game");
            d.Press(Keys.Space);
            Ball ball = d.Balls[0];
            // Two pixels from the left wall and moving left, the ball turns right within three
            // frames.
            ball.X = ball.leftBound + 2;
            ball.left = true; ball.right = false;
            d.Frames(3);
            Assert.True(ball.right);

            // Sixteen pixels above the paddle and falling, the ball turns up within three frames.
            ball.Y = d.Paddle.Y - 16;
            ball.X = d.Paddle.X + 40;
            ball.up = false; ball.down = true;
            d.Frames(3);
            Assert.True(ball.up);
        }

        /// <summary>Puts the ball under a brick, flying straight up at it, and plays until it touches.</summary>
        static void Strike(Driver d, Brick brick)
        {
            Ball ball = d.Balls[0];
            ball.przyklejony = false;
            // From 20 px below the brick at 250 px/s straight up, the ball reaches it in a few
            // frames. At most 20 frames run, stopping as soon as the ball turns.
            ball.X = brick.X + 20;
            ball.Y = brick.Y + brick.Height + 20;
            ball.velocity.X = 0;
            ball.velocity.Y = 250;
            ball.up = true; ball.down = false;
            for (int i = 0; i < 20 && ball.up; i++)
                d.Frames(1);
            Assert.True(ball.down);
        }

        [Fact]
        public void BricksBreakForTenPointsHitsCountDownAndHardBricksStand()
        {
            using var d = new Driver();
            d.Menu("New game");
            // The brick chosen has nothing below it, so the ball rising from underneath hits it
            // and not a neighbour.
            Brick plain = d.Bricks.First(b => !b.hardOne && b.hits == 0 && !Ball.HasNeighbours(Direction.Down, b, d.Bricks));
            Brick tough = d.Bricks.First(b => b.hits > 0);
            Brick hard = d.Bricks.First(b => b.hardOne);
            int left = d.Get<int>("levelEnd");

            Strike(d, plain);
            // A brick broken in one frame is removed in the next.
            d.Frames(1);
            Assert.DoesNotContain(plain, d.Bricks);
            Assert.Equal(10, d.Get<long>("levelScore"));
            Assert.Equal(left - 1, d.Get<int>("levelEnd"));

            Strike(d, tough);
            Assert.Contains(tough, d.Bricks);
            // A brick with one hit left survives the first strike with hits at 0 and breaks on the
            // second.
            Assert.Equal(0, tough.hits);
            Strike(d, tough);
            d.Frames(1);
            Assert.DoesNotContain(tough, d.Bricks);

            Strike(d, hard);
            Strike(d, hard);
            Assert.Contains(hard, d.Bricks);
        }

        [Fact]
        public void LosingTheLastBallCostsALifeAndTheLastLifeEndsTheGame()
        {
            using var d = new Driver();
            d.Menu("New game");
            d.Press(Keys.Space);
            // At 700 px below the playfield top the only ball is past the paddle, which costs one
            // of the 3 lives.
            d.Balls[0].Y = 700 + d.Offset.Y;
            d.Frames(1);
            Assert.Equal(GameState.LifeLostScreen, d.State);
            Assert.Equal(2, d.Get<int>("lives"));
            d.Press(Keys.Enter);
            Assert.Equal(GameState.Game, d.State);

            // With one life left, the same loss ends the game.
            d.Set("lives", 1);
            d.Balls[0].Y = 700 + d.Offset.Y;
            d.Frames(1);
            Assert.Equal(GameState.GameOverScreen, d.State);
        }

        [Fact]
        public void ExtraLivesComeAtTheScoreMarks()
        {
            using var d = new Driver();
            d.Menu("New game");
            // A score of 10001 passes a bonus mark: one life is added and the next mark becomes
            // 30000, and a second frame adds nothing more.
            d.Set("levelScore", 10001L);
            d.Frames(1);
            Assert.Equal(4, d.Get<int>("lives"));
            Assert.Equal(30000, d.Get<BonusMarks>("currentBonusMark").Current);
            d.Frames(1);
            Assert.Equal(4, d.Get<int>("lives"));
        }

        [Fact]
        public void ClearingALevelLoadsTheNextAndTheLastOneWinsTheGame()
        {
            using var d = new Driver();
            d.Menu("New game");
            // The game has three maps, so clearing the third wins it.
            d.ClearToLevelTwo();
            d.Press(Keys.Enter);
            d.ClearLevel();
            d.Press(Keys.Enter);
            d.ClearLevel();
            Assert.Equal(GameState.YouWonScreen, d.State);
        }

        [Fact]
        public void EscapePausesResumeGoesOnAndEndGameResetsToTheMenu()
        {
            using var d = new Driver();
            d.Menu("New game");
            d.Set("score", 50L);
            d.Press(Keys.Escape);
            Assert.Equal(GameState.PauseMenu, d.State);
            d.Menu("Resume");
            Assert.Equal(GameState.Game, d.State);
            d.Press(Keys.Escape);
            d.Menu("End game");
            Assert.Equal(GameState.MenuScreen, d.State);
            // End game resets the level to -1, the score to 0 and the lives to 3.
            Assert.Equal((-1, 0L, 3), (d.Get<int>("currentLevel"), d.Get<long>("score"), d.Get<int>("lives")));
        }
    }
}
