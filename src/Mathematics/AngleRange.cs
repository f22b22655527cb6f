using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TheBridge.Mathematics
{
    /// <summary>
    /// A set of arcs of angles (in <see cref="RotationHelper"/>'s convention). Each arc runs from its first angle
    /// upwards to its second, across 2π if the second is smaller; either may lie outside [0, 2π). With no arc, it holds every angle.
    /// </summary>
    internal class AngleRange
    {
        private readonly List<float> starts = new List<float>();
        private readonly List<float> lengths = new List<float>();

        /// <summary>
        /// Adds the arc from one angle to another.
        /// </summary>
        public void Add(float from, float to)
        {
            float length = to - from;
            if (length < 0f)
                length += MathHelper.TwoPi;
            starts.Add(from);
            lengths.Add(length);
        }

        public bool IsInRange(float angle)
        {
            for (int i = 0; i < starts.Count; i++)
            {
                float fromStart = (angle - starts[i]) % MathHelper.TwoPi;
                if (fromStart < 0f)
                    fromStart += MathHelper.TwoPi;
                if (fromStart <= lengths[i])
                    return true;
            }
            return starts.Count == 0;
        }
    }
}
