/*
 * Builds the binary command packets for the device and can queue them for USB transmission. Each
 * builder produces the same layout: a 0x55 0xFF lead-in, a two-byte device id, a two-byte command
 * code, a two-byte payload length, the payload, and a two-byte checksum from CalculateCRC.
 * Requests without a payload append four zero bytes instead, which match a zero length followed by
 * the checksum of an empty payload. Most builders write the finished array to the caller's ref
 * buffer and add it to UsbDataSend.DataList only when send is true and CSysMess.Dm.Online is set;
 * SendBroadcast and SendOnlineTest always enqueue and return nothing. Multi-byte fields go through
 * BitConverter, so they follow the host byte order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DevOpt
{
    /// <summary>
    /// Holds no fields, and each method builds its packet in a fresh local list, so calls do not
    /// depend on each other or on their order. The only shared state the methods touch is the
    /// static queue UsbDataSend.DataList and the flag CSysMess.Dm.Online, which they read.
    /// </summary>
    public class AmFunBuild
    {
        #region DEVICE
        /// <summary>
        /// Queues a ten-byte packet with device id 0xFFFF, command CProtocol.MSG_INC_CHEQ and no
        /// payload. It does not check CSysMess.Dm.Online, so the packet is enqueued even while the
        /// device is marked offline, and the caller gets no copy of the bytes.
        /// </summary>
        public static void SendBroadcast()
        {
            // The packet is collected in a List<byte> and turned into an array only at the end,
            // because each field is appended in wire order and the total size is not fixed in
            // advance.
            List<byte> list = new List<byte>();
            // 0x55 followed by 0xFF is the two-byte lead-in that every packet built in this class
            // starts with.
            list.Add(0x55);
            list.Add(0xff);
            // GetBytes on a UInt16 always yields two bytes in host order; for 0xFFFF both bytes
            // are FF, so the order makes no difference here.
            byte[] m_DeviceId = BitConverter.GetBytes((UInt16)0xffff);
            list.AddRange(m_DeviceId);
            // m_DeviceId is reused as a scratch buffer for every two-byte field, not only the id;
            // here it holds the command code.
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_INC_CHEQ);
            list.AddRange(m_DeviceId);

            // These four zeros stand for a payload length of 0 followed by the checksum of an
            // empty payload. CalculateCRC also returns 0 for no bytes, because 0 negated in two's
            // complement stays 0.
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            //消息1：发送广播
            UsbDataSend.DataList.Enqueue(list.ToArray());
        }

        /// <summary>
        /// 发送在线测试指令包
        /// </summary>
        public static void SendOnlineTest(UInt16 pId)
        {
            // Uses the same ten-byte shape as SendBroadcast, but it is addressed to pId with
            // command 0x0002. Like SendBroadcast, it enqueues without testing the online flag and
            // gives the caller no copy.
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            // The id is written in host order: pId 0x0102 becomes 02 01 on a little-endian host,
            // low byte first.
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0002);
            list.AddRange(m_DeviceId);
            // There is no payload, so the length and checksum fields are both written as zero
            // bytes directly instead of being computed.
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            // This enqueue does not depend on any condition, unlike the enqueue in the ref-buffer
            // builders below.
            UsbDataSend.DataList.Enqueue(list.ToArray());
        }
        /// <summary>
        /// Builds a payload-free query with command CProtocol.MSG_CALC_POW for device pId. The ten
        /// bytes are always written to data, whether or not they are queued.
        /// </summary>
        public static void PwGet(UInt16 pId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_CALC_POW);
            list.AddRange(m_DeviceId);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            // data is assigned before the send test, so a caller that passes send as false still
            // gets the finished packet back.
            data = list.ToArray();
            // Both conditions must hold for the packet to be queued. If send is false, or
            // CSysMess.Dm.Online is false, the packet is only handed back through data.
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        /// <summary>
        /// Sends the bytes of pw.PwChars as the payload of command 0x0006. With six bytes in
        /// PwChars the packet is 8 header bytes, 6 payload bytes and 2 checksum bytes, 16 in all.
        /// </summary>
        public static void PwSet(UInt16 pId, M_Pw pw, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0006);
            list.AddRange(m_DeviceId);
            // The payload is collected in its own list so that the length field and the checksum
            // can be computed over exactly those bytes, apart from the header.
            List<byte> listFrame = new List<byte>();
            // PwChars is copied byte for byte in its own order. An empty sequence gives length 0
            // and checksum 0, the same tail as a payload-free request.
            listFrame.AddRange(pw.PwChars);
            // The length field counts payload bytes only; the lead-in, id, command, length field
            // and checksum are not included.
            UInt16 frame_len = (UInt16)listFrame.Count;
            // The length goes right after the command code and before the payload, in host byte
            // order.
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            // The checksum covers only the payload bytes and is appended last, after the payload.
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Payload-free command 0x0007 for device pId. It follows the same ten-byte shape and the
        /// same send rule as PwGet.
        /// </summary>
        public static void FacReset(UInt16 pId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0007);
            list.AddRange(m_DeviceId);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        #endregion DEVICE

        #region SYSTEM

        /// <summary>
        /// Payload-free query with command CProtocol.MSG_SAVE_PST. The ten bytes are returned in
        /// data and queued only when send is true and the device is online.
        /// </summary>
        public static void PstInfoGet(UInt16 pId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_SAVE_PST);
            list.AddRange(m_DeviceId);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0102 with a one-byte payload, pIndex. For pIndex 3 the payload sum is 3 and
        /// the checksum 0xFFFD, so on a little-endian host the packet ends with 01 00 03 FD FF.
        /// </summary>
        public static void PstInfoSet(UInt16 pId, Byte pIndex, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0102);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            // For a one-byte payload the length is always 1, written as 01 00 on a little-endian
            // host.
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Query with command CProtocol.MSG_SAVE_PST_TB carrying pIndex as its payload. Unlike the
        /// payload-free queries, it sends a real length of 1 and a computed checksum.
        /// </summary>
        public static void PstNameGet(UInt16 pId, Byte pIndex, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_SAVE_PST_TB);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Payload-free query with command CProtocol.MSG_SAVE_PST_PAGES. It takes no index, so its
        /// ten bytes depend only on pId.
        /// </summary>
        public static void PstMultiNameGet(UInt16 pId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_SAVE_PST_PAGES);
            list.AddRange(m_DeviceId);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0105 whose payload is pIndex followed by exactly 20 name bytes. The payload
        /// length is therefore always 21 and the whole packet 31 bytes, whatever the length of
        /// pName.
        /// </summary>
        public static void PstSave(UInt16 pId, Byte pIndex, String pName, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0105);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);

            // ToArray here is the LINQ extension over the string's characters, so a null pName
            // throws at this point, before data is assigned or anything is queued.
            char[] array_Chars = pName.ToArray();
            Byte[] array_Bytes = Enumerable.Repeat((byte)' ', 20).ToArray();//名称固定20字节，空格补齐，放不下的字符截去
            // The encoder writes at most 20 bytes and only whole UTF-8 sequences, and the three
            // out results are discarded, so truncation is never reported. For "Rock" the buffer
            // holds 52 6F 63 6B followed by 16 spaces. A name of seven three-byte characters keeps
            // the first six (18 bytes), and the last two bytes stay spaces.
            System.Text.Encoding.UTF8.GetEncoder().Convert(array_Chars, 0, array_Chars.Length, array_Bytes, 0, 20, true, out _, out _, out _);
            // All 20 bytes are appended, including the padding spaces, so the name always fills
            // its fixed slot after pIndex.
            listFrame.AddRange(array_Bytes);

            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0108 with a two-byte payload, pIndex then flag, in that order. The checksum is
        /// the negated sum of both: pIndex 2 with flag 1 sums to 3, giving 0xFFFD.
        /// </summary>
        public static void PstCopy(UInt16 pId, Byte pIndex,Byte flag, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0108);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(flag);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0106 with pIndex as the only payload byte. Apart from the command code, the
        /// bytes are the same as those built by PstInfoSet and PstDel.
        /// </summary>
        public static void PstLoad(UInt16 pId, Byte pIndex, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0106);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0107 with pIndex as the only payload byte. For pIndex 0 the payload sum is 0,
        /// so the checksum is 0 as well.
        /// </summary>
        public static void PstDel(UInt16 pId, Byte pIndex, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0107);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        #endregion SYSTEM

        #region GAIN

        /// <summary>
        /// Query with command CProtocol.MSG_WR_CHGAIN and a two-byte payload, pIndex then chId.
        /// </summary>
        public static void ChGainGet(UInt16 pId, Byte pIndex, Byte chId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_CHGAIN);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(chId);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Query with command CProtocol.MSG_WR_CHGAINS. The second payload byte is count instead of
        /// a channel, and it is copied as given, so a count of 0 is sent as 0.
        /// </summary>
        public static void ChGainMultiGet(UInt16 pId, Byte pIndex, Byte count, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_CHGAINS);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(count);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0301 with the payload pIndex, chId, the BitConverter bytes of gain.Gain, then
        /// Mute and Phase. The width of the gain field comes from the BitConverter overload chosen
        /// for the declared type of Gain.
        /// </summary>
        public static void ChGainSet(UInt16 pId, Byte pIndex, Byte chId, P_Gain gain, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0301);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(chId);
            // Changing the type of P_Gain.Gain changes how many bytes follow chId, and with it the
            // length field and the position of Mute and Phase.
            m_DeviceId = BitConverter.GetBytes(gain.Gain);
            listFrame.AddRange(m_DeviceId);
            // Mute and Phase are appended as single bytes after the gain bytes, in that order.
            listFrame.Add(gain.Mute);
            listFrame.Add(gain.Phase);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        /// <summary>
        /// Command 0x0302 carrying one gain record per entry of gainlist. Entries are read by the
        /// keys "Out0", "Out1", … up to the key count minus one, so they are sent in index order,
        /// not in the dictionary's enumeration order.
        /// </summary>
        public static void ChGainMultiSet(UInt16 pId, Byte pIndex, Dictionary<String, P_Gain> gainlist, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0302);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            // An empty dictionary returns here, before data is assigned, so the caller's buffer
            // keeps whatever it held and nothing is queued.
            Byte count = (Byte)gainlist.Keys.Count; if (count == 0) return;
            listFrame.Add(count);
            // Each record is the gain bytes, then Mute, then Phase, the same field order that
            // ChGainSet uses for a single channel.
            for (int i = 0; i < count; i++)
            {
                // For a count of 3 the loop reads Out0, Out1 and Out2. A dictionary holding Out1
                // to Out3 instead makes the indexer throw KeyNotFoundException on Out0.
                String key = "Out" + i;
                m_DeviceId = BitConverter.GetBytes(gainlist[key].Gain);
                listFrame.AddRange(m_DeviceId);
                listFrame.Add(gainlist[key].Mute);
                listFrame.Add(gainlist[key].Phase);
            }

            // For n entries the payload is pIndex, the count byte and n records, so its length is
            // 2 plus n times the record size.
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        #endregion GAIN

        #region DELAY

        /// <summary>
        /// Query with command CProtocol.MSG_WR_CHDELAY and a two-byte payload, pIndex then chId.
        /// </summary>
        public static void ChDelayGet(UInt16 pId, Byte pIndex, Byte chId, bool send ,ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_CHDELAY);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(chId);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Query with command CProtocol.MSG_WR_CHDELAYS and a two-byte payload, pIndex then count.
        /// </summary>
        public static void ChDelayMultiGet(UInt16 pId, Byte pIndex, Byte count, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_CHDELAYS);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(count);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0501 with the payload pIndex, chId, the BitConverter bytes of delay.Time and
        /// one Bypass byte.
        /// </summary>
        public static void ChDelaySet(UInt16 pId, Byte pIndex, Byte chId, P_Delay delay, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0501);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(chId);
            // The width of the Time field follows the declared type of P_Delay.Time, and Bypass
            // always comes after it.
            m_DeviceId = BitConverter.GetBytes(delay.Time);
            listFrame.AddRange(m_DeviceId);
            listFrame.Add(delay.Bypass);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        /// <summary>
        /// Command 0x0502 with pIndex, a count byte, then the Time bytes and the Bypass byte for
        /// each key from Out0 to Out(count−1). The keys must form that exact sequence, as in
        /// ChGainMultiSet.
        /// </summary>
        public static void ChDelayMultiSet(UInt16 pId, Byte pIndex, Dictionary<String, P_Delay> delaylist, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0502);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            // If delaylist is empty the method returns without assigning data or queuing anything.
            Byte count = (Byte)delaylist.Keys.Count; if (count == 0) return;
            listFrame.Add(count);
            for (int i = 0; i < count; i++)
            {
                String key = "Out" + i;
                // The key string is built once per record, and the dictionary is then indexed
                // twice with it, once for Time and once for Bypass.
                m_DeviceId = BitConverter.GetBytes(delaylist[key].Time);
                listFrame.AddRange(m_DeviceId);
                listFrame.Add(delaylist[key].Bypass);
            }

            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        /// <summary>
        /// Command 0x0504 carrying only the Bypass byte of each P_Delay; the Time values in the
        /// dictionary are ignored. The payload length is exactly 2 plus the entry count, so four
        /// entries give 6 bytes.
        /// </summary>
        public static void ChDelayMultiBpSet(UInt16 pId, Byte pIndex, Dictionary<String, P_Delay> delaylist, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0504);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            // An empty dictionary returns here, leaving data unchanged.
            Byte count = (Byte)delaylist.Keys.Count; if (count == 0) return;
            listFrame.Add(count);
            for (int i = 0; i < count; i++)
            {
                String key = "Out" + i;
                listFrame.Add(delaylist[key].Bypass);
            }

            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        /// <summary>
        /// Query with command CProtocol.MSG_WR_CHDELAYMODE and a payload of pIndex followed by a
        /// fixed 0x00 byte.
        /// </summary>
        public static void ChDelayModeGet(UInt16 pId, Byte pIndex, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_CHDELAYMODE);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);

            // This zero byte keeps the payload at two bytes, and ChDelayModeSet puts the same 0x00
            // in the same position after pIndex.
            listFrame.Add(0x00);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        /// <summary>
        /// Command 0x0503 with the payload pIndex, 0x00, the bytes of mode.X, the bytes of mode.Y,
        /// then mode.Mode as a single byte.
        /// </summary>
        public static void ChDelayModeSet(UInt16 pId, Byte pIndex, P_DelayMode mode, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0503);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(0x00);
            // X is written before Y. Swapping these two steps would exchange the values on the
            // wire without changing the length, so the change would not be visible from the packet
            // size.
            m_DeviceId = BitConverter.GetBytes(mode.X);
            listFrame.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(mode.Y);
            listFrame.AddRange(m_DeviceId);
            listFrame.Add(mode.Mode);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        #endregion DELAY

        #region EQ

        /// <summary>
        /// Query with command CProtocol.MSG_WR_EQ and a four-byte payload: pIndex, chId, eqId and a
        /// trailing 0x00.
        /// </summary>
        public static void ChEqGet(UInt16 pId, Byte pIndex, Byte chId, Byte eqId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_EQ);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(chId);
            listFrame.Add(eqId);
            // The trailing zero keeps the payload at four bytes, the same size as the prefix that
            // ChEqSet and ChEqMultiSet write before their band data.
            listFrame.Add(0x00);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Query with command CProtocol.MSG_WR_EQS and the payload pIndex, chId, count, 0x00.
        /// </summary>
        public static void ChEqMultiGet(UInt16 pId, Byte pIndex, Byte chId, Byte count, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_EQS);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(chId);
            listFrame.Add(count);
            listFrame.Add(0x00);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0701 with the four-byte prefix pIndex, chId, eqId, 0x00, followed by the bytes
        /// of eq.Fc, eq.Gain and eq.Q in that order, then Type and Bypass as single bytes.
        /// </summary>
        public static void ChEqSet(UInt16 pId, Byte pIndex, Byte chId, Byte eqId, P_Eq eq, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0701);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(chId);
            listFrame.Add(eqId);
            listFrame.Add(0x00);
            // The order Fc, Gain, Q is the order on the wire. The size of each field follows its
            // declared type in P_Eq, so the payload length depends on those types.
            m_DeviceId = BitConverter.GetBytes(eq.Fc);
            listFrame.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(eq.Gain);
            listFrame.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(eq.Q);
            listFrame.AddRange(m_DeviceId);
            listFrame.Add(eq.Type);
            listFrame.Add(eq.Bypass);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        /// <summary>
        /// Command 0x0702 covering all bands of one channel. Unlike the string-keyed multi setters,
        /// it reads eqlist by integer keys 0 to count−1 and has no early return. An empty
        /// dictionary therefore still builds a packet with count 0 and a four-byte payload, and
        /// queues it when sending is allowed.
        /// </summary>
        public static void ChEqMultiSet(UInt16 pId, Byte pIndex, Byte chId, Dictionary<int, P_Eq> eqlist, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0702);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(chId);
            int count = eqlist.Keys.Count;
            // The count byte is the dictionary's key count cast to Byte.
            listFrame.Add((Byte)count);
            // A padding zero follows the count, matching the 0x00 that ChEqSet writes after eqId.
            listFrame.Add(0x00);
            // Each band record repeats the field order of ChEqSet without an eqId, so a band is
            // identified only by its position in the sequence.
            for (int i = 0; i < count; i++)
            {
                m_DeviceId = BitConverter.GetBytes(eqlist[i].Fc);
                listFrame.AddRange(m_DeviceId);
                m_DeviceId = BitConverter.GetBytes(eqlist[i].Gain);
                listFrame.AddRange(m_DeviceId);
                m_DeviceId = BitConverter.GetBytes(eqlist[i].Q);
                listFrame.AddRange(m_DeviceId);
                listFrame.Add(eqlist[i].Type);
                listFrame.Add(eqlist[i].Bypass);
            }
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        /// <summary>
        /// Command 0x0703 carrying only the Bypass byte of each band, read by integer keys 0 to
        /// count−1. Its prefix is pIndex, chId, count with no padding zero, so three bands give a
        /// six-byte payload. An empty dictionary is sent with count 0.
        /// </summary>
        public static void ChEqMultiBpSet(UInt16 pId, Byte pIndex, Byte chId, Dictionary<int, P_Eq> eqlist, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0703);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(chId);
            int count = eqlist.Keys.Count;
            listFrame.Add((Byte)count);
            for (int i = 0; i < count; i++)
            {
                listFrame.Add(eqlist[i].Bypass);
            }
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        /// <summary>
        /// Command 0x0704 with the payload pIndex, chId and no band data; its checksum is the
        /// negated sum of those two bytes.
        /// </summary>
        public static void ChEqReset(UInt16 pId, Byte pIndex, Byte chId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0704);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(chId);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        #endregion EQ

        #region HPF

        /// <summary>
        /// Query with command CProtocol.MSG_WR_CHHP and a two-byte payload, pIndex then chId.
        /// </summary>
        public static void ChHpGet(UInt16 pId, Byte pIndex, Byte chId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_CHHP);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(chId);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Query with command CProtocol.MSG_WR_CHHPS and a two-byte payload, pIndex then count.
        /// </summary>
        public static void ChHpMultiGet(UInt16 pId, Byte pIndex, Byte count, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_CHHPS);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(count);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0901 with pIndex, chId, the bytes of hp.Fc, then Type and Bypass. ChLpSet
        /// writes the same P_Hlp fields in the same order under command 0x0B01.
        /// </summary>
        public static void ChHpSet(UInt16 pId, Byte pIndex, Byte chId, P_Hlp hp, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0901);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(chId);
            m_DeviceId = BitConverter.GetBytes(hp.Fc);
            listFrame.AddRange(m_DeviceId);
            listFrame.Add(hp.Type);
            listFrame.Add(hp.Bypass);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0902 with pIndex and a count byte, then the Fc bytes, Type and Bypass for each
        /// key from Out0 to Out(count−1).
        /// </summary>
        public static void ChHpMultiSet(UInt16 pId, Byte pIndex, Dictionary<String, P_Hlp> hplist, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0902);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            // An empty hplist returns here, and the caller's data keeps its previous contents.
            Byte count = (Byte)hplist.Keys.Count; if (count == 0) return;
            listFrame.Add(count);
            for (int i = 0; i < count; i++)
            {
                String key = "Out" + i;
                m_DeviceId = BitConverter.GetBytes(hplist[key].Fc);
                listFrame.AddRange(m_DeviceId);
                listFrame.Add(hplist[key].Type);
                listFrame.Add(hplist[key].Bypass);
            }

            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        #endregion HPF

        #region LPF

        /// <summary>
        /// Query with command CProtocol.MSG_WR_CHLP and a two-byte payload, pIndex then chId.
        /// </summary>
        public static void ChLpGet(UInt16 pId, Byte pIndex, Byte chId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_CHLP);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(chId);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Query with command CProtocol.MSG_WR_CHLPS and a two-byte payload, pIndex then count.
        /// </summary>
        public static void ChLpMultiGet(UInt16 pId, Byte pIndex, Byte count, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_CHLPS);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(count);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0B01. The payload is the same as in ChHpSet: pIndex, chId, the bytes of lp.Fc,
        /// then Type and Bypass.
        /// </summary>
        public static void ChLpSet(UInt16 pId, Byte pIndex, Byte chId, P_Hlp lp, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0B01);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            listFrame.Add(chId);
            m_DeviceId = BitConverter.GetBytes(lp.Fc);
            listFrame.AddRange(m_DeviceId);
            listFrame.Add(lp.Type);
            listFrame.Add(lp.Bypass);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0B02 with the same record layout and key rule as ChHpMultiSet, only under a
        /// different command code.
        /// </summary>
        public static void ChLpMultiSet(UInt16 pId, Byte pIndex, Dictionary<String, P_Hlp> lplist, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0B02);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(pIndex);
            // Returns with data untouched when lplist has no keys.
            Byte count = (Byte)lplist.Keys.Count; if (count == 0) return;
            listFrame.Add(count);
            for (int i = 0; i < count; i++)
            {
                String key = "Out" + i;
                m_DeviceId = BitConverter.GetBytes(lplist[key].Fc);
                listFrame.AddRange(m_DeviceId);
                listFrame.Add(lplist[key].Type);
                listFrame.Add(lplist[key].Bypass);
            }

            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        #endregion LPF

        #region OUT_MODE
        /// <summary>
        /// Query with command CProtocol.MSG_WR_OUTMODE whose one-byte payload is chId. The output
        /// mode requests carry no pIndex.
        /// </summary>
        public static void OutModeGet(UInt16 pId, Byte chId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_OUTMODE);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(chId);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Query with command CProtocol.MSG_WR_OUTMODES whose one-byte payload is count.
        /// </summary>
        public static void OutModeMultiGet(UInt16 pId, Byte count, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_OUTMODES);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(count);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0D01 with the payload chId, Site, Side, Spk. All four are single bytes, so the
        /// length field is always 4.
        /// </summary>
        public static void OutModeSet(UInt16 pId, Byte chId, M_OutMode md, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0D01);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(chId);
            listFrame.Add(md.Site);
            listFrame.Add(md.Side);
            listFrame.Add(md.Spk);

            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0D02 with a count byte followed by three bytes (Site, Side, Spk) for each key
        /// from Out0 to Out(count−1). Two outputs give a payload of 1 + 2×3 = 7 bytes.
        /// </summary>
        public static void OutModeMultiSet(UInt16 pId, Dictionary<String, M_OutMode> mdlist, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0D02);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            // An empty mdlist returns here, before data is assigned or anything is queued.
            Byte count = (Byte)mdlist.Keys.Count; if (count == 0) return;
            listFrame.Add(count);
            for (int i = 0; i < count; i++)
            {
                String key = "Out" + i;

                listFrame.Add(mdlist[key].Site);
                listFrame.Add(mdlist[key].Side);
                listFrame.Add(mdlist[key].Spk);
            }

            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        #endregion OUT_MODE

        #region BOOSTER

        /// <summary>
        /// Query with command CProtocol.MSG_WR_BOOSTER and index as its only payload byte.
        /// </summary>
        public static void BoosterGet(UInt16 pId, Byte index, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_BOOSTER);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(index);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Query with command CProtocol.MSG_WR_BOOSTERS. It goes through the length-and-checksum
        /// path with an empty payload, yet ends with the same four zero bytes that the other
        /// payload-free queries append directly.
        /// </summary>
        public static void BoosterMultiGet(UInt16 pId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_BOOSTERS);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();

            // The count of the empty list is 0, and CalculateCRC over zero bytes returns 0, so
            // both tail fields come out as 00 00.
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x0F01 with bt.Index as one byte followed by the BitConverter bytes of bt.Value.
        /// </summary>
        public static void BoosterSet(UInt16 pId, M_Booster bt, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0F01);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            listFrame.Add(bt.Index);
            m_DeviceId = BitConverter.GetBytes(bt.Value);
            listFrame.AddRange(m_DeviceId);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        /// <summary>
        /// Command 0x0F02 with a count byte, then the Value bytes of each entry, looked up by Byte
        /// keys 0 to count−1. The Index field of each M_Booster is not written; entries are placed
        /// only in key order.
        /// </summary>
        public static void BoosterMultiSet(UInt16 pId, Dictionary<Byte, M_Booster> btlist, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x0F02);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            // An empty btlist returns before data is assigned.
            Byte count = (Byte)btlist.Keys.Count; if (count == 0) return;
            listFrame.Add(count);
            for (int i = 0; i < count; i++)
            {
                // The loop index is cast to Byte because the dictionary is keyed by Byte. Keys
                // must run 0, 1, … without gaps, or the lookup throws KeyNotFoundException.
                m_DeviceId = BitConverter.GetBytes(btlist[(Byte)i].Value);
                listFrame.AddRange(m_DeviceId);
            }

            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }
        #endregion BOOSTER

        #region MASTER_VOL

        /// <summary>
        /// Payload-free query with command CProtocol.MSG_WR_MAINGAIN; the packet depends only on
        /// pId.
        /// </summary>
        public static void MasterVolGet(UInt16 pId, bool send ,ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_MAINGAIN);
            list.AddRange(m_DeviceId);

            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x1101 with no index or channel. The payload is the gain.Gain bytes, then Mute
        /// and Phase, the same record that ChGainSet sends after pIndex and chId.
        /// </summary>
        public static void MasterVolSet(UInt16 pId, M_Gain gain, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x1101);
            list.AddRange(m_DeviceId);

            List<byte> listFrame = new List<byte>();
            m_DeviceId = BitConverter.GetBytes(gain.Gain);
            listFrame.AddRange(m_DeviceId);
            listFrame.Add(gain.Mute);
            listFrame.Add(gain.Phase);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        #endregion MASTER_VOL

        #region REM_DELAY

        /// <summary>
        /// Payload-free query with command CProtocol.MSG_WR_REMDELAY.
        /// </summary>
        public static void RemDelayGet(UInt16 pId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_REMDELAY);
            list.AddRange(m_DeviceId);

            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x1301 whose payload is the bytes of delay.TimeOn followed by those of
        /// delay.TimeOff; if both are two-byte values, the payload is 4 bytes.
        /// </summary>
        public static void RemDelaySet(UInt16 pId, M_RemDelay delay, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x1301);
            list.AddRange(m_DeviceId);

            List<byte> listFrame = new List<byte>();
            m_DeviceId = BitConverter.GetBytes(delay.TimeOn);
            listFrame.AddRange(m_DeviceId);

            // TimeOff always follows TimeOn, so the receiver can tell the two apart only by their
            // position.
            m_DeviceId = BitConverter.GetBytes(delay.TimeOff);
            listFrame.AddRange(m_DeviceId);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        #endregion REM_DELAY

        #region NOISE_GATE

        /// <summary>
        /// Payload-free query with command CProtocol.MSG_WR_NOISEGATE.
        /// </summary>
        public static void NoiseGateGet(UInt16 pId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_NOISEGATE);
            list.AddRange(m_DeviceId);

            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x1501 with the bytes of ng.Thd followed by the single byte ng.Bypass.
        /// </summary>
        public static void NoiseGateSet(UInt16 pId, M_NoiseGate ng, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x1501);
            list.AddRange(m_DeviceId);

            List<byte> listFrame = new List<byte>();
            m_DeviceId = BitConverter.GetBytes(ng.Thd);
            listFrame.AddRange(m_DeviceId);
            listFrame.Add(ng.Bypass);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        #endregion NOISE_GATE

        #region INPUT_SRC

        /// <summary>
        /// Payload-free query with command CProtocol.MSG_WR_INSRC.
        /// </summary>
        public static void InsrcGet(UInt16 pId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_INSRC);
            list.AddRange(m_DeviceId);

            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x1701 with two single-byte payload fields, InSrc1 then InSrc2. Values 1 and 2
        /// sum to 3, giving checksum 0xFFFD.
        /// </summary>
        public static void InsrcSet(UInt16 pId, M_InSrc src, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x1701);
            list.AddRange(m_DeviceId);

            List<byte> listFrame = new List<byte>();
            listFrame.Add(src.InSrc1);
            listFrame.Add(src.InSrc2);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        #endregion INPUT_SRC

        #region MIX

        /// <summary>
        /// Query with command CProtocol.MSG_SAVE_PST_MIX whose one-byte payload is chId.
        /// </summary>
        public static void MixGet(UInt16 pId, Byte chId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_SAVE_PST_MIX);
            list.AddRange(m_DeviceId);

            List<byte> listFrame = new List<byte>();
            listFrame.Add(chId);
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Query with command CProtocol.MSG_SAVE_PST_MIXS built with an empty payload. As in
        /// BoosterMultiGet, the length and checksum both come out as zero.
        /// </summary>
        public static void MixMultiGet(UInt16 pId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_SAVE_PST_MIXS);
            list.AddRange(m_DeviceId);

            List<byte> listFrame = new List<byte>();

            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x1901 for one output channel: chId, a count byte, then one Gain byte for each
        /// input key from In0 to In(count−1).
        /// </summary>
        public static void MixSet(UInt16 pId, Byte chId, Dictionary<String, M_Mix> mixlist, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x1901);
            list.AddRange(m_DeviceId);

            List<byte> listFrame = new List<byte>();
            listFrame.Add(chId);
            // An empty mixlist returns here, so data is not assigned and nothing is queued.
            Byte count = (Byte)mixlist.Keys.Count; if (count == 0) return;
            listFrame.Add(count);
            for (int i = 0; i < count; i++)
            {
                // Input keys use the prefix "In", not "Out", so a dictionary keyed Out0, Out1, …
                // fails on the first lookup.
                String key = "In" + i;
                // Each Gain is added as a single byte, unlike the multi-byte gain fields of
                // ChGainSet.
                listFrame.Add(mixlist[key].Gain);
            }

            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x1902 holding a whole matrix: an output count, then for each of Out0, Out1, …
        /// its own input count followed by one Gain byte per In0, In1, …. Each row carries its own
        /// count, so inner dictionaries may differ in size. Two outputs with three inputs each give
        /// a payload of 1 + 2×(1+3) = 9 bytes.
        /// </summary>
        public static void MixMultiSet(UInt16 pId, Dictionary<String, Dictionary<String, M_Mix>> mixlist, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x1902);
            list.AddRange(m_DeviceId);
            List<byte> listFrame = new List<byte>();
            // Only an empty outer dictionary returns early. An empty inner dictionary writes a row
            // count of 0 and no gains.
            Byte count = (Byte)mixlist.Keys.Count; if (count == 0) return;
            listFrame.Add(count);
            for (int i = 0; i < count; i++)
            {
                String key1 = "Out" + i;
                // The row count is taken from that row's own dictionary and written ahead of its
                // gains.
                Byte count1 = (Byte)mixlist[key1].Keys.Count;
                listFrame.Add(count1);

                for (int j = 0; j < count1; j++)
                {
                    String key2 = "In" + j;
                    // Both levels must follow the key pattern: an outer key from Out0 upward and
                    // an inner key from In0 upward, or the lookup throws.
                    listFrame.Add(mixlist[key1][key2].Gain);
                }
            }
            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        #endregion MIX

        #region SRC_ATTEN

        /// <summary>
        /// Payload-free query with command CProtocol.MSG_WR_SRCATTEN.
        /// </summary>
        public static void MainSrcAttenGet(UInt16 pId, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes(CProtocol.MSG_WR_SRCATTEN);
            list.AddRange(m_DeviceId);

            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        /// <summary>
        /// Command 0x1C01 with srcAtt.Value as the only payload byte, so the length is 1 and the
        /// checksum is the negation of that value.
        /// </summary>
        public static void MainSrcAttenSet(UInt16 pId, M_SrcAtten srcAtt, bool send, ref byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(0x55);
            list.Add(0xff);
            byte[] m_DeviceId = BitConverter.GetBytes(pId);
            list.AddRange(m_DeviceId);
            m_DeviceId = BitConverter.GetBytes((UInt16)0x1C01);
            list.AddRange(m_DeviceId);

            List<byte> listFrame = new List<byte>();
            listFrame.Add(srcAtt.Value);

            UInt16 frame_len = (UInt16)listFrame.Count;
            m_DeviceId = BitConverter.GetBytes(frame_len);
            list.AddRange(m_DeviceId);
            list.AddRange(listFrame);
            m_DeviceId = CalculateCRC(listFrame.ToArray(), frame_len);
            list.AddRange(m_DeviceId);
            data = list.ToArray();
            if (CSysMess.Dm.Online && send) UsbDataSend.DataList.Enqueue(data);
        }

        #endregion SRC_ATTEN

        /// <summary>
        /// CRC校验，使用16位校验和
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="size"></param>
        static Byte[] CalculateCRC(Byte[] frame, UInt16 size)
        {
            // Computes an additive checksum: the low 16 bits of the byte sum, negated in two's
            // complement. Adding the sum of the payload bytes and this value gives 0 modulo 65536.
            // For the payload 01 02 the sum is 3 and the result 0xFFFD.
            ushort crc = 0;
            // Only the first size bytes are summed, and size must not exceed frame.Length or
            // indexing throws; every caller passes the frame's own count.
            for (int i = 0; i < size; i++)
            {
                // The compound addition on a ushort wraps, so the sum is taken modulo 65536: 300
                // bytes of 0xFF give 76500 − 65536 = 10964.
                crc += frame[i];
            }
            // ~crc is evaluated as an int, so ~crc + 1 equals −crc and the cast keeps its low 16
            // bits: 3 becomes 0xFFFD, and 0 stays 0.
            crc = (ushort)(~crc + 1);

            // Returned in host byte order, so 0xFFFD becomes FD FF on a little-endian machine.
            return BitConverter.GetBytes(crc);

        }


    }
}
