/*
 * Provides a comparer that treats two objects as equal only when they are the same reference. It
 * also provides an extension that calls an action once for every index tuple of an array of any
 * rank.
 */
namespace System
{
    public class ReferenceEqualityComparer : System.Collections.Generic.EqualityComparer<System.Object>
    {
        public ReferenceEqualityComparer()
        {

        }

        public override bool Equals(System.Object x, System.Object y)
        {
            return ReferenceEquals(x, y);
        }

        public override int GetHashCode(System.Object obj)
        {
            // Null hashes to 0. The same reference always gives the same hash, whatever the object's
            // own GetHashCode does, which is all Equals needs.
            if (obj == null) return 0;
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }
}

namespace System.ArrayExtensions
{
    public static class ArrayExtensions
    {
        public static void ForEach(this System.Array array, System.Action<System.Array, int[]> action)
        {
            // An empty array returns here, because the walker would otherwise still call the
            // action once at all-zero indices.
            if (array.LongLength == 0) return;
            ArrayTraverse walker = new ArrayTraverse(array);
            // The same Position array is passed on each call and changed between calls, so an
            // action that keeps it must copy it.
            do action(array, walker.Position);
            while (walker.Step());
        }
    }

    internal class ArrayTraverse
    {
        public int[] Position;
        private int[] maxLengths;

        public ArrayTraverse(System.Array array)
        {
            maxLengths = new int[array.Rank];
            for (int i = 0; i < array.Rank; ++i)
            {
                maxLengths[i] = array.GetLength(i) - 1;
            }
            Position = new int[array.Rank];
        }

        /// <summary>
        /// Advances like an odometer with dimension 0 changing fastest. For a 2 by 3 array it gives
        /// (0,0), (1,0), (0,1), (1,1), (0,2), (1,2), then returns false.
        /// </summary>
        public bool Step()
        {
            for (int i = 0; i < Position.Length; ++i)
            {
                if (Position[i] < maxLengths[i])
                {
                    Position[i]++;
                    for (int j = 0; j < i; j++)
                    {
                        Position[j] = 0;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
