/*
 * Plain value holders that Dm fills from replies. Field types fix each value's range, e.g. Int16
 * gains accept negative values such as -60. Only M_Pw and M_PstInfo add logic, each decoding its
 * raw bytes into a usable form.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DevOpt
{
    public class M_DevInfo
    {
        public UInt16 ProId;
        public byte Addr, Ver1, Ver2, Ver3, Year, Month, Date;
    }

    public class M_Pw
    {
        public byte[] PwChars = new byte[6];

        public string GetPw()
        {
            // Reads all six bytes as ASCII and trims trailing NULs: '1','2','3',0,0,0 gives "123".
            // Bytes above 0x7F decode as '?'.
            return Encoding.ASCII.GetString(PwChars).TrimEnd('\0');
        }
    }

    public class M_PstInfo
    {
        public byte StartUp, Current;
        public UInt16 Valid;//第n位为1：预设n已保存

        /// <summary>
        /// Lists the set bits of Valid in ascending order: 0x0005 gives {0, 2}, 0 gives an empty
        /// array. Bits 0 to 15 are all checked.
        /// </summary>
        public byte[] Valids
        {
            get
            {
                List<byte> list = new List<byte>();
                for (byte i = 0; i < 16; i++)
                    if ((Valid & (1 << i)) != 0) list.Add(i);
                return list.ToArray();
            }
        }
    }

    /// <summary>
    /// Per-channel gain stored in ChGainList; M_Gain has the same fields and serves the main gain.
    /// </summary>
    public class P_Gain
    {
        public Int16 Gain;
        public byte Mute, Phase;
    }

    public class M_Gain
    {
        public Int16 Gain;
        public byte Mute, Phase;
    }

    public class P_Delay
    {
        public UInt16 Time;
        public byte Bypass;
    }

    public class P_DelayMode
    {
        public Int16 X, Y;
        public byte Mode;
    }

    public class P_Eq
    {
        public UInt16 Fc;
        public Int16 Gain, Q;
        public byte Type, Bypass;
    }

    public class P_Hlp
    {
        public UInt16 Fc;
        public byte Type, Bypass;
    }

    public class M_OutMode
    {
        public byte Site, Side, Spk;
    }

    public class M_Booster
    {
        public byte Index;
        public Int16 Value;
    }

    public class M_RemDelay
    {
        public Int16 TimeOn, TimeOff;
    }

    public class M_NoiseGate
    {
        public Int16 Thd;
        public byte Bypass;
    }

    public class M_InSrc
    {
        public byte InSrc1, InSrc2;
    }

    public class M_Mix
    {
        public byte Gain;
    }

    public class M_SrcAtten
    {
        public byte Value;
    }
}
