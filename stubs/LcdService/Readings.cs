/*
 * Part of the hardware service stand-in: reads this machine's readings where Linux exposes them
 * (/proc/cpuinfo, /proc/stat, /proc/meminfo, /proc/net/dev, /sys/class/thermal). What the machine
 * lacks, such as a GPU, a power or a fan reading, reads 0. Rates (usage, network) are taken over
 * the time since the previous ReadRunning.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using static HardwareHelp.HardwareDataInfo;

namespace LcdService
{
    public class Readings
    {
        private long lastIdle, lastTotal, lastUpload, lastDownload;
        private DateTime lastTime = DateTime.MinValue;

        private static string ReadText(string path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static double Number(string text)
        {
            double value;
            return double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// Values of the "key : value" lines of a /proc file whose key is key.
        /// </summary>
        private static IEnumerable<string> Values(string text, string key)
        {
            return text.Split('\n').Where(l => l.Split(':')[0].Trim() == key).Select(l => l.Substring(l.IndexOf(':') + 1).Trim());
        }

        private static DataItem Item(DataType type, Dictionary<string, object> entry)
        {
            var item = new DataItem { DataType = type };
            item.Items.Add(entry);
            return item;
        }

        private static string CpuName()
        {
            return Values(ReadText("/proc/cpuinfo"), "model name").FirstOrDefault() ?? "CPU";
        }

        /// <summary>
        /// MemTotal and MemAvailable in bytes.
        /// </summary>
        private static long Memory(string key)
        {
            return (long)Number((Values(ReadText("/proc/meminfo"), key).FirstOrDefault() ?? "0").Split(' ')[0]) * 1024;
        }

        /// <summary>
        /// The network interface other than loopback with the most bytes received and sent: name,
        /// bytes received, bytes sent.
        /// </summary>
        private static Tuple<string, long, long> Network()
        {
            Tuple<string, long, long> busiest = null;
            foreach (var line in ReadText("/proc/net/dev").Split('\n').Skip(2))
            {
                int colon = line.IndexOf(':');
                if (colon < 0 || line.Substring(0, colon).Trim() == "lo") continue;
                var fields = line.Substring(colon + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var net = Tuple.Create(line.Substring(0, colon).Trim(), (long)Number(fields[0]), (long)Number(fields[8]));
                if (busiest == null || net.Item2 + net.Item3 > busiest.Item2 + busiest.Item3) busiest = net;
            }
            return busiest ?? Tuple.Create("none", 0L, 0L);
        }

        public List<DataItem> ReadStatic()
        {
            return new List<DataItem>
            {
                Item(DataType.CPU, new Dictionary<string, object> { { "Name", CpuName() } }),
                Item(DataType.VedioCard, new Dictionary<string, object> { { "Name", "none" } }),
                Item(DataType.NetWork, new Dictionary<string, object> { { "Name", Network().Item1 } }),
                Item(DataType.RAM, new Dictionary<string, object> { { "Manufacturer", "unknown" }, { "Capacity", Memory("MemTotal") } })
            };
        }

        public List<DataItem> ReadRunning()
        {
            var now = DateTime.Now;
            double seconds = lastTime == DateTime.MinValue ? 0 : (now - lastTime).TotalSeconds;
            lastTime = now;

            // cpu user nice system idle iowait irq softirq steal
            var cpu = (ReadText("/proc/stat").Split('\n')[0] + " 0 0 0 0 0 0 0 0").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Take(8).Select(f => (long)Number(f)).ToArray();
            long idle = cpu[3] + cpu[4], total = cpu.Sum();
            double usage = total > lastTotal ? 100.0 * (1 - (double)(idle - lastIdle) / (total - lastTotal)) : 0;
            lastIdle = idle;
            lastTotal = total;

            var clocks = Values(ReadText("/proc/cpuinfo"), "cpu MHz").Select(Number).ToList();
            double maxClock = Number(ReadText("/sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq")) / 1000;
            if (maxClock <= 0) maxClock = clocks.DefaultIfEmpty(0).Max();
            double temperature = 0;
            if (Directory.Exists("/sys/class/thermal"))
            {
                temperature = Directory.GetDirectories("/sys/class/thermal", "thermal_zone*").Select(z => Number(ReadText(Path.Combine(z, "temp"))) / 1000).DefaultIfEmpty(0).Max();
            }

            long memTotal = Memory("MemTotal"), memUsed = memTotal - Memory("MemAvailable");
            var net = Network();
            double download = seconds > 0 ? (net.Item2 - lastDownload) / seconds : 0;
            double upload = seconds > 0 ? (net.Item3 - lastUpload) / seconds : 0;
            lastDownload = net.Item2;
            lastUpload = net.Item3;

            return new List<DataItem>
            {
                Item(DataType.CPU, new Dictionary<string, object>
                {
                    { "name", CpuName() }, { "temperature", temperature }, { "clock", clocks.DefaultIfEmpty(0).Average() },
                    { "maxclock", maxClock }, { "usage", usage }, { "power", 0 }, { "fan", 0 }
                }),
                Item(DataType.VedioCard, new Dictionary<string, object>
                {
                    { "name", "none" }, { "temperature", 0 }, { "clock", 0 }, { "maxclock", 0 }, { "usage", 0 }
                }),
                Item(DataType.RAM, new Dictionary<string, object>
                {
                    { "used", memUsed / 1073741824.0 }, { "usage", memTotal > 0 ? 100.0 * memUsed / memTotal : 0 }
                }),
                Item(DataType.NetWork, new Dictionary<string, object>
                {
                    { "name", net.Item1 }, { "upload", upload }, { "download", download }
                })
            };
        }
    }
}
