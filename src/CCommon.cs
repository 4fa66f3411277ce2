/*
 * Formats the first len bytes of a buffer as uppercase hex for logs and identifiers; a len beyond
 * the array makes BitConverter throw.
 */
using System;

namespace DevOpt
{
    public class CCommon
    {
        /// <summary>
        /// 字节数组转十六进制字符串（空格分隔，用于日志），如 55 FF 03 00
        /// </summary>
        public static string ByteToString(byte[] data, int len)
        {
            // BitConverter gives "55-FF-03"; swapping dashes for spaces yields "55 FF 03".
            return BitConverter.ToString(data, 0, len).Replace('-', ' ');
        }

        /// <summary>
        /// 字节数组转十六进制字符串（无分隔符），如 0004
        /// </summary>
        public static string ByteArrToStr(byte[] data, int len)
        {
            // Dashes removed: {0x00, 0x04} becomes "0004".
            return BitConverter.ToString(data, 0, len).Replace("-", "");
        }
    }
}
