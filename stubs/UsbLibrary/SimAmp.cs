// Stand-in for the amplifier (the 8-output DSP at the other end of the USB cable), which these machines lack.
// It keeps its state and computes every reply to AmFunBuild's frames from it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevOpt
{
    public class SimAmp
    {
        private static List<SimAmp> _attached = new List<SimAmp>();

        private int _vendorId, _productId;
        private UInt16 _proId;
        public byte Addr, Ver1, Ver2, Ver3, Year, Month, Date;
        internal List<SpecifiedDevice> Devices = new List<SpecifiedDevice>();
        // Every value, by table: a letter, followed by the preset index for the per-preset tables
        private Dictionary<string, byte[]> _tables = new Dictionary<string, byte[]>();

        public SimAmp(int vendorId, int productId, UInt16 proId)
        {
            _vendorId = vendorId;
            _productId = productId;
            _proId = proId;
        }

        public void Attach()
        {
            lock (_attached) _attached.Add(this);
            UsbHidPort[] ports;
            lock (UsbHidPort.Ports) ports = UsbHidPort.Ports.ToArray();
            foreach (UsbHidPort port in ports)
                if (port.VendorId == _vendorId && port.ProductId == _productId)
                    port.Arrived();
        }

        public void Detach()
        {
            lock (_attached) _attached.Remove(this);
            SpecifiedDevice[] devices;
            lock (Devices) devices = Devices.ToArray();
            foreach (SpecifiedDevice device in devices)
                device.Removed();
        }

        internal static SimAmp Find(int vendorId, int productId)
        {
            lock (_attached) return _attached.Find(a => a._vendorId == vendorId && a._productId == productId);
        }

        /// <summary>
        /// The reply frame to a request frame, or null when it is for another device, fails its checksum or is unknown.
        /// </summary>
        internal byte[] Answer(byte[] frame)
        {
            UInt16 devId = BitConverter.ToUInt16(frame, 2);
            UInt16 cmd = BitConverter.ToUInt16(frame, 4);
            byte[] q = new byte[BitConverter.ToUInt16(frame, 6)];
            Array.Copy(frame, 8, q, 0, q.Length);
            if ((devId != _proId && devId != 0xFFFF) || BitConverter.ToUInt16(frame, 8 + q.Length) != Checksum(q))
                return null;

            List<byte> r = new List<byte>(q);// a get's reply starts with its request, a set's is its request
            byte[] info = Table("I"), names = Table("P");// info: StartUp, Current, Valid (bit n of the little-endian UInt16: preset n saved)
            switch (cmd)
            {
                case 0x0002: break;
                case 0x0003:
                    r.AddRange(BitConverter.GetBytes(_proId));
                    r.AddRange(new byte[] { Addr, Ver1, Ver2, Ver3, Year, Month, Date });
                    break;
                case 0x0005: Get(r, "W", 6, 0, 1); break;
                case 0x0006: Put(q, 0, "W", 6, 0, 1); break;
                case 0x0007: _tables.Clear(); break;
                case 0x0101: Get(r, "I", 4, 0, 1); break;
                case 0x0102: info[0] = q[0]; break;
                case 0x0103: Get(r, "P", 20, q[0], 1); break;
                case 0x0104:
                    r.Add(0);
                    for (byte p = 0; p < 16; p++)
                    {
                        if ((info[2 + p / 8] & (1 << p % 8)) == 0) continue;
                        r[0]++;
                        r.Add(p);
                        Get(r, "P", 20, p, 1);
                    }
                    break;
                case 0x0105:
                    Put(q, 1, "P", 20, q[0], 1);
                    info[2 + q[0] / 8] |= (byte)(1 << q[0] % 8);
                    break;
                case 0x0106: info[1] = q[0]; break;
                case 0x0107:
                    Array.Clear(names, q[0] * 20, 20);
                    info[2 + q[0] / 8] &= (byte)~(1 << q[0] % 8);
                    break;
                case 0x0108:
                    foreach (char t in "GDMEHL")
                        _tables[t.ToString() + q[1]] = (byte[])Table(t.ToString() + q[0]).Clone();
                    Array.Copy(names, q[0] * 20, names, q[1] * 20, 20);
                    info[2 + q[1] / 8] |= (byte)(1 << q[1] % 8);
                    break;
                case 0x0201: Get(r, "G" + q[0], 4, q[1], 1); break;
                case 0x0202: Get(r, "G" + q[0], 4, 0, q[1]); break;
                case 0x0301: Put(q, 2, "G" + q[0], 4, q[1], 1); break;
                case 0x0302: Put(q, 2, "G" + q[0], 4, 0, q[1]); break;
                case 0x0401: Get(r, "D" + q[0], 3, q[1], 1); break;
                case 0x0402: Get(r, "D" + q[0], 3, 0, q[1]); break;
                case 0x0501: Put(q, 2, "D" + q[0], 3, q[1], 1); break;
                case 0x0502: Put(q, 2, "D" + q[0], 3, 0, q[1]); break;
                case 0x0504:
                    for (int i = 0; i < q[1]; i++)
                        Table("D" + q[0])[i * 3 + 2] = q[2 + i];
                    break;
                case 0x0403: Get(r, "M" + q[0], 5, 0, 1); break;
                case 0x0503: Put(q, 2, "M" + q[0], 5, 0, 1); break;
                case 0x0601: Get(r, "E" + q[0], 8, q[1] * 31 + q[2], 1); break;
                case 0x0602: Get(r, "E" + q[0], 8, q[1] * 31, q[2]); break;
                case 0x0701: Put(q, 4, "E" + q[0], 8, q[1] * 31 + q[2], 1); break;
                case 0x0702: Put(q, 4, "E" + q[0], 8, q[1] * 31, q[2]); break;
                case 0x0703:
                    for (int i = 0; i < q[2]; i++)
                        Table("E" + q[0])[(q[1] * 31 + i) * 8 + 7] = q[3 + i];
                    break;
                case 0x0704: Array.Clear(Table("E" + q[0]), q[1] * 31 * 8, 31 * 8); break;
                case 0x0801: Get(r, "H" + q[0], 4, q[1], 1); break;
                case 0x0802: Get(r, "H" + q[0], 4, 0, q[1]); break;
                case 0x0901: Put(q, 2, "H" + q[0], 4, q[1], 1); break;
                case 0x0902: Put(q, 2, "H" + q[0], 4, 0, q[1]); break;
                case 0x0A01: Get(r, "L" + q[0], 4, q[1], 1); break;
                case 0x0A02: Get(r, "L" + q[0], 4, 0, q[1]); break;
                case 0x0B01: Put(q, 2, "L" + q[0], 4, q[1], 1); break;
                case 0x0B02: Put(q, 2, "L" + q[0], 4, 0, q[1]); break;
                case 0x0C01: Get(r, "O", 3, q[0], 1); break;
                case 0x0C02: Get(r, "O", 3, 0, q[0]); break;
                case 0x0D01: Put(q, 1, "O", 3, q[0], 1); break;
                case 0x0D02: Put(q, 1, "O", 3, 0, q[0]); break;
                case 0x0E01: Get(r, "B", 2, q[0], 1); break;
                case 0x0E02:
                    r.Add(2);
                    Get(r, "B", 2, 0, 2);
                    break;
                case 0x0F01: Put(q, 1, "B", 2, q[0], 1); break;
                case 0x0F02: Put(q, 1, "B", 2, 0, q[0]); break;
                case 0x1001: Get(r, "V", 4, 0, 1); break;
                case 0x1101: Put(q, 0, "V", 4, 0, 1); break;
                case 0x1201: Get(r, "R", 4, 0, 1); break;
                case 0x1301: Put(q, 0, "R", 4, 0, 1); break;
                case 0x1401: Get(r, "N", 3, 0, 1); break;
                case 0x1501: Put(q, 0, "N", 3, 0, 1); break;
                case 0x1601: Get(r, "S", 2, 0, 1); break;
                case 0x1701: Put(q, 0, "S", 2, 0, 1); break;
                case 0x1801:
                    r.Add(4);
                    Get(r, "X", 4, q[0], 1);
                    break;
                case 0x1802:
                    r.Add(8);
                    for (int o = 0; o < 8; o++)
                    {
                        r.Add(4);
                        Get(r, "X", 4, o, 1);
                    }
                    break;
                case 0x1901: Put(q, 2, "X", 1, q[0] * 4, q[1]); break;
                case 0x1902:
                    for (int o = 0, at = 1; o < q[0]; at += 1 + q[at], o++)
                        Put(q, at + 1, "X", 1, o * 4, q[at]);
                    break;
                case 0x1B01: Get(r, "A", 1, 0, 1); break;
                case 0x1C01: Put(q, 0, "A", 1, 0, 1); break;
                default: return null;
            }

            List<byte> reply = new List<byte> { 0x55, 0xFF };
            reply.AddRange(BitConverter.GetBytes(_proId));
            reply.AddRange(BitConverter.GetBytes(cmd));
            reply.AddRange(BitConverter.GetBytes((UInt16)r.Count));
            reply.AddRange(r);
            reply.AddRange(BitConverter.GetBytes(Checksum(r)));
            return reply.ToArray();
        }

        // the two's complement of the payload's byte sum
        private static UInt16 Checksum(IEnumerable<byte> payload)
        {
            UInt16 sum = 0;
            foreach (byte b in payload)
                sum += b;
            return (UInt16)(~sum + 1);
        }

        // a table, all zeros when first used
        private byte[] Table(string name)
        {
            byte[] table;
            if (!_tables.TryGetValue(name, out table))
                _tables[name] = table = new byte[2048];
            return table;
        }

        // appends records first..first+count-1 of a table to a reply
        private void Get(List<byte> r, string name, int size, int first, int count)
        {
            r.AddRange(Table(name).Skip(first * size).Take(count * size));
        }

        // stores count records from a request, starting at record first
        private void Put(byte[] q, int at, string name, int size, int first, int count)
        {
            Array.Copy(q, at, Table(name), first * size, count * size);
        }
    }
}
