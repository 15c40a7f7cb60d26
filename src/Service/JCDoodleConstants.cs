/*
 * Defines the integer action codes and the JSON key names used in doodle messages. ACTION_START is
 * 0x100, which is 256. Codes 257 to 266 follow it one by one, and ACTION_INVALID (0xff, 255) sits
 * just below it. Codes from ACTION_EXTRA_BASE (0x200, 512) upward hold actions without a built-in
 * code, such as the notation code 513.
 */
namespace JCDoodlePlugin.Service
{
    internal class JCDoodleConstants
    {
        internal const string DATA_TYPE_DOODLE = "DATA_TYPE_DOODLE";

        internal const int ACTION_START = 0x100;
        internal const int ACTION_INVALID = 0xff;
        internal const int ACTION_STOP = 257;
        internal const int ACTION_UNDO = 258;
        internal const int ACTION_CLEAR = 259;
        internal const int ACTION_DRAW = 260;
        internal const int ACTION_ERASER = 261;
        internal const int ACTION_STICKER = 262;
        internal const int ACTION_SELECT_PAGE = 263;
        internal const int ACTION_FETCH = 264;
        internal const int ACTION_REQUEST = 265;
        internal const int ACTION_RESPONSE = 266;

        internal const int ACTION_EXTRA_BASE = 0x200;

        /* 贴纸相关-START */
        /* 采用json字符串的方式获取贴纸的各项属性 */
        /// <summary>
        /// 贴纸属性
        /// </summary>
        internal const string KEY_STICKER_CONTENT = "sticker_content";
        /// <summary>
        /// 用户自定义
        /// </summary>
        internal const string KEY_STICKER_USER_DEFINE = "sticker_user_define";
        /// <summary>
        /// 贴纸的emoji编码，很多贴纸是直接将emoji显示出来的
        /// </summary>
        internal const string KEY_CUSTOM_STICKER_EMOJI_UNICODE = "emoji_unicode";
        /// <summary>
        /// 贴纸的名字
        /// </summary>
        internal const string KEY_CUSTOM_STICKER_NAME = "name";
        /// <summary>
        /// These keys name the sticker's position, size and rotation inside the sticker JSON. They
        /// line up with JCDoodleAction's StickerX, StickerY, StickerWidth, StickerHeight and
        /// StickerRotate values.
        /// </summary>
        internal const string KEY_CUSTOM_STICKER_X = "x";
        internal const string KEY_CUSTOM_STICKER_Y = "y";
        internal const string KEY_CUSTOM_STICKER_WIDTH = "width";
        internal const string KEY_CUSTOM_STICKER_HEIGHT = "height";
        internal const string KEY_CUSTOM_STICKER_ROTATE = "rotate";
        /* 贴纸相关-END */
    }
}
