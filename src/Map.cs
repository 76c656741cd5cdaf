/*
 * Serializable level layout holding brick items, a pattern path, and monster and capsule lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

namespace Arkanoid
{
    [Serializable]
    public class Map
    {
        public List<Item> bricks;
        public string patternPath;
        public List<Bonus> monsters;
        public List<Bonus> barels;
    }
}
