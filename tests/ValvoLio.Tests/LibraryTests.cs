/*
 * These tests call the drawing, image-file and hardware-reading helpers directly, with no service
 * involved. Together the expectations define four things: how a DrawStacked history is sampled,
 * how each record type's value maps onto a 0–1 rate, how network speeds pick a unit, and how a
 * DrawStacked6 layout draws one bitmap per item. An ImageFileWrite stores its frames as JPEG
 * images one after another, with the first frame readable as a picture. HardDiskInfo reads this
 * machine's real drives, so its test depends on the host.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using DeviceHelp;
using DeviceHelp.Image.ImageFile;
using HardwareHelp;
using StackedGraphics;
using Xunit;

namespace ValvoLio.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Builds a history with one DataRecord per given value, in the given order, with only
        /// UsageCPU set.
        /// </summary>
        private static DrawStacked History(params float[] cpuUsages)
        {
            var history = new DrawStacked();
            foreach (var usage in cpuUsages)
            {
                var record = new DataRecord();
                record[DataRecordType.UsageCPU] = usage;
                history.dataRecords.Add(record);
            }
            return history;
        }

        [Fact]
        public void GetValuesTakesTheLastValuesOldestFirst()
        {
            var history = History(1, 2, 3, 4, 5);
            Assert.Equal(new float[] { 3, 4, 5 }, history.GetValues(DataRecordType.UsageCPU, 3, 1));
            // A count of 10 over five records with step 2 yields 1, 3, 5 rather than failing. An
            // empty history gives an empty array.
            Assert.Equal(new float[] { 1, 3, 5 }, history.GetValues(DataRecordType.UsageCPU, 10, 2));
            Assert.Empty(History().GetValues(DataRecordType.UsageCPU, 60, 1));
        }

        [Fact]
        public void FormatRateUsesEachTypesFullScale()
        {
            // TempCPU values are clamped into 0–1 on a full scale of 100: -5 gives 0, 50 gives 0.5
            // and 150 gives 1.
            Assert.Equal(new float[] { 0, 0.5f, 1 }, DrawStackedHelp.FormatRate(new float[] { -5, 50, 150 }, DataRecordType.TempCPU));
            // These are static settings shared across tests. With a CPUMaxClock of 0, the clock
            // rate is expected to be 0.
            DrawStackedHelp.CPUMaxClock = 0;
            Assert.Equal(new float[] { 0 }, DrawStackedHelp.FormatRate(new float[] { 3000 }, DataRecordType.ClockCPU));
            DrawStackedHelp.GPUMaxClock = 2000;
            // The GPU clock is divided by GPUMaxClock: 1000 / 2000 = 0.5.
            Assert.Equal(new float[] { 0.5f }, DrawStackedHelp.FormatRate(new float[] { 1000 }, DataRecordType.ColockGPU));
            Assert.Equal(new float[] { 0.25f, 1 }, DrawStackedHelp.FormatRate(new float[] { 100, 400 }, DataRecordType.UploadNetwork));
        }

        [Fact]
        public void ToNetworkBytesNameStepsBy1024()
        {
            float value = 0;
            string unit = null;
            // 1000 is below 1024, so it stays in B/s.
            DrawStackedHelp.ToNetworkBytesName(1000, ref value, ref unit);
            Assert.Equal("B/s", unit);
            // 1536 / 1024 = 1.5 KB/s.
            DrawStackedHelp.ToNetworkBytesName(1536, ref value, ref unit);
            Assert.Equal(1.5f, value);
            Assert.Equal("KB/s", unit);
            // GB/s is the largest unit: 3·1024⁴ / 1024³ = 3072.
            DrawStackedHelp.ToNetworkBytesName(3f * 1024 * 1024 * 1024 * 1024, ref value, ref unit);
            Assert.Equal(3072f, value);
            Assert.Equal("GB/s", unit);
        }

        [Fact]
        public void GetItemsBmpDrawsEachItemButNone()
        {
            var lcd = new LcdConfig("LCD", 480, 480);
            var layout = (DrawStacked6)lcd.GetDrawStacked(6);
            // An item set to None leaves a null in its slot of the result, while the other slots
            // are still drawn.
            layout.items[1].dataRecordType = DataRecordType.None;
            var records = new[] { new DataRecord() };
            // The arguments are the records, the background, the temperature type (0 here, 1
            // below), the width and the height.
            var celsius = layout.GetItemsBmp(records, Color.Black, 0, 480, 480);
            Assert.Equal(4, celsius.Length);
            Assert.Null(celsius[1]);
            Assert.Equal(0.75f, celsius[2].Y);
            Assert.Same(layout.items[3], celsius[3].itemInfo);
            Assert.InRange(celsius[0].bitmap.Height, 40, 80);
            // 0 °C is drawn as "0°C" and as "32°F": the Fahrenheit text is wider.
            var fahrenheit = layout.GetItemsBmp(records, Color.Black, 1, 480, 480);
            Assert.True(fahrenheit[0].bitmap.Width > celsius[0].bitmap.Width);
            // Item 3 shows no temperature, so the unit switch leaves its width unchanged.
            Assert.Equal(celsius[3].bitmap.Width, fahrenheit[3].bitmap.Width);
            // With no records at all, item 0 still gets a bitmap, here on a 320×240 screen.
            Assert.NotNull(layout.GetItemsBmp(new DataRecord[0], Color.Black, 0, 320, 240)[0].bitmap);
        }

        [Fact]
        public void ImageFileWriteSavesFramesWithTheFirstAsPreview()
        {
            string path = Path.GetTempFileName();
            using (var writer = new ImageFileWrite(32, 16, 24))
            {
                // Saving before any frame is added returns false.
                Assert.False(writer.Save(path));
                // A frame whose size differs from the writer's throws. This is why
                // CaptrueImageHelp builds each frame at the writer's Width and Height.
                Assert.Throws<ArgumentException>(() => writer.AddFrame(new Bitmap(16, 16)));
                foreach (var color in new[] { Color.Red, Color.Blue })
                {
                    using (var frame = new Bitmap(32, 16))
                    {
                        using (var g = Graphics.FromImage(frame)) g.Clear(color);
                        writer.AddFrame(frame);
                    }
                }
                Assert.True(writer.Save(path));
                // The path lies under a file, so the folder cannot be made. Save reports false
                // instead of throwing.
                Assert.False(writer.Save(Path.Combine(path, "no", "folder")));
            }
            var bytes = File.ReadAllBytes(path);
            // Two JPEG images one after the other: each starts with FF D8.
            Assert.Equal(2, Enumerable.Range(0, bytes.Length - 2).Count(i => bytes[i] == 0xFF && bytes[i + 1] == 0xD8 && bytes[i + 2] == 0xFF));
            // Opening the file as a Bitmap decodes the first JPEG. Its centre pixel must still
            // read as red within JPEG loss.
            using (var first = new Bitmap(path))
            {
                Assert.Equal(32, first.Width);
                var pixel = first.GetPixel(16, 8);
                Assert.True(pixel.R > 200 && pixel.B < 60);
            }
            File.Delete(path);
        }

        [Fact]
        public void HardDiskInfoReadsThisMachinesFixedDrives()
        {
            var disks = HardDiskInfo.ReadAll();
            Assert.NotEmpty(disks);
            // UsedSize must lie between 0 and TotalSize for every drive.
            Assert.All(disks, d => Assert.InRange(d.UsedSize, 0, d.TotalSize));
            Assert.True(disks[0].TotalSize > 0);
        }
    }
}
