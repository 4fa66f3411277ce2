using System;
using System.Collections.Concurrent;
using System.Threading;
using CSysMess;

namespace DevOpt
{
    // The host program's part: attach the stand-in amplifier, connect, discover it, read the preset info and
    // the output gains, change one gain and read it back.
    class Program
    {
        private const UInt16 ProId = 0x0A21;
        private static BlockingCollection<UInt16> _replies = new BlockingCollection<UInt16>();

        static int Main()
        {
            SimAmp amp = new SimAmp(0x19E5, 0x3245, ProId) { Addr = 1, Ver1 = 2, Ver2 = 0, Ver3 = 5, Year = 26, Month = 12, Date = 11 };
            amp.Attach();

            UsbDataSend.DataReceived += (write, recdata, comId) =>
            {
                if (comId == CProtocol.MSG_INC_CHEQ) CSysMess.Dm.Online = true;
                _replies.Add(comId);
            };
            UsbDataSend.DevLeaved += (write, recdata, comId) => Console.WriteLine("device left at command 0x" + comId.ToString("X4"));
            if (!UsbDataSend.USBConect())
            {
                Console.WriteLine("no amplifier attached");
                return 1;
            }
            UsbDataSend.SendStart();
            AmFunBuild.SendBroadcast();
            Wait(CProtocol.MSG_INC_CHEQ);
            M_DevInfo info = CSysMess.Dm.DevInfo;
            Console.WriteLine("amplifier ProId 0x{0:X4}, version {1}.{2}.{3}", info.ProId, info.Ver1, info.Ver2, info.Ver3);

            byte[] data = null;
            AmFunBuild.PstInfoGet(info.ProId, true, ref data);
            Wait(CProtocol.MSG_SAVE_PST);
            Console.WriteLine("preset: current {0}, start-up {1}", Dm.PstInfo.Current, Dm.PstInfo.StartUp);
            AmFunBuild.ChGainMultiGet(info.ProId, Dm.PstInfo.Current, 8, true, ref data);
            Wait(CProtocol.MSG_WR_CHGAINS);
            foreach (var ch in Dm.ChGainList)
                Console.WriteLine("{0}: gain {1}, mute {2}", ch.Key, ch.Value.Gain, ch.Value.Mute);

            AmFunBuild.ChGainSet(info.ProId, Dm.PstInfo.Current, 2, new P_Gain { Gain = -60, Mute = 1 }, true, ref data);
            AmFunBuild.ChGainGet(info.ProId, Dm.PstInfo.Current, 2, true, ref data);
            Wait(CProtocol.MSG_WR_CHGAIN);
            Console.WriteLine("Out2 set and read back: gain {0}, mute {1}", Dm.ChGainList["Out2"].Gain, Dm.ChGainList["Out2"].Mute);

            UsbDataSend.SendStop();
            // SendStop does not wait for the worker: let it leave its loop, or the runtime aborts it at exit
            // and its catch reports the device as left
            Thread.Sleep(100);
            UsbDataSend.CloseUSB();
            return 0;
        }

        // waits for the reply with this command id
        private static void Wait(UInt16 comId)
        {
            UInt16 got;
            while (_replies.TryTake(out got, 3000))
                if (got == comId) return;
            throw new TimeoutException("no reply to command 0x" + comId.ToString("X4"));
        }
    }
}
