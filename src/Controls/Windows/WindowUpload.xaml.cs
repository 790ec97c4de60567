/*
 * Converts a whole video into theme frames: the first frame is taken from the pause at the start,
 * then the video plays once through VLCPlayHelp, and for every 40 ms since Play (timed by a
 * Stopwatch, as LibVLC's Time moves in coarse steps) the current frame goes through
 * CaptrueImageHelp into the writers that UploadThem prepared. The dialog shows the progress and
 * closes with true at the end of the video, or false when cancelled.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using ValvoLio.MyClass;

namespace ValvoLio.Controls.Windows
{
    /// <summary>
    /// WindowUpload.xaml 的交互逻辑
    /// </summary>
    public partial class WindowUpload : Window
    {
        private VLCPlayHelp vlc;
        private volatile bool cancel;
        private bool finished;

        public WindowUpload()
        {
            InitializeComponent();
            this.DataContext = LanguageNotify.Singleton;
        }

        /// <summary>
        /// Opens the video, paused at its first frame; false when it has no video track.
        /// </summary>
        public bool OpenFile(string filePath)
        {
            vlc = new VLCPlayHelp();
            if (!vlc.Play(filePath, false)) return false;
            // Waits (up to 5 s) for the pause at the first frame, so that the conversion's Play
            // resumes playback rather than being paused by it.
            for (int i = 0; i < 250 && vlc.mediaPlay.State != LibVLCSharp.Shared.VLCState.Paused; i++)
            {
                Thread.Sleep(20);
            }
            return true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            new Thread(Convert) { IsBackground = true }.Start();
        }

        private void Convert()
        {
            long next = 40;
            // The first frame is the one the pause holds, taken before Play moves on from it.
            using (var first = vlc.GetBitmap())
            using (var help = new CaptrueImageHelp(first))
            {
                help.Start();
            }
            var watch = Stopwatch.StartNew();
            vlc.Play();
            while (!cancel && !vlc.PlayOnceComplete)
            {
                long time = watch.ElapsedMilliseconds;
                if (time >= next)
                {
                    using (var frame = vlc.GetBitmap())
                    using (var help = new CaptrueImageHelp(frame))
                    {
                        // A frame that took longer than 40 ms to reach is repeated for each
                        // 40 ms it stood for, so the theme keeps the video's timing.
                        for (; next <= time; next += 40) help.Start();
                    }
                    Dispatcher.BeginInvoke(new Action(() => progress.Value = vlc.videoDuration > 0 ? (double)time / vlc.videoDuration : 0));
                }
                Thread.Sleep(5);
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                finished = true;
                DialogResult = !cancel;
            }));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Closing before the end cancels: the conversion stops and the dialog answers false.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            cancel = true;
            if (!finished)
            {
                e.Cancel = true;
                return;
            }
            vlc.Dispose();
        }
    }
}
