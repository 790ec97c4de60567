using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DeviceHelp;
using HardwareHelp;
using LcdService;
using StackedGraphics;
using Xunit;

namespace ValvoLio.Tests
{
    /// <summary>
    /// COMMHelp against the stand-in service, started in-process on a free port.
    /// </summary>
    [Collection("COMMHelp")]
    public class LinkTests : IDisposable
    {
        private readonly LcdServer server = new LcdServer();

        public LinkTests()
        {
            server.Start(0);
            // Every test needs a working link, so a failed Open fails the test here. This also
            // reopens the singleton after the no-service test has left it closed.
            Assert.True(COMMHelp.Singleton.Open("127.0.0.1", server.Port));
        }

        public void Dispose()
        {
            server.Stop();
        }

        [Fact]
        public void GetVersionReturnsTheScreensFirmwareVersion()
        {
            var lcd = COMMHelp.Singleton.GetLcdConfigs(5000)[0];
            // The server answers GetVersion with the four BitConverter bytes of the version it
            // keeps for the UUID, here 0x00010002.
            Assert.Equal(0x00010002u, BitConverter.ToUInt32(COMMHelp.Singleton.GetVersion(lcd, 5000), 0));
        }

        [Fact]
        public void ACallBackThatWaitsDoesNotHoldUpReplies()
        {
            var lcd = COMMHelp.Singleton.GetLcdConfigs(5000)[0];
            var entered = new ManualResetEventSlim();
            var versionReturned = new ManualResetEventSlim();
            // The handler blocks inside the callback until the version has come back. A pushed
            // packet thus stays unfinished while the reply is awaited.
            Action<ICombination> handler = p =>
            {
                entered.Set();
                versionReturned.Wait(10000);
            };
            COMMHelp.Singleton.callBack += handler;
            try
            {
                // GetHardwareData asks the server to start pushing. The first pushed packet
                // (HardwareInfo) enters the handler.
                Assert.True(COMMHelp.Singleton.GetHardwareData(0));
                Assert.True(entered.Wait(5000));
                var watch = Stopwatch.StartNew();
                var version = COMMHelp.Singleton.GetVersion(lcd, 3000);
                // The reply must come well within its 3000 ms timeout. That would fail if replies
                // were only read after the blocked callback returned.
                Assert.True(watch.ElapsedMilliseconds < 1500);
                Assert.Equal(0x00010002u, BitConverter.ToUInt32(version, 0));
            }
            finally
            {
                COMMHelp.Singleton.callBack -= handler;
                // Releases the waiting handler even when an assertion above fails, so no callback
                // thread is left waiting for up to 10 s.
                versionReturned.Set();
            }
        }

        [Fact]
        public void RenameMoveAndResetSurviveTheRoundTrip()
        {
            var configs = COMMHelp.Singleton.GetLcdConfigs(5000);
            Assert.Equal(new[] { "LCD-480-0001", "LCD-320-0002" }, configs.Select(c => c.GetUUID()));
            var lcd = configs[1];
            lcd.SetLcdName("Desk");
            var item = ((DrawStacked6)lcd.GetDrawStacked(6)).items[0];
            item.X = 0.1f;
            item.dataRecordType = DataRecordType.FanSpeed;
            // The server replaces each stored screen that has the same UUID, so only the second
            // screen changes.
            Assert.True(COMMHelp.Singleton.UpdateLcdConfig(new[] { lcd }, 5000));

            var back = COMMHelp.Singleton.GetLcdConfigs(5000)[1];
            Assert.Equal("Desk", back.LcdName);
            Assert.Equal(240, back.GetHeight());
            var backItems = ((DrawStacked6)back.GetDrawStacked(6)).items;
            Assert.Equal(4, backItems.Count);
            Assert.Equal(0.1f, backItems[0].X);
            Assert.Equal(DataRecordType.FanSpeed, backItems[0].dataRecordType);
            // The first screen keeps its default name, the UUID.
            Assert.Equal("LCD-480-0001", COMMHelp.Singleton.GetLcdConfigs(5000)[0].LcdName);

            // Reset is expected to restore the name to the UUID and item 0's X to 0.25, and to
            // leave no layout under index 5.
            back.Reset();
            COMMHelp.Singleton.UpdateLcdConfig(new[] { back }, 5000);
            var reset = COMMHelp.Singleton.GetLcdConfigs(5000)[1];
            Assert.Equal("LCD-320-0002", reset.LcdName);
            Assert.Equal(0.25f, ((DrawStacked6)reset.GetDrawStacked(6)).items[0].X);
            Assert.Null(reset.GetDrawStacked(5));
        }

        [Fact]
        public void TemperatureTypeReachesTheService()
        {
            Assert.True(COMMHelp.Singleton.SetTemperatureType(1, 5000));
            // The server stores the four bytes it receives as an int.
            Assert.Equal(1, server.TemperatureType);
        }

        [Fact]
        public void HardwareDataFillsTheHistory()
        {
            var packets = new List<ICombination>();
            var done = new ManualResetEventSlim();
            Action<ICombination> handler = p =>
            {
                lock (packets)
                {
                    packets.Add(p);
                    // Three packets are enough: one HardwareInfo, then two Hardware_Data a second
                    // apart.
                    if (packets.Count == 3) done.Set();
                }
            };
            COMMHelp.Singleton.callBack += handler;
            try
            {
                Assert.True(COMMHelp.Singleton.GetHardwareData(0));
                Assert.True(done.Wait(10000));
            }
            finally
            {
                COMMHelp.Singleton.callBack -= handler;
            }
            Assert.Equal(CommandNo.HardwareInfo, packets[0].Cmd);
            // The static readings end with the RAM item.
            Assert.Equal("RAM", HardwareDataInfo.FromBytes(packets[0].Data).Last().DataType.ToString());

            var history = new DrawStacked();
            foreach (var packet in packets.Skip(1))
            {
                Assert.Equal(CommandDirection.Recv, packet.cmdType);
                Assert.Equal(CommandNo.Hardware_Data, packet.Cmd);
                DeviceService.UpdateDrawRecordData(HardwareDataInfo.FromBytes(packet.Data), history);
            }
            Assert.Equal(2, history.GetValues(DataRecordType.UsageCPU, 60, 1).Length);
            var ram = history.GetValues(DataRecordType.AllRam, 60, 1);
            // The second reading's used memory must be above 0. On Linux it comes from MemTotal
            // minus MemAvailable.
            Assert.True(ram[1] > 0);
            // With a full scale of twice the second reading, that reading maps to 0.5. The first
            // reading must then fall within 0.4–0.6, so used memory may change by up to a fifth
            // between readings.
            DrawStackedHelp.RamMaxSize = ram[1] * 2;
            Assert.All(DrawStackedHelp.FormatRate(ram, DataRecordType.AllRam), r => Assert.InRange(r, 0.4f, 0.6f));
            Assert.All(DrawStackedHelp.FormatRate(history.GetValues(DataRecordType.UsageCPU, 60, 1), DataRecordType.UsageCPU), r => Assert.InRange(r, 0f, 1f));
        }

        [Fact]
        public void GetVersionIsNullWithinItsTimeoutWhenNoServiceListens()
        {
            // A free port is taken and released at once, so no listener is left on it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Assert.False(COMMHelp.Singleton.Open("127.0.0.1", port));
            var watch = Stopwatch.StartNew();
            Assert.Null(COMMHelp.Singleton.GetVersion(new LcdConfig("LCD-480-0001", 480, 480), 2000));
            // The null must come within the 2000 ms timeout plus a 500 ms margin.
            Assert.True(watch.ElapsedMilliseconds < 2500);
        }
    }
}
