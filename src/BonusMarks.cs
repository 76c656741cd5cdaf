/*
 * Holds a fixed ascending list of score thresholds and steps through them one at a time. Current
 * starts at the first threshold, and each call to Next moves it on until the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Arkanoid
{
    public class BonusMarks
    {
        private long current;
        public long Current
        {
            get { return current; }
        }
        private List<long> values = new List<long>();
        private int i = 0;
        public BonusMarks()
        {
            values.Add(10000);
            values.Add(30000);
            values.Add(60000);
            values.Add(100000);
            current = values[0];
        }

        public bool Next()
        {
            // Stops at the last threshold. With four values, Next returns true three times and
            // then false, and Current stays at 100000.
            if (i + 1 < values.Count)
            {
                current = values[++i];
                return true;
            }
            else
                return false;            
        }        
    }
}
