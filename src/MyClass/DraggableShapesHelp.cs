/*
 * Manages stroke-only rectangles on a WPF Canvas. AddRectangle sizes and centres a new one, keeps
 * it in a shared list and wires its mouse handlers. Those handlers drag it with the left button,
 * resize it about the cursor with the wheel, tint it on hover and change its stacking order. The
 * drag state fields are shared by all rectangles, so only one can move at a time. Two z-index
 * counters move apart from zero, upward for raised rectangles and downward for lowered ones, until
 * DeleteAllRectangles resets them along with the list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;

namespace ValvoLio.MyClass
{
     public class DraggableShapesHelp
    {
        /// <summary>
        /// Set by a left press and cleared by a left release; hover tinting is suspended while it
        /// is true.
        /// </summary>
        private bool isDragging = false;
        /// <summary>
        /// Grab point inside the dragged rectangle, kept so the rectangle does not jump to put its
        /// corner under the cursor.
        /// </summary>
        private Point offset;
        private Rectangle currentDraggingRect = null;
        /// <summary>
        /// Last z-index given by BringToFront; each raise takes the next value, so the most recent
        /// raise is on top.
        /// </summary>
        private int zIndexCounter = 0;
        private int zIndexBottomCounter = 0; // 防重叠计数器
        /// <summary>
        /// Holds only rectangles created here; DeleteAllRectangles removes these from the canvas
        /// and leaves other children alone.
        /// </summary>
        private List<Rectangle> rectangles = new List<Rectangle>();
        private Canvas canvas;

        // 引入颜色列表（ARGB）
        private static readonly Color[] colors = new Color[] { Colors.Red, Colors.Orange, Colors.Yellow, Colors.Green, Colors.Cyan, Colors.Blue, Colors.Purple, Colors.Pink };

        //获取预设颜色
        public static Color GetColor(int index)
        {
            // The index wraps over the eight colours, e.g. index 9 gives 9 % 8 = 1, Orange.
            return colors[index % colors.Length];
        }

        // 初始化 canvas
        public DraggableShapesHelp(Canvas canvas)
        {
            this.canvas = canvas;
        }

        // 通过索引获取矩形
        public Rectangle GetRectangle(int index)
        {
            // Out-of-range indices yield null instead of throwing.
            if (index >= 0 && index < rectangles.Count)
                return rectangles[index];
            return null;
        }

        public Rectangle[] GetAllRectangle()
        {
            // A copy of the list, so callers can iterate it while rectangles are added or removed.
            return rectangles.ToArray();
        }

        public void AddRectangleWithParams(System.Windows.Media.Color strokeColor, double width, double height)
        {
            AddRectangle(strokeColor, width, height);
        }

        // 清除所有矩形方法
        public void ClearAllRectangles()
        {
            DeleteAllRectangles();
        }

        // 添加矩形方法
        public Rectangle AddRectangle(Color strokeColor, double width = 120, double height = 80)
        {
            // 布局尚未完成时的检查
            if (canvas.ActualWidth == 0 || canvas.ActualHeight == 0)
            {
                // Runs again once the canvas has a size, rather than polling the dispatcher.
                SizeChangedEventHandler sizeChanged = null;
                sizeChanged = (sender, e) =>
                {
                    canvas.SizeChanged -= sizeChanged;
                    // 重新计算后添加
                    AddRectangle(strokeColor, width, height);
                };
                canvas.SizeChanged += sizeChanged;
                // While the canvas has no size yet, the call waits for its next size change and null
                // is returned; the rectangle created later is not handed back to this caller.
                return null;
            }

            double containerWidth = canvas.ActualWidth;
            double containerHeight = canvas.ActualHeight;

            // 计算最大允许尺寸（单边留20px边距）
            // A canvas under 40 px leaves no room, so the limit stops at 0 instead of below.
            double maxAllowedWidth = Math.Max(0, containerWidth - 40);
            double maxAllowedHeight = Math.Max(0, containerHeight - 40);

            // 自动调整尺寸避免超出边界
            double scaleFactor = 1.0;
            // Example: on a 400×300 canvas, a 500×200 request gives limits of 360×260 and scales
            // of 0.72 and 1.3. The smaller 0.72 is used, so the rectangle becomes 360×144. Sizes
            // already within the limits keep scale 1.
            if (width > maxAllowedWidth || height > maxAllowedHeight)
            {
                double scaleByWidth = maxAllowedWidth / width;
                double scaleByHeight = maxAllowedHeight / height;
                scaleFactor = Math.Min(scaleByWidth, scaleByHeight);

                // 确保缩放后仍留有余量
                if (width * scaleFactor > maxAllowedWidth || height * scaleFactor > maxAllowedHeight)
                {
                    // Only floating-point rounding can leave the scaled size above a limit here;
                    // the extra 5% then pulls it back inside.
                    scaleFactor *= 0.95; // 额外5%缩放空间
                }
            }

            // 应用最小像素限制
            double adjustedWidth = Math.Max(width * scaleFactor, MinPixelSize);
            double adjustedHeight = Math.Max(height * scaleFactor, MinPixelSize);

            // 极端情况处理：强制限制在最大可用尺寸内
            adjustedWidth = Math.Min(adjustedWidth, maxAllowedWidth);
            // The 20 px minimum applied just above can exceed the limits on a very small canvas,
            // so the limits are applied last and win.
            adjustedHeight = Math.Min(adjustedHeight, maxAllowedHeight);

            var rect = new Rectangle
            {
                Width = adjustedWidth,
                Height = adjustedHeight,
                Fill = Brushes.Transparent,
                Stroke = new SolidColorBrush(strokeColor),
                StrokeThickness = 2,
                Cursor = Cursors.Hand
            };

            // Centred: a 360×144 rectangle on a 400×300 canvas gets left 20 and top 78.
            double left = (containerWidth - adjustedWidth) / 2;
            double top = (containerHeight - adjustedHeight) / 2;

            // 保底边界限制
            left = Math.Max(0, Math.Min(left, containerWidth - adjustedWidth));
            top = Math.Max(0, Math.Min(top, containerHeight - adjustedHeight));

            Canvas.SetLeft(rect, left);
            Canvas.SetTop(rect, top);

            // Adding to the canvas and to the list in the same step keeps GetRectangle indices in
            // creation order. Handlers are attached only once the rectangle has a position.
            canvas.Children.Add(rect);
            rectangles.Add(rect);
            AttachEventsToRectangle(rect);
            return rect;
        }

        // 删除全部矩形
        public void DeleteAllRectangles()
        {
            foreach (var rect in rectangles)
            {
                canvas.Children.Remove(rect);
            }
            rectangles.Clear();
            // Resetting the counters makes the next raise use 1 and the next lowering use -1.
            zIndexCounter = 0;
            zIndexBottomCounter = 0;
        }

        private void AttachEventsToRectangle(Rectangle rect)
        {
            rect.MouseLeftButtonDown += OnMouseDown;
            // The right button also goes to OnMouseDown, which sends the rectangle back. Only the
            // left release is handled, since only the left press starts a drag.
            rect.MouseRightButtonDown += OnMouseDown;
            rect.MouseLeftButtonUp += OnMouseUp;
            rect.MouseMove += OnMouseMove;
            rect.MouseEnter += OnMouseEnter;
            rect.MouseLeave += OnMouseLeave;
            rect.MouseWheel += OnMouseWheel;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Rectangle rect)
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    isDragging = true;
                    currentDraggingRect = rect;
                    BringToFront(currentDraggingRect);
                    // Position of the press inside the rectangle; OnMouseMove subtracts it from
                    // the cursor's canvas position.
                    offset = e.GetPosition(currentDraggingRect);
                    // Capturing keeps MouseMove and MouseLeftButtonUp arriving at this rectangle
                    // even when a fast move leaves it, so the drag does not stall.
                    currentDraggingRect.CaptureMouse();
                    currentDraggingRect.Cursor = Cursors.SizeAll;
                }
                else if (e.ChangedButton == MouseButton.Right)
                {
                    SendToBack(rect);
                    // Marking the event handled stops it from bubbling on to the canvas and its
                    // parents.
                    e.Handled = true;
                }
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (isDragging && currentDraggingRect != null)
            {
                Point parentPos = e.GetPosition(canvas);
                double newLeft = parentPos.X - offset.X;
                // Example: the cursor at (150,100) on the canvas with offset (30,20) puts the
                // rectangle at left 120, top 80 before clamping.
                double newTop = parentPos.Y - offset.Y;

                ApplyBounds(ref newLeft, ref newTop, currentDraggingRect);
                Canvas.SetLeft(currentDraggingRect, newLeft);
                Canvas.SetTop(currentDraggingRect, newTop);
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging && currentDraggingRect != null)
            {
                isDragging = false;
                currentDraggingRect.ReleaseMouseCapture();
                // Restores the idle hand cursor that AddRectangle set.
                currentDraggingRect.Cursor = Cursors.Hand;
                currentDraggingRect = null;
            }
        }



        /// <summary>
        /// MinPixelSize is also the floor that AddRectangle uses.
        /// </summary>
        private const double MinPixelSize = 20;  // 最小像素尺寸
        private const double ScaleStep = 0.1;    // 缩放步长（10%）

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is Rectangle rect)
            {
                // Every wheel step raises the rectangle and uses up a new z-index.
                BringToFront(rect);
                Point cursorPos = e.GetPosition(rect);

                // 计算缩放系数
                double scaleFactor = e.Delta > 0 ? 1 + ScaleStep : 1 - ScaleStep;

                // 预计算新尺寸
                double newWidth = rect.Width * scaleFactor;
                // Example: a 100×50 rectangle becomes 110×55 on a wheel-up and 90×45 on a
                // wheel-down.
                double newHeight = rect.Height * scaleFactor;

                // 放大时的容器限制检查 ================================
                bool reachedContainerWidth = rect.Width >= canvas.ActualWidth - 1;
                bool reachedContainerHeight = rect.Height >= canvas.ActualHeight - 1;

                if (e.Delta > 0 && (reachedContainerWidth || reachedContainerHeight))
                {
                    // Growth stops once either side is within 1 px of the canvas size; shrinking
                    // is still allowed.
                    return; // 阻止继续放大
                }
                // ==================================================

                // 应用尺寸限制
                ApplySizeBounds(ref newWidth, ref newHeight);

                // 检查是否真正发生尺寸变化
                if (Math.Abs(newWidth - rect.Width) < ScaleStep &&
                    Math.Abs(newHeight - rect.Height) < ScaleStep)
                {
                    // Clamped sizes may not have changed. For example, a 20×20 rectangle shrunk to
                    // 18×18 is lifted back to 20×20, so nothing is updated.
                    return;
                }

                double oldLeft = Canvas.GetLeft(rect);
                double oldTop = Canvas.GetTop(rect);
                Point mouseInParent = new Point(oldLeft + cursorPos.X, oldTop + cursorPos.Y);

                // 计算新位置时考虑宽高缩放比例
                double newLeft = mouseInParent.X - cursorPos.X * (newWidth / rect.Width);
                // Keeps the canvas point under the cursor fixed: a rectangle at left 100 with the
                // cursor 40 px in, grown by 1.1, moves to 140 - 44 = 96.
                double newTop = mouseInParent.Y - cursorPos.Y * (newHeight / rect.Height);

                // 应用边界限制
                ApplyBounds(ref newLeft, ref newTop, rect, newWidth, newHeight);

                // 更新尺寸和位置
                rect.Width = newWidth;
                rect.Height = newHeight;
                Canvas.SetLeft(rect, newLeft);
                Canvas.SetTop(rect, newTop);
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Ignored while dragging, so the tint that was present at the press stays until the
            // next enter or leave after release.
            if (sender is Rectangle rect && !isDragging)
            {
                // 保留原始颜色，同时设置填充透明度
                var originalColor = ((SolidColorBrush)rect.Stroke).Color;
                // Alpha 102 of 255 shows the stroke colour at 40% opacity. The cast relies on the
                // stroke being the SolidColorBrush that AddRectangle sets.
                var fillColor = Color.FromArgb(102, originalColor.R, originalColor.G, originalColor.B);
                rect.Fill = new SolidColorBrush(fillColor);
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Rectangle rect && !isDragging)
            {
                rect.Fill = Brushes.Transparent;
            }
        }

        private void BringToFront(Rectangle rect)
        {
            zIndexCounter++;
            Panel.SetZIndex(rect, zIndexCounter);
        }

        private void SendToBack(Rectangle rect)
        {
            // 负数递减保证比所有BringToFront值更低
            zIndexBottomCounter--;
            // Each lowered rectangle goes below all earlier lowered ones and below children left
            // at the default z-index 0.
            Panel.SetZIndex(rect, zIndexBottomCounter);
        }

        // 边界检查方法
        private void ApplyBounds(ref double left, ref double top, Rectangle rect)
        {
            // Uses the rectangle's current size; the wheel handler calls the other overload with
            // the size it is about to apply.
            ApplyBounds(ref left, ref top, rect, rect.Width, rect.Height);
        }

        // 指定尺寸的边界检查方法
        private void ApplyBounds(ref double left, ref double top, Rectangle rect, double width, double height)
        {
            // 首先确保不会超出左上边界
            left = Math.Max(0, left);
            top = Math.Max(0, top);

            // 然后确保右下边界不超过容器
            left = Math.Min(left, canvas.ActualWidth - width);
            // The right and bottom limits are applied last, so when the rectangle is larger than
            // the canvas they win and the position can go negative.
            top = Math.Min(top, canvas.ActualHeight - height);
        }

        // 尺寸限制方法
        private void ApplySizeBounds(ref double width, ref double height)
        {
            // 先应用最小尺寸限制
            width = Math.Max(width, MinPixelSize);
            height = Math.Max(height, MinPixelSize);

            // 再应用最大尺寸限制（容器尺寸）
            width = Math.Min(width, canvas.ActualWidth);
            // The maximum is applied after the minimum, so on a canvas under 20 px the canvas size
            // wins.
            height = Math.Min(height, canvas.ActualHeight);
        }

    }
}
