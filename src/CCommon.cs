using System;
using System.Text;

namespace DevOpt
{
    public class CCommon
    {
        /// <summary>
        /// 字节数组转十六进制字符串（空格分隔，用于日志），如 55 FF 03 00
        /// </summary>
        public static string ByteToString(byte[] data, int len)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < len; i++)
            {
                if (i > 0) sb.Append(' ');
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 字节数组转十六进制字符串（无分隔符），如 0004
        /// </summary>
        public static string ByteArrToStr(byte[] data, int len)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < len; i++)
            {
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
