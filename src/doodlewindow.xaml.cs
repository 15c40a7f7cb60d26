/*
 * Window that hosts doodleControl at the size of the primary screen and pairs it with a DoodleTool
 * toolbar. The toolbar is built on the first visibility change, and visibility is mirrored both
 * ways between the two windows, so hiding either one hides both. Closing is turned into hiding
 * until Destroy sets _destroying.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;

namespace JCDoodlePlugin
{
    /// <summary>
    /// DoodleWindow.xaml 的交互逻辑
    /// </summary>
    internal partial class DoodleWindow : Window
    {
        DoodleTool _doodleTool = null;

        private bool _destroying = false;

        /// <summary>
        /// The first Show runs this, so that is when the toolbar is built and positioned.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_doodleTool == null)
            {
                CreateDoodleTool();
            }
            _doodleTool.Visibility = this.Visibility;
        }

        private void CreateDoodleTool()
        {
            _doodleTool = new DoodleTool();
            _doodleTool.Width = 200;
            _doodleTool.Owner = this;
            //获取第一个屏幕的坐标。
            System.Drawing.Rectangle r = System.Windows.Forms.Screen.AllScreens[0].Bounds;

            //按系统缩放比例把屏幕像素坐标换算为窗口坐标。
            int primaryScreenWidth = WindowsApi.PrimaryScreenWidth();
            // Converts the first screen's pixels to WPF units by the ratio of the SystemParameters
            // width to the pixel width, then centres the 200-wide toolbar. At 1920 pixels and 150%
            // scaling the ratio is 1280/1920, so a screen at 0 gives Left = (1280 - 200) / 2 =
            // 540.
            double systemPrimaryScreenWidth = SystemParameters.PrimaryScreenWidth;
            _doodleTool.Top = r.Top * systemPrimaryScreenWidth / primaryScreenWidth;
            _doodleTool.Left = r.Left * systemPrimaryScreenWidth / primaryScreenWidth + (r.Width * systemPrimaryScreenWidth / primaryScreenWidth - _doodleTool.Width) / 2;

            _doodleTool.IsVisibleChanged += (object s, DependencyPropertyChangedEventArgs e) =>
            {
                this.Visibility = _doodleTool.Visibility;
            };
            _doodleTool.DoodleView = doodleControl;
        }

        internal DoodleWindow()
        {
            InitializeComponent();
            UpdateSizeForDesktopShare();

            // Closing is cancelled and the window hidden, so Show can reuse it; only Destroy really
            // closes it.
            Closing += (object s, CancelEventArgs e) =>
            {
                if (!_destroying)
                {
                    e.Cancel = true;
                    this.Hide();
                }
            };
        }

        /// <summary>
        /// Sizes the window to the primary screen and lines its right and bottom edges up with the
        /// work area. On a 1080-high screen whose work area ends at 1040, Top becomes -40.
        /// </summary>
        void UpdateSizeForDesktopShare()
        {
            this.Width = SystemParameters.PrimaryScreenWidth;
            this.Height = SystemParameters.PrimaryScreenHeight;

            System.Windows.Rect workArea = SystemParameters.WorkArea;
            Left = workArea.Right - this.Width;
            Top = workArea.Bottom - this.Height;
        }

        internal void Destroy()
        {
            // Hidden first, so that the close below changes no visibility and builds no new
            // toolbar.
            this.Hide();
            if (_doodleTool != null)
            {
                _doodleTool.Close();
                _doodleTool = null;

                doodleControl.ClearAll();
            }
            // Must be set before Close, or the Closing handler would cancel the close again.
            _destroying = true;
            this.Close();
        }
    }
}
