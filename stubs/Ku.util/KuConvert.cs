// Stand-in for KuConvert of the maker's Ku.util library, which can't be had: a small working
// replacement with only the members that ModData calls.
using System;

namespace Ku.util
{
    /// <summary>
    /// BCD 码转换（低位字节在前）
    /// </summary>
    public class KuConvert
    {
        /// <summary>
        /// BCD 码转换成整数；半字节大于 9 时抛出异常
        /// </summary>
        public static int BcdToDec(byte[] data)
        {
            int value = 0;
            for (int i = data.Length - 1; i >= 0; i--)
            {
                int high = data[i] >> 4;
                int low = data[i] & 0x0F;
                if (high > 9 || low > 9)
                {
                    throw new FormatException("Not a BCD byte: " + data[i].ToString("X2"));
                }
                value = value * 100 + high * 10 + low;
            }
            return value;
        }

        /// <summary>
        /// 整数转换成 length 个字节的 BCD 码
        /// </summary>
        public static byte[] BcdFromDec(int value, int length)
        {
            byte[] data = new byte[length];
            for (int i = 0; i < length; i++)
            {
                int digits = value % 100;
                data[i] = (byte)((digits / 10) << 4 | digits % 10);
                value /= 100;
            }
            return data;
        }
    }
}
