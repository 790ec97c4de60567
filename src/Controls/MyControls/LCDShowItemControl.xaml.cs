/*
 * Shows one reading item as an image: SetBitmap converts a System.Drawing bitmap through
 * GlobalObject.ToBitmapImage and makes the result the image source.
 */
using System.Windows.Controls;

namespace ValvoLio.Controls.MyControls
{
    /// <summary>
    /// LCDShowItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class LCDShowItemControl : UserControl
    {
        public LCDShowItemControl()
        {
            InitializeComponent();
        }

        public void SetBitmap(System.Drawing.Bitmap bmp)
        {
            image.Source = GlobalObject.ToBitmapImage(bmp);
        }
    }
}
