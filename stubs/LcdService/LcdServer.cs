/*
 * Stand-in for the hardware service: serves the link's packets on 127.0.0.1. It keeps two screens
 * in memory, answers LcdConfigs and GetVersion, stores what UpdateLcdConfig and SetTemperatureType
 * send (answering each with an empty packet of the same CommandNo), and after a Hardware_Data
 * request sends one HardwareInfo packet, then a Hardware_Data packet every second, taken from this
 * machine by Readings.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DeviceHelp;
using HardwareHelp;
using Newtonsoft.Json;

namespace LcdService
{
    public class LcdServer
    {
        public const int DefaultPort = 5766;

        public List<LcdConfig> Screens = new List<LcdConfig>
        {
            new LcdConfig("LCD-480-0001", 480, 480),
            new LcdConfig("LCD-320-0002", 320, 240)
        };
        /// <summary>
        /// Firmware version of each screen, by UUID.
        /// </summary>
        public Dictionary<string, uint> Versions = new Dictionary<string, uint>
        {
            { "LCD-480-0001", 0x00010002 },
            { "LCD-320-0002", 0x00010003 }
        };
        public int TemperatureType;
        public int Port { get; private set; }

        private TcpListener listener;
        private volatile bool running;

        /// <summary>
        /// Starts listening; port 0 takes a free port, which Port then tells.
        /// </summary>
        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            running = true;
            StartThread(Accept);
        }

        public void Stop()
        {
            running = false;
            listener.Stop();
        }

        private static void StartThread(ThreadStart start)
        {
            new Thread(start) { IsBackground = true }.Start();
        }

        private void Accept()
        {
            try
            {
                while (running)
                {
                    var client = listener.AcceptTcpClient();
                    StartThread(() => Serve(client));
                }
            }
            catch (Exception)
            { }
        }

        private void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            bool sending = false;
            Action<CommandNo, byte[]> reply = (cmd, data) =>
            {
                lock (stream) new Combination(CommandDirection.Recv, cmd, data).Write(stream);
            };
            try
            {
                Combination packet;
                while (running && (packet = Combination.Read(stream)) != null)
                {
                    switch (packet.Cmd)
                    {
                        case CommandNo.LcdConfigs:
                            lock (Screens) reply(packet.Cmd, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Screens)));
                            break;
                        case CommandNo.UpdateLcdConfig:
                            foreach (var config in JsonConvert.DeserializeObject<LcdConfig[]>(Encoding.UTF8.GetString(packet.Data)))
                            {
                                lock (Screens)
                                {
                                    int i = Screens.FindIndex(s => s.UUID == config.UUID);
                                    if (i >= 0) Screens[i] = config;
                                }
                            }
                            reply(packet.Cmd, null);
                            break;
                        case CommandNo.GetVersion:
                            uint version;
                            reply(packet.Cmd, Versions.TryGetValue(Encoding.UTF8.GetString(packet.Data), out version) ? BitConverter.GetBytes(version) : null);
                            break;
                        case CommandNo.SetTemperatureType:
                            TemperatureType = BitConverter.ToInt32(packet.Data, 0);
                            reply(packet.Cmd, null);
                            break;
                        case CommandNo.Hardware_Data:
                            if (!sending)
                            {
                                sending = true;
                                StartThread(() => SendHardwareData(client, reply));
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            { }
            client.Close();
        }

        private void SendHardwareData(TcpClient client, Action<CommandNo, byte[]> reply)
        {
            try
            {
                var readings = new Readings();
                reply(CommandNo.HardwareInfo, HardwareDataInfo.ToBytes(readings.ReadStatic()));
                while (running && client.Connected)
                {
                    reply(CommandNo.Hardware_Data, HardwareDataInfo.ToBytes(readings.ReadRunning()));
                    Thread.Sleep(1000);
                }
            }
            catch (Exception)
            { }
        }
    }
}
