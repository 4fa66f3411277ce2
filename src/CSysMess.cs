/*
 * Holds the amplifier's state as parsed from reply frames. Online and DevInfo are instance fields,
 * reached through the single object in DevOpt.CSysMess.Dm; every other member is static and
 * shared. The static constructor fills every table in advance, so callers can index known keys
 * directly without checking.
 */
using System;
using System.Collections.Generic;
using CSysMess;
using DevOpt;

namespace CSysMess
{
    /// <summary>
    /// 设备数据模型：应答帧解析后写入这里
    /// </summary>
    public class Dm
    {
        /// <summary>
        /// Set to true by the host when a discovery reply arrives.
        /// </summary>
        public bool Online = false;
        public M_DevInfo DevInfo = new M_DevInfo();

        public static M_Pw DevPw = new M_Pw();
        public static M_PstInfo PstInfo = new M_PstInfo();
        /// <summary>
        /// Sixteen slots, one for each bit of M_PstInfo.Valid.
        /// </summary>
        public static String[] PstNames = new String[16];
        public static Dictionary<String, P_Gain> ChGainList = new Dictionary<String, P_Gain>();
        public static Dictionary<String, P_Delay> DelayList = new Dictionary<String, P_Delay>();
        public static P_DelayMode DelayMode = new P_DelayMode();
        public static Dictionary<String, Dictionary<int, P_Eq>> EqList = new Dictionary<String, Dictionary<int, P_Eq>>();
        public static Dictionary<String, P_Hlp> HpList = new Dictionary<String, P_Hlp>();
        public static Dictionary<String, P_Hlp> LpList = new Dictionary<String, P_Hlp>();
        public static Dictionary<String, M_OutMode> OutModeList = new Dictionary<String, M_OutMode>();
        public static Dictionary<Byte, M_Booster> BoosterList = new Dictionary<Byte, M_Booster>();
        public static M_Gain MainGain = new M_Gain();
        public static M_RemDelay RemDelay = new M_RemDelay();
        public static M_NoiseGate NoiseGate = new M_NoiseGate();
        public static M_InSrc InSrc = new M_InSrc();
        public static Dictionary<String, Dictionary<String, M_Mix>> MixList = new Dictionary<String, Dictionary<String, M_Mix>>();
        public static M_SrcAtten SrcAtten = new M_SrcAtten();

        static Dm()
        {
            // Names start as empty strings, so reading one never yields null.
            for (int p = 0; p < PstNames.Length; p++)
                PstNames[p] = "";
            // Channel keys are "Out0" to "Out7"; a lookup such as ChGainList["Out2"] succeeds,
            // while "Out8" throws KeyNotFoundException.
            for (int i = 0; i < 8; i++)
            {
                String key = "Out" + i;
                ChGainList[key] = new P_Gain();
                DelayList[key] = new P_Delay();
                EqList[key] = new Dictionary<int, P_Eq>();
                // 31 EQ bands per channel, keyed 0 to 30.
                for (int j = 0; j < 31; j++)
                    EqList[key][j] = new P_Eq();
                HpList[key] = new P_Hlp();
                LpList[key] = new P_Hlp();
                OutModeList[key] = new M_OutMode();
                MixList[key] = new Dictionary<String, M_Mix>();
                // Each output gets a mix level for each input "In0" to "In3".
                for (int j = 0; j < 4; j++)
                    MixList[key]["In" + j] = new M_Mix();
            }
            // Booster entries are keyed by byte 0 and 1.
            for (Byte b = 0; b < 2; b++)
                BoosterList[b] = new M_Booster();
        }
    }
}

namespace DevOpt
{
    public class CSysMess
    {
        /// <summary>
        /// The single Dm instance that holds Online and DevInfo.
        /// </summary>
        public static Dm Dm = new Dm();
    }
}
