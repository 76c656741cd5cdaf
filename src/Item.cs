/*
 * One brick of a level map as the map files store it: its place on the playfield, the image it is
 * drawn with, and how hard it is.
 */
using System;

namespace Arkanoid
{
    [Serializable]
    public class Item
    {
        public int x;
        public int y;
        /// <summary>
        /// Image file name such as "brix\\red.png"; without its extension it is the image key.
        /// </summary>
        public string path;
        public bool hardOne;
        public int hits;
    }
}
