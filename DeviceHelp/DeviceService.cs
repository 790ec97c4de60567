/*
 * Turns the service's running hardware data into samples of the readings history.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using StackedGraphics;
using static HardwareHelp.HardwareDataInfo;

namespace DeviceHelp
{
    public static class DeviceService
    {
        /// <summary>
        /// 历史记录上限: an hour of samples at one a second.
        /// </summary>
        public const int MaxRecords = 3600;

        /// <summary>
        /// Appends one sample built from the first entry of each item to drawStacked, drops the
        /// oldest past MaxRecords, and takes the maximum clocks into DrawStackedHelp.
        /// </summary>
        public static void UpdateDrawRecordData(List<DataItem> list, DrawStacked drawStacked)
        {
            var record = new DataRecord();
            foreach (DataItem item in list)
            {
                if (item.Size == 0) continue;
                var d = item[0];
                switch (item.DataType)
                {
                    case DataType.CPU:
                        record[DataRecordType.TemperatureCPU] = record[DataRecordType.TempCPU] = Read(d, "temperature");
                        record[DataRecordType.UsageRateCPU] = record[DataRecordType.UsageCPU] = Read(d, "usage");
                        record[DataRecordType.ColockCPU] = record[DataRecordType.ClockCPU] = Read(d, "clock");
                        record[DataRecordType.PowerCPU] = Read(d, "power");
                        record[DataRecordType.FanSpeed] = Read(d, "fan");
                        DrawStackedHelp.CPUMaxClock = Read(d, "maxclock");
                        break;
                    case DataType.VedioCard:
                        record[DataRecordType.TemperatureGPU] = record[DataRecordType.TempGraph] = Read(d, "temperature");
                        record[DataRecordType.UsageRateGPU] = record[DataRecordType.UsageGraph] = Read(d, "usage");
                        record[DataRecordType.ColockGPU] = record[DataRecordType.ClockGraph] = Read(d, "clock");
                        DrawStackedHelp.GPUMaxClock = Read(d, "maxclock");
                        break;
                    case DataType.RAM:
                        record[DataRecordType.UsageRateRAM] = Read(d, "usage");
                        record[DataRecordType.AllRam] = Read(d, "used");
                        break;
                    case DataType.NetWork:
                        record[DataRecordType.NetworkUp] = record[DataRecordType.UploadNetwork] = Read(d, "upload");
                        record[DataRecordType.NetworkDown] = record[DataRecordType.DownloadNetwork] = Read(d, "download");
                        break;
                }
            }
            drawStacked.dataRecords.Add(record);
            while (drawStacked.dataRecords.Count > MaxRecords)
            {
                drawStacked.dataRecords.RemoveAt(0);
            }
        }

        private static float Read(Dictionary<string, object> entry, string key)
        {
            object value;
            if (!entry.TryGetValue(key, out value) || value == null) return 0;
            return Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }
    }
}
