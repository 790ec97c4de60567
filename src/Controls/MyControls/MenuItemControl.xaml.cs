/*
 * Wraps a single menu button that keeps its icon in the button's Tag and its caption in the
 * button's Content, and records which reading type the entry selects.
 */
using StackedGraphics;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace ValvoLio.Controls.MyControls
{
    /// <summary>
    /// MenuItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class MenuItemControl : UserControl
    {
        public BitmapImage Image
        {
            get
            {
                return button.Tag as BitmapImage;
            }
            set
            {
                button.Tag = value;
            }
        }

        public string Text
        {
            get
            {
                // Reading Text requires Content to be set; when Content is bound, this returns the
                // bound value as a string.
                return button.Content.ToString();
            }
            set
            {
                button.Content = value;
            }
        }

        /// <summary>
        /// The reading type reported when this entry's button is clicked.
        /// </summary>
        public DataRecordType dataRecordType;

        public MenuItemControl()
        {
            InitializeComponent();
        }
    }
}
