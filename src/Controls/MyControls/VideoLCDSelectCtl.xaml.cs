/*
 * A toggle entry for choosing a screen for video playback, showing the screen's name over a border
 * colored by its index. The toggle's Checked and Unchecked events both call the Checked action
 * with the new state, so a single handler sees both directions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValvoLio.MyClass;

namespace ValvoLio.Controls.MyControls
{
    /// <summary>
    /// VideoLCDSelectCtl.xaml 的交互逻辑
    /// </summary>
    public partial class VideoLCDSelectCtl : UserControl
    {
        public Action<VideoLCDSelectCtl, bool> Checked { get; set; }

        int _index = 0;
        public VideoLCDSelectCtl()
        {
            InitializeComponent();
            _index = 0;
            // The index 0 color is applied at once, so the border has a color before Index is ever
            // set.
            this.border.Background = new SolidColorBrush(DraggableShapesHelp.GetColor(0));
            this.toggle.Checked += (sender, e) =>
            {
                // Setting IsChecked in code to a new value also raises these events, so the action
                // fires for programmatic changes as well.
                Checked?.Invoke(this, this.IsChecked);
            };
            this.toggle.Unchecked += (sender, e) =>
            {
                Checked?.Invoke(this, this.IsChecked);
            };
        }

        public bool IsChecked
        {
            get
            {
                // A null (indeterminate) toggle state reads as false.
                return this.toggle.IsChecked == true;
            }
            set
            {
                this.toggle.IsChecked = value;
            }
        }

        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
                // Each index gets its border color from DraggableShapesHelp.GetColor, and the
                // color updates every time Index is set.
                this.border.Background = new SolidColorBrush(DraggableShapesHelp.GetColor(_index));
            }
        }

        public string LcdName
        {
            get
            {
                return this.txt.Text;
            }
            set
            {

                this.txt.Text = value;
            }
        }
    }
}
