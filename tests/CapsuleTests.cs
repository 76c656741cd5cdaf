/*
 * Covers the capsules, the laser, the monsters and the bonus level by running the game frame by
 * frame through Driver and reading its private fields. Capsules are put in by hand just above the
 * paddle, so a catch comes in the next frame. A Random subclass that always gives its highest
 * value forces the game's chance rolls. The expected results rest on the first map's layout and on
 * one update per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Arkanoid;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    // Jobs 5, 6, 9 and 17: capsules, monsters, the bonus level and the effects they set off.
    public class CapsuleTests
    {
        /// <summary>A Random whose every draw is the highest it may give: capsules and monsters always come.</summary>
        class Highest : Random
        {
            /// <summary>
            /// Next(min, max) never returns max, so max - 1 is the highest value it can give. Only
            /// this overload is overridden, so other Random calls still give ordinary values.
            /// </summary>
            public override int Next(int min, int max) => max - 1;
        }

        static Barel Drop(Driver d, BarelType type, string image, float x, float y)
        {
            // Barel takes playfield coordinates, so the offset is subtracted from the screen
            // position given.
            var barel = new Barel(x - d.Offset.X, y - d.Offset.Y, d.Image("Barels\\" + image), type, d.Offset, d.Sounds);
            // Adding straight to the game's own list puts a capsule in play without breaking a
            // brick or rolling a chance.
            d.Get<List<Barel>>("barels").Add(barel);
            return barel;
        }

        static void Catch(Driver d, BarelType type, string image)
        {
            // The capsule is placed 20 px in from the paddle's left edge and 10 px above it, where
            // the callers expect one frame to catch it.
            Drop(d, type, image, d.Paddle.X + 20, d.Paddle.Y - 10);
            d.Frames(1);
        }

        [Fact]
        public void EachCaughtCapsuleScoresAndTakesEffect()
        {
            using var d = new Driver();
            d.Menu("New game");
            d.Press(Keys.Space);
            Catch(d, BarelType.Live, "live");
            // A new game starts with 3 lives, so a Live capsule brings 4, and each catch adds 100
            // to levelScore.
            Assert.Equal(4, d.Get<int>("lives"));
            Assert.Equal(100, d.Get<long>("levelScore"));
            Catch(d, BarelType.Slow, "slow");
            Assert.True(d.Balls[0].slow);
            Assert.Equal(70, d.Balls[0].velocity.Y);
            // Each catch cancels the effect before it: Glue clears slow, Extendent clears glue and
            // TripleBall clears extend.
            Catch(d, BarelType.Glue, "glue");
            Assert.True(d.Paddle.glue);
            Assert.False(d.Balls[0].slow);
            Catch(d, BarelType.Extendent, "extendent");
            Assert.True(d.Paddle.extend);
            Assert.False(d.Paddle.glue);
            // After 130 frames the extended paddle is 123 px wide.
            d.Frames(130);
            Assert.Equal(123, d.Paddle.Width);
            Catch(d, BarelType.TripleBall, "tripleball");
            // The extra balls are counted one frame after the catch.
            d.Frames(1);
            Assert.Equal(3, d.Balls.Count);
            Assert.False(d.Paddle.extend);
            Catch(d, BarelType.Laser, "laser");
            Assert.True(d.Paddle.laser);
            Catch(d, BarelType.BonusLevel, "bonus-level");
            d.Frames(1);
            // The bonus capsule moves the right wall to 700 px right of the offset, compared with
            // 626 in a fresh game, as the last case checks.
            Assert.Equal(700 + d.Offset.X, d.Paddle.rightBound);
        }

        [Fact]
        public void LaserBeamsLeaveThePaddleEndsAndBreakBricksAndMonsters()
        {
            using var d = new Driver();
            d.Menu("New game");
            Catch(d, BarelType.Laser, "laser");
            // The brick chosen has no brick below it, so a beam coming up from the paddle reaches
            // it first.
            Brick brick = d.Bricks.First(b => b.hits == 0 && !b.hardOne && !Ball.HasNeighbours(Direction.Down, b, d.Bricks));
            // With the paddle 5 px left of the brick, the left beam, fired at paddle X + 5, starts
            // at the brick's left edge.
            d.Paddle.X = brick.X - 5;
            // The monster stands 70 px right of the brick, so the right beam at paddle X + 88,
            // which is brick X + 83, runs into it.
            var monster = new Monster((int)brick.X + 70 - d.Offset.X, 400, true, d.Image("monster\\monster-01-60px-x20"),
                d.Image("explosion\\explosion_part1"), d.Image("explosion\\explosion_part2"), d.Offset, d.Sounds);
            d.Get<List<Monster>>("monsters").Add(monster);
            // Holding Control for one frame fires one pair of beams.
            d.Hold(Keys.LeftControl);
            d.Frames(1);
            d.Hold();
            var beams = d.Get<List<Laser>>("laserBeams");
            Assert.Equal(new[] { d.Paddle.X + 5, d.Paddle.X + 88 }, beams.Select(b => b.X));
            d.Frames(60);
            Assert.Empty(beams);
            Assert.DoesNotContain(brick, d.Bricks);
            Assert.True(monster.hit);
            // The score is 100 for the laser capsule, 10 for the brick and 200 for the monster.
            Assert.Equal(100 + 10 + 200, d.Get<long>("levelScore"));
        }

        [Fact]
        public void BrokenBricksDropCapsulesAndAMissedOneFallsOut()
        {
            using var d = new Driver();
            d.Menu("New game");
            // With every roll at its highest, one broken brick is sure to drop a capsule, and its
            // kind comes out as BonusLevel.
            d.Set("rand", new Highest());
            d.Bricks.First(b => !b.hardOne).hit = true;
            d.Frames(1);
            Barel barel = Assert.Single(d.Get<List<Barel>>("barels"));
            Assert.Equal(BarelType.BonusLevel, barel.barelType);
            // The paddle is at the left wall and the capsule is 60 px inside the right wall, so it
            // falls past the paddle. The 400 frames that follow let it drop off the playfield and
            // be removed.
            d.Paddle.X = d.Paddle.leftBound;
            barel.X = d.Paddle.rightBound - 60;
            d.Frames(400);
            Assert.Empty(d.Get<List<Barel>>("barels"));
            // Only the brick's 10 points count, because a missed capsule scores nothing.
            Assert.Equal(10, d.Get<long>("levelScore"));
        }

        [Fact]
        public void AStalledLevelWithFewBricksLeftDropsAHelpingCapsule()
        {
            using var d = new Driver();
            d.Menu("New game");
            var barels = d.Get<List<Barel>>("barels");
            // On a full map, 10.5 s without a hit drops nothing.
            d.Set("lastHitTime", 10.5f);
            d.Frames(1);
            Assert.Empty(barels);
            d.Bricks.RemoveAll(b => !b.hardOne && d.Bricks.Count(o => !o.hardOne) > 3);
            d.Set("lastHitTime", 10.5f);
            d.Frames(1);
            // With few breakable bricks left, the same stall drops exactly one capsule, either
            // TripleBall or Laser.
            Assert.Contains(Assert.Single(barels).barelType, new[] { BarelType.TripleBall, BarelType.Laser });
        }

        [Fact]
        public void MonstersComeFromTheTopLandOnBricksAndDieOnThePaddle()
        {
            using var d = new Driver();
            d.Menu("New game");
            d.Set("rand", new Highest());
            // With the highest rolls, a monster appears at once, 10 to 12 px below the playfield
            // top.
            d.Frames(1);
            var monsters = d.Get<List<Monster>>("monsters");
            Monster monster = monsters[0];
            Assert.InRange(monster.Y, 10 + d.Offset.Y, 12 + d.Offset.Y);
            // Rolls go back to ordinary chance, so no further monsters are forced.
            d.Set("rand", new Random());
            Brick brick = d.Bricks[5];
            monster.X = brick.X;
            monster.Y = brick.Y - 100;
            // Put 100 px above a brick, it falls for 45 frames and settles about 60 px above the
            // brick's top.
            d.Frames(45);
            Assert.InRange(monster.Y, brick.Y - 62, brick.Y - 58);

            float y = monster.Y;
            float x = monster.X;
            // Resting on the brick, it keeps its height but moves sideways.
            d.Frames(10);
            Assert.Equal(y, monster.Y);
            Assert.NotEqual(x, monster.X);

            // Touching the paddle kills the monster for 200 points. The next frame switches the
            // bloom to Blurry, and within 140 frames the dead monster leaves the list.
            monster.Y = d.Paddle.Y - 30;
            monster.X = d.Paddle.X + 60;
            d.Frames(1);
            Assert.True(monster.hit);
            Assert.Equal(200, d.Get<long>("levelScore"));
            d.Frames(1);
            Assert.Equal("Blurry", d.Get<BloomPostprocess.BloomComponent>("bloom").Settings.Name);
            d.Frames(140);
            Assert.DoesNotContain(monster, monsters);
        }

        [Fact]
        public void ACaughtCapsuleFlashesTheBloom()
        {
            using var d = new Driver();
            d.Menu("New game");
            Catch(d, BarelType.Live, "live");
            // A catch switches the bloom to Saturated4, and within 40 frames it is back to Subtle.
            Assert.Equal("Saturated4", d.Get<BloomPostprocess.BloomComponent>("bloom").Settings.Name);
            d.Frames(40);
            Assert.Equal("Subtle", d.Get<BloomPostprocess.BloomComponent>("bloom").Settings.Name);
        }

        /// <summary>Catches the bonus capsule, drives the paddle through the opened wall and plays the bonus map.</summary>
        static void EnterBonusMap(Driver d)
        {
            Catch(d, BarelType.BonusLevel, "bonus-level");
            // Holding Right for 150 frames drives the paddle through the opened right wall, which
            // brings up the BonusLevel screen.
            d.Hold(Keys.Right);
            d.Frames(150);
            d.Hold();
            Assert.Equal(GameState.BonusLevel, d.State);
            d.Press(Keys.Enter);
            Assert.Equal(GameState.Game, d.State);
            // Places adds the offset to each map position and takes 10 from y, so equal lists mean
            // the bricks of the bonus map were laid.
            Assert.Equal(d.Places("Maps/Bonus/bonus.map"), d.Places());
        }

        [Fact]
        public void ThroughTheOpenedWallTheBonusMapIsPlayedThenTheNextLevel()
        {
            using var d = new Driver();
            d.Menu("New game");
            EnterBonusMap(d);
            d.Press(Keys.Space);
            // A ball 700 px below the playfield top is lost in the next frame.
            d.Balls[0].Y = 700 + d.Offset.Y;
            d.Frames(1);
            Assert.Equal(GameState.LifeLostScreen, d.State);
            d.Press(Keys.Enter);
            // Once the bonus map is over, play goes on to the second map, not back to the first.
            d.ClearToLevelTwo();
        }

        [Fact]
        public void AnEndedOrLoadedGameLeavesNoBonusToTheNext()
        {
            using var d = new Driver();
            d.Menu("New game");
            // The save is taken before the bonus is entered and loaded while on the bonus map, and
            // the loaded game must still go on to level two.
            d.Press(Keys.Escape);
            d.Menu("Save game");
            d.Press(Keys.Enter);
            d.Press(Keys.Escape);
            d.Menu("Resume");
            EnterBonusMap(d);
            d.Press(Keys.Escape);
            d.Menu("Load game");
            d.Press(Keys.Enter);
            d.Press(Keys.Enter);
            d.ClearToLevelTwo();

            d.Press(Keys.Enter);
            // A bonus caught and then ended with End game must not carry into the new game, whose
            // right wall is back at 626.
            Catch(d, BarelType.BonusLevel, "bonus-level");
            d.Press(Keys.Escape);
            d.Menu("End game");
            d.Menu("New game");
            Assert.Equal(626 + d.Offset.X, d.Paddle.rightBound);
            EnterBonusMap(d);
            d.Press(Keys.Escape);
            d.Menu("End game");
            d.Menu("New game");
            d.ClearToLevelTwo();
        }
    }
}
