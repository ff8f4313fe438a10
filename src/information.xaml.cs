/*
 * About window listing software version, serial number, hardware version and firmware version,
 * read from the MainWindow given to SetWindowHandle. A one-shot threading timer fires at once and
 * re-arms itself for 5 seconds after each refresh. Closing the window disposes the timer. Other
 * handlers open mail, a web page, an update program and a help file.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Data;
using System.Threading;
using System.Diagnostics;

namespace Lorraria.DMM
{
    /// <summary>
    /// information.xaml 的交互逻辑
    /// </summary>
    public partial class information : Window
    {
        private MainWindow m_pMainWindow;
        private System.Threading.Timer m_pDispTimer;

        public information()
        {
            this.InitializeComponent();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            // A due time of 0 with an infinite period fires once immediately on a pool thread.
            // This can be before SetWindowHandle runs, in which case the first refresh does
            // nothing.
            m_pDispTimer = new System.Threading.Timer(new TimerCallback(OnDispTimerEvent), null, 0, System.Threading.Timeout.Infinite);      
        }

        private void OnDispTimerEvent(object state)
        {
            // The window's controls belong to the UI thread, so the refresh runs there. Invoke
            // blocks this pool thread until it completes.
            this.Dispatcher.Invoke(new UpdateDelegate(UpdateProxy));
            try
            {
                // Re-arming only after the refresh finishes means refreshes never overlap.
                m_pDispTimer.Change(5 * 1000, System.Threading.Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
                // The window was closed while this refresh waited for the UI thread.
            }
        }

        public delegate void UpdateDelegate();

        public void UpdateProxy()
        {
            // No rows are filled until a main window has been set.
            if (m_pMainWindow != null)
            {
                SetVersionInfo();
            }
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // However the window is closed, the periodic refresh stops with it; a refresh already
            // waiting for the UI thread then ends without re-arming it.
            m_pDispTimer.Dispose();
            base.OnClosed(e);
        }

        private void Drag_ip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();//左键拖动
        }

        private void tb_mail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Starting a mailto target lets the shell open the default mail handler.
            Process.Start("MailTo:support@vendor.example");
        }

        private void tb_links_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The shell opens this address in the default browser.
            Process.Start("http://www.vendor.example/digital-multimeter/DMM6000.asp");
        }

        private void SetVersionInfo()
        {
            lv_about_info.DataContext = CreateAboutInfo();
        }

        public void SetWindowHandle(MainWindow pWindow)
        {
            m_pMainWindow = pWindow;
        }

        private DataTable CreateAboutInfo()
        {
            // Holds Name and Version columns for the list binding. Without a main window the table
            // has no rows.
            DataTable table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Version", typeof(string));

            if (m_pMainWindow != null)
            {
                table.Rows.Add("软件版本", m_pMainWindow.GetSoftwareVersion());
                table.Rows.Add("设备序列号", m_pMainWindow.GetSerialNumber());
                table.Rows.Add("硬件版本", m_pMainWindow.GetHardwareVersion());
                table.Rows.Add("固件版本", m_pMainWindow.GetFirmwareVersion());
            }

            return table;
        }

        private void tb_update_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The update program is looked for one directory above the application base. It starts
            // without arguments, and only if the file exists.
            string strPath = AppDomain.CurrentDomain.BaseDirectory + @"..\update.EXE"; //启动更新程序
            if (System.IO.File.Exists(strPath))
            {                
                System.Diagnostics.Process.Start(strPath, "");
            }
        }

        private void tb_help_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Help opens only if the file exists in the doc folder next to the application
            // directory.
            string strPath = AppDomain.CurrentDomain.BaseDirectory + @"..\doc\DMM6000_User_Manual.chm";
            if (System.IO.File.Exists(strPath))
            {
                System.Diagnostics.Process.Start(strPath); 
            }
        }
    }
}
