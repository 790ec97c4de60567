/*
 * Lets the user place one coloured frame per configured LCD over a loaded picture, GIF or video,
 * and turns the framed areas into saved screen themes. InitLcdUI builds one check item and one
 * draggable rectangle per config, and tags each rectangle with its config. InitCapureInfo turns
 * the visible rectangles into crop rects in source pixels and one ImageFileWrite per screen, and
 * stores both in CaptrueImageHelp's shared static fields. For video, a timer queues frames while
 * playback runs and a worker thread takes them from the queue. Pictures and GIFs are captured
 * directly in btnSave_Click, after which each writer is saved to a theme path and the window
 * hides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ValvoLio.MyClass;
using ValvoLio.Controls.MyControls;
using System.Drawing;
using System.Drawing.Imaging;
using Rectangle = System.Windows.Shapes.Rectangle;
using Color = System.Windows.Media.Color;

namespace ValvoLio.Controls.Windows
{
    /// <summary>
    /// UploadThem.xaml 的交互逻辑
    /// </summary>
    public partial class UploadThem : Window
    {
        /// <summary>
        /// Raised with true after every screen's theme file was saved. This class never raises it
        /// with false.
        /// </summary>
        public delegate void EventSaveFile(bool ret);
        public event EventSaveFile SaveFileClick;

        /// <summary>
        /// Fires about every 41.7 ms while recording, and each tick queues one captured video
        /// frame.
        /// </summary>
        System.Windows.Threading.DispatcherTimer recordingDispatcher = null;//录制使用的定时器
        /// <summary>
        /// Runs every 0.5 s for the whole life of the window to refresh the progress bar and the
        /// time text.
        /// </summary>
        System.Windows.Threading.DispatcherTimer playDispatcher = null;//播放使用的定时器
        DraggableShapesHelp draggableHelp = null;//拖拽辅助类
        private float screenScal = 1.0f;//屏幕缩放比例
        /// <summary>
        /// True while the mouse is down on the progress bar. The refresh timer then leaves the
        /// thumb alone, and value changes are applied as seeks.
        /// </summary>
        bool videoPressDown = false;//用来判断进度条是否按下的
        private System.Windows.Threading.DispatcherTimer pauseTimer;
        /// <summary>
        /// Copied from recordingDispatcher.IsEnabled after each IsRecording change. The capture
        /// thread polls it to know when to leave its loop.
        /// </summary>
        private bool isRecording = false;
        /// <summary>
        /// TickCount taken when recording last started.
        /// </summary>
        private int recordingStartTime = Environment.TickCount;
        /// <summary>
        /// One selector per non-null LCD config, kept in the same order as the rectangles created
        /// for them.
        /// </summary>
        private List<VideoLCDSelectCtl> videoLCDSelects = new List<VideoLCDSelectCtl>();
        /// <summary>
        /// Worker that takes frames from the queue. It sets this field back to null when it exits,
        /// and ReleaseCapureInfo and btnSave_Click wait for that.
        /// </summary>
        Thread thCaptrue = null;
        /// <summary>
        /// Rebuilds the LCD list and the frames from GlobalObject.lcdConfigs. Old selectors and all
        /// rectangles are removed first, so repeated calls do not duplicate them.
        /// </summary>
        private void InitLcdUI()
        {
            // Counts only non-null configs, so colour and Index follow the shown order: with
            // configs [A, null, B], B gets index 1.
            int index = 0;
            if (this.videoLCDSelects.Count > 0)
            {
                this.lcdItemsPanel.Children.Clear();
                this.videoLCDSelects.Clear();
            }
            draggableHelp.DeleteAllRectangles();
            foreach (DeviceHelp.LcdConfig config in GlobalObject.lcdConfigs)
            {
                if (config == null) continue;
                VideoLCDSelectCtl selectCtl = new VideoLCDSelectCtl();
                selectCtl.Margin = new Thickness(0, 10, 0, 0);
                selectCtl.Index = index;
                selectCtl.LcdName = config.LcdName;
                Color color = DraggableShapesHelp.GetColor(index);
                // Each rectangle is sized to its LCD's width and height and tagged with its
                // config. InitCapureInfo later reads that tag to know which screen a frame belongs
                // to.
                Rectangle rectangle = draggableHelp.AddRectangle(color, config.GetWidth(), config.GetHeight());
                selectCtl.Tag = rectangle;
                rectangle.Tag = config;
                // Reference comparison: only the currently selected LCD's frame starts shown, and
                // the others stay collapsed until checked.
                if(config== GlobalObject.NowSelectLcdconfig)
                {
                    selectCtl.IsChecked = true;
                    rectangle.Visibility = Visibility.Visible;
                }
                else
                {
                    selectCtl.IsChecked = false;
                    rectangle.Visibility = Visibility.Collapsed;
                }
                // Checking a selector shows its frame. InitCapureInfo captures only visible
                // frames, so these check states decide which screens get a theme.
                selectCtl.Checked += ((VideoLCDSelectCtl ctl, bool state)=> {
                    try
                    {
                        Rectangle rect = ctl.Tag as Rectangle;
                        if (rect != null)
                        {
                            if (state)
                            {
                                rect.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                rect.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                    catch (Exception)
                    { }
                });
                this.lcdItemsPanel.Children.Add(selectCtl);
                this.videoLCDSelects.Add(selectCtl);
                index += 1;
            }
        }
        public UploadThem()
        {
            InitializeComponent();
            this.ShowInTaskbar = false;
            draggableHelp = new DraggableShapesHelp(MainCanvas);
            this.DataContext = LanguageNotify.Singleton;
            this.recordingDispatcher = new System.Windows.Threading.DispatcherTimer();
            // 24 frame captures a second, about 41.7 ms apart.
            this.recordingDispatcher.Interval = System.TimeSpan.FromSeconds(1f / 24);
            this.recordingDispatcher.Tick += new EventHandler(this.recordingDispatcher_Tick);
            playDispatcher = new System.Windows.Threading.DispatcherTimer();
            playDispatcher.Interval = System.TimeSpan.FromSeconds(0.5f);
            // Keeps the progress display in step for video. Any exception from the capture control
            // is swallowed so the timer keeps running.
            playDispatcher.Tick += (sender, e) => {
                try
                {
                    if (captrue.fileType == CaptureFrameControl.FileType.video)
                    {
                        // Skipped while the user drags, so the chosen position is not overwritten
                        // every half second.
                        if (this.videoPressDown == false)
                            this.videoPress.Value = this.captrue.GetVideoPosition();
                        this.videoPressTime.Text = this.captrue.GetVideoPositionString() + "/" + this.captrue.GetVideoDurationString();
                    }
                }
                catch (Exception)
                { }
            };
            playDispatcher.Start();
            // A close by the title bar stops playback and recording as Cancel does.
            this.Closed += (sender, e) =>
            {
                this.captrue.Stop();
                StopRecording();
            };
        }

        private void videoPress_MouseDown(object sender, MouseButtonEventArgs e)
        {
            videoPressDown = true;
        }


        private void videoPress_MouseUp(object sender, MouseButtonEventArgs e)
        {
            videoPressDown = false;
        }
        private void Pause_Tick(object sender, EventArgs e)
        {
            this.captrue.Pause();
            this.pauseTimer.Stop();
        }
        /// <summary>
        /// Seeks only when the user is dragging and playback is paused. Updates made by the refresh
        /// timer never seek, because videoPressDown is false at those times.
        /// </summary>
        private void videoPress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (this.videoPressDown && this.captrue.IsPaused)
                {
                    this.captrue.SetVideoPostion(this.videoPress.Value);
                }
            }
            catch(Exception)
            { }
        }

        /// <summary>
        /// Setting true needs writers already prepared by InitCapureInfo, otherwise the state stays
        /// false. isRecording is copied from the timer's actual state rather than from value, so a
        /// refused start leaves it false.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return this.isRecording;
            }
            set
            {
                try
                {
                    // Setting the same value again does nothing.
                    if (IsRecording == value) return;
                    if (value)
                    {
                        // No writers means InitCapureInfo has not succeeded, so the start is
                        // ignored.
                        if (CaptrueImageHelp.imageFileWrites == null) return;
                        this.recordingStartTime = Environment.TickCount;
                        this.recordingDispatcher.Start();
                    }
                    else
                    {
                        this.recordingDispatcher.Stop();
                    }
                    this.videoPress.IsEnabled = this.recordingDispatcher.IsEnabled;
                    this.isRecording = this.recordingDispatcher.IsEnabled;
                }
                catch (Exception)
                { }
            }
        }
        /// <summary>
        /// Prepares crop rects and writers, starts the capture thread and the frame timer, and
        /// disables seeking while recording. Nothing happens if recording is already running or no
        /// frame is visible.
        /// </summary>
        public void StartRecording()
        {
            try
            {
                if (IsRecording) return;
                // False when no frame is visible. Playback then continues without recording.
                if (!InitCapureInfo()) return;
                IsRecording = true;
                this.videoPress.IsEnabled = false;
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Stops queueing frames, and the capture thread leaves its loop once isRecording turns
        /// false. Seeking is re-enabled in either case.
        /// </summary>
        public void StopRecording()
        {
            try
            {
                if (IsRecording)
                {
                    IsRecording = false;
                }
                this.videoPress.IsEnabled = true;
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// 屏幕最大宽度
        /// </summary>
        public int lcdWidth { get; private set; }
        /// <summary>
        /// 屏幕最大高度
        /// </summary>
        public int lcdHeight { get; private set; }
        /// <summary>
        /// 设置录制的方法
        /// </summary>
        private bool InitCapureInfo()
        {
            try
            {
                // Stops any running recording, clears the shared state and waits for the old
                // capture thread to end before new rects are stored.
                ReleaseCapureInfo();
                float scal = 0;
                // rect gives the offset of the shown image and scal the factor from canvas units
                // to image pixels, as the conversions below apply them.
                var rect = this.captrue.GetCaptrueRect(out scal);
                CaptrueImageHelp.imageRect = rect;
                CaptrueImageHelp.CanvasSize = new SizeF((float)(this.gridCapture.ActualWidth * scal), (float)(this.gridCapture.ActualHeight * scal));
                float left, top, width, height;
                List<RectangleF> list = new List<RectangleF>();
                List<DeviceHelp.Image.ImageFile.ImageFileWrite> imageFileWrites = new List<DeviceHelp.Image.ImageFile.ImageFileWrite>();
                // Only visible rectangles become crop areas. list and imageFileWrites grow
                // together, so index i of each refers to the same screen.
                foreach (var rectangle in draggableHelp.GetAllRectangle())
                {
                    if (rectangle.Visibility == Visibility.Visible)
                    {
                        var config = rectangle.Tag as DeviceHelp.LcdConfig;
                        if (config != null)
                        {
                            // Example: a frame at canvas (100, 50) sized 160x80, with scal 2 and
                            // imageRect at (-20, 0), becomes crop rect (180, 100, 320, 160).
                            left = (float)(Canvas.GetLeft(rectangle) * scal) + CaptrueImageHelp.imageRect.X;
                            top = (float)(Canvas.GetTop(rectangle) * scal) + CaptrueImageHelp.imageRect.Y;
                            width = (float)(rectangle.Width * scal);
                            height = (float)(rectangle.Height * scal);
                            list.Add(new RectangleF(left, top, width, height));
                            // Each writer is sized to the LCD's configured width and height, not
                            // to the crop size.
                            imageFileWrites.Add(new DeviceHelp.Image.ImageFile.ImageFileWrite(config.GetWidth(), config.GetHeight(),24));
                        }
                    }
                }
                // With no visible frame nothing is stored, and StartRecording treats false as a
                // reason not to record.
                if (list.Count <= 0 || imageFileWrites.Count <= 0) return false;
                CaptrueImageHelp.capureRects = list.ToArray();
                CaptrueImageHelp.imageFileWrites = imageFileWrites.ToArray();
                // A thread starts only if none is running. In the picture and GIF paths
                // isRecording is false, so the new thread exits after its first 100 ms pause
                // without taking anything.
                if (this.thCaptrue == null)
                {
                    thCaptrue = new Thread(threadCaptrue);
                    thCaptrue.Start();
                }
                return true;
            }
            catch(Exception)
            {
                // On failure the shared state is cleared, so no half-filled rect or writer arrays
                // remain.
                ReleaseCapureInfo();
                return false;
            }
        }
        /// <summary>
        /// 释放录制时使用的变量
        /// </summary>
        private void ReleaseCapureInfo()
        {
            try
            {
                // Stopping first turns isRecording false, so the capture thread leaves its loop
                // and nulls thCaptrue, which the wait below depends on.
                StopRecording();
                CaptrueImageHelp.Clear();
                while (this.thCaptrue != null) System.Threading.Thread.Sleep(10);
            }
            catch (Exception)
            { }
        }
        
        /// <summary>
        /// Runs on its own thread. While recording, it takes queued CaptrueImageHelp items one at a
        /// time, runs Start on each and disposes it, and sleeps 10 ms when the queue is empty.
        /// </summary>
        private void threadCaptrue(object obj)
        {
            CaptrueImageHelp captrueHelp = null;
            System.Threading.Thread.Sleep(100);
            // Loops until isRecording turns false. Items still queued at that moment are not taken
            // here.
            while (this.isRecording)
            {
                if (this.isRecording)
                {
                    using (captrueHelp=CaptrueImageHelp.GetNext())
                    {
                        if (captrueHelp!=null)
                        {
                            captrueHelp.Start();
                            // After an item it goes straight on to the next without sleeping, so a
                            // backlog drains quickly.
                            continue;
                        }
                    }
                }
                System.Threading.Thread.Sleep(10);
            }
            // Clearing the field tells ReleaseCapureInfo and btnSave_Click that the thread has
            // finished.
            thCaptrue = null;
        }
        /// <summary>
        /// 正在录制时，录制动画
        /// </summary>
        private void recordingDispatcher_Tick(object sender, EventArgs e)
        {
            try
            {
                // Only video is sampled, and nothing is queued while paused, so paused time adds
                // no frames.
                if (this.captrue.fileType != CaptureFrameControl.FileType.video) return;
                if (this.captrue.IsPaused) return;
                // When CaptrueImageHelp.IsAdd is false recording is stopped; this tick's frame is
                // still queued below.
                if (!CaptrueImageHelp.IsAdd)
                {
                    StopRecording();
                }
                var captureStartTick = Environment.TickCount;
                // Grabs the current video frame and queues it for the capture thread.
                CaptrueImageHelp.Add(new CaptrueImageHelp(this.captrue.CaptrueFrameBitmap()));
                Console.WriteLine(Environment.TickCount - captureStartTick);
            }catch(Exception)
            { }
        }
        /// <summary>
        /// Hides rather than closes, so the window can be shown again; playback and recording stop
        /// first.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.captrue.Stop();
            StopRecording();
            this.Visibility = Visibility.Collapsed;
        }


        private void btnScal_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // A button Tag of "0" zooms in with step 1; any other tag zooms out with step -1.
                if ((sender as Button).Tag.ToString() == "0")
                {
                    this.captrue.SetScal(1);//放大
                }
                else
                {
                    this.captrue.SetScal(-1); //缩小
                }

            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Saves one theme file per visible frame, with each path built from that writer's width
        /// and height. The source type decides how the writers get filled. Any error is shown in a
        /// message box and the window stays open.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            bool isOK = false;
            try
            {
                string path;
                // A picture is a single frame: InitCapureInfo prepares the writers and one capture
                // fills them all.
                if (this.captrue.fileType == CaptureFrameControl.FileType.picture)
                {
                    InitCapureInfo();
                    //保存图片文件
                    using (CaptrueImageHelp help = new CaptrueImageHelp(captrue.CaptrueFrameBitmap()))
                    {
                        help.Start();
                    }
                    // A failed Save throws with Topic_Error2, so the screens after it are not
                    // saved.
                    for (int i = 0; i < CaptrueImageHelp.imageFileWrites.Length; i++)
                    {
                        path = GlobalObject.GetSaveThemePath(CaptrueImageHelp.imageFileWrites[i].Width, CaptrueImageHelp.imageFileWrites[i].Height);
                        if (!CaptrueImageHelp.imageFileWrites[i].Save(path))
                        {
                            throw new Exception(LanguageNotify.Singleton.Topic_Error2);
                        }
                    }
                    isOK = true;
                }
                else if (this.captrue.fileType == CaptureFrameControl.FileType.gif)
                {
                    // Each GIF frame is copied onto a black bitmap and captured several times,
                    // according to how long it is shown.
                    InitCapureInfo();
                    int time;
                    CaptrueImageHelp help = null;
                    var image = this.captrue.CaptrueFrameBitmap();
                    for (int i = 0; i < image.GetFrameCount(FrameDimension.Time); i++)
                    {

                        image.SelectActiveFrame(FrameDimension.Time, i);
                        // The i-th 32-bit value of property item 20736, times 10, becomes the
                        // frame time. A stored value of 5 gives 50, so the loop below runs for j =
                        // 0 and 40 and captures the frame twice.
                        time = BitConverter.ToInt32(image.GetPropertyItem(20736).Value, i * 4) * 10;
                        using (System.Drawing.Bitmap imageCurrt = new System.Drawing.Bitmap(image.Width, image.Height))
                        {
                            using (System.Drawing.Graphics gcurrt = System.Drawing.Graphics.FromImage(imageCurrt))
                            {
                                // Drawing onto a black-filled bitmap makes the frame's transparent
                                // pixels black in the copy.
                                gcurrt.Clear(System.Drawing.Color.FromArgb(0, 0, 0));
                                gcurrt.DrawImageUnscaled(image, System.Drawing.Point.Empty);
                            }
                            // A frame time from 1 to 40 still gets one capture, because j starts
                            // at 0; a time of 0 gives none.
                            for (int j = 0; j < time; j = j + 40)//这里的40是系统画面刷新时间,因为自己做的时间比较稳定
                            {
                                using (help = new CaptrueImageHelp(imageCurrt))
                                {
                                    help.Start();
                                }
                            }
                        }
                    }
                    for (int i = 0; i < CaptrueImageHelp.imageFileWrites.Length; i++)
                    {
                        path = GlobalObject.GetSaveThemePath(CaptrueImageHelp.imageFileWrites[i].Width, CaptrueImageHelp.imageFileWrites[i].Height);
                        if (!CaptrueImageHelp.imageFileWrites[i].Save(path))
                        {
                            throw new Exception(LanguageNotify.Singleton.Topic_Error2);
                        }
                    }
                    isOK = true;
                }
                else if (this.captrue.fileType == CaptureFrameControl.FileType.video)
                {
                    // A running recording is stopped first. If nothing was recorded, the whole
                    // file is handed to WindowUpload instead.
                    if (this.IsRecording)
                    {
                        this.StopRecording();
                    }
                    // No writers means no frames were recorded through Play. In that case
                    // InitCapureInfo prepares writers before WindowUpload's dialog opens.
                    if (CaptrueImageHelp.imageFileWrites == null)
                    {
                        try
                        {
                            WindowUpload windowUpload = new WindowUpload();
                            if (windowUpload.OpenFile(this.captrue.filePath))
                            {
                                InitCapureInfo();
                                windowUpload.Owner = Window.GetWindow(this);
                                windowUpload.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                // If the dialog is not confirmed, the shared state is cleared and
                                // nothing is saved.
                                if (windowUpload.ShowDialog() != true)
                                {
                                    CaptrueImageHelp.Clear();
                                    return;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            CaptrueImageHelp.Clear();
                            throw;
                        }
                    }
                    else
                    {
                        while (thCaptrue != null) await Task.Delay(10);
                    }
                    // In the recorded case the wait above lets the capture thread exit first, so
                    // no writer is still being filled while it is saved.
                    for (int i = 0; i < CaptrueImageHelp.imageFileWrites.Length; i++)
                    {
                        path = GlobalObject.GetSaveThemePath(CaptrueImageHelp.imageFileWrites[i].Width, CaptrueImageHelp.imageFileWrites[i].Height);
                        if (!CaptrueImageHelp.imageFileWrites[i].Save(path))
                        {
                            throw new Exception(LanguageNotify.Singleton.Topic_Error2);
                        }
                    }
                    isOK = true;
                }
                if (isOK)
                {
                    // Writers are disposed and the static field set to null, so the next video
                    // save starts from the "nothing recorded" state.
                    if (CaptrueImageHelp.imageFileWrites != null)
                    {
                        foreach (DeviceHelp.Image.ImageFile.ImageFileWrite imageFileWrite in CaptrueImageHelp.imageFileWrites) imageFileWrite.Dispose();
                        CaptrueImageHelp.imageFileWrites = null;
                    }
                    // Listeners hear of success before playback stops and the window hides.
                    SaveFileClick?.Invoke(true); //保存成功了
                    captrue.Stop();
                    this.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        //快捷打开文件的方法
        public async Task<bool> OpenFile(string filePath)
        {
            try
            {
                // Needs at least one LCD config and a selected one; otherwise it shows
                // Topic_Error0 and loads nothing.
                if (GlobalObject.lcdConfigs.Length == 0 || GlobalObject.NowSelectLcdconfig == null)
                {
                    MessageBox.Show(LanguageNotify.Singleton.Topic_Error0);
                    return false;
                }
                ReleaseCapureInfo();
                // Frames are rebuilt before loading, so they match the current configs and
                // selection.
                this.InitLcdUI();
                if (await this.captrue.LoadFile(filePath) == false)
                {
                    // A failed load rethrows the control's LastError, which the catch turns into
                    // the Topic_Error1 message and a false result.
                    throw this.captrue.LastError;
                }
                // For video the progress bar range is the video duration; for pictures and GIFs it
                // is 0 to 0.
                if (captrue.fileType == CaptureFrameControl.FileType.video)
                {
                    videoPress.Value = 0;
                    videoPress.Maximum = captrue.GetVideoDuration();
                }
                else
                {
                    videoPress.Value = 0;
                    videoPress.Maximum = 0;
                }
                return true;
            }
            catch(Exception)
            {
                MessageBox.Show(LanguageNotify.Singleton.Topic_Error1);
                return false;
            }
        }

        /// <summary>
        /// Whatever hides the window, video playback stops; pictures and GIFs are left as they are.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if(this.Visibility != Visibility.Visible)
                {
                    if (captrue.fileType == CaptureFrameControl.FileType.video)
                        captrue.Stop();
                    
                }
            }
            catch(Exception)
            { }
        }

        /// <summary>
        /// Play also starts recording, so frames are queued for the visible frames while playing;
        /// Pause stops both.
        /// </summary>
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            this.captrue.Play();
            StartRecording();
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            this.captrue.Pause();
            StopRecording();
        }

        private void captrue_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.MainCanvas.IsHitTestVisible = true;
        }

        /// <summary>
        /// While the mouse is down on the capture control the canvas takes no hits, so the press
        /// reaches the image rather than the frames; mouse up restores it.
        /// </summary>
        private void captrue_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.MainCanvas.IsHitTestVisible = false;
        }
    }
}
