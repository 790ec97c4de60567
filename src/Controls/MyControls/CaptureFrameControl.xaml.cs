/*
 * Shows the source of a theme: a picture, the first frame of a GIF, or a video played through
 * VLCPlayHelp with its frames copied to the screen by a timer. The image is fitted into the control
 * on load, zoomed about the control's centre by SetScal and panned by dragging with the left
 * button. GetCaptrueRect tells UploadThem how canvas units map to source pixels.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ValvoLio.MyClass;

namespace ValvoLio.Controls.MyControls
{
    /// <summary>
    /// CaptureFrameControl.xaml 的交互逻辑
    /// </summary>
    public partial class CaptureFrameControl : UserControl
    {
        public enum FileType
        {
            none,
            picture,
            gif,
            video
        }

        public FileType fileType { get; private set; } = FileType.none;
        public string filePath { get; private set; }
        /// <summary>
        /// Why the last LoadFile failed.
        /// </summary>
        public Exception LastError { get; private set; }

        /// <summary>
        /// The loaded picture or GIF; null for video.
        /// </summary>
        private Bitmap bitmap;
        private VLCPlayHelp vlc;
        private WriteableBitmap videoFrame;
        /// <summary>
        /// The video frame CaptrueFrameBitmap handed out last, disposed here.
        /// </summary>
        private Bitmap handedFrame;
        private readonly DispatcherTimer frameTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(40) };
        /// <summary>
        /// Canvas units per source pixel.
        /// </summary>
        private double zoom = 1;
        private int pixelWidth, pixelHeight;
        private System.Windows.Point? dragStart;

        public CaptureFrameControl()
        {
            InitializeComponent();
            frameTimer.Tick += (sender, e) => ShowVideoFrame();
        }

        /// <summary>
        /// Loads a picture (.jpg, .jpeg, .png, .bmp), a GIF, or anything else as a video, which
        /// stops at its first frame. False with LastError set when the file cannot be shown.
        /// </summary>
        public async Task<bool> LoadFile(string path)
        {
            try
            {
                Stop();
                frameTimer.Stop();
                bitmap = null;
                string ext = Path.GetExtension(path).ToLowerInvariant();
                if (ext == ".gif" || ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".bmp")
                {
                    // The stream stays open for the bitmap's life, as GDI+ reads GIF frames from it.
                    bitmap = new Bitmap(new MemoryStream(File.ReadAllBytes(path)));
                    fileType = ext == ".gif" ? FileType.gif : FileType.picture;
                    pixelWidth = bitmap.Width;
                    pixelHeight = bitmap.Height;
                    image.Source = GlobalObject.ToBitmapImage(bitmap);
                }
                else
                {
                    if (vlc == null) vlc = new VLCPlayHelp();
                    if (!await Task.Run(() => vlc.Play(path, false)))
                    {
                        throw new Exception("No video track in " + path);
                    }
                    fileType = FileType.video;
                    pixelWidth = (int)vlc.Width;
                    pixelHeight = (int)vlc.Height;
                    videoFrame = new WriteableBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Bgr32, null);
                    image.Source = videoFrame;
                    frameTimer.Start();
                }
                filePath = path;
                // 适应窗口
                zoom = ActualWidth > 0 && ActualHeight > 0 ? Math.Min(ActualWidth / pixelWidth, ActualHeight / pixelHeight) : 1;
                Place(((ActualWidth - pixelWidth * zoom) / 2), (ActualHeight - pixelHeight * zoom) / 2);
                return true;
            }
            catch (Exception ex)
            {
                LastError = ex;
                fileType = FileType.none;
                return false;
            }
        }

        private void Place(double left, double top)
        {
            image.Width = pixelWidth * zoom;
            image.Height = pixelHeight * zoom;
            Canvas.SetLeft(image, left);
            Canvas.SetTop(image, top);
        }

        private void ShowVideoFrame()
        {
            using (var frame = vlc.GetBitmap())
            {
                if (frame == null || frame.Width != videoFrame.PixelWidth || frame.Height != videoFrame.PixelHeight) return;
                var data = frame.LockBits(new Rectangle(0, 0, frame.Width, frame.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                videoFrame.WritePixels(new Int32Rect(0, 0, frame.Width, frame.Height), data.Scan0, data.Stride * frame.Height, data.Stride);
                frame.UnlockBits(data);
            }
        }

        /// <summary>
        /// The current frame: the picture or the whole GIF (callers select its frames), or a copy
        /// of the video's current frame (null before the first one). The control owns what it
        /// returns: a video frame lasts until the next call, Stop or another file.
        /// </summary>
        public Bitmap CaptrueFrameBitmap()
        {
            if (fileType != FileType.video) return bitmap;
            handedFrame?.Dispose();
            handedFrame = vlc.GetBitmap();
            return handedFrame;
        }

        /// <summary>
        /// scal is source pixels per canvas unit; the rect is the shown image's offset in source
        /// pixels (negated) and its size in pixels.
        /// </summary>
        public RectangleF GetCaptrueRect(out float scal)
        {
            scal = (float)(1 / zoom);
            return new RectangleF((float)(-Canvas.GetLeft(image) * scal), (float)(-Canvas.GetTop(image) * scal), pixelWidth, pixelHeight);
        }

        /// <summary>
        /// 缩放: +1 zooms in and -1 out by a tenth, keeping the control's centre in place.
        /// </summary>
        public void SetScal(int step)
        {
            if (fileType == FileType.none) return;
            double factor = step > 0 ? 1.1 : 1 / 1.1;
            double cx = ActualWidth / 2, cy = ActualHeight / 2;
            double left = cx - (cx - Canvas.GetLeft(image)) * factor;
            double top = cy - (cy - Canvas.GetTop(image)) * factor;
            zoom *= factor;
            Place(left, top);
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStart = e.GetPosition(this);
            CaptureMouse();
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragStart == null) return;
            var now = e.GetPosition(this);
            Canvas.SetLeft(image, Canvas.GetLeft(image) + now.X - dragStart.Value.X);
            Canvas.SetTop(image, Canvas.GetTop(image) + now.Y - dragStart.Value.Y);
            dragStart = now;
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dragStart = null;
            ReleaseMouseCapture();
        }

        public bool IsPaused
        {
            get
            {
                return fileType != FileType.video || !vlc.mediaPlay.IsPlaying;
            }
        }

        public void Play()
        {
            if (fileType == FileType.video) vlc.Play();
        }

        public void Pause()
        {
            if (fileType == FileType.video && vlc.mediaPlay.IsPlaying) vlc.Pause();
        }

        public void Stop()
        {
            vlc?.Stop();
            handedFrame?.Dispose();
            handedFrame = null;
        }

        /// <summary>
        /// In milliseconds.
        /// </summary>
        public double GetVideoDuration()
        {
            return fileType == FileType.video ? vlc.videoDuration : 0;
        }

        public double GetVideoPosition()
        {
            return fileType == FileType.video ? vlc.mediaPlay.Time : 0;
        }

        public void SetVideoPostion(double position)
        {
            if (fileType == FileType.video) vlc.mediaPlay.Time = (long)position;
        }

        public string GetVideoPositionString()
        {
            return TimeSpan.FromMilliseconds(GetVideoPosition()).ToString(@"mm\:ss");
        }

        public string GetVideoDurationString()
        {
            return TimeSpan.FromMilliseconds(GetVideoDuration()).ToString(@"mm\:ss");
        }
    }
}
