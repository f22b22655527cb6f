using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TheBridge.Mathematics.AreaRegions
{
    /// <summary>
    /// The union of several regions. An empty one contains no point.
    /// </summary>
    internal class ContainingArea
    {
        private readonly List<AreaRegion> regions = new List<AreaRegion>();

        public ContainingArea()
        {
        }

        public ContainingArea(AreaRegion region)
        {
            Add(region);
        }

        public void Add(AreaRegion region)
        {
            regions.Add(region);
        }

        public bool Contains(Vector2 point)
        {
            return Contains(ref point);
        }

        public bool Contains(ref Vector2 point)
        {
            for (int i = 0; i < regions.Count; i++)
            {
                if (regions[i].Contains(ref point))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the point to a random place in one of the regions, taking them in turn by the given running count.
        /// </summary>
        public void RandomPoint(ref Vector2 point, Random random, int index)
        {
            regions[index % regions.Count].RandomPoint(ref point, random);
        }
    }
}
