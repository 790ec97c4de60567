/*
 * Previews the reading items of the selected screen on a canvas and lets the user drag them to new
 * positions. A one-second timer runs only while the control is visible and calls ResetUI, which
 * redraws up to four item panels from the current readings and places each at its stored position.
 * Pressing on a panel captures the mouse and makes it the drag target, which pauses the redraw.
 * Moving the mouse recenters the panel under the pointer within the canvas. Releasing it turns the
 * panel's center into canvas fractions, stores them in the item's info, and sends the config
 * through COMMHelp.
 */
using DeviceHelp;
using StackedGraphics;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Documents;

namespace ValvoLio.Controls.MyControls
{
    /// <summary>
    /// LCDGridMove.xaml 的交互逻辑
    /// </summary>
    public partial class LCDGridMove : UserControl
    {
        /// <summary>
        /// Drives the periodic redraw; it is started and stopped by the visibility handler below.
        /// </summary>
        private DispatcherTimer timer;

        public LCDGridMove()
        {
            InitializeComponent();
            // Panel order matches item order: item i of the drawing is shown in images[i].
            images.Add(drawItemPanel0);
            images.Add(drawItemPanel1);
            images.Add(drawItemPanel2);
            images.Add(drawItemPanel3);

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += (sender, e) =>
            {
                ResetUI();
            }; this.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
                // The timer runs only while this control's Visibility is Visible, so a hidden
                // preview does no redraw work.
                if (this.Visibility == Visibility.Visible)
                {
                    timer.Start();
                }
                else
                {
                    timer.Stop();
                }
            };
        }
        public void ResetUI()
        {
            try
            {
                // The redraw is skipped during a drag; otherwise it would snap the dragged panel
                // back to its stored place.
                if (_selectedControl != null)
                {
                    return;
                }
                // Items are drawn only when the selected config's StackedMode is 6; any other
                // mode, or no selected config, hides every panel.
                if (GlobalObject.NowSelectLcdconfig != null && GlobalObject.NowSelectLcdconfig.StackedMode == 6)
                {
                    var drawStacked6 = GlobalObject.NowSelectLcdconfig.GetDrawStacked(6) as DrawStacked6;
                    if (drawStacked6 != null)
                    {
                        var items = drawStacked6.GetItemsBmp(GlobalObject.drawStacked.dataRecords.ToArray(), System.Drawing.Color.Transparent, GlobalObject.systemConfig.TemperatureType, GlobalObject.NowSelectLcdconfig.GetWidth(), GlobalObject.NowSelectLcdconfig.GetHeight());

                        var rw = drawItemCanvas.Width;
                        var rh = drawItemCanvas.Height;
                        // One scale for both axes keeps each item's aspect ratio. Example: a
                        // 320x240 canvas and a 480x480 screen give min(0.667, 0.5) = 0.5.
                        var scale = Math.Min(rw / GlobalObject.NowSelectLcdconfig.GetWidth(), rh / GlobalObject.NowSelectLcdconfig.GetHeight());
                        // No more items are shown than there are panels, and a null item hides its
                        // panel.
                        for (int i = 0; i < items.Length && i < images.Count; i++)
                        {
                            if (items[i] == null)
                            {
                                images[i].Visibility = Visibility.Hidden;
                                continue;
                            }
                            // The bitmap is disposed when this block ends, after SetBitmap has
                            // converted it.
                            using (var bs = items[i].bitmap)
                            {
                                var w = bs.Width * scale;
                                var h = bs.Height * scale;
                                // The item's X and Y are canvas fractions that locate its center.
                                // Continuing the example, a 100x60 bitmap becomes 50x30, and X =
                                // 0.5, Y = 0.25 give a top-left corner of 160 - 25 = 135 and 60 -
                                // 15 = 45.
                                double xx = items[i].X * rw - w / 2.0;
                                double yy = items[i].Y * rh - h / 2.0;
                                images[i].Width = w;
                                images[i].Height = h;

                                var transform = images[i].RenderTransform as TranslateTransform;
                                if (transform == null)
                                {
                                    transform = new TranslateTransform();
                                    images[i].RenderTransform = transform;
                                }
                                // Panels are placed by a translate offset from their
                                // Canvas.Left/Top, so the offset is the wanted position minus that
                                // base.
                                transform.X = xx - Canvas.GetLeft(images[i]);
                                transform.Y = yy - Canvas.GetTop(images[i]);
                                images[i].Visibility = Visibility.Visible;
                                images[i].SetBitmap(bs);
                            }
                            // The item info is kept in Tag so the drop handler can write the new
                            // position back into it.
                            images[i].Tag = items[i].itemInfo;
                        }
                    }
                }
                else
                {
                    foreach (var image in images)
                    {
                        image.Visibility = Visibility.Hidden;
                    }
                }

            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// The four preview panels, filled in by the constructor.
        /// </summary>
        private List<LCDShowItemControl> images = new List<LCDShowItemControl>();

        /// <summary>
        /// Panel being dragged, or null; a non-null value also makes ResetUI skip its redraw.
        /// </summary>
        LCDShowItemControl _selectedControl;

        private void drawItemPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton != MouseButtonState.Pressed)
                    return;
                // 选择当前控件  
                _selectedControl = sender as LCDShowItemControl;
                // Capturing the mouse keeps MouseMove and MouseUp coming to this panel even when
                // the pointer leaves it during a fast drag.
                _selectedControl.CaptureMouse();
                // A semi-transparent dark background marks the dragged panel; MouseUp sets it back
                // to transparent.
                _selectedControl.Background = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
            }
            catch { }
        }
        /// <summary>
        /// 计算中心位置相对于 Canvas 的百分比  
        /// </summary>
        private Point CalculateCenterPercentage(FrameworkElement control)
        {
            // Nullable arithmetic: without a TranslateTransform the sum is null and
            // GetValueOrDefault gives 0, so the center becomes half the control's size.
            var x = Canvas.GetLeft(control) + (control.RenderTransform as TranslateTransform)?.X;
            var y = Canvas.GetTop(control) + (control.RenderTransform as TranslateTransform)?.Y;
            double centerX = x.GetValueOrDefault() + control.ActualWidth / 2;
            double centerY = y.GetValueOrDefault() + control.ActualHeight / 2;

            // Example: left 0, offset 135 and width 50 give a center of 160, and 160 / 320 = 0.5
            // on a 320-wide canvas.
            double percentageX = centerX / drawItemCanvas.ActualWidth;
            double percentageY = centerY / drawItemCanvas.ActualHeight;
            // 确保百分比在 0-1 范围内  
            percentageX = Math.Max(0, Math.Min(1, percentageX));
            percentageY = Math.Max(0, Math.Min(1, percentageY));

            return new Point(percentageX, percentageY);
        }

        private void drawItemPanel_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Moves a panel only while one has been picked and the left button is still down.
                if (_selectedControl != null && e.LeftButton == MouseButtonState.Pressed)
                {
                    Point mousePosition = e.GetPosition(drawItemCanvas);
                    double mouseX = mousePosition.X;
                    double mouseY = mousePosition.Y;
                    // Puts the panel's center at the mouse position.
                    var xx = mouseX - _selectedControl.ActualWidth / 2;
                    var yy = mouseY - _selectedControl.ActualHeight / 2;
                    // Clamps the top-left corner so the whole panel stays on the canvas. Example:
                    // a 320-wide canvas, a 50-wide panel and the mouse at 310 give 285, which is
                    // clamped to 270.
                    xx = Math.Max(0, Math.Min(xx, drawItemCanvas.ActualWidth - _selectedControl.ActualWidth));
                    yy = Math.Max(0, Math.Min(yy, drawItemCanvas.ActualHeight - _selectedControl.ActualHeight));
                    var transform = _selectedControl.RenderTransform as TranslateTransform;
                    if (transform == null)
                    {
                        transform = new TranslateTransform();
                        _selectedControl.RenderTransform = transform;
                    }

                    // 计算偏移量，使控件中心与鼠标对齐
                    transform.X = xx - Canvas.GetLeft(_selectedControl);
                    transform.Y = yy - Canvas.GetTop(_selectedControl);
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void drawItemPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_selectedControl != null)
                {
                    _selectedControl.Background = Brushes.Transparent;
                    _selectedControl.ReleaseMouseCapture();
                    // 计算控件中心位置相对于 Canvas 的百分比  
                    Point centerPercentage = CalculateCenterPercentage(_selectedControl);
                    // The stored position is compared and written as float values.
                    float xx = (float)centerPercentage.X;
                    float yy = (float)centerPercentage.Y;
                    var itemInfo = _selectedControl.Tag as StackedGraphics.DrawStackedItemInfo;
                    if (itemInfo != null)
                    {
                        // The config is sent only when the drop changed the stored position, so a
                        // click without movement sends nothing.
                        if (itemInfo.X != xx || itemInfo.Y != yy)
                        {
                            itemInfo.X = xx;
                            itemInfo.Y = yy;
                            // Pushes the selected screen's config as a one-element array.
                            DeviceHelp.COMMHelp.Singleton.UpdateLcdConfig(new LcdConfig[] { GlobalObject.NowSelectLcdconfig }, 0);
                        }
                    }
                }
                // Cleared even when no panel was picked, which lets ResetUI resume on the next
                // tick.
                _selectedControl = null;
            }
            catch { }
        }
    }
}
