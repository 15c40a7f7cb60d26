/*
 * Holds one doodle operation as a read-only message: a stroke, an erase, a clear, an undo, a text
 * notation or sticker data. The caller creates the nested Builder with an action type, chains
 * setters and calls Build. The private constructor then copies every builder field into a field
 * that only a getter exposes. Stroke points are kept as entries of three strings: interval, x and
 * y. The point list is passed on by reference, so the builder and the built action share it.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace JCDoodlePlugin.Service
{
    /// <summary>
    /// 多门课程使用的消息类
    /// </summary>
    internal class JCDoodleAction
    {
        /// <summary>
        /// 涂鸦控件使用的操作类型，取自 JCDoodleConstants
        /// </summary>
        internal static class DoodleAction
        {
            /// <summary>
            /// These aliases map the control's names onto the protocol codes. PaintDrag is 260,
            /// PaintDrag_Eraser is 261, PaintClear is 259 and PaintUndo is 258.
            /// </summary>
            internal const int PaintDrag = JCDoodleConstants.ACTION_DRAW;
            internal const int PaintDrag_Eraser = JCDoodleConstants.ACTION_ERASER;
            internal const int PaintClear = JCDoodleConstants.ACTION_CLEAR;
            internal const int PaintUndo = JCDoodleConstants.ACTION_UNDO;
            /// <summary>
            /// 文字注释没有内置的编码，取 ACTION_EXTRA_BASE 之上的第一个
            /// </summary>
            internal const int PaintNotation = JCDoodleConstants.ACTION_EXTRA_BASE + 1;
        }

        private string _userId;                         // 学生id

        private int _actionType;                        // 操作类型
        private int _pageId;                            // 页id
        /// <summary>
        /// Builder.AddActionPoint appends each inner list with three strings, in the order
        /// interval, x, y. The outer list keeps insertion order.
        /// </summary>
        private List<List<string>> _intervalPointList;  // 数据的时间间隔、x坐标、y坐标
        private Color _paintColor;                      // 画笔颜色
        private float _paintStrokeWidth;                // 画笔尺寸

        private string _stickerUnicode;                 // 贴纸表情的编码
        private string _stickerName;                    // 贴纸名
        /// <summary>
        /// The sticker placement and size fields stay 0 unless the matching Builder setter is
        /// called.
        /// </summary>
        private float _stickerX;
        private float _stickerY;
        private float _stickerWidth;
        private float _stickerHeight;
        private int _stickerRotate;

        private string _userDefine;                     // 自定义

        internal string UserId
        {
            get
            {
                return _userId;
            }
        }
        internal int ActionType
        {
            get
            {
                return _actionType;
            }
        }
        internal int PageId
        {
            get
            {
                return _pageId;
            }
        }
        internal Color PaintColor
        {
            get
            {
                return _paintColor;
            }
        }
        internal float PaintStrokeWidth
        {
            get
            {
                return _paintStrokeWidth;
            }
        }
        /// <summary>
        /// Returns the list instance itself, not a copy. A caller that adds to or removes from it
        /// changes this action's points.
        /// </summary>
        internal List<List<string>> IntervalPointList
        {
            get
            {
                return _intervalPointList;
            }
        }
        /// <summary>
        /// unicode转的字符串，不带0x，例如0x1F64C，转为"1F64C"
        /// </summary>
        internal string StickerUnicode
        {
            get
            {
                return _stickerUnicode;
            }
        }
        /// <summary>
        /// 贴纸名
        /// </summary>
        internal string StickerName
        {
            get
            {
                return _stickerName;
            }
        }
        internal float StickerX
        {
            get
            {
                return _stickerX;
            }
        }
        internal float StickerY
        {
            get
            {
                return _stickerY;
            }
        }
        internal float StickerWidth
        {
            get
            {
                return _stickerWidth;
            }
        }
        internal float StickerHeight
        {
            get
            {
                return _stickerHeight;
            }
        }
        internal int StickerRotate
        {
            get
            {
                return _stickerRotate;
            }
        }
        internal string UserDefine
        {
            get
            {
                return _userDefine;
            }
        }

        /// <summary>
        /// The constructor is private, so an action can only be made through Builder.Build. Each
        /// value is copied once, so later setter calls on the builder do not change this action.
        /// The point list is the exception, because only its reference is copied.
        /// </summary>
        private JCDoodleAction(Builder builder)
        {
            _actionType = builder._actionType;
            _userId = builder._userId;
            _pageId = builder._pageId;
            _paintColor = builder._paintColor;
            _paintStrokeWidth = builder._paintStrokeWidth;
            _intervalPointList = builder._intervalPointList;
            _stickerUnicode = builder._stickerUnicode;
            _stickerName = builder._stickerName;
            _stickerX = builder._stickerX;
            _stickerY = builder._stickerY;
            _stickerWidth = builder._stickerWidth;
            _stickerHeight = builder._stickerHeight;
            _stickerRotate = builder._stickerRotate;
            _userDefine = builder._userDefine;
        }

        /// <summary>
        /// Each setter stores one value and returns the same builder, so calls chain. For example,
        /// new Builder(DoodleAction.PaintDrag).UserId(id).PageId(2).AddActionPoint(0, 10f,
        /// 20f).Build(). Setting the same value twice keeps the last one.
        /// </summary>
        internal class Builder
        {
            internal int _actionType;
            internal string _userId;
            /// <summary>
            /// Unset values have defaults: page 0, a Transparent color and a stroke width of 0. The
            /// string fields stay null and the other sticker numbers stay 0.
            /// </summary>
            internal int _pageId = 0;
            internal Color _paintColor = Colors.Transparent;
            internal float _paintStrokeWidth = 0f;
            internal List<List<string>> _intervalPointList;
            internal string _stickerUnicode;
            internal string _stickerName;
            internal float _stickerX;
            internal float _stickerY;
            internal float _stickerWidth;
            internal float _stickerHeight;
            internal int _stickerRotate;
            internal string _userDefine;

            /// <summary>
            /// The action type is fixed here and has no setter. The point list starts empty, so
            /// AddActionPoint can append at once. Building with no points gives an empty list, not
            /// null.
            /// </summary>
            internal Builder(int actionType)
            {
                _actionType = actionType;
                _intervalPointList = new List<List<string>>();
            }

            internal Builder UserId(string userId)
            {
                _userId = userId;
                return this;
            }

            internal Builder PageId(int pageId)
            {
                _pageId = pageId;
                return this;
            }

            internal Builder PaintColor(Color paintColor)
            {
                _paintColor = paintColor;
                return this;
            }

            internal Builder PaintStrokeWidth(float paintStrokeWidth)
            {
                _paintStrokeWidth = paintStrokeWidth;
                return this;
            }

            /// <summary>
            /// Numbers are turned into text with ToString, which follows the current culture. For
            /// example, AddActionPoint(16, 12.5f, 40f) appends ["16","12.5","40"] when the decimal
            /// separator is a dot.
            /// </summary>
            internal Builder AddActionPoint(int interval, float x, float y)
            {
                var xyList = new List<string>();
                xyList.Add(interval.ToString());
                xyList.Add(x.ToString());
                xyList.Add(y.ToString());
                _intervalPointList.Add(xyList);
                return this;
            }

            /// <summary>
            /// The strings are stored exactly as given, with no parsing or checking. Text received
            /// from elsewhere keeps its form, and null values are appended as they are.
            /// </summary>
            internal Builder AddActionPoint(string interval, string x, string y)
            {
                var xyList = new List<string>();
                xyList.Add(interval);
                xyList.Add(x);
                xyList.Add(y);
                _intervalPointList.Add(xyList);
                return this;
            }

            internal Builder StickerUnicode(string stickerUnicode)
            {
                _stickerUnicode = stickerUnicode;
                return this;
            }

            internal Builder StickerName(string stickerName)
            {
                _stickerName = stickerName;
                return this;
            }

            internal Builder StickerX(float stickerX)
            {
                _stickerX = stickerX;
                return this;
            }

            internal Builder StickerY(float stickerY)
            {
                _stickerY = stickerY;
                return this;
            }

            internal Builder StickerWidth(float stickerWidth)
            {
                _stickerWidth = stickerWidth;
                return this;
            }

            internal Builder StickerHeight(float stickerHeight)
            {
                _stickerHeight = stickerHeight;
                return this;
            }

            internal Builder StickerRotate(int stickerRotate)
            {
                _stickerRotate = stickerRotate;
                return this;
            }

            internal Builder UserDefine(string userDefine)
            {
                _userDefine = userDefine;
                return this;
            }

            /// <summary>
            /// Each call returns a new action. Several actions built from one builder all share
            /// that builder's point list.
            /// </summary>
            internal JCDoodleAction Build()
            {
                return new JCDoodleAction(this);
            }
        }
    }
}
