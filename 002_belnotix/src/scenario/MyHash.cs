/*
 * Set of unique integer grid points, each packed into one key.
 */
using System.Collections.Generic;

namespace scenario
{
    internal class MyHash
    {
        private HashSet<int> _set;

        public bool Add(int x, int y)
        {
            // For example, (5, 2) gives 2053; Clear must run first to create the set.
            int key = y * 1024 + x; // x < 1024
            return _set.Add(key);
        }

        public void Clear()
        {
            if (_set == null)
            {
                _set = new HashSet<int>();
            }
            else
            {
                _set.Clear();
            }
        }
    }
}
