/*
 * Dialog that edits the LAN address of the instrument. SetWindowHandle must be called before the
 * dialog is shown, so that it remembers the main window and fills the text box with the current
 * address. OK passes the trimmed text to the main window and closes; Cancel closes with no change.
 * Without a main window, OK only closes.
 */
using System.Windows;
using System.Windows.Input;

namespace Lorraria.DMM
{
    /// <summary>
    /// IP.xaml 的交互逻辑
    /// </summary>
    public partial class IP : Window
    {
        private MainWindow m_pMainWindow;

        public IP()
        {
            this.InitializeComponent();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// The text box starts with the address the instrument is reached at.
        /// </summary>
        public void SetWindowHandle(MainWindow pWindow)
        {
            m_pMainWindow = pWindow;
            tb_ip.Text = m_pMainWindow.GetCurrentIPAddr();
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            if (m_pMainWindow != null)
            {
                m_pMainWindow.ChangeIPAddress(tb_ip.Text.Trim());
            }
            this.Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Drag_ip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging the element this handler is attached to.
            DragMove();//左键拖动
        }
    }
}
