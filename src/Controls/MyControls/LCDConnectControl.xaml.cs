/*
 * Shows one connected screen as a clickable icon with a name label that the user can rename in
 * place. A double click on the label swaps it for a text box. Enter writes the text back to the
 * label and to the LcdConfig held in Tag, while Escape, losing focus or hiding the control only
 * swap the label back. State switches the label brush and the icon bitmap together, and the icon
 * button forwards its click through the Click event.
 */
using DeviceHelp;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ValvoLio.Controls.MyControls
{
    /// <summary>
    /// LCDConnectControl.xaml 的交互逻辑
    /// </summary>
    public partial class LCDConnectControl : UserControl
    {
        /// <summary>
        /// Icon bitmaps for the off and on states, loaded from resources in the constructor; the
        /// State setter reads them, so they must be loaded before State is first set.
        /// </summary>
        private BitmapImage bmp0;
        private BitmapImage bmp1;


        public LCDConnectControl()
        {
            InitializeComponent();
            // FindResource throws when a key cannot be found, and the cast requires each resource
            // to be a BitmapImage.
            bmp0 = (BitmapImage)this.FindResource("lcdico0");
            bmp1 = (BitmapImage)this.FindResource("lcdico1");
            // Field initializers run before this body, so brush0 already exists when the setter
            // applies the off look.
            State = false;
            // A click anywhere in the window that holds this control closes the editor when it
            // lands outside the label and the text box.
            Loaded += (sender, e) =>
            {
                var window = Window.GetWindow(this);
                if (window != null)
                {
                    window.PreviewMouseLeftButtonDown -= Window_MouseLeftButtonDown;
                    window.PreviewMouseLeftButtonDown += Window_MouseLeftButtonDown;
                }
            };
        }

        #region 功能属性

        /// <summary>
        /// 触发事件
        /// </summary>
        public event RoutedEventHandler Click;
        #endregion

        /// <summary>
        /// Time of the previous label click; it is reset to MinValue once a double click is
        /// detected.
        /// </summary>
        private DateTime _lastClickTime;
        private const int DoubleClickThresholdMs = 300;

        private bool _state;

        public bool State
        {
            get
            {
                return _state;
            }
            set
            {
                // Brush and icon always change together: true gives the white label with bmp1, and
                // false gives the grey label with bmp0, with the bitmap carried in the button's
                // Tag.
                if (value)
                {
                    txtNo.Foreground = brush1;
                    image.Tag = bmp1;
                }
                else
                {
                    txtNo.Foreground = brush0;
                    image.Tag = bmp0;
                }
                _state = value;
            }
        }
        Brush brush1 = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        Brush brush0 = new SolidColorBrush(Color.FromRgb(179, 179, 179));

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var now = DateTime.Now;
            var millsec = (now - _lastClickTime).TotalMilliseconds;
            // Clicks at 0 ms and 250 ms give 250 <= 300, so editing starts; the first click only
            // stores its time.
            if (millsec <= DoubleClickThresholdMs)
            {
                EditText.Text = this.txtNo.Text;
                EditText.SelectionStart = 0;
                EditText.SelectionLength = EditText.Text.Length;
                this.txtNo.Visibility = Visibility.Hidden;
                this.EditText.Visibility = Visibility.Visible;
                EditText.Focus();
                // Resetting makes a third quick click count as a new first click rather than
                // another double click.
                _lastClickTime = DateTime.MinValue;

            }
            else
            {
                _lastClickTime = now;
            }
            // Marking the event handled stops the click from reaching parent handlers.
            e.Handled = true;
        }

        private void EditText_LostFocus(object sender, RoutedEventArgs e)
        {
            this.ExitEditMode();
        }

        private void EditText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Renaming needs an LcdConfig in Tag; without one, Enter only closes the editor
                // and the label keeps its old text.
                var lcdConfig = this.Tag as LcdConfig;
                if (lcdConfig != null)
                {
                    // A blank or whitespace-only name falls back to the config's UUID, so the
                    // label never ends up empty; a non-blank name is stored untrimmed.
                    if (string.IsNullOrEmpty(EditText.Text.Trim()))
                    {
                        EditText.Text = lcdConfig.GetUUID();
                    }
                    this.txtNo.Text = EditText.Text;
                    lcdConfig.SetLcdName(EditText.Text);
                }
                ExitEditMode();
            }
            else if (e.Key == Key.Escape)
            {
                // Escape leaves the label text unchanged; the editor is refilled from the label
                // the next time it opens.
                ExitEditMode();
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closes the editor only when the click lands outside both the label and the text box.
            if (!this.EditText.IsMouseOver && !this.txtNo.IsMouseOver)
            {
                ExitEditMode();
            }
        }

        private void ExitEditMode()
        {
            this.txtNo.Visibility = Visibility.Visible;
            this.EditText.Visibility = Visibility.Hidden;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Click?.Invoke(this, e);
            }
            catch { }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Checks this control's own Visibility property, so the editor closes once the
                // control is hidden or collapsed.
                if (this.Visibility != Visibility.Visible)
                {
                    ExitEditMode();
                }
            }
            catch { }
        }
    }
}
