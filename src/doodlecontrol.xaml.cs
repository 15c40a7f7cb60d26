/*
 * Draws on a canvas and keeps every stroke and text note as an action in the shared presenter's
 * cache. Actions use logic coordinates, where each axis runs from -1 to 1 across the canvas and
 * widths are fractions of the canvas width. Mouse down starts a polyline, mouse moves extend it,
 * and mouse up or leave turns it into one or more cached actions. In text mode a click places a
 * text box whose text becomes a draggable note, and moving a note replaces its cached action.
 * Actions from other members arrive through onDoodleReceived, and undo, resize and clearing
 * rebuild the canvas by clearing it and replaying the cache.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using JCDoodlePlugin.Service;

namespace JCDoodlePlugin
{
    /// <summary>
    /// Interaction logic for DoodleControl.xaml
    /// </summary>
    internal partial class DoodleControl : UserControl
    {
        /// <summary>
        /// Stroke width in canvas pixels; it is set on load from a logic width and converted back
        /// to a logic width when a stroke is sent.
        /// </summary>
        internal double CurrentBrushThickness { get; set; }
        /// <summary>
        /// Notes use ten times the brush width as their font size, so a 1.6 px brush gives 16 px
        /// text; note drags are also offset by this amount.
        /// </summary>
        internal double CurrentFontSize => CurrentBrushThickness * 10;
        internal Color CurrentBrushColor { get; set; } = Colors.Red;
        /// <summary>
        /// Each new control replaces this, so it refers to the instance constructed last.
        /// </summary>
        internal static DoodleControl CurrentControl { get; set; }
        /// <summary>
        /// A logic width, a fraction of the canvas width: on an 800 px canvas it gives a 1.6 px
        /// brush.
        /// </summary>
        private float InitBrushThickness { get; } = 0.002f;
        /// <summary>
        /// The most points one sent action may hold; longer strokes are split in SendLine.
        /// </summary>
        private const int PointLimit = 500;
        /// <summary>
        /// When on, strokes are drawn and sent in white under the eraser action type; nothing
        /// already drawn is removed.
        /// </summary>
        internal bool Eraser { get; set; } = false;

        public DoodleControl()
        {
            InitializeComponent();

            CurrentControl = this;

            // Assigning here lets LoadDrawActionCaches, which reads the field directly, find a
            // presenter when the control loads.
            this.DoodlePresenter = JCManager.Shared.DoodlePresenter;
        }

        private DoodlePresenter _doodlePresenter;

        internal DoodlePresenter DoodlePresenter
        {
            // Filled from the shared manager on first read if nothing was assigned.
            get => _doodlePresenter ??= JCManager.Shared.DoodlePresenter;
            set
            {
                if (_doodlePresenter == value) return;
                _doodlePresenter = value;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.DoodleCanvas.Width = this.ActualWidth;
            this.DoodleCanvas.Height = this.ActualHeight;
            // The start thickness needs the canvas width, so it is computed once the canvas is sized.
            CurrentBrushThickness = FromLogicWidth(InitBrushThickness);

            // Replays whatever the shared cache already holds, now that the canvas size needed for
            // logic-to-canvas conversion is known.
            this.LoadDrawActionCaches();
        }

        /// <summary>
        /// The stroke being drawn; it is null between strokes, which makes SendLine do nothing.
        /// </summary>
        private Polyline _line;

        private void DoodleCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // In text mode a click places a text box, or ends the typing in the open one.
            if (this._isTextNotation)
            {
                if (this._textBox != null)
                {
                    this.EndTextInput();
                }
                else
                {
                    this.AddTextBox(e.GetPosition(this.DoodleCanvas));
                }
                e.Handled = true;
                return;
            }

            // A new stroke starts at the press point and is put on the canvas at once, so it shows
            // while the mouse moves.
            var startPoint = e.GetPosition(this.DoodleCanvas);
            var collection = new PointCollection() { startPoint };

            this._line = PointsToLine(collection, this.Eraser ? Colors.White:CurrentBrushColor, CurrentBrushThickness);
            this.DoodleCanvas.Children.Add(this._line);

            e.Handled = true;
        }


        private void DoodleCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Only a held left button extends a stroke; once a mouse leave has sent the line it is
            // null, and further moves add nothing.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var point = e.GetPosition(this.DoodleCanvas);
                if (this._line != null)
                {
                    this._line.Points.Add(point);

                    // At 480 points the stroke so far is sent and a new line starts at the current
                    // point, so the drawn stroke stays joined while each sent piece stays under
                    // PointLimit.
                    if (this._line.Points.Count == 480)
                    {
                        this.SendLine();
                        var collection = new PointCollection() { point };
                        this._line = PointsToLine(collection, this.Eraser ? Colors.White : CurrentBrushColor, CurrentBrushThickness);
                        this.DoodleCanvas.Children.Add(this._line);
                    }
                }
                e.Handled = true;
            }

            // During a note drag only the target is tracked, and the note moves on mouse up; the
            // offset puts its top-left corner one font size up and left of the pointer.
            if (this._isInDrag)
            {
                _targetLocation = e.GetPosition(DoodleCanvas);
                _targetLocation.Offset(-this.CurrentFontSize, -this.CurrentFontSize);
            }
        }

        #region Text

        private Point _targetLocation;
        private FrameworkElement _clickedTextBlock;

        private void TextBlock_LeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing a note starts its drag, not a stroke.
            this._clickedTextBlock = (FrameworkElement)sender;
            // The target starts at the note's current position, so a press without moving leaves
            // it in place.
            this._targetLocation = new Point(Canvas.GetLeft(this._clickedTextBlock), Canvas.GetTop(this._clickedTextBlock));
            this._isInDrag = true;
            e.Handled = true;
        }

        private bool _isInDrag = false;
        private bool _isTextNotation = false;
        private TextBox _textBox;

        #endregion

        private void DoodleCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Exactly one branch runs, because the first leaves _isInDrag unchanged: a plain
            // release ends the stroke, and a drag release commits the note's move.
            if (!_isInDrag)
            {
                this.SendLine();
                e.Handled = true;
            }
            if (_isInDrag)
            {
                var actionCaches = this.DoodlePresenter.DoodleActionCaches;
                // The moved note gets an action at its new logic point in the old one's place.
                var oldAction = (JCDoodleAction)this._clickedTextBlock.Tag;
                // The new position is stored in logic coordinates, so it still holds after a
                // canvas resize or a replay.
                Point logicPoint = this.ToLogicPoint(this._targetLocation);
                var newAction = new JCDoodleAction.Builder(oldAction.ActionType)
                    .UserId(oldAction.UserId)
                    .PageId(oldAction.PageId)
                    .PaintColor(oldAction.PaintColor)
                    .PaintStrokeWidth(oldAction.PaintStrokeWidth)
                    .UserDefine(oldAction.UserDefine)
                    .AddActionPoint(0, (float)logicPoint.X, (float)logicPoint.Y)
                    .Build();
                // The action is replaced in place to keep its position in the cache, which undo
                // depends on; if the old action is no longer cached, only the note's Tag changes.
                int index = actionCaches.IndexOf(oldAction);
                if (index >= 0)
                {
                    actionCaches[index] = newAction;
                }
                this._clickedTextBlock.Tag = newAction;
                Canvas.SetLeft(this._clickedTextBlock, this._targetLocation.X);
                Canvas.SetTop(this._clickedTextBlock, this._targetLocation.Y);
                this._clickedTextBlock = null;
                this._isInDrag = false;
                e.Handled = true;
            }
        }

        private void DoodleCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // A stroke dragged off the canvas is sent when the pointer leaves, so it is not left
            // pending.
            this.SendLine();
        }

        /** 响应其他成员端的 doodleAction。 */
        internal void onDoodleReceived(JCDoodleAction doodleAction)
        {
            // Action types not listed here are ignored.
            switch(doodleAction.ActionType)
            {
                case JCDoodleAction.DoodleAction.PaintDrag:
                case JCDoodleAction.DoodleAction.PaintDrag_Eraser:
                    this.handleDrawAction(doodleAction);
                    break;
                case JCDoodleAction.DoodleAction.PaintClear:
                    this.OnReceiveClear(doodleAction);
                    break;
                case JCDoodleAction.DoodleAction.PaintUndo:
                    this.OnReceiveUndo(doodleAction);
                    break;
                case JCDoodleAction.DoodleAction.PaintNotation:
                    this.OnReceiveTextNotation(doodleAction);
                    break;
            }
        }

        /** 响应 PaintDrag，PaintDrag_Eraser 消息。 */
        internal void handleDrawAction(JCDoodleAction doodleAction)
        {  
            // Actions without points draw nothing; each point entry holds logic x and y as text at
            // positions 1 and 2, and these are mapped to this canvas's size, as is the stroke
            // width.
            if (doodleAction.IntervalPointList != null && doodleAction.IntervalPointList.Count != 0)
            {
                var pointCollection = new PointCollection();
                foreach (var point in doodleAction.IntervalPointList)
                {
                    double x = double.Parse(point[1]);
                    double y = double.Parse(point[2]);
                    Point realPoint = this.FromLogicPoint(x, y);
                    pointCollection.Add(realPoint);
                }
                float width = this.FromLogicWidth(doodleAction.PaintStrokeWidth);

                Color color;
                // Eraser strokes are replayed in white, whatever color the action carries.
                if (doodleAction.ActionType == JCDoodleAction.DoodleAction.PaintDrag_Eraser)
                {
                    color = Colors.White;
                }
                else
                {
                    color = doodleAction.PaintColor;
                }

                // The stroke is only drawn; this method adds nothing to the cache.
                var line = this.PointsToLine(pointCollection, color, width);
                this.DoodleCanvas.Children.Add(line);
            }
        }

        /** 只清除本端的内容：本端创建的操作不设置 UserId，其他成员的操作带有发送者的 UserId */
        internal void CleanScreen()
        {
            this.DoodlePresenter.DoodleActionCaches.RemoveAll(action => string.IsNullOrEmpty(action.UserId));
            // With the local actions dropped, the canvas is rebuilt from what remains, so other
            // members' content stays visible.
            this.DoodleCanvas.Children.Clear();
            this.LoadDrawActionCaches();
        }
        
        /** 清空当前的所有内容 */
        internal void ClearAll()
        {
            // Unlike CleanScreen this drops every member's actions; a received clear is also
            // applied this way.
            this.DoodleCanvas.Children.Clear();
            this.DoodlePresenter.DoodleActionCaches.Clear();
        }
        
        internal bool SetDoodleCanvasSize(double width, double height)
        {
            // An unchanged size returns false and keeps the drawing; otherwise everything is
            // replayed, because logic coordinates scale with the size: logic x 0.5 lands at 600 px
            // on an 800 px canvas and at 900 px on a 1200 px one.
            if (this.DoodleCanvas.Width == width && this.DoodleCanvas.Height == height)
            {
                return false;
            }
            
            this.DoodleCanvas.Width = width;
            this.DoodleCanvas.Height = height;
            this.DoodleCanvas.Children.Clear();
            this.LoadDrawActionCaches();
            return true;
        }

        /// <summary>
        /// The window is layered, so a fully transparent canvas lets the mouse through to the
        /// desktop; while drawing is on the canvas is all but transparent so that it gets the mouse.
        /// </summary>
        internal void DoodleEnabled(bool enabled)
        {
            this.DoodleCanvas.IsEnabled = enabled;
            this.DoodleCanvas.Background = enabled ? (Brush)this.Resources["EnabledBackground"] : Brushes.Transparent;
        }
        
        internal void Undo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Removes the newest cached action, whoever made it, then rebuilds the canvas from the
            // rest; an empty cache leaves the canvas untouched.
            var caches = this.DoodlePresenter.DoodleActionCaches;
            if (caches.Count != 0)
            {
                caches.RemoveAt(caches.Count - 1);
                
                this.DoodleCanvas.Children.Clear();
                this.LoadDrawActionCaches();
            }
        }

        



        #region Annotation

        internal void TextNotation(bool open)
        {
            // Any open box is ended first, so switching modes never leaves a box behind.
            this.EndTextInput();
            this._isTextNotation = open;
        }

        /** 在点击处放置输入框 */
        private void AddTextBox(Point point)
        {
            // The box takes its font size and color from the current brush at the moment it is
            // placed.
            this._textBox = new TextBox();
            this._textBox.Style = this.AddThicknessAndColor(null, typeof(TextBox));
            Canvas.SetLeft(this._textBox, point.X);
            Canvas.SetTop(this._textBox, point.Y);
            // Focused once it is laid out, since a box just added to the canvas is not yet visible.
            this._textBox.Loaded += (object s, RoutedEventArgs e) => ((TextBox)s).Focus();
            this.DoodleCanvas.Children.Add(this._textBox);
        }

        /** 结束输入：非空的文字成为注释并缓存，空的不留下任何内容 */
        private void EndTextInput()
        {
            if (this._textBox == null)
            {
                return;
            }
            // The field is cleared before the box is removed, so a second call returns early; an
            // empty box is dropped without creating an action.
            TextBox textBox = this._textBox;
            this._textBox = null;
            this.DoodleCanvas.Children.Remove(textBox);
            if (string.IsNullOrEmpty(textBox.Text))
            {
                return;
            }

            // The note's position is the box's top-left corner, and its font size is saved as a
            // logic width, so a 16 px font on an 800 px canvas is stored as 0.02.
            Point logicPoint = this.ToLogicPoint(new Point(Canvas.GetLeft(textBox), Canvas.GetTop(textBox)));
            var action = new JCDoodleAction.Builder(JCDoodleAction.DoodleAction.PaintNotation)
                .PaintColor(((SolidColorBrush)textBox.Foreground).Color)
                .PaintStrokeWidth(this.ToLogicWidth((float)textBox.FontSize))
                .AddActionPoint(0, (float)logicPoint.X, (float)logicPoint.Y)
                .UserDefine(textBox.Text)
                .Build();
            // The action is cached and shown as a TextBlock, the same path used to replay notes.
            this.DoodlePresenter.DoodleActionCaches.Add(action);
            this.AddTextNotationFromAction(action);
        }

        private Style AddThicknessAndColor(Style style, Type type)
        {
            return AddThicknessAndColor(style, type, (float)this.CurrentFontSize, CurrentBrushColor);
        }

        private Style AddThicknessAndColor(Style style, Type type, float size, Color color)
        {
            // Layers a font size, a solid foreground and size-scaled spacing on the base style:
            // size 16 gives a text box padding of about 5.3 horizontally and 3.2 vertically, and a
            // note a margin of about 10.7 and 8.
            Style newStyle = new Style(type, style);
            newStyle.Setters.Add(new Setter(FontSizeProperty, (double)size));
            newStyle.Setters.Add(new Setter(ForegroundProperty, new SolidColorBrush(color)));
            Thickness horThickness = new Thickness(size / 3, size / 5, size / 3, size / 5);
            Thickness verThickness = new Thickness(size / 1.5, size / 2, size / 1.5, size / 2);
            if (type == typeof(TextBox))
            {
                newStyle.Setters.Add(new Setter(PaddingProperty, horThickness));
            }
            else
            {
                newStyle.Setters.Add(new Setter(MarginProperty, verThickness));
            }
            return newStyle;
        }

        #endregion

        /** 发送绘制消息 */
        private void SendLine()
        {
            if (this._line == null || this._line.Points.Count == 0)
            {
                return;
            }

            // Strokes over PointLimit are split into chunks that share their boundary point, so no
            // gap appears between the pieces; 1200 points become chunks over indices 0 to 499, 499
            // to 998 and 998 to 1199, holding 500, 500 and 202 points.
            if (this._line.Points.Count > DoodleControl.PointLimit)
            {
                var points = new PointCollection();
                for (int index = 0; index < this._line.Points.Count; ++index)
                {
                    var point = this._line.Points[index];
                    points.Add(point);
                    // The last index is checked first, so the final chunk is sent even when it is
                    // short.
                    if (index == this._line.Points.Count - 1)
                    {
                        this.SendDrawAction(points);
                    }
                    else
                    {
                        if (points.Count == DoodleControl.PointLimit)
                        {
                            this.SendDrawAction(points);
                            points.Clear();
                            points.Add(point);
                        }
                    }
                }
            }
            else
            {
                this.SendDrawAction(this._line.Points);
            }
            // Clearing the stroke makes a later mouse up or leave do nothing.
            this._line = null;
        }

        /** 发送绘制消息 */
        private void SendDrawAction(PointCollection points)
        {
            if (points == null || points.Count == 0)
            {
                return;
            }

            JCDoodleAction.Builder builder;
            if (!this.Eraser)
            {
                builder = new JCDoodleAction.Builder(JCDoodleAction.DoodleAction.PaintDrag);
                builder.PaintColor(this.CurrentBrushColor);
                // The pixel thickness becomes a fraction of the canvas width, so a canvas of any
                // size can scale it back.
                builder.PaintStrokeWidth(this.ToLogicWidth((float)this.CurrentBrushThickness));
            }
            else
            {
                builder = new JCDoodleAction.Builder(JCDoodleAction.DoodleAction.PaintDrag_Eraser);
                builder.PaintColor(Colors.White);
                builder.PaintStrokeWidth(this.ToLogicWidth((float)this.CurrentBrushThickness));
            }
            foreach (var point in points)
            {
                // Each canvas point is converted to logic coordinates before it is added.
                Point logicPoint = this.ToLogicPoint(point);
                builder.AddActionPoint(0, (float)logicPoint.X, (float)logicPoint.Y);
            }
            _doodlePresenter.DoodleActionCaches.Add(builder.Build());

        }

        /** 加载笔画缓存 */
        private void LoadDrawActionCaches()
        {
            // Reads the field rather than the lazy property, so it returns without a presenter
            // instead of fetching one.
            if (this._doodlePresenter == null)
            {
                return;
            }

            var caches = this._doodlePresenter.DoodleActionCaches;

            // Replay follows cache order, so later strokes paint over earlier ones.
            foreach (var action in caches)
            {
                if (action.ActionType == JCDoodleAction.DoodleAction.PaintNotation)
                {
                    this.AddTextNotationFromAction(action);
                }
                else
                {
                    handleDrawAction(action);
                }
            }
        }

        /** 将轨迹点的列表转为为画线 */
        private Polyline PointsToLine(PointCollection points, Color paintColor, double paintThickness)
        {
            Polyline polyline = new Polyline();
            polyline.Points = points;
            polyline.Stroke = new SolidColorBrush(paintColor);
            polyline.StrokeThickness = paintThickness;

            // Round joins and caps make a stroke's segments, and the pieces of a split stroke,
            // look continuous.
            polyline.StrokeLineJoin = PenLineJoin.Round;
            polyline.StrokeStartLineCap = PenLineCap.Round;
            polyline.StrokeEndLineCap = PenLineCap.Round;
            return polyline;
        }

        /** 将运行时点坐标转为逻辑点坐标 */
        private Point ToLogicPoint(Point point)
        {
            double x = this.ToLogicX(point.X);
            double y = this.ToLogicY(point.Y);
            return new Point(x, y);
        }

        /** 将运行时 X 坐标转为逻辑坐标 */
        private double ToLogicX(double x)
        {
            // Maps 0..Width to -1..1: on an 800 px canvas, x 200 gives 200 * 2 / 800 - 1 = -0.5.
            return (x * 2 / this.DoodleCanvas.Width) - 1;
        }

        /** 将运行时 Y 坐标转为逻辑坐标 */
        private double ToLogicY(double y)
        {
            // Height is mapped separately, so logic units differ in size on the two axes when the
            // canvas is not square.
            return (y * 2 / this.DoodleCanvas.Height) - 1;
        }

        /** 将逻辑点坐标转为运行点坐标 */
        private Point FromLogicPoint(double x, double y)
        {
            double real_x = this.FromLogicX(x);
            double real_y = this.FromLogicY(y);
            return new Point(real_x, real_y);
        }

        /** 将逻辑 X 转为运行时坐标 */
        private double FromLogicX(double x)
        {
            // Inverse of ToLogicX: -0.5 on an 800 px canvas gives 0.5 * 800 / 2 = 200.
            return (x + 1) * this.DoodleCanvas.Width / 2;
        }

        /** 将逻辑 Y 坐标转为运行时坐标 */
        private double FromLogicY(double y)
        {
            return (y + 1) * this.DoodleCanvas.Height / 2;
        }

        /** 将逻辑长度转为运行时长度 */
        private float FromLogicWidth(float width)
        {
            // Widths, including note font sizes, scale only with the canvas width, whatever its
            // height.
            return width * (float)this.DoodleCanvas.Width;
        }

        /** 将运行时长度转为逻辑长度 */
        private float ToLogicWidth(float width)
        {
            return width / (float)this.DoodleCanvas.Width;
        }

        #region Annotation
        private void OnReceiveTextNotation(JCDoodleAction action)
        {
            this.AddTextNotationFromAction(action);
        }

        private void OnReceiveClear(JCDoodleAction action)
        {
            this.ClearAll();
        }

        /** 显示文字注释：TextBlock 放在注释的逻辑点处，并在 Tag 中保留它的操作 */
        private void AddTextNotationFromAction(JCDoodleAction action)
        {
            // Requires at least one point; only the first is used, as the note's top-left corner.
            var point = action.IntervalPointList[0];
            TextBlock textBlock = new TextBlock();
            textBlock.Text = action.UserDefine;
            // The Tag carries the action, so a drag can find it in the cache and replace it.
            textBlock.Tag = action;
            // Built on the TextBlock style from the resources, with the action's font size scaled
            // to this canvas.
            textBlock.Style = this.AddThicknessAndColor((Style)this.Resources[typeof(TextBlock)], typeof(TextBlock), this.FromLogicWidth(action.PaintStrokeWidth), action.PaintColor);
            Point realPoint = this.FromLogicPoint(double.Parse(point[1]), double.Parse(point[2]));
            Canvas.SetLeft(textBlock, realPoint.X);
            Canvas.SetTop(textBlock, realPoint.Y);
            this.DoodleCanvas.Children.Add(textBlock);
        }
        #endregion

        private void OnReceiveUndo(JCDoodleAction action)
        {
            // Applied as a local undo: the last cached action is removed, whichever member it came
            // from.
            this.Undo_Executed(null, null);
        }
    }
}
