/*
 * Floating toolbar that drives a DoodleControl. Its buttons set the colour, thickness, eraser,
 * text notes, undo, clearing and whether drawing is on, and one button saves a screenshot of the
 * drawing window. It holds at most one colour popup and one thickness popup at a time, in
 * _colorset and _fontsizeset. Each path that opens one of them closes the other, and dragging,
 * hiding or closing the toolbar shuts both. A chosen colour or thickness flows back through
 * CurrentBrushColor and SetBrushThickness into DoodleView, which is null until the owner assigns
 * it, so most calls check it first.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace JCDoodlePlugin
{
    /// <summary>
    /// DoodleTool.xaml 的交互逻辑
    /// </summary>
    internal partial class DoodleTool : Window
    {
        /// <summary>
        /// The setter repaints the round button with the new colour and passes the colour to
        /// DoodleView when one is set. The getter only returns the stored value.
        /// </summary>
        internal Color CurrentBrushColor
        {
            get
            { 
                return _currentBrushColor;
            }
            set
            {
                _currentBrushColor = value;
                EllipseButton.Background = new SolidColorBrush(_currentBrushColor);

                if(DoodleView != null)
                {
                    DoodleView.CurrentBrushColor = _currentBrushColor;
                }
            }
        }

        /// <summary>
        /// Called when the thickness popup reports a value. It applies the value and then closes
        /// that popup, so one pointer exit from the popup both sets the thickness and dismisses it.
        /// </summary>
        internal void SetBrushThickness(double thickness)
        {
            if(DoodleView != null)
            {
                DoodleView.CurrentBrushThickness = thickness;
            }
            if (_fontsizeset != null)
            {
                _fontsizeset.Close();
                _fontsizeset = null;
            }
        }

        internal DoodleControl DoodleView
        {
            get; set;
        }

        /// <summary>
        /// Lets the toolbar be dragged from any point that does not handle the press itself.
        /// DragMove returns when the button is released, so comparing against the saved position
        /// tells a drag from a plain click. The popups are closed only after a real move, since
        /// they were placed against the old position.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            double oldTop = this.Top;
            double oldLeft = this.Left;
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
            
            if (oldTop != this.Top || oldLeft != this.Left)
            {
                if (_colorset != null)
                {
                    _colorset.Close();
                    _colorset = null;
                }
                if (_fontsizeset != null)
                {
                    _fontsizeset.Close();
                    _fontsizeset = null;
                }
            }
        }

        internal DoodleTool()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Keeps the window as wide as its button row, so showing or hiding buttons resizes the
        /// toolbar.
        /// </summary>
        private void spBtns_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Width = spBtns.ActualWidth;
        }

        /// <summary>
        /// Starting colour. It reaches DoodleView only when CurrentBrushColor is assigned, because
        /// the field initializer does not run the setter.
        /// </summary>
        private Color _currentBrushColor = Colors.Red;
        /// <summary>
        /// Open popups, or null when closed. Every close path sets the field back to null, so the
        /// next click builds a fresh window.
        /// </summary>
        private ColorSet _colorset = null;
        private FontSizeSet _fontsizeset = null;

        /// <summary>
        /// Toggles the thickness popup. The colour popup is closed first, and a click while the
        /// thickness popup is open closes it instead.
        /// </summary>
        private void BtnPenChange_Click(object sender, RoutedEventArgs e)
        {
            if(_colorset != null)
            {
                _colorset.Close();
                _colorset = null;
            }
            if (_fontsizeset == null)
            {
                // Places the popup 56 units above the toolbar, or 40 below it when the toolbar
                // sits within 100 of the top; for example, Top 30 gives posY 70 instead of -26.
                double posY = this.Top - 56;
                if (this.Top < 100)
                {
                    posY = this.Top + 40;
                }
                // The slider starts at 0 when no DoodleView is attached.
                double currentThickness = 0;
                if (DoodleView != null)
                {
                    currentThickness = DoodleView.CurrentBrushThickness;
                }
                _fontsizeset = new FontSizeSet(currentThickness);
                // Unchecks the toggle however the popup closes, including from SetBrushThickness,
                // a drag or hiding the toolbar.
                _fontsizeset.ClosedAction += () => thicknessButton.IsChecked = false;
                _fontsizeset.Owner = this;
                _fontsizeset.Top = posY;
                _fontsizeset.Left = this.Left;
                _fontsizeset.MouseLeaveAction += (double thickness) =>
                {
                    SetBrushThickness(thickness);
                };
                _fontsizeset.Show();
            }
            else
            {
                _fontsizeset.Close();
                _fontsizeset = null;
            }
        }

        /// <summary>
        /// Choosing a colour also leaves eraser mode, unchecks the eraser button and turns drawing
        /// on. It then toggles the colour popup the same way the thickness popup is toggled.
        /// </summary>
        private void BtnColorChange_Click(object sender, RoutedEventArgs e)
        {
            if (DoodleView != null)
            {
                DoodleView.Eraser = false;
                eraserButton.IsChecked = false;
                DoodleView.DoodleEnabled(true);
            }

            if (_fontsizeset != null)
            {
                _fontsizeset.Close();
                _fontsizeset = null;
            }
            if (_colorset == null)
            {
                // Same placement rule, but 88 above the toolbar; for example, Top 50 gives posY
                // 90, below the toolbar.
                double posY = this.Top - 88;
                if (this.Top < 100)
                {
                    posY = this.Top + 40;
                }
                _colorset = new ColorSet();
                _colorset.Owner = this;
                _colorset.Top = posY;
                _colorset.Left = this.Left;
                // A null or empty colour string changes nothing but still closes the popup. Any
                // other string is parsed by ColorConverter, so "#FF0000" becomes red.
                _colorset.SelectColorAction += (string color) =>
                {
                    if (!string.IsNullOrEmpty(color))
                    {
                        this.CurrentBrushColor = (Color)ColorConverter.ConvertFromString(color);
                    }
                    if(_colorset != null)
                    {
                        _colorset.Close();
                        _colorset = null;
                    }
                };
                _colorset.Show();
            }
            else
            {
                _colorset.Close();
                _colorset = null;
            }
        }

        /// <summary>
        /// The eraser stays on until a colour is chosen, which turns it off and unchecks its
        /// button.
        /// </summary>
        private void EraserButton_Click(object sender, RoutedEventArgs e)
        {
            if (DoodleView != null)
            {
                DoodleView.Eraser = true;
                DoodleView.DoodleEnabled(true);
            }
        }

        /// <summary>
        /// Opens the popup beside the clear button, where the user chooses to clear only their own
        /// strokes or all of them.
        /// </summary>
        private void CleanScreen_click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = true;
        }

        /// <summary>
        /// Internal, so code outside this window can call it as well. It closes both popups, turns
        /// text notes off and collapses the toolbar, and the IsVisibleChanged handler that
        /// DoodleWindow attaches then hides the drawing window with it.
        /// </summary>
        internal void btnToolClose_Click(object sender, RoutedEventArgs e)
        {
            if (_colorset != null)
            {
                _colorset.Close();
                _colorset = null;
            }
            if (_fontsizeset != null)
            {
                _fontsizeset.Close();
                _fontsizeset = null;
            }
            DoodleControl.CurrentControl.TextNotation(false);
            textButton.IsChecked = false;
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Catches every way the toolbar stops being visible, including its owner hiding it, so no
        /// popup is left floating.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility != Visibility.Visible)
            {
                if(_colorset != null)
                {
                    _colorset.Close();
                    _colorset = null;
                }
                if(_fontsizeset != null)
                {
                    _fontsizeset.Close();
                    _fontsizeset = null;
                }
            }
        }

        /// <summary>
        /// Acts on DoodleControl.CurrentControl rather than DoodleView, passing null for both the
        /// command sender and its arguments.
        /// </summary>
        private void Undo_Click(object sender, RoutedEventArgs e)
        {
            DoodleControl.CurrentControl.Undo_Executed(null, null);
        }

        /// <summary>
        /// Checking the button turns drawing on before enabling text notes. Unchecking it only
        /// turns notes off and leaves drawing as it was.
        /// </summary>
        private void TextButton_Click(object sender, RoutedEventArgs e)
        {
            if (textButton.IsChecked == true)
            {
                DoodleControl.CurrentControl.DoodleEnabled(true);
            }
            DoodleControl.CurrentControl
                .TextNotation(textButton.IsChecked == true);
        }

        /// <summary>
        /// Turns drawing off so the mouse goes through the overlay to the desktop; choosing a
        /// colour, the eraser or text notes turns it back on.
        /// </summary>
        private void MouseButton_Click(object sender, RoutedEventArgs e)
        {
            if (DoodleView != null)
            {
                DoodleView.DoodleEnabled(false);
            }
        }

        /// <summary>
        /// Saves a screenshot of the screen area under the drawing window, so the file holds the
        /// desktop with the strokes on top, not the strokes alone.
        /// </summary>
        internal void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog())
            {
                dialog.Title = "保存涂鸦";
                dialog.Filter = "Png Image|*.png|Jpeg Image|*.jpg|Bitmap Image|*.bmp";
                dialog.FileName = string.Format("涂鸦{0}", DateTime.Now.ToLocalTime().ToString("yyyyMMddHHmmss"));

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Waits 100 ms after the dialog returns before the copy, since CopyFromScreen
                    // takes whatever pixels are showing at that moment.
                    Thread.Sleep(100);

                    // TransformToDevice maps WPF units to pixels. At 150% scaling M11 and M22 are
                    // 1.5, so a Left of 100 becomes pixel 150 and a width of 1280 becomes 1920.
                    var matrix = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                    Window _currentWindow = Window.GetWindow(DoodleControl.CurrentControl);

                    //无论屏幕分辨率如何，窗口的大小也是跟屏幕分辨率相关的，做一下转换。
                    //截图时应该使用窗口的尺寸
                    int gLeft = (int)(_currentWindow.Left * matrix.M11);//窗口左上角X坐标
                    int gTop = (int)(_currentWindow.Top * matrix.M22);//窗口左上角Y坐标
                    int gWidth = (int)(_currentWindow.ActualWidth * matrix.M11);//窗口实际宽度
                    int gHeight = (int)(_currentWindow.ActualHeight * matrix.M22);//窗口实际高度

                    //创建保存截图的Image对象。
                    using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(gWidth, gHeight))
                    {
                        //从一个继承自Image类的对象中创建Graphics对象。
                        using (System.Drawing.Graphics gh = System.Drawing.Graphics.FromImage(image))
                        {
                            //从屏幕上复制（截图）一个与指定坐标相同大小的图像到Graphics的成员image当中去。
                            gh.CopyFromScreen(gLeft, gTop, 0, 0, image.Size);
                            // Saves in the format of the chosen filter; FilterIndex starts at 1.
                            System.Drawing.Imaging.ImageFormat[] formats = { System.Drawing.Imaging.ImageFormat.Png, System.Drawing.Imaging.ImageFormat.Jpeg, System.Drawing.Imaging.ImageFormat.Bmp };
                            // The filter order is Png, Jpeg, Bmp, so picking the second entry
                            // gives FilterIndex 2, which selects formats[1], Jpeg.
                            image.Save(dialog.FileName, formats[dialog.FilterIndex - 1]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ClearMy_Click and ClearAll_Click are the two choices in the popup opened by
        /// CleanScreen_click. Both close the popup afterwards, even when no DoodleView is set.
        /// </summary>
        private void ClearMy_Click(object sender, RoutedEventArgs e)
        {
            if (DoodleView != null)
            {
                DoodleView.CleanScreen();
            }
            popup.IsOpen = false;
        }

        private void ClearAll_Click(object sender, RoutedEventArgs e)
        {
            if (DoodleView != null)
            {
                DoodleView.ClearAll();
            }
            popup.IsOpen = false;
        }
    }
}
