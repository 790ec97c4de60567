/*
 * Exercises the program's non-WPF helpers with xUnit facts: the capture queue that cuts one frame
 * into a picture per screen, the video player wrapper, hardware payload parsing,
 * language-dependent text, the startup shortcut and service start. Several facts change static
 * state on CaptrueImageHelp, GlobalObject, LanguageNotify or RunWhenStart, and clear or restore it
 * when done. WaitFor lets the video fact poll the player rather than sleep for a fixed time.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using DeviceHelp.Image.ImageFile;
using LcdService;
using ValvoLio.MyClass;
using Xunit;
using static HardwareHelp.HardwareDataInfo;

namespace ValvoLio.Tests
{
    /// <summary>
    /// The program's own classes that run without WPF.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Checks the condition, then sleeps 20 ms between checks; returns true as soon as it
        /// holds, even on the first check, and false only after a failed check once the limit has
        /// passed.
        /// </summary>
        private static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        [Fact]
        public void CaptrueImageHelpWritesEachScreensPartOfTheFrame()
        {
            // Clearing first keeps leftover queue items or writers from an earlier fact out of
            // this one.
            CaptrueImageHelp.Clear();
            Assert.False(CaptrueImageHelp.IsAdd);
            // As InitCapureInfo sets them: the left half goes to a 48x48 screen, the right to 32x24.
            CaptrueImageHelp.capureRects = new[] { new RectangleF(0, 0, 100, 100), new RectangleF(100, 0, 100, 100) };
            CaptrueImageHelp.imageFileWrites = new[] { new ImageFileWrite(48, 48, 24), new ImageFileWrite(32, 24, 24) };
            // IsAdd turns true only once both the rectangles and the writers are set.
            Assert.True(CaptrueImageHelp.IsAdd);
            using (var source = new Bitmap(200, 100))
            {
                using (var g = Graphics.FromImage(source))
                {
                    g.FillRectangle(Brushes.Red, 0, 0, 100, 100);
                    g.FillRectangle(Brushes.Blue, 100, 0, 100, 100);
                }
                CaptrueImageHelp.Add(new CaptrueImageHelp(source));
            }
            // The queue holds just the one frame, so GetNext returns it and the later GetNext
            // finds nothing.
            using (var help = CaptrueImageHelp.GetNext())
            {
                help.Start();
            }
            Assert.Null(CaptrueImageHelp.GetNext());

            var expected = new[] { Color.Red, Color.Blue };
            for (int i = 0; i < 2; i++)
            {
                var writer = CaptrueImageHelp.imageFileWrites[i];
                // GetSaveThemePath gives a path with no file on it yet; after Save, the same size
                // yields another path, so it moves past names already taken.
                string path = GlobalObject.GetSaveThemePath(writer.Width, writer.Height);
                Assert.False(File.Exists(path));
                Assert.True(writer.Save(path));
                Assert.NotEqual(path, GlobalObject.GetSaveThemePath(writer.Width, writer.Height));
                using (var theme = new Bitmap(new MemoryStream(File.ReadAllBytes(path))))
                {
                    Assert.Equal(new Size(writer.Width, writer.Height), theme.Size);
                    // Points one pixel in from opposite corners test each image's whole area while
                    // avoiding its edge pixels.
                    foreach (var point in new[] { new Point(1, 1), new Point(writer.Width - 2, writer.Height - 2) })
                    {
                        var pixel = theme.GetPixel(point.X, point.Y);
                        // A margin of 40 on red and blue allows for colour shifts; for red (R 255,
                        // B 0) a pixel passes with R above 215 and B below 40.
                        Assert.True(Math.Abs(pixel.R - expected[i].R) < 40 && Math.Abs(pixel.B - expected[i].B) < 40, pixel.ToString());
                    }
                }
                // Deleting keeps the File.Exists check passing on the next run.
                File.Delete(path);
            }

            // Adding MaxQueue items fills the queue, after which IsAdd reports false.
            for (int i = 0; i < CaptrueImageHelp.MaxQueue; i++)
            {
                CaptrueImageHelp.Add(new CaptrueImageHelp(null));
            }
            Assert.False(CaptrueImageHelp.IsAdd);
            CaptrueImageHelp.Clear();
            Assert.Null(CaptrueImageHelp.GetNext());
            Assert.Null(CaptrueImageHelp.imageFileWrites);
        }

        [Fact]
        public void VLCPlayHelpShowsTheFirstFrameThenPlaysToTheEnd()
        {
            // Data/short.mp4: 64x48 at 2 frames a second, 1 s red then 1 s blue.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "short.mp4");
            using (var vlc = new VLCPlayHelp())
            {
                Func<bool> red = () =>
                {
                    // The centre of the 64x48 clip is (32, 24); a red above 200 means the red
                    // second is showing.
                    using (var frame = vlc.GetBitmap()) return frame != null && frame.GetPixel(32, 24).R > 200;
                };
                Assert.True(vlc.Play(path, false));
                Assert.Equal(64u, vlc.Width);
                Assert.True(WaitFor(red, 10000));
                // Had playback continued, the clip would be in its blue second by 1.5 s, so
                // staying red and not complete shows that Play with false holds on the first
                // frame.
                Thread.Sleep(1500);
                Assert.False(vlc.PlayOnceComplete);
                Assert.True(red());
                // Play with no path resumes the loaded clip.
                vlc.Play();
                // Resuming keeps the paused frame until the next one is written (null once ended).
                for (var watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < 300;)
                {
                    using (var frame = vlc.GetBitmap())
                    {
                        if (frame == null) break;
                        var pixel = frame.GetPixel(32, 24);
                        Assert.True(pixel.R > 200 || pixel.B > 200, pixel.ToString());
                    }
                }
                // Waits up to 10 s for the clip to report that it played to the end.
                Assert.True(WaitFor(() => vlc.PlayOnceComplete, 10000));
                // Stop then Play starts the clip again from the start, which is why red shows once
                // more.
                vlc.Stop();
                vlc.Play();
                Assert.True(WaitFor(red, 10000));
            }
            // Loading one video after another, even while the last one pauses at its first frame.
            var loads = System.Threading.Tasks.Task.Run(() =>
            {
                using (var vlc = new VLCPlayHelp())
                {
                    // Sleeps of 0, 10, 20, 30 and 40 ms vary how far each load gets before the
                    // next Stop.
                    for (int i = 0; i < 5; i++)
                    {
                        vlc.Stop();
                        Assert.True(vlc.Play(path, false));
                        Thread.Sleep(i * 10);
                    }
                }
            });
            // Runs on a task with a 30 s limit, so a hang fails the fact rather than blocking the
            // run.
            Assert.True(loads.Wait(30000));
        }

        [Fact]
        public void ToHardwareDataInfoReadsAPayloadAndRefusesGarbage()
        {
            // Round-trips current readings through ToBytes; the list keeps CPU, video card, RAM
            // and network in that order, and list[2] is RAM.
            var list = GlobalObject.ToHardwareDataInfo(HardwareHelp.HardwareDataInfo.ToBytes(new Readings().ReadRunning()));
            Assert.Equal(new[] { DataType.CPU, DataType.VedioCard, DataType.RAM, DataType.NetWork }, list.Select(i => i.DataType).ToArray());
            Assert.True(Convert.ToDouble(list[2][0]["used"]) > 0);
            // Three bytes that are not a full payload give null rather than an exception.
            Assert.Null(GlobalObject.ToHardwareDataInfo(new byte[] { 0x7b, 0x01, 0xff }));
        }

        [Fact]
        public void LanguageNotifyFollowsTheLanguage()
        {
            string saved = GlobalObject.Language;
            var changed = new System.Collections.Generic.List<string>();
            PropertyChangedEventHandler handler = (sender, e) => changed.Add(e.PropertyName);
            LanguageNotify.Singleton.PropertyChanged += handler;
            try
            {
                // Reflection collects every string property, so a new text left empty in any of
                // the three languages fails the check below.
                var texts = typeof(LanguageNotify).GetProperties().Where(p => p.PropertyType == typeof(string)).ToList();
                Assert.Contains(texts, p => p.Name == "DataRecordType_NetworkDown");
                foreach (var language in new[] { "Chinese", "English", "Korean" })
                {
                    GlobalObject.Language = language;
                    Assert.All(texts, p => Assert.False(string.IsNullOrEmpty((string)p.GetValue(LanguageNotify.Singleton))));
                }
                GlobalObject.Language = "Korean";
                Assert.Equal("취소", LanguageNotify.Singleton.Upload_Cancel);
                GlobalObject.Language = "Chinese";
                Assert.Equal("取消", LanguageNotify.Singleton.Upload_Cancel);
                // An unrecognised language falls back to the English text.
                GlobalObject.Language = "French";
                Assert.Equal("Cancel", LanguageNotify.Singleton.Upload_Cancel);
                LanguageNotify.Singleton.UpdateAll();
                // Exactly one empty name was seen, so the Language changes above raised nothing on
                // this handler and UpdateAll raises a single change with an empty name, which WPF
                // bindings read as all properties changing.
                Assert.Equal(new[] { string.Empty }, changed);
            }
            finally
            {
                LanguageNotify.Singleton.PropertyChanged -= handler;
                GlobalObject.Language = saved;
            }
        }

        [Fact]
        public void RunStartFalseRemovesTheShortcut()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string saved = RunWhenStart.runStartDirectory;
            try
            {
                RunWhenStart.runStartDirectory = folder;
                // An empty .lnk file is enough for IsRunStart to report true, so it checks only
                // that the file exists in runStartDirectory.
                File.WriteAllText(Path.Combine(folder, RunWhenStart.shortcutName + ".lnk"), "");
                Assert.True(GlobalObject.IsRunStart);
                // RunStart with false returns false and deletes the shortcut.
                Assert.False(RunWhenStart.RunStart(false, folder, RunWhenStart.shortcutName, RunWhenStart.targetPath));
                Assert.False(File.Exists(Path.Combine(folder, RunWhenStart.shortcutName + ".lnk")));
                Assert.False(GlobalObject.IsRunStart);
            }
            finally
            {
                // Restores the real folder before deleting the temporary one, so later facts see
                // the normal startup directory.
                RunWhenStart.runStartDirectory = saved;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void StartingAMissingServiceFails()
        {
            // Starting a service that does not exist returns false and leaves the error in
            // LastException.
            Assert.False(ServicesHelp.Start("ValvoLioNoSuchService"));
            Assert.NotNull(ServicesHelp.LastException);
        }
    }
}
