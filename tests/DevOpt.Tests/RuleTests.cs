/*
 * Two tests share the amplifier fixture: one checks that an unanswered gain request is logged as
 * resent and leaves the device offline, the other checks built frame bytes and that nothing
 * answers while offline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace DevOpt.Tests
{
    // The rules the jobs rest on: the worker's resend and offline path, and what the builders build.
    [Collection("Amp")]
    public class RuleTests
    {
        private AmpFixture F;
        private byte[] d;

        public RuleTests(AmpFixture fixture)
        {
            F = fixture;
            F.Ready();
        }

        [Fact]
        public void UnansweredFrameIsResentOnceThenOffline()
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DevOpt.log");
            File.Delete(log);
            AmFunBuild.ChGainGet(0x0BAD, 0, 1, true, ref d);
            UInt16 id;
            // Waits up to 5000 ms for an id; 0x0201 is expected, not the 0x0BAD sent.
            Assert.True(F.Leaved.TryTake(out id, 5000));
            Assert.Equal(0x0201, id);
            Assert.False(CSysMess.Dm.Online);
            Assert.Contains("重发数据：" + CCommon.ByteToString(d, d.Length), File.ReadAllText(log));
        }

        [Fact]
        public void BuildersBuildFramesAndQueueOnlyOnline()
        {
            AmFunBuild.ChGainSet(0x1234, 1, 2, new P_Gain { Gain = -3, Mute = 1, Phase = 0 }, false, ref d);
            // Id 0x1234 lands low byte first as 0x34, 0x12, and gain -3 as the 16-bit pair 0xFD,
            // 0xFF.
            Assert.Equal(new byte[] { 0x55, 0xFF, 0x34, 0x12, 0x01, 0x03, 0x06, 0x00, 1, 2, 0xFD, 0xFF, 1, 0, 0x00, 0xFE }, d);
            // Cleared so the next assert shows that an empty dictionary leaves d unset.
            d = null;
            AmFunBuild.ChGainMultiSet(AmpFixture.Id, 1, new Dictionary<String, P_Gain>(), true, ref d);
            Assert.Null(d);
            CSysMess.Dm.Online = false;
            // With Online false, no 0x0101 answer arrives within 300 ms, yet the frame is still
            // built into d.
            Assert.False(F.Await(0x0101, () => AmFunBuild.PstInfoGet(AmpFixture.Id, true, ref d), 300));
            Assert.Equal(new byte[] { 0x55, 0xFF, 0x51, 0x2A, 0x01, 0x01, 0, 0, 0, 0 }, d);
        }
    }
}
