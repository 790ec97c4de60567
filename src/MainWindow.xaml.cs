/*
 * The main window: one LCDConnectControl per screen, where a click selects that screen, and tabs
 * for the system page, the layout of the selected screen's items, its themes, the light page and
 * the settings. Selecting a screen raises GlobalObject.SelectLcdConfig_Changed, which rewrites the
 * screens' labels, rebuilds the item slots and the theme tiles here and reloads the settings page's
 * firmware version.
 */
using DeviceHelp;
using Microsoft.Win32;
using StackedGraphics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ValvoLio.Controls.MyControls;
using ValvoLio.Controls.Windows;

namespace ValvoLio
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The one theme window, created on first use.
        /// </summary>
        private UploadThem uploadThem;

        public MainWindow()
        {
            InitializeComponent();
            this.DataContext = LanguageNotify.Singleton;
            foreach (LcdConfig config in GlobalObject.lcdConfigs)
            {
                var control = new LCDConnectControl { Tag = config, Margin = new Thickness(0, 0, 10, 0) };
                control.txtNo.Text = config.LcdName;
                control.Click += (sender, e) => SelectLcd(config);
                lcdPanel.Children.Add(control);
            }
            menuSelect.Click = MenuSelect_Click;
            GlobalObject.SelectLcdConfig_Changed += LoadNames;
            GlobalObject.SelectLcdConfig_Changed += LoadSlots;
            GlobalObject.SelectLcdConfig_Changed += LoadThemes;
            SelectLcd(GlobalObject.NowSelectLcdconfig);
        }

        private void SelectLcd(LcdConfig config)
        {
            GlobalObject.NowSelectLcdconfig = config;
            foreach (LCDConnectControl control in lcdPanel.Children)
            {
                control.State = control.Tag == config;
            }
            GlobalObject.SelectLcdConfig_Changed?.Invoke(config);
        }

        private void tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source == tabs && tabs.SelectedItem == tabSystem)
            {
                systemInfo.LoadHardDiskInfo();
            }
        }

        /// <summary>
        /// Each screen's label from its config's name, which a reset sets back to the UUID.
        /// </summary>
        private void LoadNames(LcdConfig config)
        {
            foreach (LCDConnectControl control in lcdPanel.Children)
            {
                control.txtNo.Text = ((LcdConfig)control.Tag).LcdName;
            }
        }

        /// <summary>
        /// One button per item slot of the screen's layout, captioned with its reading; the
        /// pressed one is the slot the menu sets.
        /// </summary>
        private void LoadSlots(LcdConfig config)
        {
            slotPanel.Children.Clear();
            menuSelect.button = null;
            var layout = config?.GetDrawStacked(6) as DrawStacked6;
            if (layout == null) return;
            // The preview has the screen's shape within 320x240 and shows its items at once.
            double scale = System.Math.Min(320.0 / config.GetWidth(), 240.0 / config.GetHeight());
            gridMove.drawItemCanvas.Width = config.GetWidth() * scale;
            gridMove.drawItemCanvas.Height = config.GetHeight() * scale;
            gridMove.ResetUI();
            foreach (var item in layout.items)
            {
                var button = new CustomConectButton { Tag = item, Margin = new Thickness(0, 0, 10, 0), Padding = new Thickness(10, 4, 10, 4) };
                button.SetBinding(ContentProperty, "DataRecordType_" + item.dataRecordType);
                button.Click += (sender, e) => SelectSlot(button);
                slotPanel.Children.Add(button);
            }
            SelectSlot(slotPanel.Children.OfType<CustomConectButton>().FirstOrDefault());
        }

        private void SelectSlot(CustomConectButton button)
        {
            menuSelect.button = button;
            foreach (CustomConectButton slot in slotPanel.Children)
            {
                slot.FontWeight = slot == button ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        private void MenuSelect_Click(MenuSelectControl menu, DataRecordType type)
        {
            var item = menu.button?.Tag as DrawStackedItemInfo;
            if (item == null || GlobalObject.NowSelectLcdconfig == null) return;
            item.dataRecordType = type;
            menu.button.SetBinding(ContentProperty, "DataRecordType_" + type);
            COMMHelp.Singleton.UpdateLcdConfig(new LcdConfig[] { GlobalObject.NowSelectLcdconfig }, 0);
        }

        /// <summary>
        /// Opens a picture, GIF or video in the theme window. The window is shown and laid out
        /// first, as its OpenFile places the screens' frames on its canvas.
        /// </summary>
        private async void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = LanguageNotify.Singleton.Main_Media + "|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.mp4;*.avi;*.mov;*.mkv;*.wmv|*.*|*.*" };
            if (dialog.ShowDialog(this) != true) return;
            if (uploadThem == null)
            {
                uploadThem = new UploadThem { Owner = this };
                uploadThem.SaveFileClick += ret => LoadThemes(GlobalObject.NowSelectLcdconfig);
                uploadThem.Closed += (s, args) => uploadThem = null;
            }
            uploadThem.Show();
            uploadThem.Activate();
            uploadThem.UpdateLayout();
            if (!await uploadThem.OpenFile(dialog.FileName)) uploadThem?.Hide();
        }

        /// <summary>
        /// The screen's saved themes as tiles showing their first frame; the screen's own theme is
        /// selected.
        /// </summary>
        private void LoadThemes(LcdConfig config)
        {
            themePanel.Children.Clear();
            if (config == null) return;
            string folder = GlobalObject.GetThemeFolder(config.GetWidth(), config.GetHeight());
            if (!Directory.Exists(folder)) return;
            foreach (string file in Directory.GetFiles(folder, "*.theme").OrderBy(f => f))
            {
                var preview = new BitmapImage();
                preview.BeginInit();
                // Loaded at once and not cached, so the file can be deleted and a new one of the
                // same name read afresh.
                preview.CacheOption = BitmapCacheOption.OnLoad;
                preview.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                preview.UriSource = new System.Uri(file);
                preview.EndInit();
                var tile = new BorderImage
                {
                    Tag = file,
                    Width = 160,
                    Height = 160.0 * config.GetHeight() / config.GetWidth(),
                    Margin = new Thickness(0, 0, 10, 10),
                    ButtonShow = true,
                    GroupColor = Brushes.DodgerBlue,
                    imageSource = preview,
                    SelectState = file == config.ThemeFile
                };
                tile.MouseLeftButtonUp += Theme_Click;
                tile.deltelClick = Theme_Delete;
                themePanel.Children.Add(tile);
            }
        }

        private void Theme_Click(object sender, MouseButtonEventArgs e)
        {
            var config = GlobalObject.NowSelectLcdconfig;
            foreach (BorderImage tile in themePanel.Children)
            {
                tile.SelectState = tile == sender;
            }
            config.ThemeFile = (string)((BorderImage)sender).Tag;
            COMMHelp.Singleton.UpdateLcdConfig(new LcdConfig[] { config }, 0);
        }

        /// <summary>
        /// Deletes the theme's file; a screen showing it is left with no theme.
        /// </summary>
        private void Theme_Delete(object sender, RoutedEventArgs e)
        {
            var config = GlobalObject.NowSelectLcdconfig;
            string file = (string)((BorderImage)sender).Tag;
            File.Delete(file);
            if (config.ThemeFile == file)
            {
                config.ThemeFile = null;
                COMMHelp.Singleton.UpdateLcdConfig(new LcdConfig[] { config }, 0);
            }
            LoadThemes(config);
        }
    }
}
