/*
 * A chart of one reading: a title (Txt0), a caption row (t1_0 with Txt1_1 and Txt1_2), the
 * current value (Txt2) and a line of the recent rates drawn in Color.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ValvoLio.Controls.MyControls
{
    /// <summary>
    /// CustomChart0.xaml 的交互逻辑
    /// </summary>
    public partial class CustomChart0 : UserControl
    {
        public CustomChart0()
        {
            InitializeComponent();
        }

        public string Txt0
        {
            get
            {
                return txt0.Text;
            }
            set
            {
                txt0.Text = value;
            }
        }

        public string Txt1_1
        {
            get
            {
                return txt1_1.Text;
            }
            set
            {
                txt1_1.Text = value;
            }
        }

        public string Txt1_2
        {
            get
            {
                return txt1_2.Text;
            }
            set
            {
                txt1_2.Text = value;
            }
        }

        public string Txt2
        {
            get
            {
                return txt2.Text;
            }
            set
            {
                txt2.Text = value;
            }
        }

        public Color Color
        {
            get
            {
                return (line.Stroke as SolidColorBrush)?.Color ?? Colors.Transparent;
            }
            set
            {
                line.Stroke = new SolidColorBrush(value);
            }
        }

        /// <summary>
        /// Draws rates of 0..1, oldest at the left, across the chart; 1 is the top.
        /// </summary>
        public void SetData(float[] rates)
        {
            double width = chartCanvas.ActualWidth, height = chartCanvas.ActualHeight;
            var points = new PointCollection();
            for (int i = 0; i < rates.Length; i++)
            {
                double x = rates.Length > 1 ? width * i / (rates.Length - 1) : 0;
                points.Add(new Point(x, height * (1 - rates[i])));
            }
            line.Points = points;
        }
    }
}
