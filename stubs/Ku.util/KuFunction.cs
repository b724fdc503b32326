// Stand-in for KuFunction of the maker's Ku.util library, which can't be had: a small working
// replacement with only the members that ModData calls.
namespace Ku.util
{
    /// <summary>
    /// 字节位操作
    /// </summary>
    public class KuFunction
    {
        /// <summary>
        /// 读取从第 start 位起（第 0 位为最低位）的 length 位
        /// </summary>
        public static int GetBit(byte data, int start, int length)
        {
            return (data >> start) & ((1 << length) - 1);
        }

        /// <summary>
        /// 把 value 的低 length 位写到第 start 位起，其余位不变
        /// </summary>
        public static void SetBit(ref byte data, int start, int value, int length)
        {
            int mask = ((1 << length) - 1) << start;
            data = (byte)((data & ~mask) | ((value << start) & mask));
        }
    }
}
