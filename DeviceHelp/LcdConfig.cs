/*
 * One screen that the service drives: its UUID, name, size, layout mode with the mode 6 items,
 * and the theme file it shows. Sent as JSON on the link.
 */
using StackedGraphics;

namespace DeviceHelp
{
    public class LcdConfig
    {
        public string UUID;
        public string LcdName;
        public int Width;
        public int Height;
        public int StackedMode;
        public DrawStacked6 drawStacked6 = new DrawStacked6();
        /// <summary>
        /// 当前主题文件, null for none.
        /// </summary>
        public string ThemeFile;

        public LcdConfig()
        {
        }

        public LcdConfig(string uuid, int width, int height)
        {
            UUID = uuid;
            Width = width;
            Height = height;
            Reset();
        }

        public string GetUUID()
        {
            return UUID;
        }

        public int GetWidth()
        {
            return Width;
        }

        public int GetHeight()
        {
            return Height;
        }

        /// <summary>
        /// The layout of the given mode; only mode 6 has one.
        /// </summary>
        public DrawStacked GetDrawStacked(int mode)
        {
            return mode == 6 ? drawStacked6 : null;
        }

        /// <summary>
        /// Renames the screen and sends its config, so the name lasts.
        /// </summary>
        public void SetLcdName(string name)
        {
            LcdName = name;
            COMMHelp.Singleton.UpdateLcdConfig(new LcdConfig[] { this }, 0);
        }

        /// <summary>
        /// 恢复默认: the name back to the UUID, mode 6 with its four default items, no theme.
        /// </summary>
        public void Reset()
        {
            LcdName = UUID;
            StackedMode = 6;
            drawStacked6.items.Clear();
            drawStacked6.items.Add(new DrawStackedItemInfo { X = 0.25f, Y = 0.25f, dataRecordType = DataRecordType.TemperatureCPU });
            drawStacked6.items.Add(new DrawStackedItemInfo { X = 0.75f, Y = 0.25f, dataRecordType = DataRecordType.UsageRateCPU });
            drawStacked6.items.Add(new DrawStackedItemInfo { X = 0.25f, Y = 0.75f, dataRecordType = DataRecordType.TemperatureGPU });
            drawStacked6.items.Add(new DrawStackedItemInfo { X = 0.75f, Y = 0.75f, dataRecordType = DataRecordType.UsageRateGPU });
            ThemeFile = null;
        }
    }
}
