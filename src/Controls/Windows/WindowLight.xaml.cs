/*
 * Empty user control whose content comes only from its XAML; the constructor just loads that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ValvoLio.Controls.Windows
{
    /// <summary>
    /// WindowLight.xaml 的交互逻辑
    /// </summary>
    public partial class WindowLight : UserControl
    {
        public WindowLight()
        {
            InitializeComponent();
        }
    }
}
