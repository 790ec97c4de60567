/*
 * Drives a dashboard of nine charts from hardware data that arrives through the device link's
 * callback, plus a list of one control per installed disk. The constructor labels the charts,
 * subscribes CallBack_RecvData and then requests data, so replies can be handled as they arrive.
 * Static info (HardwareInfo) goes through UpdateHardware to set CPU and RAM titles and the total
 * RAM size. Running data (Hardware_Data) is first recorded into the shared
 * GlobalObject.drawStacked history and then drawn by UpdateRunHardware. Both update paths are
 * marshalled onto the UI thread.
 */
using DeviceHelp;

using HardwareHelp;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Ralsario;

using ValvoLio.Controls.MyControls;

using static HardwareHelp.HardwareDataInfo;

using ValvoLio;

namespace ValvoLio.Controls.Windows
{
    /// <summary>
    /// 系统信息页面
    /// </summary>
    public partial class WindowSystemInfo : UserControl
    {
        /// <summary>
        /// Running sum in bytes of every parsable RAM Capacity entry seen by UpdateHardware; it
        /// starts at zero and is only ever added to.
        /// </summary>
        public ulong maxRamCapacity = 0;

        /// <summary>
        /// Stays null until the first LoadHardDiskInfo call; after that it selects the refresh path
        /// instead of the build path.
        /// </summary>
        List<HardDiskInfo> hardDiskInfos = null;

        /// <summary>
        /// Charts 0–2 show CPU temperature, clock and load, 3–5 the same for the GPU, 6 RAM use, 7
        /// network send and 8 network receive; the text set here is placeholder text until data
        /// arrives.
        /// </summary>
        public WindowSystemInfo()
        {
            InitializeComponent();

            chart0.Txt0 = "";
            // The binding has no Source, so the path resolves against the chart's inherited
            // DataContext; charts 3–5 reuse the same paths as charts 0–2.
            BindingOperations.SetBinding(chart0.t1_0, TextBlock.TextProperty, new Binding() { Path = new PropertyPath("System_Temperature"), Mode = BindingMode.OneWay });
            chart0.Txt1_1 = "";
            chart0.Txt1_2 = "";
            chart0.Txt2 = "0°C";

            chart1.Txt0 = "";
            BindingOperations.SetBinding(chart1.t1_0, TextBlock.TextProperty, new Binding() { Path = new PropertyPath("System_Frequency"), Mode = BindingMode.OneWay });
            chart1.Txt1_1 = "0";
            chart1.Txt1_2 = "[0]";
            chart1.Txt2 = "Mhz";

            chart2.Txt0 = "";
            BindingOperations.SetBinding(chart2.t1_0, TextBlock.TextProperty, new Binding() { Path = new PropertyPath("System_Usage"), Mode = BindingMode.OneWay });
            chart2.Txt1_1 = "";
            chart2.Txt1_2 = "";
            chart2.Txt2 = "0%";

            chart3.Txt0 = "GPU";
            BindingOperations.SetBinding(chart3.t1_0, TextBlock.TextProperty, new Binding() { Path = new PropertyPath("System_Temperature"), Mode = BindingMode.OneWay });
            chart3.Txt1_1 = "";
            chart3.Txt1_2 = "";
            chart3.Txt2 = "0°C";

            chart4.Txt0 = "GPU";
            BindingOperations.SetBinding(chart4.t1_0, TextBlock.TextProperty, new Binding() { Path = new PropertyPath("System_Frequency"), Mode = BindingMode.OneWay });
            chart4.Txt1_1 = "0";
            chart4.Txt1_2 = "[0]";
            chart4.Txt2 = "Mhz";

            chart5.Txt0 = "GPU";
            BindingOperations.SetBinding(chart5.t1_0, TextBlock.TextProperty, new Binding() { Path = new PropertyPath("System_Usage"), Mode = BindingMode.OneWay });
            chart5.Txt1_1 = "";
            chart5.Txt1_2 = "";
            chart5.Txt2 = "0%";

            chart6.Txt0 = "";
            BindingOperations.SetBinding(chart6.t1_0, TextBlock.TextProperty, new Binding() { Path = new PropertyPath("System_Used"), Mode = BindingMode.OneWay });
            chart6.Txt1_1 = "0";
            chart6.Txt1_2 = "[0]";
            chart6.Txt2 = "GB";

            chart7.Txt0 = "";
            BindingOperations.SetBinding(chart7.t1_0, TextBlock.TextProperty, new Binding() { Path = new PropertyPath("System_Sending"), Mode = BindingMode.OneWay });
            chart7.Txt1_1 = "";
            chart7.Txt1_2 = "";
            chart7.Txt2 = "Kbps";

            chart8.Txt0 = "";
            BindingOperations.SetBinding(chart8.t1_0, TextBlock.TextProperty, new Binding() { Path = new PropertyPath("System_Accept"), Mode = BindingMode.OneWay });
            chart8.Txt1_1 = "";
            chart8.Txt1_2 = "";
            chart8.Txt2 = "Kbps";

            chart0.Color = Color.FromArgb(255, 169, 126, 255);
            chart1.Color = Color.FromArgb(255, 169, 126, 255);
            chart2.Color = Color.FromArgb(255, 169, 126, 255);

            chart3.Color = Color.FromArgb(255, 169, 126, 255);
            chart4.Color = Color.FromArgb(255, 169, 126, 255);
            chart5.Color = Color.FromArgb(255, 169, 126, 255);

            chart6.Color = Color.FromArgb(255, 169, 126, 255);

            chart7.Color = Color.FromArgb(255, 169, 126, 255);
            chart8.Color = Color.FromArgb(255, 169, 126, 255);

            // The handler is attached before the request below so that a reply to that request
            // reaches CallBack_RecvData.
            DeviceHelp.COMMHelp.Singleton.callBack += CallBack_RecvData;
            DeviceHelp.COMMHelp.Singleton.GetHardwareData(0);

            LoadHardDiskInfo();
        }

        /// <summary>
        /// The first call reads every disk and adds one HardDiskControl per disk; later calls only
        /// re-read the disks behind the controls that already exist, so the set of controls is
        /// fixed by the first read.
        /// </summary>
        public async void LoadHardDiskInfo()
        {
            if (hardDiskInfos == null) {
                HardDiskControl hc = null;
                hardDiskInfos = HardDiskInfo.ReadAll();
                hardDiskPanel.Children.Clear();
                for (int i = 0; i < hardDiskInfos.Count; i++) {
                    hc = new HardDiskControl();
                    hardDiskPanel.Children.Add(hc);
                    hc.LoadHardDiskInfo(hardDiskInfos[i]);
                }
            } else {
                // The panel's visual children are its HardDiskControls; any child of another type
                // is skipped by the as cast.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(hardDiskPanel); i++) {
                    HardDiskControl hc = VisualTreeHelper.GetChild(hardDiskPanel, i) as HardDiskControl;
                    if (hc != null) {
                        // The control's own diskInfo is refreshed in place and then passed back to
                        // it to redraw.
                        hc.diskInfo.Read();
                        hc.LoadHardDiskInfo(hc.diskInfo);
                    }
                }
            }
        }

        /// <summary>
        /// 更新静态数据
        /// </summary>
        /// <param name="list"></param>
        public void UpdateHardware(List<DataItem> list)
        {
            // Any exception, such as a missing key in item[0], ends the whole update, so entries
            // after the failing one are not applied.
            try {
                foreach (DataItem item in list) {
                    if (item.DataType == DataType.CPU && item.Size > 0) {
                        // The name comes from the first CPU entry and titles all three CPU charts;
                        // GPU and network titles come from running data in UpdateRunHardware
                        // instead.
                        chart0.Txt0 = "CPU:" + item[0]["Name"].ToString();
                        chart1.Txt0 = "CPU:" + item[0]["Name"].ToString();
                        chart2.Txt0 = "CPU:" + item[0]["Name"].ToString();
                    } else if (item.DataType == DataType.VedioCard && item.Size > 0) {
                    } else if (item.DataType == DataType.NetWork && item.Size > 0) {
                    } else if (item.DataType == DataType.RAM && item.Size > 0) {
                        // Capacities of all RAM entries are summed; an entry without a Capacity
                        // key or with a non-numeric value adds nothing.
                        foreach (Dictionary<string, object> dict in item) {
                            if (dict.ContainsKey("Capacity")) {
                                if (ulong.TryParse(dict["Capacity"].ToString(), out ulong r)) {
                                    maxRamCapacity += r;
                                } else {
                                    continue;
                                }
                            } else {
                                continue;
                            }
                        }
                        chart6.Txt0 = "RAM:" + item[0]["Manufacturer"].ToString();
                        // The byte total is divided with integer division before the cast, so two
                        // 8589934592-byte modules give 17179869184 / 1073741824 = 16 and show
                        // "[16]", and any fraction of a GiB is dropped.
                        chart6.Txt1_2 = "[" + ((int)(maxRamCapacity / 1024 / 1024 / 1024)).ToString() + "]";
                        // The same whole-GiB total is stored on DrawStackedHelp, where the stacked
                        // graphics code can read it.
                        StackedGraphics.DrawStackedHelp.RamMaxSize = (float)(maxRamCapacity / 1024 / 1024 / 1024);
                    }
                }
            } catch (Exception ex) {
            }
        }

        public void UpdateRunHardware(List<DataItem> list)
        {
            try {
                // While the page is hidden the charts are not redrawn, but CallBack_RecvData has
                // already stored the samples in drawStacked, so the history keeps growing.
                if (this.Visibility != Visibility.Visible) return;

                string GPUName = "GPU";
                foreach (DataItem item in list) {
                    if (item.DataType == DataType.NetWork) {
                        // Both network charts take their title from the first entry of the NetWork
                        // item.
                        chart7.Txt0 = chart8.Txt0 = item[0]["name"].ToString();
                    } else if (item.DataType == DataType.VedioCard) {
                        GPUName = "GPU:" + item[0]["name"].ToString();
                    }
                }

                // When no VedioCard item is present, the three GPU charts fall back to the plain
                // title "GPU".
                chart3.Txt0 = chart4.Txt0 = chart5.Txt0 = GPUName;

                StackedGraphics.DataRecordType type;
                float[] values;
                float value;

                type = StackedGraphics.DataRecordType.TempCPU;
                values = GlobalObject.drawStacked.GetValues(type, 60, 1);
                // The last element of the returned array is used as the current reading; an empty
                // array throws, and the catch then skips every chart after this one.
                value = values[values.Length - 1];
                chart0.SetData(StackedGraphics.DrawStackedHelp.FormatRate(values, type));
                // TemperatureType 0 shows Celsius; any other value converts the reading with
                // CelsiusToFahrenheit. The "0" format rounds, so 47.6 shows as 48.
                if (GlobalObject.systemConfig.TemperatureType == 0) {
                    chart0.Txt2 = value.ToString("0") + "°C";
                } else {
                    value = RalsarioHelp.CelsiusToFahrenheit(value);
                    chart0.Txt2 = value.ToString("0") + "°F";
                }

                type = StackedGraphics.DataRecordType.ClockCPU;
                values = GlobalObject.drawStacked.GetValues(type, 60, 1);
                value = values[values.Length - 1];
                chart1.SetData(StackedGraphics.DrawStackedHelp.FormatRate(values, type));
                chart1.Txt1_1 = value.ToString("0");
                // The bracketed figure is the CPU maximum clock held by DrawStackedHelp, shown
                // beside the current clock.
                chart1.Txt1_2 = "[" + StackedGraphics.DrawStackedHelp.CPUMaxClock.ToString("0") + "]";

                type = StackedGraphics.DataRecordType.UsageCPU;
                values = GlobalObject.drawStacked.GetValues(type, 60, 1);
                value = values[values.Length - 1];
                chart2.SetData(StackedGraphics.DrawStackedHelp.FormatRate(values, type));
                chart2.Txt2 = value.ToString("0") + "%";

                type = StackedGraphics.DataRecordType.TempGraph;
                values = GlobalObject.drawStacked.GetValues(type, 60, 1);
                value = values[values.Length - 1];
                chart3.SetData(StackedGraphics.DrawStackedHelp.FormatRate(values, type));
                if (GlobalObject.systemConfig.TemperatureType == 0) {
                    chart3.Txt2 = value.ToString("0") + "°C";
                } else {
                    value = RalsarioHelp.CelsiusToFahrenheit(value);
                    chart3.Txt2 = value.ToString("0") + "°F";
                }

                type = StackedGraphics.DataRecordType.ClockGraph;
                values = GlobalObject.drawStacked.GetValues(type, 60, 1);
                value = values[values.Length - 1];
                chart4.SetData(StackedGraphics.DrawStackedHelp.FormatRate(values, type));
                chart4.Txt1_1 = value.ToString("0");
                chart4.Txt1_2 = "[" + StackedGraphics.DrawStackedHelp.GPUMaxClock.ToString("0") + "]";

                type = StackedGraphics.DataRecordType.UsageGraph;
                values = GlobalObject.drawStacked.GetValues(type, 60, 1);
                value = values[values.Length - 1];
                chart5.SetData(StackedGraphics.DrawStackedHelp.FormatRate(values, type));
                chart5.Txt2 = value.ToString("0") + "%";

                type = StackedGraphics.DataRecordType.AllRam;
                values = GlobalObject.drawStacked.GetValues(type, 60, 1);
                value = values[values.Length - 1];
                chart6.SetData(StackedGraphics.DrawStackedHelp.FormatRate(values, type));
                // Only the current amount is updated; the bracketed total was set once by
                // UpdateHardware.
                chart6.Txt1_1 = value.ToString("0");

                type = StackedGraphics.DataRecordType.UploadNetwork;
                values = GlobalObject.drawStacked.GetValues(type, 60, 1);
                value = values[values.Length - 1];
                // ToNetworkBytesName fills unitValue with a scaled value and unitName with its unit
                // label, which replaces the "Kbps" placeholder.
                float unitValue = 0;
                string unitName = null;
                StackedGraphics.DrawStackedHelp.ToNetworkBytesName(value, ref unitValue, ref unitName);
                chart7.SetData(StackedGraphics.DrawStackedHelp.FormatRate(values, type));
                chart7.Txt1_1 = unitValue.ToString("0");
                chart7.Txt2 = unitName;

                type = StackedGraphics.DataRecordType.DownloadNetwork;
                values = GlobalObject.drawStacked.GetValues(type, 60, 1);
                value = values[values.Length - 1];
                // The same unitValue and unitName are reused and overwritten for the receive
                // chart.
                StackedGraphics.DrawStackedHelp.ToNetworkBytesName(value, ref unitValue, ref unitName);
                chart8.SetData(StackedGraphics.DrawStackedHelp.FormatRate(values, type));
                chart8.Txt1_1 = unitValue.ToString("0");
                chart8.Txt2 = unitName;
            } catch (Exception ex) {

            }
        }

        /// <summary>
        /// Only received packets are handled; any packet whose data ToHardwareDataInfo turns into
        /// null is ignored.
        /// </summary>
        public void CallBack_RecvData(ICombination command)
        {
            try {
                if (command.cmdType == CommandDirection.Recv) {
                    if (command.Cmd == CommandNo.Hardware_Data) {
                        List<DataItem> list = GlobalObject.ToHardwareDataInfo(command.Data);
                        if (list != null) {
                            GlobalObject.runDatas = list;
                            // Samples are stored in the shared history before drawing, because
                            // UpdateRunHardware reads its values from drawStacked rather than from
                            // list.
                            DeviceService.UpdateDrawRecordData(list, GlobalObject.drawStacked);
                            // Invoke runs the update on the UI thread, which owns the charts, and
                            // blocks this callback until it finishes.
                            Application.Current.Dispatcher.Invoke(() => {
                                UpdateRunHardware(list);
                            });
                        }
                    } else if (command.Cmd == CommandNo.HardwareInfo) {
                        List<DataItem> list = GlobalObject.ToHardwareDataInfo(command.Data);
                        if (list != null) {
                            // The static list is kept globally before the page titles are updated,
                            // so other code can read it later.
                            GlobalObject.staticDatas = list;
                            Application.Current.Dispatcher.Invoke(() => {
                                UpdateHardware(list);
                            });
                        }
                    }
                }
            } catch (Exception ex) {
            }
        }
    }
}
