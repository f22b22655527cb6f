// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
namespace FarseerPhysics.Common
{
    /// <summary>
    /// 3 values of one type stored inline, indexed from 0.
    /// </summary>
    internal struct FixedArray3<T>
    {
        public T Value0;
        public T Value1;
        public T Value2;

        public T this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:
                        return Value0;
                    case 1:
                        return Value1;
                    case 2:
                        return Value2;
                    default:
                        throw new System.IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0:
                        Value0 = value;
                        break;
                    case 1:
                        Value1 = value;
                        break;
                    case 2:
                        Value2 = value;
                        break;
                    default:
                        throw new System.IndexOutOfRangeException();
                }
            }
        }
    }
}
