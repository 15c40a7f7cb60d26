/*
 * Holds a lazily built JCManager instance that owns a DoodlePresenter, along with the Win32
 * display calls used to read a screen's size in pixels. GetPrimaryScreenIndex finds the primary
 * screen in Screen.AllScreens. GetScreenRect passes that index to EnumDisplayDevices to get a
 * device name, then passes the name to EnumDisplaySettings to read the current mode.
 * PrimaryScreenWidth returns that mode's width. The structs are declared for marshalling, so their
 * field order and sizes must follow the native layouts.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JCDoodlePlugin
{
    internal class JCManager
    {
        private static JCManager _manager;

        /// <summary>
        /// Creates the instance on first read and returns the same one on every later read.
        /// </summary>
        internal static JCManager Shared
        {
            get
            {
                if (_manager == null)
                {
                    _manager = new JCManager();
                    return _manager;
                }
                else
                {
                    return _manager;
                }
            }
        }

        internal DoodlePresenter DoodlePresenter
        {
            get; private set;
        }

        private JCManager()
        {
            this.DoodlePresenter = new DoodlePresenter();
        }
    }

    internal static class WindowsApi
    {
        /// <summary>
        /// No CharSet is given, so these imports bind to the ANSI forms of the calls, and the
        /// ByValTStr fields are marshalled as single-byte strings.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern int EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);
        [DllImport("user32.dll")]
        internal static extern bool EnumDisplayDevices(string lpDevice, int iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, int dwFlags);

        /// <summary>
        /// cb must hold the marshalled size before the call, as GetScreenRect sets it. Each
        /// SizeConst fixes the buffer length of its string field.
        /// </summary>
        internal struct DISPLAY_DEVICE
        {
            [MarshalAs(UnmanagedType.U4)]
            internal int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            internal string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            internal string DeviceString;
            [MarshalAs(UnmanagedType.U4)]
            internal DisplayDeviceStateFlags StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            internal string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            internal string DeviceKey;
        }

        /// <summary>
        /// Bits of StateFlags; the Flags attribute lets several of them be tested or printed
        /// together.
        /// </summary>
        [Flags()]
        internal enum DisplayDeviceStateFlags : int
        {
            AttachedToDesktop = 0x1,
            MultiDriver = 0x2,
            PrimaryDevice = 0x4,
            MirroringDriver = 0x8,
            VGACompatible = 0x10,
            Removable = 0x20,
            ModesPruned = 0x8000000,
            Remote = 0x4000000,
            Disconnect = 0x2000000
        }

        /// <summary>
        /// Display form of the native structure, filled by EnumDisplaySettings; dmSize must hold
        /// its marshalled size before the call. Only dmPosition, dmPelsWidth and dmPelsHeight are
        /// read in this file.
        /// </summary>
        internal struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            internal string dmDeviceName;
            [MarshalAs(UnmanagedType.U2)]
            internal UInt16 dmSpecVersion;
            [MarshalAs(UnmanagedType.U2)]
            internal UInt16 dmDriverVersion;
            [MarshalAs(UnmanagedType.U2)]
            internal UInt16 dmSize;
            [MarshalAs(UnmanagedType.U2)]
            internal UInt16 dmDriverExtra;
            [MarshalAs(UnmanagedType.U4)]
            internal DEVMODE_Flags dmFields;
            internal POINTL dmPosition;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmDisplayOrientation;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmDisplayFixedOutput;
            [MarshalAs(UnmanagedType.I2)]
            internal Int16 dmColor;
            [MarshalAs(UnmanagedType.I2)]
            internal Int16 dmDuplex;
            [MarshalAs(UnmanagedType.I2)]
            internal Int16 dmYResolution;
            [MarshalAs(UnmanagedType.I2)]
            internal Int16 dmTTOption;
            [MarshalAs(UnmanagedType.I2)]
            internal Int16 dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            internal string dmFormName;
            [MarshalAs(UnmanagedType.U2)]
            internal UInt16 dmLogPixels;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmBitsPerPel;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmPelsWidth;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmPelsHeight;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmDisplayFlags;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmDisplayFrequency;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmICMMethod;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmICMIntent;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmMediaType;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmDitherType;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmReserved1;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmReserved2;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmPanningWidth;
            [MarshalAs(UnmanagedType.U4)]
            internal UInt32 dmPanningHeight;
        }

        internal struct POINTL
        {
            [MarshalAs(UnmanagedType.I4)]
            internal int x;
            [MarshalAs(UnmanagedType.I4)]
            internal int y;
        }

        /// <summary>
        /// Bits of dmFields that say which DEVMODE members hold valid data.
        /// </summary>
        internal enum DEVMODE_Flags
        {
            DM_POSITION = 0x00000020,//定位
            DM_BITSPERPEL = 0x00040000,
            DM_PELSWIDTH = 0x00080000,
            DM_PELSHEIGHT = 0x00100000,
            DM_DISPLAYFLAGS = 0x00200000,
            DM_DISPLAYFREQUENCY = 0x00400000
        }

        /// <summary>
        /// Special mode numbers for EnumDisplaySettings that ask for the current mode or the mode
        /// saved in the registry, instead of an index into the mode list.
        /// </summary>
        internal enum DEVMODE_SETTINGS
        {
            ENUM_CURRENT_SETTINGS = -1,
            ENUM_REGISTRY_SETTINGS = -2
        }

        /// <summary>
        /// Position and size in physical pixels, all zero when the device lookup fails.
        /// </summary>
        internal struct DesktopRect
        {
            internal int X;
            internal int Y;
            internal int Width;
            internal int Height;
        }

        /// <summary>
        /// iDevNum is a zero-based adapter index. If EnumDisplayDevices finds no device at that
        /// index, the zeroed rect is returned. Otherwise the device name picks the display whose
        /// current mode supplies the position and size, for example 1920 by 1080 at 0,0.
        /// </summary>
        internal static DesktopRect GetScreenRect(int iDevNum)
        {
            DesktopRect desktopRect = new DesktopRect();
            DISPLAY_DEVICE displayDevice = new DISPLAY_DEVICE();
            displayDevice.cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE));
            bool bFlag = WindowsApi.EnumDisplayDevices(null, iDevNum, ref displayDevice, 0);
            if (!bFlag)
            {
                return desktopRect;
            }

            DEVMODE dm = new DEVMODE();
            dm.dmSize = (UInt16)Marshal.SizeOf(typeof(DEVMODE));
            WindowsApi.EnumDisplaySettings(displayDevice.DeviceName, (int)DEVMODE_SETTINGS.ENUM_CURRENT_SETTINGS, ref  dm);
            desktopRect.X = dm.dmPosition.x;
            desktopRect.Y = dm.dmPosition.y;
            desktopRect.Width = (int)dm.dmPelsWidth;
            desktopRect.Height = (int)dm.dmPelsHeight;

            return desktopRect;
        }

        /// <summary>
        /// 获取主显示器的索引。
        /// </summary>
        internal static int GetPrimaryScreenIndex()
        {
            // Stays 0 when no screen reports Primary.
            int primaryScreenIndex = 0;
            for (int i = 0; i < Screen.AllScreens.Count(); i++)
            {
                Screen screen = Screen.AllScreens[i];
                if (screen.Primary)
                {
                    primaryScreenIndex = i;
                    break;
                }
            }

            return primaryScreenIndex;
        }

        /// <summary>
        /// Width in physical pixels, unaffected by display scaling, which DoodleWindow uses as the
        /// divisor of its scaling ratio. A failed device lookup returns 0.
        /// </summary>
        internal static int PrimaryScreenWidth()
        {
            int primaryScreenIndex = GetPrimaryScreenIndex();
            DesktopRect rect = GetScreenRect(primaryScreenIndex);

            return rect.Width;
        }
    }
}
