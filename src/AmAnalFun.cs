/*
 * Decodes reply frames from a byte array and writes the fields into the matching members of Dm,
 * with one static method per kind of reply. Every method starts reading at offset 8. Some methods
 * step over one or two bytes first, so each has its own fixed layout. Single-item methods read a
 * channel or slot number from the frame. Bulk methods read a count and key each record by its loop
 * position. Multi-byte values come from BitConverter in the host's byte order, and a frame too
 * short for its layout makes the read throw.
 */
using System;
using System.Text;
using CSysMess;

namespace DevOpt
{
    class AmAnalFun
    {
        /// <summary>
        /// Reads product id from bytes 8–9, then `index += 2` moves to 10 for Addr, and the
        /// following bytes 11 to 16 fill Ver1, Ver2, Ver3, Year, Month and Date in that order.
        /// </summary>
        public static void AnalInfo(byte[] rdata)
        {
            int index = 8;

            CSysMess.Dm.DevInfo.ProId = BitConverter.ToUInt16(rdata, 8);
            CSysMess.Dm.DevInfo.Addr = rdata[index += 2];
            CSysMess.Dm.DevInfo.Ver1 = rdata[++index];
            CSysMess.Dm.DevInfo.Ver2 = rdata[++index];
            CSysMess.Dm.DevInfo.Ver3 = rdata[++index];
            CSysMess.Dm.DevInfo.Year = rdata[++index];
            CSysMess.Dm.DevInfo.Month = rdata[++index];
            CSysMess.Dm.DevInfo.Date = rdata[++index];
        }

        public static void AnalPw(byte[] rdata)
        {
            int index = 8;

            // Copies exactly as many bytes as PwChars already holds, starting at offset 8, so the
            // frame must carry at least that many bytes after the header.
            Array.Copy(rdata, index, Dm.DevPw.PwChars, 0, Dm.DevPw.PwChars.Length);
        }

        public static void AnalPstInfo(byte[] rdata)
        {
            int index = 8;

            Dm.PstInfo.StartUp = rdata[index];
            Dm.PstInfo.Current = rdata[++index];
            // Pre-increment makes Valid span bytes 10–11, right after StartUp at 8 and Current at
            // 9.
            Dm.PstInfo.Valid = BitConverter.ToUInt16(rdata, ++index);
        }

        public static void AnalPstName(byte[] rdata)
        {
            int index = 8;

            // Byte 8 is the slot in PstNames and bytes 9–28 hold a fixed 20-byte UTF-8 name;
            // Trim('\0') strips the zero padding at both ends.
            byte i = rdata[index];
            byte[] temp = new byte[20];
            Array.Copy(rdata, ++index, temp, 0, temp.Length);
            Dm.PstNames[i] = System.Text.Encoding.UTF8.GetString(temp).Trim('\0');
        }

        public static void AnalPstNames(byte[] rdata)
        {
            // Byte 8 is the record count, and each record is 21 bytes: one slot byte, then a
            // 20-byte name. For example, the second record has its slot at 30 and its name at
            // 31–50.
            int index = 8;
            byte count = rdata[index];
            index++;
            for (byte i = 0; i < count; i++)
            {
                byte j = rdata[index];
                byte[] temp = new byte[20];
                Array.Copy(rdata, ++index, temp, 0, temp.Length);
                Dm.PstNames[j] = System.Text.Encoding.UTF8.GetString(temp).Trim('\0');
                // The pre-increment above already stepped over the slot byte, so adding the name
                // length lands on the next record's slot byte.
                index += temp.Length;
            }
        }

        public static void AnalChGain(byte[] rdata)
        {
            int index = 8;
            // Byte 8 is not read here. The channel number is at 9, Gain at 10–11, Mute at 12 and
            // Phase at 13.
            index++;
            byte i = rdata[index];
            string str = "Out" + i.ToString();
            Dm.ChGainList[str].Gain = BitConverter.ToInt16(rdata, ++index);
            Dm.ChGainList[str].Mute = rdata[index += 2];
            Dm.ChGainList[str].Phase = rdata[++index];
        }

        public static void AnalChGains(byte[] rdata)
        {
            int index = 8;
            // Byte 8 is skipped and the count sits at 9. Records are 4 bytes from offset 10 and
            // are keyed Out0, Out1 and so on by position, so Out1's Gain is at 14–15.
            index++;
            byte count = rdata[index];
            index++;

            for (byte i = 0; i < count; i++)
            {
                string str = "Out" + i.ToString();
                Dm.ChGainList[str].Gain = BitConverter.ToInt16(rdata, index);
                Dm.ChGainList[str].Mute = rdata[index += 2];
                Dm.ChGainList[str].Phase = rdata[++index];
                index++;
            }
        }

        public static void AnalChDelay(byte[] rdata)
        {
            int index = 8;
            // Same layout as the gain reply: the channel at 9, Time at 10–11 and Bypass at 12.
            index++;
            byte i = rdata[index];
            string str = "Out" + i.ToString();
            Dm.DelayList[str].Time = BitConverter.ToUInt16(rdata, ++index);
            Dm.DelayList[str].Bypass = rdata[index += 2];
        }

        public static void AnalChDelays(byte[] rdata)
        {
            int index = 8;
            // Count at 9, then 3-byte records from 10: Time in two bytes and Bypass in one, keyed
            // by loop position.
            index++;
            byte count = rdata[index];
            index++;

            for (byte i = 0; i < count; i++)
            {
                string str = "Out" + i.ToString();
                Dm.DelayList[str].Time = BitConverter.ToUInt16(rdata, index);
                Dm.DelayList[str].Bypass = rdata[index += 2];
                index++;
            }
        }

        public static void AnalChDelayMode(byte[] rdata)
        {
            int index = 8;
            // Bytes 8–9 are stepped over, giving X at 10–11, Y at 12–13 and Mode at 14.
            index += 2;
            Dm.DelayMode.X = BitConverter.ToInt16(rdata, index);
            Dm.DelayMode.Y = BitConverter.ToInt16(rdata, index += 2);
            Dm.DelayMode.Mode = rdata[index += 2];
        }

        public static void AnalEq(byte[] rdata)
        {
            int index = 8;
            // Channel at 9 and band index j at 10. The `+= 2` then steps over byte 11, so Fc is at
            // 12–13, Gain at 14–15, Q at 16–17, Type at 18 and Bypass at 19.
            index++;
            byte i = rdata[index];
            string str = "Out" + i.ToString();
            byte j = rdata[++index];
            Dm.EqList[str][j].Fc = BitConverter.ToUInt16(rdata, index += 2);
            Dm.EqList[str][j].Gain = BitConverter.ToInt16(rdata, index += 2);
            Dm.EqList[str][j].Q = BitConverter.ToInt16(rdata, index += 2);
            Dm.EqList[str][j].Type = rdata[index += 2];
            Dm.EqList[str][j].Bypass = rdata[++index];
        }

        public static void AnalEqs(byte[] rdata)
        {
            int index = 8;
            index++;
            byte i = rdata[index];
            string str = "Out" + i.ToString();
            byte eqCount = rdata[++index];
            // Channel at 9 and band count at 10. Moving to 12 steps over byte 11, the same gap the
            // single-band reply has.
            index += 2;

            for (int j = 0; j < eqCount; j++)
            {
                Dm.EqList[str][j].Fc = BitConverter.ToUInt16(rdata, index);
                Dm.EqList[str][j].Gain = BitConverter.ToInt16(rdata, index += 2);
                Dm.EqList[str][j].Q = BitConverter.ToInt16(rdata, index += 2);
                Dm.EqList[str][j].Type = rdata[index += 2];
                Dm.EqList[str][j].Bypass = rdata[++index];
                // Each band record is 8 bytes, so band 0 runs from 12 to 19 and band 1 starts at
                // 20.
                index++;
            }
        }

        public static void AnalChHp(byte[] rdata)
        {
            int index = 8;
            // Channel at 9, Fc at 10–11, Type at 12 and Bypass at 13.
            index++;

            byte i = rdata[index];
            string str = "Out" + i.ToString();
            Dm.HpList[str].Fc = BitConverter.ToUInt16(rdata, ++index);
            Dm.HpList[str].Type = rdata[index += 2];
            Dm.HpList[str].Bypass = rdata[++index];
        }

        public static void AnalChHps(byte[] rdata)
        {
            int index = 8;
            // Count at 9, then 4-byte records from 10, keyed Out0 upward by position rather than
            // by a channel byte.
            index++;
            byte count = rdata[index];
            index++;

            for (int i = 0; i < count; i++)
            {
                string str = "Out" + i.ToString();
                Dm.HpList[str].Fc = BitConverter.ToUInt16(rdata, index);
                Dm.HpList[str].Type = rdata[index += 2];
                Dm.HpList[str].Bypass = rdata[++index];
                index++;
            }
        }

        public static void AnalChLp(byte[] rdata)
        {
            int index = 8;
            // Same layout as the high-pass reply: the channel at 9, Fc at 10–11, Type at 12 and
            // Bypass at 13.
            index++;
            byte i = rdata[index];
            string str = "Out" + i.ToString();
            Dm.LpList[str].Fc = BitConverter.ToUInt16(rdata, ++index);
            Dm.LpList[str].Type = rdata[index += 2];
            Dm.LpList[str].Bypass = rdata[++index];
        }

        public static void AnalChLps(byte[] rdata)
        {
            int index = 8;
            // Count at 9, then 4-byte records from 10 in the same shape as the high-pass bulk
            // reply.
            index++;
            byte count = rdata[index];
            index++;

            for (int i = 0; i < count; i++)
            {
                string str = "Out" + i.ToString();
                Dm.LpList[str].Fc = BitConverter.ToUInt16(rdata, index);
                Dm.LpList[str].Type = rdata[index += 2];
                Dm.LpList[str].Bypass = rdata[++index];
                index++;
            }
        }

        public static void AnalOutMode(byte[] rdata)
        {
            // No skipped byte here: the channel is at 8, followed by Site at 9, Side at 10 and Spk
            // at 11.
            int index = 8;
            byte i = rdata[index];
            string str = "Out" + i.ToString();
            Dm.OutModeList[str].Site = rdata[++index];
            Dm.OutModeList[str].Side = rdata[++index];
            Dm.OutModeList[str].Spk = rdata[++index];
        }

        public static void AnalOutModes(byte[] rdata)
        {
            int index = 8;
            // Count at 8, then 3-byte records from 9, keyed by loop position.
            byte count = rdata[index];
            index++;

            for (byte i = 0; i < count; i++)
            {
                string str = "Out" + i.ToString();
                Dm.OutModeList[str].Site = rdata[index];
                Dm.OutModeList[str].Side = rdata[++index];
                Dm.OutModeList[str].Spk = rdata[++index];
                index++;
            }
        }

        public static void AnalBooster(byte[] rdata)
        {
            int index = 8;
            // BoosterList is indexed by the number itself, not by an "Out" key. The number is at
            // 8, and Value at 9–10 is stored together with its own index.
            byte b = rdata[index];
            Dm.BoosterList[b].Index = b;
            Dm.BoosterList[b].Value = BitConverter.ToInt16(rdata, ++index);
        }

        public static void AnalBoosters(byte[] rdata)
        {
            int index = 8;
            // Count at 8, then consecutive 2-byte values from 9, where entry i takes bytes 9+2i
            // and 10+2i.
            byte count = rdata[index];
            index++;

            for (byte i = 0; i < count; i++)
            {
                Dm.BoosterList[i].Index = i;
                Dm.BoosterList[i].Value = BitConverter.ToInt16(rdata, index);
                index += 2;
            }
        }

        public static void AnalMainGain(byte[] rdata)
        {
            int index = 8;

            // Gain at 8–9, Mute at 10 and Phase at 11, with no channel byte because a single
            // MainGain is written.
            Dm.MainGain.Gain = BitConverter.ToInt16(rdata, index);
            Dm.MainGain.Mute = rdata[index += 2];
            Dm.MainGain.Phase = rdata[++index];
        }

        public static void AnalRemDelay(byte[] rdata)
        {
            int index = 8;

            // TimeOn at 8–9 and TimeOff at 10–11.
            Dm.RemDelay.TimeOn = BitConverter.ToInt16(rdata, index);
            Dm.RemDelay.TimeOff = BitConverter.ToInt16(rdata, index += 2);
        }

        public static void AnalNoiseGate(byte[] rdata)
        {
            int index = 8;

            // Thd at 8–9 and Bypass at 10.
            Dm.NoiseGate.Thd = BitConverter.ToInt16(rdata, index);
            Dm.NoiseGate.Bypass = rdata[index += 2];
        }

        public static void AnalInSrc(byte[] rdata)
        {
            int index = 8;

            Dm.InSrc.InSrc1 = rdata[index];
            Dm.InSrc.InSrc2 = rdata[++index];
        }

        public static void AnalMix(byte[] rdata)
        {
            int index = 8;
            // Output channel at 8 and input count at 9, then one gain byte per input from 10,
            // stored under In0, In1 and so on.
            byte i = rdata[index];
            string str = "Out" + i.ToString();
            byte numMixIn = rdata[++index];
            index++;

            for (int j = 0; j < numMixIn; j++)
            {
                string str1 = "In" + j.ToString();
                Dm.MixList[str][str1].Gain = rdata[index];
                index++;
            }
        }

        public static void AnalMixs(byte[] rdata)
        {
            int index = 8;
            // Records have variable length: each output has a count byte followed by that many
            // gain bytes. With counts 2 then 3, Out0's count is at 9 with gains at 10–11, and
            // Out1's count is at 12 with gains at 13–15.
            byte numMixOut = rdata[index];
            index++;

            for (byte i = 0; i < numMixOut; i++)
            {
                string str = "Out" + i.ToString();
                byte numMixIn = rdata[index];
                index++;

                for (byte j = 0; j < numMixIn; j++)
                {
                    string str1 = "In" + j.ToString();
                    Dm.MixList[str][str1].Gain = rdata[index];
                    index++;
                }
            }
        }

        public static void AnalSrcAtten(byte[] rdata)
        {
            int index = 8;
            // Only byte 8 is read.
            Dm.SrcAtten.Value = rdata[index];
        }
    }
}
