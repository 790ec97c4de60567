/*
 * One drive on the system page: its name, a bar of the space used and "used / total" in GB.
 */
using HardwareHelp;
using System.Windows.Controls;

namespace ValvoLio.Controls.MyControls
{
    /// <summary>
    /// HardDiskControl.xaml 的交互逻辑
    /// </summary>
    public partial class HardDiskControl : UserControl
    {
        /// <summary>
        /// The drive shown, kept so the page can refresh it.
        /// </summary>
        public HardDiskInfo diskInfo;

        public HardDiskControl()
        {
            InitializeComponent();
        }

        public void LoadHardDiskInfo(HardDiskInfo info)
        {
            diskInfo = info;
            const double gb = 1024.0 * 1024 * 1024;
            txtName.Text = info.Name;
            txtSize.Text = (info.UsedSize / gb).ToString("0.0") + " GB / " + (info.TotalSize / gb).ToString("0.0") + " GB";
            bar.Value = info.TotalSize > 0 ? 100.0 * info.UsedSize / info.TotalSize : 0;
        }
    }
}
