/*
 * Base class for every drawn game object, holding position, size, a sprite sheet and animation
 * timing. Subclasses advance ActualFrame whenever LastTime passes their own threshold, and they
 * override Draw and Update, which do nothing here.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Arkanoid
{
    class BasicItem
    {
        protected Texture2D frames;
        private Int32 actualFrame;
        /// <summary>
        /// Seconds accumulated since the last animation step; subclasses set it back to zero after
        /// each step.
        /// </summary>
        private double lastTime;
        /// <summary>
        /// Marks an object for removal; subclasses set it when the object leaves play or finishes
        /// its animation.
        /// </summary>
        private bool gone;

        protected Int32 width;
        protected Int32 height;
        protected float x;
        protected float y;
        public Offset offset;

        public Int32 ActualFrame
        {
            get { return actualFrame; }
            set { actualFrame = value; }
        }

        public float X
        {
            get { return this.x; }
            set { this.x = value; }
        }

        public float Y
        {
            get { return this.y; }
            set { this.y = value; }
        }


        public double LastTime
        {
            get { return lastTime; }
            set { lastTime = value; }
        }

        public bool Gone
        {
            get { return this.gone; }
            set { this.gone = value; }
        }

        public Int32 Width
        {
            get { return this.width; }
        }

        public Int32 Height
        {
            get { return this.height; }
        }

        /// <summary>
        /// The offset is added to the given coordinates, so callers pass positions relative to the
        /// playfield; for example, (100, 50) with offset (30, 20) lands at (130, 70).
        /// </summary>
        public BasicItem(float _x, float _y, Texture2D _frames, Int32 _width, Int32 _height, Offset _offset)
        {
            x = _x + _offset.X;
            y = _y + _offset.Y;
            frames = _frames;
            width = _width;
            height = _height;
            offset = _offset;
        }

        public BasicItem() { }

        public virtual void Draw(SpriteBatch spriteBatch) { }
        public virtual void Update(double elapsedTime) { }
    }
}
