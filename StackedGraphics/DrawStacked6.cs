/*
 * Screen layout mode 6: up to four reading items, each drawn as the latest value and its unit.
 * GetItemsBmp returns one entry per item, null where the item shows None.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Ralsario;

namespace StackedGraphics
{
    public class DrawStacked6 : DrawStacked
    {
        public List<DrawStackedItemInfo> items = new List<DrawStackedItemInfo>();

        public class DrawStackedItemBmp
        {
            public Bitmap bitmap;
            public float X;
            public float Y;
            public DrawStackedItemInfo itemInfo;
        }

        /// <summary>
        /// Draws each item's latest value from records (0 when there is none) in white on
        /// background. The text height is a tenth of the screen's smaller side; temperatureType 1
        /// shows temperatures in Fahrenheit.
        /// </summary>
        public DrawStackedItemBmp[] GetItemsBmp(DataRecord[] records, Color background, int temperatureType, int width, int height)
        {
            DataRecord last = (records != null && records.Length > 0) ? records[records.Length - 1] : null;
            var result = new DrawStackedItemBmp[items.Count];
            using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(8, Math.Min(width, height) / 10f), GraphicsUnit.Pixel))
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var info = items[i];
                    if (info.dataRecordType == DataRecordType.None) continue;
                    string text = ToText(last == null ? 0 : last[info.dataRecordType], info.dataRecordType, temperatureType);
                    SizeF size;
                    using (var measure = new Bitmap(1, 1))
                    using (var g = Graphics.FromImage(measure))
                    {
                        size = g.MeasureString(text, font);
                    }
                    var bitmap = new Bitmap((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
                    using (var g = Graphics.FromImage(bitmap))
                    {
                        g.Clear(background);
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                        g.DrawString(text, font, Brushes.White, 0, 0);
                    }
                    result[i] = new DrawStackedItemBmp { bitmap = bitmap, X = info.X, Y = info.Y, itemInfo = info };
                }
            }
            return result;
        }

        private static string ToText(float value, DataRecordType type, int temperatureType)
        {
            switch (type)
            {
                case DataRecordType.TemperatureCPU:
                case DataRecordType.TemperatureGPU:
                case DataRecordType.TempCPU:
                case DataRecordType.TempGraph:
                    return temperatureType == 1 ? RalsarioHelp.CelsiusToFahrenheit(value).ToString("0") + "°F" : value.ToString("0") + "°C";
                case DataRecordType.UsageRateCPU:
                case DataRecordType.UsageRateGPU:
                case DataRecordType.UsageRateRAM:
                case DataRecordType.UsageCPU:
                case DataRecordType.UsageGraph:
                    return value.ToString("0") + "%";
                case DataRecordType.PowerCPU:
                    return value.ToString("0") + "W";
                case DataRecordType.FanSpeed:
                    return value.ToString("0") + "RPM";
                case DataRecordType.AllRam:
                    return value.ToString("0.0") + "GB";
                case DataRecordType.NetworkUp:
                case DataRecordType.NetworkDown:
                case DataRecordType.UploadNetwork:
                case DataRecordType.DownloadNetwork:
                    float fv = 0;
                    string fn = null;
                    DrawStackedHelp.ToNetworkBytesName(value, ref fv, ref fn);
                    return fv.ToString("0.0") + fn;
                default:
                    return value.ToString("0") + "MHz";
            }
        }
    }
}
