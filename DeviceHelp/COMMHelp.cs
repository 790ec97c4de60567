/*
 * The program's link to the hardware service: one TCP connection on loopback. Each request is a
 * Send packet; the trailing int of every call is a timeout in ms, where 0 sends without waiting and
 * more waits for the service's reply of the same CommandNo. The receive thread completes the waiting
 * requests and reads on; every received packet is raised through callBack on a pool thread, packet
 * after packet in the order received, so a callBack that waits holds up no reply. A request made
 * while not connected first connects again to the host and port given to Open.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace DeviceHelp
{
    public class COMMHelp
    {
        public static COMMHelp Singleton { get; } = new COMMHelp();

        /// <summary>
        /// 接收数据回调
        /// </summary>
        public event Action<ICombination> callBack;

        private string host;
        private int port;
        private TcpClient client;
        private readonly object sendLock = new object();
        /// <summary>
        /// Requests waiting for a reply, oldest first; a reply answers the oldest of its CommandNo.
        /// </summary>
        private readonly List<KeyValuePair<CommandNo, TaskCompletionSource<byte[]>>> waiters = new List<KeyValuePair<CommandNo, TaskCompletionSource<byte[]>>>();

        public bool Open(string host, int port)
        {
            lock (sendLock)
            {
                this.host = host;
                this.port = port;
                client?.Close();
                client = null;
                return Connect();
            }
        }

        private bool Connect()
        {
            try
            {
                var tcp = new TcpClient(host, port);
                client = tcp;
                var thread = new Thread(() => Receive(tcp));
                thread.IsBackground = true;
                thread.Start();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Receive(TcpClient tcp)
        {
            try
            {
                var stream = tcp.GetStream();
                Task raising = Task.CompletedTask;
                Combination packet;
                while ((packet = Combination.Read(stream)) != null)
                {
                    lock (waiters)
                    {
                        int i = waiters.FindIndex(w => w.Key == packet.Cmd);
                        if (i >= 0)
                        {
                            waiters[i].Value.TrySetResult(packet.Data);
                            waiters.RemoveAt(i);
                        }
                    }
                    // Raised to the handlers subscribed when the packet arrived.
                    var received = packet;
                    var handlers = callBack;
                    raising = raising.ContinueWith(t =>
                    {
                        try
                        {
                            handlers?.Invoke(received);
                        }
                        catch (Exception)
                        { }
                    });
                }
            }
            catch (Exception)
            { }
            lock (sendLock)
            {
                if (client == tcp) client = null;
            }
            tcp.Close();
        }

        /// <summary>
        /// Sends a request. Returns the reply's payload, an empty array when timeout is 0 and the
        /// packet was sent, or null when it could not be sent or no reply came in time.
        /// </summary>
        private byte[] Request(CommandNo cmd, byte[] data, int timeout)
        {
            var waiter = new KeyValuePair<CommandNo, TaskCompletionSource<byte[]>>(cmd, new TaskCompletionSource<byte[]>());
            if (timeout > 0)
            {
                lock (waiters) waiters.Add(waiter);
            }
            try
            {
                lock (sendLock)
                {
                    if (client == null && (host == null || !Connect())) return null;
                    new Combination(CommandDirection.Send, cmd, data).Write(client.GetStream());
                }
                if (timeout <= 0) return new byte[0];
                return waiter.Value.Task.Wait(timeout) ? waiter.Value.Task.Result : null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                lock (waiters) waiters.Remove(waiter);
            }
        }

        /// <summary>
        /// The screens the service drives; empty when it does not answer.
        /// </summary>
        public LcdConfig[] GetLcdConfigs(int timeout)
        {
            var ret = Request(CommandNo.LcdConfigs, null, timeout);
            if (ret == null) return new LcdConfig[0];
            return JsonConvert.DeserializeObject<LcdConfig[]>(Encoding.UTF8.GetString(ret)) ?? new LcdConfig[0];
        }

        /// <summary>
        /// The screen's firmware version as 4 bytes (a UInt32), or null.
        /// </summary>
        public byte[] GetVersion(LcdConfig lcd, int timeout)
        {
            return Request(CommandNo.GetVersion, Encoding.UTF8.GetBytes(lcd.GetUUID()), timeout);
        }

        public bool UpdateLcdConfig(LcdConfig[] configs, int timeout)
        {
            return Request(CommandNo.UpdateLcdConfig, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(configs)), timeout) != null;
        }

        /// <summary>
        /// 0 is Celsius and 1 Fahrenheit.
        /// </summary>
        public bool SetTemperatureType(int type, int timeout)
        {
            return Request(CommandNo.SetTemperatureType, BitConverter.GetBytes(type), timeout) != null;
        }

        /// <summary>
        /// Asks the service to send hardware data: one HardwareInfo packet, then Hardware_Data
        /// every second, all through callBack.
        /// </summary>
        public bool GetHardwareData(int timeout)
        {
            return Request(CommandNo.Hardware_Data, null, timeout) != null;
        }
    }
}
