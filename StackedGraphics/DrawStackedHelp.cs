/*
 * Scales shared by the charts and the screen items. RamMaxSize (GB) and the maximum clocks (MHz)
 * are set as hardware data arrives.
 */
using System;
using System.Linq;

namespace StackedGraphics
{
    public static class DrawStackedHelp
    {
        public static float RamMaxSize = 0;
        public static float CPUMaxClock = 0;
        public static float GPUMaxClock = 0;

        /// <summary>
        /// Each value over the full scale of its type, clamped to 0..1: 100 for temperatures and
        /// usage rates, the maximum clocks for clocks, RamMaxSize for AllRam, and the largest value
        /// of the array for the rest. A scale of 0 gives rates of 0.
        /// </summary>
        public static float[] FormatRate(float[] values, DataRecordType type)
        {
            float full;
            switch (type)
            {
                case DataRecordType.TemperatureCPU:
                case DataRecordType.TemperatureGPU:
                case DataRecordType.TempCPU:
                case DataRecordType.TempGraph:
                case DataRecordType.UsageRateCPU:
                case DataRecordType.UsageRateGPU:
                case DataRecordType.UsageRateRAM:
                case DataRecordType.UsageCPU:
                case DataRecordType.UsageGraph:
                    full = 100;
                    break;
                case DataRecordType.ColockCPU:
                case DataRecordType.ClockCPU:
                    full = CPUMaxClock;
                    break;
                case DataRecordType.ColockGPU:
                case DataRecordType.ClockGraph:
                    full = GPUMaxClock;
                    break;
                case DataRecordType.AllRam:
                    full = RamMaxSize;
                    break;
                default:
                    full = values.Length > 0 ? values.Max() : 0;
                    break;
            }
            var rates = new float[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                rates[i] = full > 0 ? Math.Max(0, Math.Min(1, values[i] / full)) : 0;
            }
            return rates;
        }

        /// <summary>
        /// 网速单位换算: B/s, KB/s, MB/s or GB/s in steps of 1024, e.g. 1536 gives 1.5 KB/s.
        /// </summary>
        public static void ToNetworkBytesName(float bytesPerSecond, ref float value, ref string unit)
        {
            string[] units = { "B/s", "KB/s", "MB/s", "GB/s" };
            int index = 0;
            value = bytesPerSecond;
            while (value >= 1024 && index < units.Length - 1)
            {
                value /= 1024;
                index++;
            }
            unit = units[index];
        }
    }
}
