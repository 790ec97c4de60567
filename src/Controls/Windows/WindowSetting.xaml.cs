/*
 * Settings page that shows and edits global options: autostart, minimized start, temperature unit
 * and language. Each change is written straight to GlobalObject when its control changes. The
 * firmware version of the selected LCD is read from the device on construction and again whenever
 * GlobalObject.SelectLcdConfig_Changed fires. Resetting restores the selected LCD's config, raises
 * that event so listeners reload, and sends the config to the device.
 */
using DeviceHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ValvoLio.Controls.Windows
{
    /// <summary>
    /// WindowSetting.xaml 的交互逻辑
    /// </summary>
    public partial class WindowSetting : UserControl
    {
        /// <summary>
        /// Controls are set from saved values here. A Language other than the three known names
        /// leaves every language radio unchecked.
        /// </summary>
        public WindowSetting()
        {
            InitializeComponent();
            this.btnAutoStart.IsChecked = GlobalObject.IsRunStart;
            this.btnMinStart.IsChecked = GlobalObject.MinStart;
            // Any nonzero TemperatureType shows as checked; btnTemperature_Click only ever writes
            // back 0 or 1.
            this.btnTemperature.IsChecked = GlobalObject.systemConfig.TemperatureType != 0;
            var version = Application.ResourceAssembly.GetName().Version;
            this.txtVersion_Software.Text = version.ToString();
            // This text is shown only until LoadLcdConfig below replaces it or hides the firmware
            // row.
            this.txtVersion_Firmware.Text = "V1.0.0";
            if (GlobalObject.Language == "Chinese")
            {
                this.radio_Che.IsChecked = true;
            }
            else if (GlobalObject.Language == "English")
            {
                this.radio_Eng.IsChecked = true;
            }
            else if (GlobalObject.Language == "Korean")
            {
                this.radio_Kor.IsChecked = true;
            }
            // Subscribing keeps the firmware row in step with whichever LCD gets selected later.
            GlobalObject.SelectLcdConfig_Changed += LoadLcdConfig;
            LoadLcdConfig(GlobalObject.NowSelectLcdconfig);
        }
        /// <summary>
        /// Asks the device for its version. A null reply or any exception hides both firmware text
        /// blocks.
        /// </summary>
        public void LoadLcdConfig(LcdConfig lcd)
        {
            try
            {
                var ret = COMMHelp.Singleton.GetVersion(lcd, 10000);
                if (ret == null)
                {
                    this.txtFirmware.Visibility = Visibility.Collapsed;
                    this.txtVersion_Firmware.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.txtFirmware.Visibility = Visibility.Visible;
                    this.txtVersion_Firmware.Visibility = Visibility.Visible;
                    // The high 16 bits of the first four reply bytes become the part before the
                    // dot and the low 16 bits the part after it, each with at least two digits;
                    // 0x00010002 is shown as "01.02".
                    uint val = BitConverter.ToUInt32(ret, 0);
                    string txt = string.Format("{0:D2}.{1:D2}", val >> 16, val & 0xFFFF);
                    this.txtVersion_Firmware.Text = txt;
                }
            }
            catch(Exception)
            {
                this.txtFirmware.Visibility = Visibility.Collapsed;
                this.txtVersion_Firmware.Visibility = Visibility.Collapsed;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Only writes a console line when the page is shown; the version itself is loaded
                // through LoadLcdConfig.
                if(this.Visibility == Visibility.Visible)
                {
                    Console.WriteLine("显示出来了,需要加载硬件版本");
                }
            }
            catch(Exception)
            { }
        }

        private void btnAutoStart_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads IsChecked rather than assuming true, so the stored value is right
                // whichever way the toggle changed.
                GlobalObject.IsRunStart = (this.btnAutoStart.IsChecked == true);
            }
            catch { }
        }

        private void btnMinStart_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                GlobalObject.MinStart = (this.btnMinStart.IsChecked == true);
            }
            catch { }
        }
        //温度单位设置
        private void btnTemperature_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checked means 1 and unchecked 0. The device is told only when the value actually
                // changes, and the value is kept only once it was sent; otherwise the box goes back.
                int val = (this.btnTemperature.IsChecked == true) ? 1 : 0;
                if (GlobalObject.systemConfig.TemperatureType!= val)
                {
                    if (COMMHelp.Singleton.SetTemperatureType(val, 0))
                        GlobalObject.systemConfig.TemperatureType = val;
                    else
                        this.btnTemperature.IsChecked = GlobalObject.systemConfig.TemperatureType != 0;
                }
            }
            catch(Exception)
            { }
        }

        private void radio_CheckChanged(object sender, RoutedEventArgs e)
        {
            //中文
            try
            {
                // The first checked radio wins. Each choice stores the language name and asks
                // LanguageNotify to update all texts.
                if (this.radio_Che.IsChecked == true)
                {
                    GlobalObject.Language = "Chinese";
                    LanguageNotify.Singleton.UpdateAll();
                }
                else if (this.radio_Eng.IsChecked == true)
                {
                    GlobalObject.Language = "English";
                    LanguageNotify.Singleton.UpdateAll();
                }
                else if (this.radio_Kor.IsChecked == true)
                {
                    GlobalObject.Language = "Korean";
                    LanguageNotify.Singleton.UpdateAll();
                }
            }
            catch(Exception)
            { }
        }

        private void btnResetLcdConfig_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //恢复到当前默认的LCD属性
                List<LcdConfig> configs = new List<LcdConfig>();
                // Every entry is visited, but only the one that is the selected config, compared
                // by reference, gets reset; null entries are skipped.
                for (int i = 0; i < GlobalObject.lcdConfigs.Length; i++)
                {
                    if (GlobalObject.lcdConfigs[i] != null)
                    {
                        if (GlobalObject.lcdConfigs[i] == GlobalObject.NowSelectLcdconfig)
                        {
                            GlobalObject.lcdConfigs[i].Reset();
                            configs.Add(GlobalObject.lcdConfigs[i]);
                        }
                    }
                }
                // Listeners, including this page's LoadLcdConfig, reload from the reset config
                // before it is sent to the device.
                if(GlobalObject.NowSelectLcdconfig!=null)
                    GlobalObject.SelectLcdConfig_Changed?.Invoke(GlobalObject.NowSelectLcdconfig);
                // Nothing is sent when the selected config was not found in the array.
                if (configs.Count > 0)
                {
                    COMMHelp.Singleton.UpdateLcdConfig(configs.ToArray(), 0);
                }
            }
            catch(Exception)
            { }
        }
    }
}
