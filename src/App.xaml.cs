/*
 * Keeps one copy of the app running: on start it searches for another process with the same name,
 * restores and brings forward that process's main window, and ends this one; otherwise startup
 * goes on as usual.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace Lorraria.DMM
{
    public partial class App
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);

            foreach(Process process in processes)
            {
                if (process.Id != current.Id)
                {
                    //显示窗口
                    DMMDeviceInterface.ShowWindow(process.MainWindowHandle, SW_SHOWNORMAL);
                    //激活窗口
                    DMMDeviceInterface.SetForegroundWindow(process.MainWindowHandle);
                    // Exit code 0 ends this second copy at once, before base.OnStartup can open
                    // any window.
                    Environment.Exit(0);
                    return;
                }
            }
            base.OnStartup(e);
        }
        const int SW_SHOWNORMAL = 1; // 以原来大小显示窗口
    }
}
