using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DevOpt.Tests
{
    // The host program's part, shared by every test: a SimAmp attached, the library connected and started,
    // online once the broadcast's reply arrives.
    public class AmpFixture
    {
        /// <summary>
        /// The SimAmp answers only frames to this id or to 0xFFFF, so a frame to any other id, as
        /// 0x0BAD in the tests, goes unanswered.
        /// </summary>
        public const UInt16 Id = 0x2A51;
        public SimAmp Amp = new SimAmp(0x19E5, 0x3245, Id) { Addr = 7, Ver1 = 1, Ver2 = 4, Ver3 = 9, Year = 26, Month = 12, Date = 11 };
        public BlockingCollection<UInt16> Received = new BlockingCollection<UInt16>();
        public BlockingCollection<UInt16> Leaved = new BlockingCollection<UInt16>();
        public List<UInt16> Seen = new List<UInt16>();

        public AmpFixture()
        {
            Amp.Attach();
            UsbDataSend.DataReceived += (write, recdata, comId) =>
            {
                // Going online is left to this handler, as the host program's part.
                if (comId == CProtocol.MSG_INC_CHEQ) CSysMess.Dm.Online = true;
                Received.Add(comId);
            };
            UsbDataSend.DevLeaved += (write, recdata, comId) => Leaved.Add(comId);
            UsbDataSend.SendStart();
        }

        // connects and discovers again where a test left the library unplugged or offline
        public void Ready()
        {
            if (UsbDataSend.UsbPort == null || UsbDataSend.UsbPort.SpecifiedDevice == null)
                Assert.True(UsbDataSend.USBConect());
            if (!CSysMess.Dm.Online)
                Assert.True(Await(0x0003, AmFunBuild.SendBroadcast));
            UInt16 id;
            // Drained so that a test's count of Leaved holds only its own events.
            while (Leaved.TryTake(out id)) { }
        }

        // runs send, then waits for DataReceived with the id; Seen keeps every id received on the way
        public bool Await(UInt16 id, Action send, int ms = 5000)
        {
            UInt16 got;
            // Replies to earlier frames are dropped first, so they cannot satisfy this wait.
            while (Received.TryTake(out got)) { }
            Seen.Clear();
            send();
            // ms bounds each wait for the next id, not the whole call.
            while (Received.TryTake(out got, ms))
            {
                Seen.Add(got);
                if (got == id) return true;
            }
            return false;
        }

        // every public field of a parameter object, to compare two of them
        public static string Fields(object o)
        {
            return string.Join(" ", o.GetType().GetFields().Select(f => f.Name + "=" + f.GetValue(o)));
        }
    }

    [CollectionDefinition("Amp")]
    public class AmpCollection : ICollectionFixture<AmpFixture> { }
}
