/*
 * Unit tests for the game rules: the paddle is clamped to its walls, a brick's neighbours are
 * found on the brick grid, bonus score marks stop advancing after the last one, and a laser beam
 * is absorbed by hard bricks and by bricks with hits left.
 */
using System.Collections.Generic;
using Arkanoid;
using Xunit;

namespace Tests
{
    // The rules under the jobs: paddle bounds, brick neighbours, score marks, laser strikes.
    public class RulesTests
    {
        static readonly Offset offset = new Offset(100, 10);

        /// <summary>
        /// Places a brick on a grid whose columns are 53 apart from x 20 and whose rows are 22
        /// apart from y 100, so At(3, 1) sits at (179, 122).
        /// </summary>
        static Brick At(int column, int row, bool hard = false, int hits = 0) =>
            new Brick(20 + 53 * column, 100 + 22 * row, null, null, hard, hits, offset);

        [Fact]
        public void ThePaddleSnapsToTheWallsItIsMovedPast()
        {
            var paddle = new Palette(300, 650, null, null, null, offset, null);
            paddle.Move(300);
            Assert.Equal(300, paddle.X);
            paddle.Move(0);
            Assert.Equal(paddle.leftBound, paddle.X);
            // Moving to ten short of the right wall would push the paddle's right edge past that
            // wall, so X snaps to rightBound minus Width.
            paddle.Move(paddle.rightBound - 10);
            Assert.Equal(paddle.rightBound - paddle.Width, paddle.X);
            paddle.Move(2000);
            Assert.Equal(paddle.rightBound - paddle.Width, paddle.X);
            // Reset recomputes rightBound from the offset whatever it was set to, giving 626 plus
            // 100, or 726, here.
            paddle.rightBound = 700;
            paddle.Reset();
            Assert.Equal(626 + offset.X, paddle.rightBound);
        }

        [Fact]
        public void NeighboursAreTheBricksBesideAboveAndBelowOnTheGrid()
        {
            Brick middle = At(3, 1);
            var bricks = new List<Brick> { At(2, 1), middle, At(3, 2) };
            // At(2, 1) is directly left of the middle brick and At(3, 2) directly below it, while
            // the grid has no brick at (4, 1) or (3, 0).
            Assert.True(Ball.HasNeighbours(Direction.Left, middle, bricks));
            Assert.False(Ball.HasNeighbours(Direction.Right, middle, bricks));
            Assert.False(Ball.HasNeighbours(Direction.Up, middle, bricks));
            Assert.True(Ball.HasNeighbours(Direction.Down, middle, bricks));
        }

        [Fact]
        public void ScoreMarksRunOutAfterTheLast()
        {
            var marks = new BonusMarks();
            Assert.True(marks.Next());
            Assert.True(marks.Next());
            Assert.True(marks.Next());
            // After three advances Current holds 100000, and a fourth Next returns false and
            // leaves it unchanged.
            Assert.Equal(100000, marks.Current);
            Assert.False(marks.Next());
            Assert.Equal(100000, marks.Current);
        }

        [Fact]
        public void ABeamStopsAtAHardBrickAndCountsDownABrickWithHitsLeft()
        {
            using var d = new Driver();
            Brick hard = At(0, 0, hard: true), tough = At(2, 0, hits: 1);
            var bricks = new List<Brick> { hard, tough };
            long score = 0;
            foreach (Brick brick in bricks)
            {
                // Each beam starts just below its brick and is updated once before its collisions
                // are checked.
                var beam = new Laser(brick.X + 10, brick.Y + 30, null, offset, d.Sounds);
                beam.Upadate(0.02);
                beam.CheckCollisions(new List<Monster>(), bricks, ref score);
                Assert.True(beam.Gone);
            }
            // The hard brick stops the beam but is never marked hit, while the tough brick loses
            // its last extra hit and is only flagged as hit but not destroyed.
            Assert.False(hard.hit);
            Assert.Equal((0, true, false), (tough.hits, tough.HitNotDestroyed, tough.hit));
            // A later update of the tough brick returns null and clears that flag.
            Assert.Null(tough.Upadte(0.2));
            Assert.False(tough.HitNotDestroyed);
        }
    }
}
