/*
 * Plays media through LibVLC with the volume at zero and has every decoded frame written straight
 * into a GDI+ bitmap, which GetBitmap hands out as a copy. The Play overloads parse the file, set
 * Width and Height, build the bitmap at that size and install the Lock, Unlock and Display
 * callbacks (OnPlaying) before playback starts. _frameLock guards the bitmap across the
 * callbacks, the events and GetBitmap. Stopped disposes the bitmap, so GetBitmap returns null once
 * playback has stopped, and Lock builds a new one when playback starts again.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;

using LibVLCSharp.Shared;

namespace ValvoLio.MyClass
{
    public class VLCPlayHelp : IDisposable
    {
        private readonly LibVLC _libVLC;
        private readonly MediaPlayer _mediaPlayer;
        private Bitmap _frameBitmap;
        public Action<object> DisplayClick;
        /// <summary>
        /// Set by Play(fileName, autoPlay, delay) from the parsed media, in milliseconds as LibVLC
        /// reports it; the other overload leaves it unchanged.
        /// </summary>
        public long videoDuration;//获取视频时间
        public bool _isLoop;//是否循环播放

        #region 功能
        //播放一次播放结束标志位
        bool IsPause = false;
        /// <summary>
        /// Cleared by each Play call and set by EndReached, so it shows whether the current media
        /// has played to its end.
        /// </summary>
        public bool PlayOnceComplete { get; set; }
        public bool IsLoop
        {
            get
            {
                return _isLoop;
            }
            set
            {
                _isLoop = value;
            }
        }

        /// <summary>
        /// True between LockBits in Lock and the unlock in Unlock, so OnStopped knows whether the
        /// bitmap is still locked.
        /// </summary>
        bool isLock = false;
        #endregion
        public LibVLCSharp.Shared.MediaPlayer mediaPlay
        {
            get
            {
                return _mediaPlayer;
            }
        }
        readonly object _frameLock = new object();
        /// <summary>
        /// Held while Display pauses and while Stop clears IsPause, so no pause is sent while Stop
        /// waits for the video thread.
        /// </summary>
        readonly object _pauseLock = new object();
        /// <summary>
        /// Size used for the next bitmap and video format; these defaults apply until a Play
        /// overload sets the values.
        /// </summary>
        public uint Width = 1920;
        public uint Height = 1080;

        public VLCPlayHelp()
        {
            // Loads the native LibVLC libraries, which must happen before the LibVLC instance is
            // created.
            Core.Initialize();
            _libVLC = new LibVLC();
            _mediaPlayer = new MediaPlayer(_libVLC);

            // 注册事件处理方法
            _mediaPlayer.Stopped += OnStopped;

            // 将音量设置为 0
            _mediaPlayer.Volume = 0;
            _mediaPlayer.EndReached += MediaPlayer_EndReached;
        }

        public void Dispose()
        {
            try
            {
                // Stops playback before disposing the player and then LibVLC; errors during
                // shutdown are ignored.
                Stop();
                _mediaPlayer.Dispose();
                _libVLC.Dispose();
            }
            catch { }
        }

        private void MediaPlayer_EndReached(object sender, EventArgs e)
        {
            try
            {
                PlayOnceComplete = true;
            }
            catch { }
        }

        public void Play()
        {
            try
            {
                PlayOnceComplete = false;
                _mediaPlayer.Play();
            }
            catch { }
        }

        //获取视频播放时间
        public bool Play(string fileName, bool autoPlay, int delay = 500)
        {
            PlayOnceComplete = false;
            var media = new Media(_libVLC, fileName);
            media.Parse(MediaParseOptions.ParseNetwork);
            // Polls every 20 ms until parsing finishes or about delay ms have passed; with the
            // default 500 that is at most 25 waits.
            for (int c = 0; media.IsParsed == false && c < delay; c += 20)
            {
                Thread.Sleep(20);
            }
            // No tracks, for example because parsing did not finish in time, means false and
            // nothing plays.
            if (media.Tracks.Length == 0)
            {
                media.Dispose();
                return false;
            }
            var videoTrack = media.Tracks.FirstOrDefault(t => t.TrackType == TrackType.Video);

            // Only a video track supplies the size and duration; otherwise false is returned
            // without playing.
            if (videoTrack.TrackType == TrackType.Video)
            {
                //获取视频宽度
                Width = videoTrack.Data.Video.Width;
                //获取视频高度
                Height = videoTrack.Data.Video.Height;
                //视频播放时间
                videoDuration = media.Duration;
                // A reported size of 0 falls back to 1920×1080 so the bitmap can still be created.
                if (Width == 0)
                    Width = 1920;
                if (Height == 0)
                    Height = 1080;
                Stop();
                // With autoPlay false, playback still starts, and Display pauses it after the
                // first frame so the bitmap holds that frame.
                IsPause = !autoPlay;
                OnPlaying(this, EventArgs.Empty);
                _mediaPlayer.Play(media);
                // The player keeps its own reference to the media.
                media.Dispose();
                return true;
            }

            media.Dispose();
            return false;
        }

        //按指定尺寸播放视频
        public bool Play(string fileName, int width, int height)
        {
            PlayOnceComplete = false;
            var media = new Media(_libVLC, fileName);
            media.Parse(MediaParseOptions.ParseNetwork);
            // Waits at most about 100 ms, in 10 ms steps, for tracks to appear; this overload does
            // not touch videoDuration or IsPause.
            for (int a = Environment.TickCount; Environment.TickCount - a <= 100 && media.Tracks.Length == 0;)
            {
                Thread.Sleep(10);
            }
            if (media.Tracks.Length == 0)
            {
                media.Dispose();
                return false;
            }
            var videoTrack = media.Tracks.FirstOrDefault(t => t.TrackType == TrackType.Video);

            if (videoTrack.TrackType == TrackType.Video)
            {
                // The requested size replaces the video's own, so OnPlaying sets up frames of
                // width×height.
                Width = (uint)width;
                Height = (uint)height;

                
                Stop();
                OnPlaying(this, EventArgs.Empty);
                _mediaPlayer.Play(media);
                media.Dispose();
                return true;
            }

            media.Dispose();
            return false;
        }

        public void Stop()
        {
            try
            {
                lock (_pauseLock) IsPause = false;
                _mediaPlayer.Stop();
            }
            catch { }

        }

        public void Pause()
        {
            try
            {
                _mediaPlayer.Pause();
            }
            catch { }
        }


        private void OnStopped(object sender, EventArgs e)
        {
            lock (_frameLock)
            {
                if (_frameBitmap != null)
                {
                    if (isLock)
                    {
                        _frameBitmap.UnlockBits(new BitmapData());
                        isLock = false;
                    }
                    _frameBitmap.Dispose();
                    _frameBitmap = null;
                }
            }
        }
        private void OnPlaying(object sender, EventArgs e)
        {
            lock (_frameLock)
            {
                if (_frameBitmap != null)
                {
                    _frameBitmap.Dispose();
                    _frameBitmap = null;
                }
                // Each Play overload replaces the bitmap with a fresh one of the current
                // Width×Height once the old playback has stopped; a resume after Pause keeps it.
                _frameBitmap = new Bitmap((int)Width, (int)Height, PixelFormat.Format32bppRgb);
            }
            // RV32 uses 4 bytes per pixel, so the row pitch is Width*4, e.g. 7680 bytes for a
            // width of 1920. This matches the stride of the 32bpp bitmap. Both are set before
            // playback starts, as the video output reads them when it opens.
            _mediaPlayer.SetVideoFormat("RV32", Width, Height, Width * 4);
            _mediaPlayer.SetVideoCallbacks(Lock, Unlock, Display);
        }
        private System.IntPtr Lock(System.IntPtr opaque, System.IntPtr planes)
        {
            lock (_frameLock)
            {
                if (_frameBitmap == null)
                    _frameBitmap = new Bitmap((int)Width, (int)Height, PixelFormat.Format32bppRgb);
                var data = _frameBitmap.LockBits(new Rectangle(0, 0, _frameBitmap.Width, _frameBitmap.Height),
                    ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
                // The first plane pointer is set to the locked bitmap memory, so LibVLC decodes
                // straight into the bitmap.
                System.Runtime.InteropServices.Marshal.WriteIntPtr(planes, data.Scan0);
                isLock = true;
                return System.IntPtr.Zero;
            }
        }
        private void Unlock(System.IntPtr opaque, System.IntPtr picture, System.IntPtr planes)
        {
            lock (_frameLock)
            {
                if (_frameBitmap != null)
                {
                    if (isLock)
                    {
                        _frameBitmap.UnlockBits(new BitmapData());
                        isLock = false;
                        Monitor.PulseAll(_frameLock);
                    }
                }
            }
        }
        private void Display(System.IntPtr opaque, System.IntPtr picture)
        {
            // Runs once per displayed frame. IsPause is cleared before pausing, so only the first
            // frame after Play triggers a pause. A Stop that has cleared IsPause finds no pause to
            // wait for, as a LibVLC call from here would wait for that Stop in turn.
            lock (_pauseLock)
            {
                if (IsPause)
                {
                    IsPause = false;
                    mediaPlay.Pause();
                }
            }
        }

        /// <summary>
        /// Bitmap获取
        /// </summary>
        /// <returns>返回传入图对象的克隆对象或者Null</returns>
        public Bitmap GetBitmap()
        {
            lock (_frameLock)
            {
                try
                {
                    // Waits while a frame is being written, as a locked bitmap cannot be cloned.
                    while (isLock && Monitor.Wait(_frameLock, 100)) { }
                    // A clone is returned so the caller can keep it while later frames overwrite
                    // the internal buffer; any failure from Clone gives null.
                    return _frameBitmap == null ? null : (Bitmap)_frameBitmap.Clone();
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
