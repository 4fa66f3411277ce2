/*
 * Command ids for the amplifier protocol. The host sends one and then waits for a reply with the
 * same id, so one id serves reading and writing an item: after a preset-info request it waits for
 * MSG_SAVE_PST, and after a single-channel gain read for MSG_WR_CHGAIN.
 */
using System;

namespace DevOpt
{
    /// <summary>
    /// 命令号：应答帧带回请求帧的命令号
    /// </summary>
    public class CProtocol
    {
        public const UInt16 MSG_READ_PART = 0x0001;
        /// <summary>
        /// Its reply is what the host treats as discovery: seeing it sets Dm.Online.
        /// </summary>
        public const UInt16 MSG_INC_CHEQ = 0x0003;
        public const UInt16 MSG_READ_ALLPARAM = 0x0004;
        public const UInt16 MSG_CALC_POW = 0x0005;
        public const UInt16 MSG_SAVE_PST = 0x0101;
        public const UInt16 MSG_SAVE_PST_TB = 0x0103;
        public const UInt16 MSG_SAVE_PST_PAGES = 0x0104;
        /// <summary>
        /// Per-item commands end in 01 and their multi-item forms in 02 under the same high byte,
        /// e.g. 0x0201 for one channel gain, 0x0202 for several channels at once.
        /// </summary>
        public const UInt16 MSG_WR_CHGAIN = 0x0201;
        public const UInt16 MSG_WR_CHGAINS = 0x0202;
        public const UInt16 MSG_WR_CHDELAY = 0x0401;
        public const UInt16 MSG_WR_CHDELAYS = 0x0402;
        /// <summary>
        /// A third command in the delay group, next to the 01/02 pair.
        /// </summary>
        public const UInt16 MSG_WR_CHDELAYMODE = 0x0403;
        public const UInt16 MSG_WR_EQ = 0x0601;
        public const UInt16 MSG_WR_EQS = 0x0602;
        public const UInt16 MSG_WR_CHHP = 0x0801;
        public const UInt16 MSG_WR_CHHPS = 0x0802;
        public const UInt16 MSG_WR_CHLP = 0x0A01;
        public const UInt16 MSG_WR_CHLPS = 0x0A02;
        public const UInt16 MSG_WR_OUTMODE = 0x0C01;
        public const UInt16 MSG_WR_OUTMODES = 0x0C02;
        public const UInt16 MSG_WR_BOOSTER = 0x0E01;
        public const UInt16 MSG_WR_BOOSTERS = 0x0E02;
        public const UInt16 MSG_WR_MAINGAIN = 0x1001;
        public const UInt16 MSG_WR_REMDELAY = 0x1201;
        public const UInt16 MSG_WR_NOISEGATE = 0x1401;
        public const UInt16 MSG_WR_INSRC = 0x1601;
        public const UInt16 MSG_SAVE_PST_MIX = 0x1801;
        public const UInt16 MSG_SAVE_PST_MIXS = 0x1802;
        public const UInt16 MSG_WR_SRCATTEN = 0x1B01;
    }
}
