using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Lorraria.DMM
{
    /// <summary>
    /// Calls into the instrument's driver (dmm) and the Windows API (kernel32, user32). The names
    /// carry no ".dll" so that the same declarations load the driver's stand-ins on other systems.
    /// </summary>
    static class DMMDeviceInterface
    {
        /// <summary>
        /// Sends one SCPI command and reads the reply into pBuffer; nLength is the buffer size on
        /// entry and the reply length on return. 0 on success, below 0 on failure.
        /// </summary>
        [DllImport("dmm")]
        public static extern int dmm_read(string strCommand, StringBuilder pBuffer, ref int nLength);

        /// <summary>
        /// Connects to the instrument at the given LAN address, or over USB when it is null.
        /// </summary>
        [DllImport("dmm")]
        public static extern int dmm_select(string strIP);

        /// <summary>
        /// Fills the firmware upgrade function table.
        /// </summary>
        [DllImport("dmm")]
        public static extern int CreatePrivateInterface(ref tagFirmwareUpgrade pUpgrade);

        [DllImport("kernel32")]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("kernel32")]
        public static extern bool SetEvent(IntPtr hEvent);

        [DllImport("kernel32")]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32")]
        public static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

        [DllImport("kernel32")]
        public static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        [DllImport("user32")]
        public static extern uint MsgWaitForMultipleObjects(uint nCount, ref IntPtr pHandles, bool bWaitAll, uint dwMilliseconds, uint dwWakeMask);

        [DllImport("user32")]
        public static extern bool PeekMessage(ref WinMSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg);

        [DllImport("user32")]
        public static extern bool TranslateMessage(ref WinMSG lpMsg);

        [DllImport("user32")]
        public static extern IntPtr DispatchMessage(ref WinMSG lpMsg);

        [DllImport("user32")]
        public static extern void PostQuitMessage(int nExitCode);

        [DllImport("user32")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
