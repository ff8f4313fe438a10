using System;
using System.Text;
using System.Windows;

namespace Lorraria.DMM
{
    #region 枚举

    /// <summary>
    /// 视图模式枚举
    /// </summary>
    public enum tagViewMode
    {
        /// <summary>
        /// 普通模式的界面
        /// </summary>
        COMMON_VIEW_MODE,
        /// <summary>
        /// 数据日志列表模式
        /// </summary>
        DATALOG_VIEW_LIST_MODE,
        /// <summary>
        /// 数据日志信息模式
        /// </summary>
        DATALOG_VIEW_INFO_MODE,
        /// <summary>
        /// 数据日志曲线模式
        /// </summary>
        DATALOG_VIEW_GRAPH_MODE,
        /// <summary>
        /// 数据日志读数模式
        /// </summary>
        DATALOG_VIEW_READ_MODE
    }

    /// <summary>
    /// 系统语言
    /// </summary>
    public enum tagSystemLanguage
    {
        /// <summary>
        /// 中文（简体）
        /// </summary>
        SYSTEM_LANG_CHINESE,
        /// <summary>
        /// 英文
        /// </summary>
        SYSTEM_LANG_ENGLISH,
    }

    /// <summary>
    /// 数据模式
    /// </summary>
    public enum tagDataMode
    {
        /// <summary>
        /// 不支持自动升级模式
        /// </summary>
        NOT_SUPPORT_AUTO,
        /// <summary>
        /// 升级信息
        /// </summary>
        UPGRADE_INFO,
        /// <summary>
        /// 升级完成模式
        /// </summary>
        UPGRADE_COMPLETE,
        /// <summary>
        /// 测量数
        /// </summary>
        MEASURE_DATA
    }

    /// <summary>
    /// 通信方式
    /// </summary>
    public enum tagCommMode
    {
        /// <summary>
        /// USB
        /// </summary>
        COMM_USB,
        /// <summary>
        /// 网口
        /// </summary>
        COMM_LAN,
    }

    /// <summary>
    /// 触发方式
    /// </summary>
    public enum tagTriggerMode
    {
        /// <summary>
        /// 内部
        /// </summary>
        TRIG_BUS,
        /// <summary>
        /// 自动
        /// </summary>
        TRIG_IMM,
        /// <summary>
        /// 外部
        /// </summary>
        TRIG_EXT
    }

    /// <summary>
    /// 显示的四种数据来源（读数、统计数据最大值，最小值，平均值）或称为大显示的四种显示模式
    /// </summary>
    public enum tagDataSourceIndex
    {
        /// <summary>
        /// 读数
        /// </summary>
        DATA_READ,
        /// <summary>
        /// 最大值
        /// </summary>
        DATA_MAX,
        /// <summary>
        /// 最小值
        /// </summary>
        DATA_MIN,
        /// <summary>
        /// 平均值
        /// </summary>
        DATA_AVG,
        /// <summary>
        /// 统计
        /// </summary>
        DATA_RDG,
        /// <summary>
        /// dB
        /// </summary>
        DATA_DB,
        /// <summary>
        /// dBm
        /// </summary>
        DATA_DBM,
        /// <summary>
        /// 上限
        /// </summary>
        DATA_UPP,
        /// <summary>
        /// 下限
        /// </summary>
        DATA_LOW,
        /// <summary>
        /// 偏移值
        /// </summary>
        DATA_NULL,
        /// <summary>
        /// 编辑值
        /// </summary>
        DATA_EDIT,
        /// <summary>
        /// 抓取值
        /// </summary>
        DATA_FETCH,
        /// <summary>
        /// 数据日志采样速率
        /// </summary>
        DATA_LOG_RATE
    }

    /// <summary>
    /// 测量功能，其顺序即SCPICommand命令表的列序
    /// </summary>
    public enum MeasureMode
    {
        DCV,
        ACV,
        DCI,
        ACI,
        RES,
        FRES,
        CAP,
        FREQ,
        CONT,
        DIOD,
        TEMP
    }

    /// <summary>
    /// 测量显示位数
    /// </summary>
    public enum tagDMMMeasDigits
    {
        MEAS_FIVE_DIGITS = 5,
        MEAS_SIX_DIGITS = 6,
        MEAS_SEVEN_DIGITS = 7
    }
    #endregion

    /// <summary>
    /// 驱动函数的返回值：成功为0，失败小于0
    /// </summary>
    static class DMMResult
    {
        public const int DMM_SUCCESS = 0;
        public const int DMM_FAILURE = -1;
    }

    #region 结构体

    /// <summary>
    /// 获取固件版本信息函数指针
    /// </summary>
    /// <param name="pVersionBuf">版本信息缓冲区</param>
    /// <param name="nLen">缓冲区长度</param>
    /// <returns>成功返回0，失败返回小于0</returns>
    public delegate int XGetFirmwareVersion(StringBuilder pVersionBuf, ref int nLen);

    /// <summary>
    /// 获取固件升级状态
    /// </summary>
    /// <param name="pState">状态</param>
    /// <param name="nLen">状态长度</param>
    /// <returns>成功返回0，失败返回小于0</returns>
    public delegate int XGetUpgradeState(StringBuilder pState, ref int nLen);

    /// <summary>
    /// 开始固件升级
    /// </summary>
    /// <returns>成功返回0，失败返回小于0</returns>
    public delegate int XStartUpgrade();

    /// <summary>
    /// 停止固件升级
    /// </summary>
    /// <returns>成功返回0，失败返回小于0</returns>
    public delegate int XStopUpgrade();

    /// <summary>
    ///由固件文件进行固件升级
    /// </summary>
    /// <param name="pFilePath">固件升级文件</param>
    /// <returns>成功返回0，失败返回小于0</returns>
    public delegate int XUpgradeFirmware(string pFilePath);

    /// <summary>
    ///由固件升级文件字节流进行固件升级
    /// </summary>
    /// <param name="pBuf">固件升级文件缓冲区</param>
    /// <param name="pLen">固件升级文件长度</param>
    /// <returns>成功返回0，失败返回小于0</returns>
    public delegate int XUpgradeFirewareByBytes(byte[] pBuf, int pLen);

    /// <summary>
    /// 固件升级相关的结构
    /// </summary>
    struct tagFirmwareUpgrade
    {
        /// <summary>
        /// Function table for a firmware upgrade. Each member follows the delegate rule of
        /// returning 0 on success and a value below 0 on failure. Any field left unassigned is null
        /// and throws NullReferenceException if it is invoked.
        /// </summary>
        public XStartUpgrade StartUpgrade;
        public XStopUpgrade StopUpgrade;
        public XUpgradeFirmware UpgradeFirmware;
        public XUpgradeFirewareByBytes UpgradeFirewareByBytes;
        /// <summary>
        /// nLen is passed by ref together with the StringBuilder, so the callee can read the buffer
        /// capacity and report the length it used.
        /// </summary>
        public XGetFirmwareVersion GetFirmwareVersion;
        public XGetUpgradeState GetUpgradeState;
    }

    /// <summary>
    /// Field order and types follow the Win32 MSG layout (handle, message, wParam, lParam, time,
    /// point), so they must not be reordered if this is marshalled. wParam and lParam are held as
    /// int, which fits 32-bit pointer width only.
    /// </summary>
    struct WinMSG
    {
        public IntPtr hWnd;
        public uint message;
        public int wParam;
        public int lParam;
        public uint time;
        public WinPoint pt;
    };
    /// <summary>
    /// Matches the Win32 POINT layout of two 32-bit ints, x then y.
    /// </summary>
    struct WinPoint
    {
        public int x;
        public int y;
    };
    #endregion
}
