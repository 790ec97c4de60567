/*
 * Adds an attached double property to ScrollViewer so that a bound value can drive scrolling. Each
 * change runs OnVerticalOffsetChanged, which scrolls the viewer to the new value.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace ValvoLio.MyClass
{
    public static class ScrollViewerBehavior
    {
        /// <summary>
        /// The property starts at NaN, and because the callback runs only on changes, this default
        /// causes no scroll. BindsTwoWayByDefault makes bindings two-way without setting Mode.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), typeof(ScrollViewerBehavior), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnVerticalOffsetChanged));
        public static void SetVerticalOffset(ScrollViewer scrollViewer, double offset)
        {
            scrollViewer.SetValue(VerticalOffsetProperty, offset);
        }
        public static double GetVerticalOffset(ScrollViewer scrollViewer)
        {
            return (double)scrollViewer.GetValue(VerticalOffsetProperty);
        }
        private static void OnVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                ScrollViewer scrollViewer = d as ScrollViewer;
                // Values set on elements other than a ScrollViewer are ignored, and any exception
                // from scrolling is swallowed.
                if (scrollViewer != null)
                {
                    if (e.NewValue is double newValue)
                    {
                        scrollViewer.ScrollToVerticalOffset(newValue);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
