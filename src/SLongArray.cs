/*
 * Bundles an int array with a separately stored length count.
 */
namespace PrineVio
{
    public struct SLongArray
    {
        public int length;
        public int[] flags;
    }
}
