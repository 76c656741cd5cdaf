/*
 * Counts Update calls over each second of game time and writes that count into the game window
 * title. The title changes only once at least a second has accumulated.
 */
using Microsoft.Xna.Framework;

namespace Arkanoid
{
    public class FPSCounter : GameComponent
    {
        private float fps, totalTime, frames;
        private Game g;

        public FPSCounter(Game game)
            : base(game)
        {
            g = game;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            totalTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            frames++;
            if (totalTime >= 1)
            {
                // Keeps only the fractional part, so 1.02 becomes 0.02 and the extra time counts
                // toward the next second.
                totalTime -= (int)totalTime;    
                fps = frames;
                frames = 0;
                g.Window.Title = fps.ToString();

            }
            base.Update(gameTime);
        }
    }
}
