using System;
using System.Threading;

namespace Lorraria.DMM
{
    /// <summary>
    /// Controller of the front panel. It creates and joins the device proxy, its worker thread,
    /// the menu parser and the document, turns the window's messages into menu and device calls,
    /// and on its timer keeps the connection, the data log read-back and the window up to date.
    /// </summary>
    class DMMFrame
    {
        /// <summary>
        /// 定时器的刷新间隔(毫秒)
        /// </summary>
        private const int m_nTimerPeriod = 500;

        /// <summary>
        /// 自动档位下数据日志提示显示的刷新次数
        /// </summary>
        private const int m_nRangeAutoTipsTicks = 6;

        /// <summary>
        /// 编辑状态下方向键(上、下、左、右)对应的菜单ID
        /// </summary>
        private static readonly int[] m_nEditArrowIDs = new int[] { 40, 41, 43, 42 };

        private DMMDeviceProxy m_pDeviceProxy;
        private WorkThreadModule m_pWorkThreadModule;
        private MenuParser m_pMenu;
        private DMMDocument m_pDocument;
        private System.Threading.Timer m_pFrameTimer;

        /// <summary>
        /// One lock for the timer tick and the message handler, so a key press never runs in the
        /// middle of a poll.
        /// </summary>
        private object m_objLock = new object();

        private bool m_bOnline = false;
        private bool m_bDisposed = false;

        /// <summary>
        /// 选择了新的通讯方式,下一次刷新按离线重新连接
        /// </summary>
        private bool m_bReconnect = false;

        /// <summary>
        /// 曲线视图之前显示的视图
        /// </summary>
        private tagViewMode m_nPrevViewMode = tagViewMode.COMMON_VIEW_MODE;

        public DMMFrame(MessageManager pManager, MainWindow pWindow)
        {
            m_pDeviceProxy = new DMMDeviceProxy();
            m_pWorkThreadModule = new WorkThreadModule();
            m_pDeviceProxy.pWorkThreadModual = m_pWorkThreadModule;
            m_pMenu = new MenuParser(m_pDeviceProxy);
            m_pDocument = new DMMDocument();
            m_pDocument.DeviceProxy = m_pDeviceProxy;
            m_pDocument.AddMenu(m_pMenu);
            m_pDocument.AddView(pWindow);
            pManager.m_newMessage += new EventHandler<NewMessageEventArgs>(OnNewMessage);
        }

        /// <summary>
        /// Starts the worker thread and the poll; the first tick runs at once.
        /// </summary>
        public void InitFrameSettings()
        {
            m_pDeviceProxy.InitDMMDeviceProxy();
            Thread pThread = new Thread(new ParameterizedThreadStart(m_pWorkThreadModule.ThreadFunc));
            pThread.IsBackground = true;
            pThread.Start();
            m_pDeviceProxy.CurrentViewMode = tagViewMode.COMMON_VIEW_MODE;
            // Fires once; each tick re-arms it, so ticks never overlap.
            m_pFrameTimer = new System.Threading.Timer(new TimerCallback(OnFrameTimerEvent), null, 0, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Stops the poll. The frame stays subscribed, so the close message that follows still
        /// stops the worker thread.
        /// </summary>
        public void Dispose()
        {
            lock (m_objLock)
            {
                m_bDisposed = true;
                if (m_pFrameTimer != null)
                {
                    m_pFrameTimer.Dispose();
                }
            }
        }

        private void OnFrameTimerEvent(object state)
        {
            bool bOnline;
            bool bResetUpdateData;
            tagViewMode nViewMode;
            lock (m_objLock)
            {
                if (m_bDisposed)
                {
                    return;
                }
                m_pDeviceProxy.UpdateCommunication(m_bOnline && !m_bReconnect);
                m_bReconnect = false;
                bool bWasOnline = m_bOnline;
                m_bOnline = m_pDocument.GetCurrentDeviceOnline();
                if (m_bOnline && !bWasOnline && IsLiveView())
                {
                    m_pMenu.SetDeviceModeAndGenMenu(m_pDeviceProxy.GetCurrentMeasMode());
                    // A good firmware file of another version than the instrument's is offered.
                    if (m_pDeviceProxy.GetUpgradeFileIsCRC() &&
                        !m_pDeviceProxy.GetUpgradeFileVersion().Equals(m_pDeviceProxy.GetFirmwareUpgradeVersion()))
                    {
                        m_pDeviceProxy.ShowUpgradeTips = true;
                        m_pMenu.GenMenuTrigAndUtility("UPGRADE");
                    }
                }
                // A finished data log is read back once, then its menu is shown.
                if (m_pDeviceProxy.CurrentViewMode == tagViewMode.DATALOG_VIEW_READ_MODE && m_pDeviceProxy.FirstIntoReadView)
                {
                    m_pDeviceProxy.FirstIntoReadView = false;
                    m_pDeviceProxy.ShowProgressBar = false;
                    m_pDeviceProxy.StartReadAllDataLogData();
                    m_pMenu.GenMenuTrigAndUtility("DATALOG");
                }
                if (m_pDeviceProxy.IsShowDataLogAtRangeAutoTips)
                {
                    m_pDeviceProxy.DataLogAtRangeAutoCount++;
                    if (m_pDeviceProxy.DataLogAtRangeAutoCount >= m_nRangeAutoTipsTicks)
                    {
                        m_pDeviceProxy.IsShowDataLogAtRangeAutoTips = false;
                    }
                }
                m_pDeviceProxy.IsUpdateShowAsterisk = !m_pDeviceProxy.IsUpdateShowAsterisk;
                bOnline = m_bOnline;
                bResetUpdateData = m_pDeviceProxy.IsResetUpdateData;
                nViewMode = m_pDeviceProxy.CurrentViewMode;
            }

            // Outside the lock: the window refreshes on its own thread and waits for it.
            m_pDocument.UpdateView(bOnline);

            lock (m_objLock)
            {
                // The chart dialog has closed by now; the view shown before it comes back.
                if (nViewMode == tagViewMode.DATALOG_VIEW_GRAPH_MODE)
                {
                    m_pDeviceProxy.CurrentViewMode = m_nPrevViewMode;
                }
                else
                {
                    m_nPrevViewMode = nViewMode;
                }
                if (bResetUpdateData)
                {
                    m_pDeviceProxy.IsResetUpdateData = false;
                }
                int nDueTime = m_nTimerPeriod;
                if (m_pDeviceProxy.RestartFrameTimer)
                {
                    m_pDeviceProxy.RestartFrameTimer = false;
                    nDueTime = 0;
                }
                if (!m_bDisposed)
                {
                    m_pFrameTimer.Change(nDueTime, System.Threading.Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// The live reading shows: no data log view and no upgrade offer, run or result.
        /// </summary>
        private bool IsLiveView()
        {
            return m_pDeviceProxy.CurrentViewMode == tagViewMode.COMMON_VIEW_MODE && !m_pDeviceProxy.ShowUpgradeTips &&
                !m_pDeviceProxy.ShowUpgradeProcess && !m_pDeviceProxy.ShowUpgradeResult;
        }

        /// <summary>
        /// Handles one message of the window: Flag says what was pressed, Position or Data which.
        /// </summary>
        private void OnNewMessage(object sender, NewMessageEventArgs e)
        {
            tagMessageInfo Info = e.m_Info;
            lock (m_objLock)
            {
                // While the log is read back or the upgrade runs, only close is taken.
                if ((m_pDeviceProxy.CurrentViewMode == tagViewMode.DATALOG_VIEW_READ_MODE || m_pDeviceProxy.ShowUpgradeProcess) && Info.Flag != 9)
                {
                    return;
                }
                // A data log view or the upgrade offer or result keeps its menu: its own soft keys
                // (Exit, Upgrade, Cancel) lead out.
                if (!IsLiveView() && (Info.Flag == 0 || Info.Flag == 1 || Info.Flag == 5 || Info.Flag == 11))
                {
                    return;
                }
                switch (Info.Flag)
                {
                    case 0:     // function key
                        if (m_pMenu.SetDeviceModeAndGenMenu(Info.Data))
                        {
                            m_pDeviceProxy.IsResetUpdateData = true;
                        }
                        break;
                    case 1:     // Math / Config
                        m_pMenu.GenMenuByBtn(Info.Data);
                        break;
                    case 2:     // soft key 1..6
                        if (m_pMenu.GenMenuByF(Info.Position, m_pDeviceProxy.GetDataLogRunState()))
                        {
                            m_pMenu.OnCommand(m_pMenu.GetMenuID());
                        }
                        break;
                    case 3:     // menu ID
                        m_pMenu.OnCommand(Info.Position);
                        break;
                    case 4:     // arrows: 0 up, 1 down, 2 left, 3 right
                        if (m_pDeviceProxy.Keyboard)
                        {
                            m_pMenu.OnCommand(m_nEditArrowIDs[Info.Position]);
                        }
                        else
                        {
                            // Up and right step the range up (ID 1), down and left down (ID 2).
                            m_pMenu.OnCommand((Info.Position == 0 || Info.Position == 3) ? 1 : 2);
                        }
                        break;
                    case 5:     // DATA / Utility
                        m_pMenu.GenMenuTrigAndUtility(Info.Data);
                        break;
                    case 6:     // one typed character
                        m_pDeviceProxy.ReplaceEditValue(Info.Data[0]);
                        break;
                    case 7:     // 0 USB, 1 LAN, connected on the next tick
                        m_pDeviceProxy.SelectCommunication(Info.Position);
                        m_bReconnect = true;
                        break;
                    case 8:     // new LAN address, connected on the next tick
                        m_pDeviceProxy.NewCommIPAddr = Info.Data;
                        break;
                    case 9:     // close
                        m_pWorkThreadModule.bExitThread = true;
                        break;
                    case 10:    // Save
                        m_pDeviceProxy.SetCurrentProfile();
                        break;
                    case 11:    // Shift + Auto
                        m_pMenu.GetMenuFromBack();
                        break;
                }
            }
        }
    }
}
