/*
 * Drives each amplifier function end to end against the SimAmp that the shared AmpFixture
 * attaches: a test sends its sets through AmFunBuild, then one get, and checks the values that the
 * get's reply left in Dm. xunit builds a new JobTests for every test, and the constructor calls
 * Ready, so a test that unplugs, stops or takes the library offline is followed by a reconnect and
 * a fresh discovery. Await drains the fixture's Received queue before sending, so a set's reply
 * that came earlier cannot end the wait for the get. The tests share static state in UsbDataSend
 * and Dm, which is why the assembly turns test parallelization off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CSysMess;
using Xunit;

namespace DevOpt.Tests
{
    // One test a job of ../shared/PROJECT.md: each call goes through UsbDataSend to the SimAmp and back into Dm.
    // Replies are awaited by the command id of the get, written out, so that a wrong CProtocol constant fails.
    [Collection("Amp")]
    public class JobTests
    {
        private const UInt16 Id = AmpFixture.Id;
        private AmpFixture F;
        /// <summary>
        /// Frame buffer that every AmFunBuild call fills by ref; ReceiveChecksFrames and
        /// PresetNames read the last built frame from it.
        /// </summary>
        private byte[] d;

        public JobTests(AmpFixture fixture)
        {
            F = fixture;
            F.Ready();
        }

        /// <summary>
        /// Fails with the id in hex when Await sees no reply with that id within its default 5000
        /// ms.
        /// </summary>
        private void Get(UInt16 id, Action send)
        {
            Assert.True(F.Await(id, send), "no reply " + id.ToString("X4"));
        }

        /// <summary>
        /// Compares public fields only, rendered as text, so two separate objects with equal field
        /// values pass.
        /// </summary>
        private static void Same(object expected, object actual)
        {
            Assert.Equal(AmpFixture.Fields(expected), AmpFixture.Fields(actual));
        }

        /// <summary>
        /// Keys run from Out0 to Out7, and make receives the matching index 0 to 7.
        /// </summary>
        private static Dictionary<String, T> Outs<T>(Func<int, T> make)
        {
            return Enumerable.Range(0, 8).ToDictionary(i => "Out" + i, make);
        }

        [Fact]
        public void ConnectAndClose()
        {
            // The get made while closed is expected to stay queued: reconnecting alone, with no
            // new request, must bring its 0x0101 reply.
            UsbDataSend.CloseUSB();
            Assert.False(F.Await(0x0101, () => AmFunBuild.PstInfoGet(Id, true, ref d), 300));
            Get(0x0101, () => Assert.True(UsbDataSend.USBConect()));
        }

        /// <summary>
        /// Detach raises OnDeviceRemoved on each SpecifiedDevice the SimAmp handed out. The test
        /// expects Online to drop, exactly one DevLeaved (Ready drained Leaved earlier), and
        /// USBConect to fail while no SimAmp matches. Attach then calls Arrived on matching ports,
        /// which must reach OnDeviceArrived.
        /// </summary>
        [Fact]
        public void PlugOutAndIn()
        {
            bool arrived = false;
            UsbDataSend.ArrivedEvents onArrived = () => arrived = true;
            UsbDataSend.OnDeviceArrived += onArrived;
            F.Amp.Detach();
            Assert.False(CSysMess.Dm.Online);
            Assert.Single(F.Leaved);
            Assert.False(UsbDataSend.USBConect());
            F.Amp.Attach();
            UsbDataSend.OnDeviceArrived -= onArrived;
            Assert.True(arrived);
        }

        [Fact]
        public void SendStopAndStart()
        {
            UsbDataSend.SendStop();
            // Gives the stopped worker time to leave its loop, so the next frame is not picked up
            // before the 300 ms wait starts.
            Thread.Sleep(50);
            Assert.False(F.Await(0x0101, () => AmFunBuild.PstInfoGet(Id, true, ref d), 300));
            // started off xunit's SynchronizationContext, which would wait for the worker to end
            Get(0x0101, () => Task.Run(() => UsbDataSend.SendStart()).Wait());
            // started again while running: the worker it replaces ends, so a second frame waits for the first
            List<int> queued = new List<int>();
            // Records how many frames are still queued each time a frame goes unanswered.
            UsbDataSend.IoEvents onLeaved = (write, recdata, comId) => queued.Add(UsbDataSend.DataList.Count);
            UsbDataSend.DevLeaved += onLeaved;
            Task.Run(() => UsbDataSend.SendStart()).Wait();
            Thread.Sleep(50);
            // SimAmp.Answer returns null for a device id that is neither its own nor 0xFFFF, so
            // both frames get no reply and each should raise DevLeaved.
            AmFunBuild.ChGainGet(0x0BAD, 0, 1, true, ref d);
            AmFunBuild.ChGainGet(0x0BAD, 0, 2, true, ref d);
            UInt16 id;
            Assert.True(F.Leaved.TryTake(out id, 5000) && F.Leaved.TryTake(out id, 5000));
            UsbDataSend.DevLeaved -= onLeaved;
            // { 1, 0 } means the second frame was still queued when the first was given up, and
            // the queue was empty when the second was, so one worker sent them in order.
            Assert.Equal(new List<int> { 1, 0 }, queued);
        }

        /// <summary>
        /// Calls the library's private receive handler by reflection, as the port's DataRecieved
        /// event would, to feed it a hand-made report.
        /// </summary>
        [Fact]
        public void ReceiveChecksFrames()
        {
            MethodInfo receive = typeof(UsbDataSend).GetMethod("usb_OnDataRecieved", BindingFlags.NonPublic | BindingFlags.Static);
            AmFunBuild.MasterVolSet(Id, new M_Gain { Gain = 1234, Mute = 1, Phase = 2 }, false, ref d);
            // Bytes 4 and 5 hold the command id, little-endian, as SimAmp reads it. A set frame's
            // 4-byte payload has the same layout as the get reply's payload, because SimAmp
            // answers 0x1001, whose request is empty, with only the 4-byte record.
            d[4] = 0x01;// the reply to MasterVolGet carries 0x1001
            d[5] = 0x10;
            byte[] report = new byte[64];
            d.CopyTo(report, 0);
            // XOR with 0xFF changes the frame's last byte, which is the checksum's high byte, so
            // the report must be rejected. The rest of the 64-byte report stays zero, like the
            // padding that WriteData adds.
            report[d.Length - 1] ^= 0xFF;
            // Reset so that a wrongly accepted frame would show up as a changed gain.
            Dm.MainGain.Gain = 0;
            Assert.False(F.Await(0x1001, () => receive.Invoke(null, new object[] { null, new DataRecievedEventArgs((byte[])report.Clone()) }), 100));
            Assert.Equal(0, Dm.MainGain.Gain);
            // Applying the same XOR again restores the valid checksum.
            report[d.Length - 1] ^= 0xFF;
            Get(0x1001, () => receive.Invoke(null, new object[] { null, new DataRecievedEventArgs(report) }));
            Same(new M_Gain { Gain = 1234, Mute = 1, Phase = 2 }, Dm.MainGain);
        }

        [Fact]
        public void DiscoverThenSkipBroadcastWhileOnline()
        {
            // Clearing both means only the broadcast's reply can fill in DevInfo and set Online.
            CSysMess.Dm.Online = false;
            CSysMess.Dm.DevInfo = new M_DevInfo();
            Get(0x0003, AmFunBuild.SendBroadcast);
            Same(new M_DevInfo { ProId = Id, Addr = 7, Ver1 = 1, Ver2 = 4, Ver3 = 9, Year = 26, Month = 12, Date = 11 }, CSysMess.Dm.DevInfo);
            Assert.True(CSysMess.Dm.Online);
            // Sent while online, this broadcast is expected to be skipped: no 0x0003 may be among
            // the ids received while waiting for the next get.
            AmFunBuild.SendBroadcast();
            Get(0x0101, () => AmFunBuild.PstInfoGet(Id, true, ref d));
            Assert.DoesNotContain((UInt16)0x0003, F.Seen);
        }

        [Fact]
        public void OnlineTest()
        {
            // The get that follows must succeed with no DevLeaved, and Online must stay true.
            AmFunBuild.SendOnlineTest(Id);
            Get(0x0101, () => AmFunBuild.PstInfoGet(Id, true, ref d));
            Assert.Empty(F.Leaved);
            Assert.True(CSysMess.Dm.Online);
        }

        [Fact]
        public void Password()
        {
            M_Pw pw = new M_Pw();
            // Only four bytes are filled and the rest of PwChars stays zero, so GetPw must return
            // just these four characters.
            Encoding.ASCII.GetBytes("ab12").CopyTo(pw.PwChars, 0);
            AmFunBuild.PwSet(Id, pw, true, ref d);
            Get(0x0005, () => AmFunBuild.PwGet(Id, true, ref d));
            Assert.Equal("ab12", Dm.DevPw.GetPw());
        }

        [Fact]
        public void FactoryReset()
        {
            AmFunBuild.ChGainSet(Id, 0, 3, new P_Gain { Gain = 55, Mute = 1, Phase = 1 }, true, ref d);
            AmFunBuild.PwSet(Id, new M_Pw { PwChars = new byte[] { 0x31, 0x32, 0x33, 0x34, 0x35, 0x36 } }, true, ref d);
            // SimAmp answers 0x0007 by dropping every table, so afterwards every record reads as
            // zeros, and an all-zero password reads as an empty string.
            AmFunBuild.FacReset(Id, true, ref d);
            Get(0x0201, () => AmFunBuild.ChGainGet(Id, 0, 3, true, ref d));
            Same(new P_Gain(), Dm.ChGainList["Out3"]);
            Get(0x0005, () => AmFunBuild.PwGet(Id, true, ref d));
            Assert.Equal("", Dm.DevPw.GetPw());
        }

        [Fact]
        public void PresetInfo()
        {
            // The reset leaves no saved presets, so only the two saves below set valid bits.
            AmFunBuild.FacReset(Id, true, ref d);
            // Set after the reset, so the password must still read back after the preset saves and
            // the start-up change.
            AmFunBuild.PwSet(Id, new M_Pw { PwChars = new byte[] { 0x70, 0x77, 0, 0, 0, 0 } }, true, ref d);
            AmFunBuild.PstSave(Id, 1, "One", true, ref d);
            AmFunBuild.PstSave(Id, 4, "Four", true, ref d);
            AmFunBuild.PstInfoSet(Id, 3, true, ref d);
            Get(0x0101, () => AmFunBuild.PstInfoGet(Id, true, ref d));
            Assert.Equal(3, Dm.PstInfo.StartUp);
            Assert.Equal(0, Dm.PstInfo.Current);
            // Saving presets 1 and 4 sets bits 1 and 4 of Valid: 0x02 | 0x10 = 0x12. Valids lists
            // the same presets in ascending order.
            Assert.Equal(0x12, Dm.PstInfo.Valid);
            Assert.Equal(new byte[] { 1, 4 }, Dm.PstInfo.Valids);
            Get(0x0005, () => AmFunBuild.PwGet(Id, true, ref d));
            Assert.Equal("pw", Dm.DevPw.GetPw());
        }

        [Fact]
        public void PresetNames()
        {
            AmFunBuild.PstSave(Id, 2, "Bass", true, ref d);
            AmFunBuild.PstSave(Id, 5, "Vocal", true, ref d);
            Get(0x0103, () => AmFunBuild.PstNameGet(Id, 5, true, ref d));
            Assert.Equal("Vocal", Dm.PstNames[5].TrimEnd());
            // Cleared so that the multi-name get has to fill them again.
            Dm.PstNames[2] = Dm.PstNames[5] = "";
            Get(0x0104, () => AmFunBuild.PstMultiNameGet(Id, true, ref d));
            Assert.Equal("Bass", Dm.PstNames[2].TrimEnd());
            Assert.Equal("Vocal", Dm.PstNames[5].TrimEnd());
            // the name field is 20 bytes: a longer UTF-8 name is cut before the character that does not fit
            AmFunBuild.PstSave(Id, 3, "前左高音扬声器", true, ref d);
            // 8 header bytes, then 21 payload bytes (the preset index plus the 20-byte name
            // field), then 2 checksum bytes. Each of these characters takes 3 bytes in UTF-8, so
            // six of them use 18 bytes and a seventh would need bytes 19 to 21.
            Assert.Equal(8 + 21 + 2, d.Length);
            Get(0x0103, () => AmFunBuild.PstNameGet(Id, 3, true, ref d));
            Assert.Equal("前左高音扬声", Dm.PstNames[3].TrimEnd());
        }

        [Fact]
        public void PresetSaveLoadCopyDelete()
        {
            P_Gain gain = new P_Gain { Gain = -77, Mute = 1, Phase = 0 };
            // Written into preset 6 directly, before it is saved, so the copy and load below must
            // carry it into preset 7.
            AmFunBuild.ChGainSet(Id, 6, 0, gain, true, ref d);
            AmFunBuild.PstSave(Id, 6, "Six", true, ref d);
            // In SimAmp the copy clones every per-preset table and the name, and marks the target
            // as valid.
            AmFunBuild.PstCopy(Id, 6, 7, true, ref d);
            AmFunBuild.PstLoad(Id, 7, true, ref d);
            AmFunBuild.PstDel(Id, 6, true, ref d);
            Get(0x0101, () => AmFunBuild.PstInfoGet(Id, true, ref d));
            Assert.Equal(7, Dm.PstInfo.Current);
            Assert.Contains((byte)7, Dm.PstInfo.Valids);
            Assert.DoesNotContain((byte)6, Dm.PstInfo.Valids);
            Get(0x0201, () => AmFunBuild.ChGainGet(Id, 7, 0, true, ref d));
            Same(gain, Dm.ChGainList["Out0"]);
            Get(0x0103, () => AmFunBuild.PstNameGet(Id, 7, true, ref d));
            Assert.Equal("Six", Dm.PstNames[7].TrimEnd());
            // Set to a non-empty value so that an empty name can only come from the reply for the
            // deleted preset.
            Dm.PstNames[6] = "old";
            Get(0x0103, () => AmFunBuild.PstNameGet(Id, 6, true, ref d));
            Assert.Equal("", Dm.PstNames[6]);
        }

        [Fact]
        public void OutputGain()
        {
            P_Gain gain = new P_Gain { Gain = -300, Mute = 1, Phase = 2 };
            AmFunBuild.ChGainSet(Id, 1, 2, gain, true, ref d);
            Get(0x0201, () => AmFunBuild.ChGainGet(Id, 1, 2, true, ref d));
            Same(gain, Dm.ChGainList["Out2"]);
            // Each output gets different values, so a record read back at the wrong offset fails
            // the comparison.
            Dictionary<String, P_Gain> gains = Outs(i => new P_Gain { Gain = (Int16)(-500 + i * 7), Mute = (byte)(i + 1), Phase = (byte)(20 + i) });
            AmFunBuild.ChGainMultiSet(Id, 2, gains, true, ref d);
            Get(0x0202, () => AmFunBuild.ChGainMultiGet(Id, 2, 8, true, ref d));
            foreach (String key in gains.Keys) Same(gains[key], Dm.ChGainList[key]);
        }

        [Fact]
        public void OutputDelayAndMode()
        {
            P_Delay delay = new P_Delay { Time = 700, Bypass = 1 };
            AmFunBuild.ChDelaySet(Id, 1, 4, delay, true, ref d);
            Get(0x0401, () => AmFunBuild.ChDelayGet(Id, 1, 4, true, ref d));
            Same(delay, Dm.DelayList["Out4"]);
            Dictionary<String, P_Delay> delays = Outs(i => new P_Delay { Time = (UInt16)(300 + i * 11), Bypass = (byte)(i % 2) });
            AmFunBuild.ChDelayMultiSet(Id, 2, delays, true, ref d);
            // The bypass-only set must change each Bypass and keep each Time written by the
            // multi-set; in SimAmp it writes only the third byte of each 3-byte record.
            foreach (P_Delay one in delays.Values) one.Bypass ^= 1;
            AmFunBuild.ChDelayMultiBpSet(Id, 2, delays, true, ref d);
            Get(0x0402, () => AmFunBuild.ChDelayMultiGet(Id, 2, 8, true, ref d));
            foreach (String key in delays.Keys) Same(delays[key], Dm.DelayList[key]);
            // A negative X also checks that the signed field survives the round trip.
            P_DelayMode mode = new P_DelayMode { X = -5, Y = 300, Mode = 2 };
            AmFunBuild.ChDelayModeSet(Id, 1, mode, true, ref d);
            Get(0x0403, () => AmFunBuild.ChDelayModeGet(Id, 1, true, ref d));
            Same(mode, Dm.DelayMode);
        }

        [Fact]
        public void Eq()
        {
            P_Eq eq = new P_Eq { Fc = 1000, Gain = -60, Q = 70, Type = 1, Bypass = 1 };
            AmFunBuild.ChEqSet(Id, 1, 3, 5, eq, true, ref d);
            Get(0x0601, () => AmFunBuild.ChEqGet(Id, 1, 3, 5, true, ref d));
            Same(eq, Dm.EqList["Out3"][5]);
            // 31 bands: the reply comes in five 64-byte reports
            Dictionary<int, P_Eq> bands = Enumerable.Range(0, 31).ToDictionary(j => j, j => new P_Eq { Fc = (UInt16)(20 + j * 600), Gain = (Int16)(j - 15), Q = (Int16)(100 + j), Type = (byte)(j % 3), Bypass = (byte)(j % 2) });
            AmFunBuild.ChEqMultiSet(Id, 1, 6, bands, true, ref d);
            foreach (P_Eq band in bands.Values) band.Bypass ^= 1;
            // The bypass-only set changes each band's Bypass and must keep its Fc, Gain, Q and
            // Type.
            AmFunBuild.ChEqMultiBpSet(Id, 1, 6, bands, true, ref d);
            Get(0x0602, () => AmFunBuild.ChEqMultiGet(Id, 1, 6, 31, true, ref d));
            foreach (int j in bands.Keys) Same(bands[j], Dm.EqList["Out6"][j]);
            // After the reset, every one of the 31 bands of output 6 must read as a fresh P_Eq.
            AmFunBuild.ChEqReset(Id, 1, 6, true, ref d);
            Get(0x0602, () => AmFunBuild.ChEqMultiGet(Id, 1, 6, 31, true, ref d));
            foreach (int j in bands.Keys) Same(new P_Eq(), Dm.EqList["Out6"][j]);
        }

        /// <summary>
        /// Like OutputGain: one output set and read back in preset 1, then all eight with distinct
        /// values in preset 2.
        /// </summary>
        [Fact]
        public void HighPass()
        {
            P_Hlp hp = new P_Hlp { Fc = 80, Type = 2, Bypass = 1 };
            AmFunBuild.ChHpSet(Id, 1, 7, hp, true, ref d);
            Get(0x0801, () => AmFunBuild.ChHpGet(Id, 1, 7, true, ref d));
            Same(hp, Dm.HpList["Out7"]);
            Dictionary<String, P_Hlp> hps = Outs(i => new P_Hlp { Fc = (UInt16)(500 + i * 300), Type = (byte)(i + 1), Bypass = (byte)(i % 2) });
            AmFunBuild.ChHpMultiSet(Id, 2, hps, true, ref d);
            Get(0x0802, () => AmFunBuild.ChHpMultiGet(Id, 2, 8, true, ref d));
            foreach (String key in hps.Keys) Same(hps[key], Dm.HpList[key]);
        }

        /// <summary>
        /// Same pattern as HighPass, but with the low-pass commands and a separate Dm.LpList.
        /// </summary>
        [Fact]
        public void LowPass()
        {
            P_Hlp lp = new P_Hlp { Fc = 12000, Type = 3, Bypass = 1 };
            AmFunBuild.ChLpSet(Id, 1, 0, lp, true, ref d);
            Get(0x0A01, () => AmFunBuild.ChLpGet(Id, 1, 0, true, ref d));
            Same(lp, Dm.LpList["Out0"]);
            Dictionary<String, P_Hlp> lps = Outs(i => new P_Hlp { Fc = (UInt16)(900 + i * 1000), Type = (byte)(i + 2), Bypass = (byte)(1 - i % 2) });
            AmFunBuild.ChLpMultiSet(Id, 2, lps, true, ref d);
            Get(0x0A02, () => AmFunBuild.ChLpMultiGet(Id, 2, 8, true, ref d));
            foreach (String key in lps.Keys) Same(lps[key], Dm.LpList[key]);
        }

        /// <summary>
        /// Output modes take no preset argument; the single set and the multi-set share one table,
        /// so the later multi-set overwrites Out6.
        /// </summary>
        [Fact]
        public void OutputMode()
        {
            M_OutMode md = new M_OutMode { Site = 3, Side = 1, Spk = 2 };
            AmFunBuild.OutModeSet(Id, 6, md, true, ref d);
            Get(0x0C01, () => AmFunBuild.OutModeGet(Id, 6, true, ref d));
            Same(md, Dm.OutModeList["Out6"]);
            Dictionary<String, M_OutMode> mds = Outs(i => new M_OutMode { Site = (byte)i, Side = (byte)(i % 2), Spk = (byte)(10 + i) });
            AmFunBuild.OutModeMultiSet(Id, mds, true, ref d);
            Get(0x0C02, () => AmFunBuild.OutModeMultiGet(Id, 8, true, ref d));
            foreach (String key in mds.Keys) Same(mds[key], Dm.OutModeList[key]);
        }

        [Fact]
        public void Booster()
        {
            // The single get is asked for index 1, so Dm.BoosterList[1] must hold exactly what was
            // set.
            M_Booster bt = new M_Booster { Index = 1, Value = -1200 };
            AmFunBuild.BoosterSet(Id, bt, true, ref d);
            Get(0x0E01, () => AmFunBuild.BoosterGet(Id, 1, true, ref d));
            Same(bt, Dm.BoosterList[1]);
            Dictionary<Byte, M_Booster> bts = new Dictionary<Byte, M_Booster> { { 0, new M_Booster { Index = 0, Value = 600 } }, { 1, new M_Booster { Index = 1, Value = -900 } } };
            AmFunBuild.BoosterMultiSet(Id, bts, true, ref d);
            Get(0x0E02, () => AmFunBuild.BoosterMultiGet(Id, true, ref d));
            foreach (Byte key in bts.Keys) Same(bts[key], Dm.BoosterList[key]);
        }

        /// <summary>
        /// Reads the master volume back through the real reply path, unlike ReceiveChecksFrames,
        /// which injects the reply by hand.
        /// </summary>
        [Fact]
        public void MasterVolume()
        {
            M_Gain gain = new M_Gain { Gain = -450, Mute = 1, Phase = 2 };
            AmFunBuild.MasterVolSet(Id, gain, true, ref d);
            Get(0x1001, () => AmFunBuild.MasterVolGet(Id, true, ref d));
            Same(gain, Dm.MainGain);
        }

        [Fact]
        public void RemoteDelay()
        {
            M_RemDelay delay = new M_RemDelay { TimeOn = 1500, TimeOff = 2600 };
            AmFunBuild.RemDelaySet(Id, delay, true, ref d);
            Get(0x1201, () => AmFunBuild.RemDelayGet(Id, true, ref d));
            Same(delay, Dm.RemDelay);
        }

        [Fact]
        public void NoiseGate()
        {
            M_NoiseGate ng = new M_NoiseGate { Thd = -700, Bypass = 1 };
            AmFunBuild.NoiseGateSet(Id, ng, true, ref d);
            Get(0x1401, () => AmFunBuild.NoiseGateGet(Id, true, ref d));
            Same(ng, Dm.NoiseGate);
        }

        [Fact]
        public void InputSource()
        {
            M_InSrc src = new M_InSrc { InSrc1 = 2, InSrc2 = 3 };
            AmFunBuild.InsrcSet(Id, src, true, ref d);
            Get(0x1601, () => AmFunBuild.InsrcGet(Id, true, ref d));
            Same(src, Dm.InSrc);
        }

        [Fact]
        public void Mixer()
        {
            Dictionary<String, M_Mix> ins = Enumerable.Range(0, 4).ToDictionary(j => "In" + j, j => new M_Mix { Gain = (byte)(40 + j) });
            AmFunBuild.MixSet(Id, 3, ins, true, ref d);
            Get(0x1801, () => AmFunBuild.MixGet(Id, 3, true, ref d));
            foreach (String key in ins.Keys) Same(ins[key], Dm.MixList["Out3"][key]);
            // Gains i * 4 + j run from 0 to 31, each unique, so any input or output mixed up in
            // the 8 × 4 matrix fails the comparison.
            Dictionary<String, Dictionary<String, M_Mix>> mix = Outs(i => Enumerable.Range(0, 4).ToDictionary(j => "In" + j, j => new M_Mix { Gain = (byte)(i * 4 + j) }));
            AmFunBuild.MixMultiSet(Id, mix, true, ref d);
            Get(0x1802, () => AmFunBuild.MixMultiGet(Id, true, ref d));
            foreach (String o in mix.Keys)
                foreach (String key in ins.Keys) Same(mix[o][key], Dm.MixList[o][key]);
        }

        /// <summary>
        /// A single byte value, compared directly because M_SrcAtten is checked by its Value only.
        /// </summary>
        [Fact]
        public void SourceAttenuation()
        {
            AmFunBuild.MainSrcAttenSet(Id, new M_SrcAtten { Value = 9 }, true, ref d);
            Get(0x1B01, () => AmFunBuild.MainSrcAttenGet(Id, true, ref d));
            Assert.Equal(9, Dm.SrcAtten.Value);
        }
    }
}
