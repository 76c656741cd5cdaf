/*
 * A brick of the level. Ball and Laser count its hits down and set HitNotDestroyed while it holds,
 * or hit once it breaks; a hard one never breaks. Upadte hands the broken brick back to the game,
 * which removes it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Arkanoid
{
    class Brick : BasicItem
    {
        public BoundingBox bBox;
        public bool hardOne;
        public Int32 hits;
        public bool hit;
        /// <summary>
        /// Set when a hit leaves the brick standing; it then flashes for 0.1 s.
        /// </summary>
        public bool HitNotDestroyed;
        Texture2D shadow;

        public Brick(float _x, float _y, Texture2D _frames, Texture2D _shadow, bool _hardOne, Int32 _hits, Offset _of)
            : base(_x, _y, _frames, 53, 21, _of)
        {
            shadow = _shadow;
            hardOne = _hardOne;
            hits = _hits;
            bBox = new BoundingBox(new Vector3(X, Y, 0), new Vector3(X + Width, Y + Height, 0));
        }

        public Brick Upadte(double elapsedTime)
        {
            if (HitNotDestroyed)
            {
                LastTime += elapsedTime;
                if (LastTime > 0.1)
                {
                    HitNotDestroyed = false;
                    LastTime = 0;
                }
            }
            if (hit)
                return this;
            return null;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(shadow, new Vector2(x + 5, y + 5), Color.White);
            spriteBatch.Draw(frames, new Vector2(x, y), HitNotDestroyed ? Color.Gray : Color.White);
        }
    }
}
