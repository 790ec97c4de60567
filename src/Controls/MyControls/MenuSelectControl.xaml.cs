/*
 * Builds a vertical menu with one entry for every DataRecordType value and reports which reading
 * the user picks. The constructor clears the panel and creates each entry. An entry's icon comes
 * from GlobalObject.DataRecordTypeToImage, and its caption is bound to a property named after the
 * reading type. Every entry's button shares one click handler, which finds the matching entry and
 * invokes Click with this menu and that entry's reading type.
 */
using StackedGraphics;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ValvoLio.Controls.MyControls
{
    /// <summary>
    /// MenuSelectControl.xaml 的交互逻辑
    /// </summary>
    public partial class MenuSelectControl : UserControl
    {
        public CustomConectButton button { get; set; }

        /// <summary>
        /// Receives this menu and the chosen reading type; nothing is raised when no handler is
        /// set.
        /// </summary>
        public Action<MenuSelectControl, DataRecordType> Click;

        /// <summary>
        /// Entries in creation order; the shared click handler searches them to map a button back
        /// to its reading type.
        /// </summary>
        private List<MenuItemControl> menuItems = new List<MenuItemControl>();

        private void butt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var item in menuItems)
                {
                    // Matches by button reference and stops at the first match.
                    if (sender == item.button)
                    {
                        Click?.Invoke(this, item.dataRecordType);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        private MenuItemControl CreatMenuItemControl(DataRecordType dataRecordType)
        {
            MenuItemControl control = new MenuItemControl();
            control.Image = GlobalObject.DataRecordTypeToImage(dataRecordType);
            string bindingPath = "";
            // Each listed type maps to a property name used as a binding path; any other value
            // gets an empty name, so its button gets no binding and no caption.
            switch (dataRecordType)
            {
                case DataRecordType.None: bindingPath = "DataRecordType_None";
                    break;
                case DataRecordType.TemperatureCPU: bindingPath = "DataRecordType_TemperatureCPU";
                    break;
                case DataRecordType.TemperatureGPU: bindingPath = "DataRecordType_TemperatureGPU";
                    break;
                case DataRecordType.UsageRateCPU: bindingPath = "DataRecordType_UsageRateCPU";
                    break;
                case DataRecordType.UsageRateGPU: bindingPath = "DataRecordType_UsageRateGPU";
                    break;
                case DataRecordType.PowerCPU: bindingPath = "DataRecordType_PowerCPU";
                    break;
                case DataRecordType.FanSpeed: bindingPath = "DataRecordType_FanSpeed";
                    break;
                case DataRecordType.ColockCPU: bindingPath = "DataRecordType_ColockCPU";
                    break;
                case DataRecordType.ColockGPU: bindingPath = "DataRecordType_ColockGPU";
                    break;
                case DataRecordType.UsageRateRAM: bindingPath = "DataRecordType_UsageRateRAM";
                    break;
                case DataRecordType.NetworkUp: bindingPath = "DataRecordType_NetworkUp";
                    break;
                case DataRecordType.NetworkDown: bindingPath = "DataRecordType_NetworkDown";
                    break;
                default: bindingPath = "";
                    break;
            }
            if (!string.IsNullOrEmpty(bindingPath))
            {
                // The binding has no Source, so its path resolves against the DataContext the
                // button inherits; OneWay carries values only from that context to the button.
                var binding = new System.Windows.Data.Binding
                {
                    Path = new PropertyPath(bindingPath),
                    Mode = System.Windows.Data.BindingMode.OneWay
                };
                System.Windows.Data.BindingOperations.SetBinding(
                    control.button,
                    ContentControl.ContentProperty,
                    binding
                );
            }

            control.dataRecordType = dataRecordType;
            // All entries share butt_Click, which finds them only because each entry is added to
            // menuItems below.
            control.button.Click += butt_Click;
            // A 1-pixel top margin separates the stacked entries.
            control.Margin = new Thickness(0, 1, 0, 0);
            menuItems.Add(control);
            return control;
        }

        public MenuSelectControl()
        {
            InitializeComponent();
            panel.Children.Clear();
            // Enum.GetValues returns values sorted by their underlying number, so the menu follows
            // that order, None included.
            foreach (DataRecordType value in Enum.GetValues(typeof(DataRecordType)))
            {
                var control = CreatMenuItemControl(value);
                panel.Children.Add(control);
            }
        }
    }
}
