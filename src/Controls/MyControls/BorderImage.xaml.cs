/*
 * Shows an image inside a border that serves as a selection frame, plus an optional button that
 * raises deltelClick. The frame is drawn only while SelectState is true, with GroupSize as its
 * thickness and GroupColor as its brush. A GroupSize set while unselected is kept and applied at
 * the next selection, and changes to SelectState raise SelectStateChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ValvoLio.Controls.MyControls
{
    /// <summary>
    /// BorderImage.xaml 的交互逻辑
    /// </summary>
    public partial class BorderImage : UserControl
    {
        public bool ButtonShow
        {
            get
            {
                return this.btn.Visibility == Visibility.Visible;
            }
            set
            {
                if (value)
                {
                    this.btn.Visibility = Visibility.Visible;
                }
                else
                {
                    // Hidden rather than Collapsed keeps the button's layout space.
                    this.btn.Visibility = Visibility.Hidden;
                }
            }
        }
        public ImageSource imageSource
        {
            get
            {
                return image.Source;
            }
            set
            {
                image.Source = value;
            }
        }
        /// <summary>
        /// 组大小
        /// </summary>
        public double GroupSize
        {
            get
            {
                return _groupSize;
            }
            set
            {
                _groupSize = value;
                // While unselected, the thickness stays 0 and the new size is only stored in
                // _groupSize.
                if (_selectState)
                {
                    this.border.BorderThickness = new Thickness(value, value, value, value);
                }
            }
        }

        /// <summary>
        /// The default frame thickness is 4 on every side.
        /// </summary>
        private double _groupSize = 4;
        /// <summary>
        /// 组颜色
        /// </summary>
        public System.Windows.Media.Brush GroupColor
        {
            get
            {
                return this.border.BorderBrush;
            }
            set
            {
                this.border.BorderBrush = value;
            }
        }


        private bool _selectState;
        public delegate void EventDeltelClick(object sender, RoutedEventArgs e);

        public EventDeltelClick deltelClick;

        public bool SelectState
        {
            get
            {
                return _selectState;
            }
            set
            {
                // Setting the same value returns early, so SelectStateChanged fires only on a real
                // change.
                if (_selectState == value)
                {
                    return;
                }
                _selectState = value;
                if (_selectState)
                {
                    // Reassigning the stored size through the property applies it as the border
                    // thickness now that _selectState is true.
                    this.GroupSize = _groupSize;
                }
                else
                {
                    this.border.BorderThickness = new Thickness(0);
                }
                // Raised with null event arguments.
                SelectStateChanged?.Invoke(this, null);
            }
        }
        /// <summary>
        /// 选择状态改变
        /// </summary>
        public event EventHandler SelectStateChanged;

        public BorderImage()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Invokes the deltelClick delegate with this control as the sender.
                deltelClick?.Invoke(this, e);
            }
            catch { }
        }
    }
}
