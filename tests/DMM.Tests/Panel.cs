using System;
using System.Linq;
using System.Threading;

namespace Lorraria.DMM.Tests
{
    /// <summary>
    /// The program's parts joined as DMMFrame joins them (worker thread, device proxy, menu
    /// parser), on the instrument stand-in, connected over USB and reset to its power-on state.
    /// </summary>
    sealed class Panel : IDisposable
    {
        public readonly DMMDeviceProxy Proxy = new DMMDeviceProxy();
        public readonly WorkThreadModule Worker = new WorkThreadModule();
        public readonly MenuParser Menu;
        private readonly Thread m_pThread;

        public Panel()
        {
            Proxy.pWorkThreadModual = Worker;
            Menu = new MenuParser(Proxy);
            Proxy.InitDMMDeviceProxy();
            m_pThread = new Thread(Worker.ThreadFunc);
            m_pThread.IsBackground = true;
            m_pThread.Start();
            Proxy.CurrentViewMode = tagViewMode.COMMON_VIEW_MODE;
            Proxy.SelectCommunication(0);
            Proxy.UpdateCommunication(false);
            Send("*RST");
        }

        /// <summary>
        /// Sends one command through the worker thread and returns the reply.
        /// </summary>
        public string Send(string strCommand)
        {
            string strResult = "";
            Worker.ExecutiveCommand(strCommand, ref strResult);
            return strResult;
        }

        /// <summary>
        /// A soft key press as the frame handles it (message 2).
        /// </summary>
        public bool Press(int nPos)
        {
            if (!Menu.GenMenuByF(nPos, Proxy.GetDataLogRunState()))
            {
                return false;
            }
            Menu.OnCommand(Menu.GetMenuID());
            return true;
        }

        public string[] Labels()
        {
            return Menu.GetMenuList().Select(m => m.strName).ToArray();
        }

        public static bool WaitUntil(Func<bool> pCondition)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(10);
            while (!pCondition())
            {
                if (DateTime.Now > dtEnd)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        public void Dispose()
        {
            Worker.bExitThread = true;
            m_pThread.Join();
        }
    }
}
