/*
 * Code-behind for an instrument front-panel window: button clicks and keys on the read-out box
 * become tagMessageInfo messages, and refresh calls redraw the panel from a DMMDocument. Input
 * handlers fill the shared Info field with a Flag plus either a Position or Data and pass it to
 * SendMessageInfo. SendMessageInfo forwards the message to the MessageManager only while online,
 * during a communication change, while closing, or in a datalog info, list or graph view.
 * Refreshes arrive through Update, which marshals onto the UI thread and runs UpdateProxy.
 * UpdateProxy records the online state, swaps the visible canvas when the view mode changes, and
 * redraws that view, the comm selector, the shift button and the saving overlay. The document is
 * assigned from outside through the Document property, and until then every refresh returns early.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.Reflection;

namespace Lorraria.DMM
{
    public partial class MainWindow : Window 
    {
        /// <summary>
        /// Signature used to cast UpdateProxy so Dispatcher.Invoke can call it with the online
        /// flag.
        /// </summary>
        public delegate void UpdateDelegate(bool bOnline);
        
        /// <summary>
        /// Win32 GetKeyState reads the state of a virtual key: the high bit, which makes the short
        /// negative, means the key is held, and the low bit means a toggle key is on.
        /// </summary>
        [DllImport("user32.dll",CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern short GetKeyState(int keyCode);

        /// <summary>
        /// Standard Win32 virtual-key codes for Caps Lock and Shift, passed to GetKeyState when
        /// letter keys are typed.
        /// </summary>
        private const int VK_CAPITAL = 0x14;
        private const int VK_SHIFT = 0x10;
        
        /// <summary>
        /// Created in the constructor and handed to DMMFrame as well; every outgoing message goes
        /// through its SendMassage.
        /// </summary>
        private MessageManager m_pManager;
        private DMMFrame m_pFrame;
        /// <summary>
        /// One message object reused by every handler. Each handler sets only the members it needs,
        /// so the other members keep whatever an earlier handler left in them.
        /// </summary>
        private tagMessageInfo Info;
        /// <summary>
        /// Toggled by the Shift button. Mode buttons read it to pick their shifted command and then
        /// clear it, so a shift applies to one press only.
        /// </summary>
        private bool m_bShift;
        /// <summary>
        /// Set by the LAN, USB and IP-address requests so that their message passes SendMessageInfo
        /// while offline. It is cleared again on every message that is actually sent.
        /// </summary>
        private bool m_bCommExchange;
        /// <summary>
        /// Set once by CloseEvent. It lets the closing message through while offline, blocks a
        /// second close sequence, and decides whether Window_Closing cancels.
        /// </summary>
        private bool m_bCloseApp;
        
        /// <summary>
        /// Stays null until the Document property is assigned. Every reader checks for null first
        /// and falls back to doing nothing, an empty string or the common view.
        /// </summary>
        private DMMDocument m_pDocement;

        /// <summary>
        /// Refreshed from the document on each UpdateProxy call and used to pick the Chinese or
        /// English text for all fixed labels.
        /// </summary>
        private bool m_bIsChineseLang = true;
        /// <summary>
        /// Tracks which kind of content tb_data last showed, so that UpdateData clears the box only
        /// when the content kind changes.
        /// </summary>
        private tagDataMode m_pCurrentDataMode = tagDataMode.MEASURE_DATA;

        /// <summary>
        /// The view mode whose canvas is currently shown; SwitchView hides this one before showing
        /// the new mode.
        /// </summary>
        private tagViewMode m_pPreViewMode;
        private bool m_bIsSwitchOnline;     //Offline to online.
        /// <summary>
        /// Online flag from the most recent UpdateProxy call; most update methods read this field
        /// rather than their bOnline parameter.
        /// </summary>
        private bool m_bIsOnline;
        
        public MainWindow()
        {
            // InitializeComponent must run first so that the named XAML elements exist before any
            // handler or update touches them.
            InitializeComponent();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.m_pManager = new MessageManager();
            // The frame receives the same message manager and this window. It is disposed by
            // CloseEvent.
            this.m_pFrame = new DMMFrame(this.m_pManager, this);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {          
            // Frame settings are applied only once the window has loaded, and the read-out box
            // handlers are attached after that, as the warning comment requires.
            if(this.m_pFrame != null)
            {
                this.m_pFrame.InitFrameSettings();
            }

            //警告!!! 在Window加载完成后再注册TextBox事件
  
            tb_data.PreviewKeyDown += new KeyEventHandler(OnPreviewKeyDown);
            tb_data.TextChanged += new TextChangedEventHandler(OnTextChanged);
            tb_data.PreviewMouseDown += new MouseButtonEventHandler(OnPreviewMouseDown);
            tb_data.PreviewMouseRightButtonUp += new MouseButtonEventHandler(OnPreviewMouseRightButtonUp);
            tb_data.LostFocus += new RoutedEventHandler(OnLostFocus);
            // The handlers below swallow mouse presses, right-button release and lost focus, and
            // OnPreviewKeyDown marks every key handled. The box therefore only shows text and is
            // never edited directly; UpdateData also refocuses it on each refresh.
            tb_data.Focus();

            // 后台完成自动更新
            String strFilePath = System.AppDomain.CurrentDomain.BaseDirectory + "..\\update.EXE";
            // An update program one directory above the application base directory is started with
            // "/SilentCheck" only if the file exists; otherwise startup continues without it.
            if (System.IO.File.Exists(strFilePath)) 
            {
                System.Diagnostics.Process.Start(strFilePath, "/SilentCheck");
            }
        }

        /// <summary>
        /// Marking LostFocus handled stops the routed event from bubbling past the read-out box.
        /// </summary>
        protected void OnLostFocus(object sender, RoutedEventArgs args)
        {
            args.Handled = true;
        }

        protected void OnPreviewMouseRightButtonUp(object sender, RoutedEventArgs args)
        {
            args.Handled = true;
        }

        protected void OnPreviewMouseDown(object sender, RoutedEventArgs args)
        {
            args.Handled = true;  
        }

        /// <summary>
        /// Attached in Window_Loaded but does nothing; text changes made by UpdateData have no side
        /// effects here.
        /// </summary>
        protected void OnTextChanged(object sender, RoutedEventArgs args)
        {
        }
     
        /// <summary>
        /// Turns keys pressed in the read-out box into messages, but only when a document exists
        /// and reports the keyboard as active. Letters and Backspace additionally require the
        /// character keyboard. Any other key, or any key when the keyboard is inactive, sends
        /// nothing.
        /// </summary>
        protected void OnPreviewKeyDown(object sender, KeyEventArgs args)
        {
            if (m_pDocement != null && m_pDocement.GetCurrentKeyboard())
            {
                // The four arrow keys share Flag 3 and differ only in the Position value sent.
                if (args.Key == Key.Left)
                {
                    //左方向键
                    Info.Flag = 3;
                    Info.Position = 43;
                    this.SendMessageInfo(Info);
                }
                else if (args.Key == Key.Right)
                {
                    //右方向键
                    Info.Flag = 3;
                    Info.Position = 42;
                    SendMessageInfo(Info);
                }
                else if (args.Key == Key.Up)
                {
                    //上方向键
                    Info.Flag = 3;
                    Info.Position = 40;
                    SendMessageInfo(Info);
                }
                else if (args.Key == Key.Down)
                {
                    //下方向键
                    Info.Flag = 3;
                    Info.Position = 41;
                    SendMessageInfo(Info);
                }
                else if ((int)args.Key >= (int)Key.D0 && (int)args.Key <= (int)Key.D9)
                {
                    //数字键：0 - 9
                    Info.Flag = 6;
                    // The digit is the key's offset from D0. For example, Key.D7 minus Key.D0
                    // gives 7, sent as the text "7". The numeric keypad branch below does the same
                    // from NumPad0.
                    Info.Data = ((int)args.Key - (int)Key.D0).ToString();
                    SendMessageInfo(Info);
                }
                else if ((int)args.Key >= (int)Key.NumPad0 && (int)args.Key <= (int)Key.NumPad9)
                {
                    //数字键盘键：0 - 9
                    Info.Flag = 6;
                    Info.Data = ((int)args.Key - (int)Key.NumPad0).ToString();
                    SendMessageInfo(Info);
                }
                else if ((int)args.Key >= (int)Key.A && (int)args.Key <= (int)Key.Z && m_pDocement.GetCurrentCharKeyboard())
                {
                    //字母键：A - Z
                    int nCapValue = GetKeyState(VK_CAPITAL);
                    // Caps counts as on only when its state value is positive. Shift counts as
                    // held when its value is negative.
                    int nShiftValue = GetKeyState(VK_SHIFT);

                    Boolean bCap = nCapValue > 0;
                    Boolean bShift = nShiftValue < 0;

                    String strValue = "";
                    
                    // Upper case is used when exactly one of Caps and Shift is active. Caps on
                    // with Shift up gives "A", but Caps on with Shift held gives "a", as does
                    // neither.
                    if (bCap != bShift)
                    {
                        strValue = args.Key.ToString().ToUpper();
                    }
                    else 
                    {
                        strValue = args.Key.ToString().ToLower();
                    }
                    
                    Info.Flag = 6;
                    Info.Data = strValue;
                    SendMessageInfo(Info);
                }
                else if (args.Key == Key.Back && m_pDocement.GetCurrentCharKeyboard())
                {
                    //退格键
                    Info.Flag = 6;
                    // Backspace is sent as Flag 6 with a single space as Data, the same flag used
                    // for typed characters.
                    Info.Data = " ";
                    SendMessageInfo(Info);
                }
            }
            // Always handled, whether or not a message was sent, so no keystroke ever changes the
            // text box itself.
            args.Handled = true;   
        }

        /// <summary>
        /// The parameter shadows the Info field; callers pass the field itself. The shift button
        /// style is refreshed first so it reflects any m_bShift change made by the caller.
        /// </summary>
        private void SendMessageInfo(tagMessageInfo Info)
        {
            this.SwitchShiftStyle();
            // Without a document the view is treated as the common view, so the datalog exceptions
            // below do not apply.
            tagViewMode currentViewMode = this.m_pDocement != null ? this.m_pDocement.GetCurrentViewMode() : tagViewMode.COMMON_VIEW_MODE;
            // While offline, a message goes out only during a communication change, while closing,
            // or in the datalog info, list or graph view. For example, an F1 press while offline
            // in the common view is dropped here without reaching the manager.
            if (!this.m_bIsOnline && 
                !m_bCommExchange &&
                !m_bCloseApp &&
                currentViewMode != tagViewMode.DATALOG_VIEW_INFO_MODE &&
                currentViewMode != tagViewMode.DATALOG_VIEW_LIST_MODE &&
                currentViewMode != tagViewMode.DATALOG_VIEW_GRAPH_MODE)
            {
                return;
            }
            if (this.m_pManager != null)
            {
                // The exchange flag is consumed by whichever message is sent next, so a LAN or USB
                // selection lets exactly one offline message through.
                this.m_bCommExchange = false;
                this.m_pManager.SendMassage(Info);
            }
        }

        /// <summary>
        /// Lets the user drag the window by the element wired to this handler; DragMove requires
        /// the left button to be down.
        /// </summary>
        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void CloseEvent()
        {
            // Closing is refused while datalog data is being saved. Hiding, frame disposal and the
            // close message are skipped in that case, and once they have been done.
            if (m_bCloseApp || (m_pDocement != null && m_pDocement.GetCurrentIsSavingDataLogData()))
            {
                return;
            }
            this.Hide();
            // The flag must be set before SendMessageInfo below, or the offline check there would
            // drop the closing message.
            m_bCloseApp = true;
            if (m_pFrame != null)
            {
                this.m_pFrame.Dispose();
            }

            // Flag 9 is sent after the frame has been disposed and the window hidden.
            Info.Flag = 9;
            this.SendMessageInfo(Info);
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseEvent();
            // Close raises Window_Closing, which calls CloseEvent again. That second call returns
            // at once because m_bCloseApp is already set, or, during a save, the close is
            // cancelled.
            Application.Current.MainWindow.Close();
        }

        private void miniBtn_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// The mode buttons (DCV, Res, Cont, ACV, Freq) share one pattern. Each sends Flag 0 with
        /// the shifted name when Shift is active and the plain name otherwise, then clears Shift.
        /// </summary>
        private void DCV_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 0;
            if (m_bShift)
            {
                Info.Data = "DCI";
            }else
            {
                Info.Data = "DCV";
            }  
            // Shift is cleared before sending so that SwitchShiftStyle, called inside
            // SendMessageInfo, restores the normal button style in the same step.
            m_bShift = false;
            SendMessageInfo(Info);
        }

        private void Res_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 0;
            if (m_bShift)
            {
                Info.Data = "FRES";
            }
            else
            {
                Info.Data = "RES";
            }  
            m_bShift = false;
            SendMessageInfo(Info);
        }

        private void Cont_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 0;
            if (m_bShift)
            { 
                Info.Data = "DIOD";
            }
            else
            {
                Info.Data = "CONT";
            }  
            m_bShift = false;
            SendMessageInfo(Info);
        }

        private void ACV_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 0;
            if (m_bShift)
            {
                Info.Data = "ACI";
            }
            else
            {
                Info.Data = "ACV";
            }  
            m_bShift = false;
            SendMessageInfo(Info);
        }

        private void Freq_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 0;
            if (m_bShift)
            {
                Info.Data = "CAP";
            }
            else
            {
                Info.Data = "FREQ";
            }  
            m_bShift = false;
            SendMessageInfo(Info);
        }

        /// <summary>
        /// Unlike the mode buttons above, the shifted press also changes the Flag, from 0 to 5.
        /// </summary>
        private void Temp_Click(object sender, RoutedEventArgs e)
        {
            if (m_bShift)
            {
                Info.Flag = 5;
                Info.Data = "DATA";
            }
            else
            {
                Info.Flag = 0;
                Info.Data = "TEMP";
            }
            m_bShift = false;
            SendMessageInfo(Info);
        }

        /// <summary>
        /// The unshifted press sends a Position with Flag 3; the shifted press sends Data "Math"
        /// with Flag 1.
        /// </summary>
        private void NULL_Click(object sender, RoutedEventArgs e)
        {
            if (m_bShift)
            {
                Info.Flag = 1;
                Info.Data = "Math";
            }
            else
            {
                Info.Flag = 3;
                Info.Position = 28;
            }
            m_bShift = false;
            SendMessageInfo(Info);
        }

        private void Config_Click(object sender, RoutedEventArgs e)
        {
            if (m_bShift)
            {
                Info.Flag = 5;
                Info.Data = "Utility";
            }
            else
            {
                Info.Flag = 1;
                Info.Data = "Config";
            }
            m_bShift = false;
            SendMessageInfo(Info);
        }

        /// <summary>
        /// The shifted press sets only Flag 11, so Position and Data go out with whatever the last
        /// handler left in Info.
        /// </summary>
        private void Auto_Click(object sender, RoutedEventArgs e)
        {
            if (m_bShift)
            {
                Info.Flag = 11;
            }
            else
            {
                Info.Flag = 3;
                Info.Position = 33;
            }
            m_bShift = false;
            SendMessageInfo(Info);
        }

        /// <summary>
        /// Both cases use Flag 3; only the Position differs between the shifted and unshifted
        /// press.
        /// </summary>
        private void Trigger_Click(object sender, RoutedEventArgs e)
        {
            if (m_bShift)
            {
                Info.Flag = 3;
                Info.Position = 67;
            }
            else
            {
                Info.Flag = 3;
                Info.Position = 61;
            }
            m_bShift = false;
            SendMessageInfo(Info);
        }

        /// <summary>
        /// When Shift is active, the press opens the user manual file from the doc folder if it
        /// exists and sends nothing. Shift is cleared here without restyling the button; the style
        /// catches up on the next SwitchShiftStyle call.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (m_bShift)
            {
                String strFilePath = System.AppDomain.CurrentDomain.BaseDirectory + "..\\doc\\DMM6000_User_Manual.chm";
                if (System.IO.File.Exists(strFilePath))
                {
                    System.Diagnostics.Process.Start(strFilePath);
                }
                m_bShift = false;
                return;
            }
            Info.Flag = 10;
            SendMessageInfo(Info);
        }

        /// <summary>
        /// Changes only the local Shift state and the button style; nothing is sent until the next
        /// mode button press.
        /// </summary>
        private void Shift_Click(object sender, RoutedEventArgs e)
        {
            m_bShift = !m_bShift;
            this.SwitchShiftStyle();
        }

        /// <summary>
        /// The six soft keys F1 to F6 send Flag 2 with their own number, 1 to 6, as the Position.
        /// They leave Shift unchanged.
        /// </summary>
        private void F1_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 2;
            Info.Position = 1;
            SendMessageInfo(Info);
        }

        private void F2_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 2;
            Info.Position = 2;
            SendMessageInfo(Info);
        }

        private void F3_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 2;
            Info.Position = 3;
            SendMessageInfo(Info);
        }

        private void F4_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 2;
            Info.Position = 4;
            SendMessageInfo(Info);
        }

        private void F5_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 2;
            Info.Position = 5;
            SendMessageInfo(Info);
        }

        private void F6_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 2;
            Info.Position = 6;
            SendMessageInfo(Info);
        }

        /// <summary>
        /// LAN sends Position 1 and USB sends Position 0 under Flag 7. Both set the exchange flag
        /// first so the request passes SendMessageInfo even while offline.
        /// </summary>
        private void LAN_Selected(object sender, RoutedEventArgs e)
        {	
            m_bCommExchange = true;
            Info.Flag = 7;
            Info.Position = 1;          
            SendMessageInfo(Info);
        }

        private void USB_Selected(object sender, RoutedEventArgs e)
        {
            m_bCommExchange = true;
            Info.Flag = 7;
            Info.Position = 0;
            SendMessageInfo(Info);
        }

        /// <summary>
        /// The on-screen arrow buttons use Flag 4 with Positions 0 (up), 1 (down), 2 (left) and 3
        /// (right). The keyboard arrows use Flag 3 instead.
        /// </summary>
        private void Up_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 4;
            Info.Position = 0;
            SendMessageInfo(Info);
        }

        private void Left_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 4;
            Info.Position = 2;
            SendMessageInfo(Info);
        }

        private void Down_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 4;
            Info.Position = 1;
            SendMessageInfo(Info);
        }

        private void Right_Click(object sender, RoutedEventArgs e)
        {
            Info.Flag = 4;
            Info.Position = 3;
            SendMessageInfo(Info);
        }

        /// <summary>
        /// Sends the new address as Data under Flag 8, again marked as a communication change so
        /// that it is sent while offline.
        /// </summary>
        public void ChangeIPAddress(String strIP)
        {
            m_bCommExchange = true;
            Info.Flag = 8;
            Info.Data = strIP;
            SendMessageInfo(Info);
        }

        /// <summary>
        /// The getters below return an empty string until a document is assigned.
        /// </summary>
        public String GetCurrentIPAddr()
        {
            if (m_pDocement != null)
            {
                return m_pDocement.GetCurrentIPAddr();
            }
            return "";
        }
     
        public String GetHardwareVersion()
        {
            String strRetValue = "";
            if (m_pDocement != null)
            {
                strRetValue = m_pDocement.GetCurrentHardwareVersion();
            }
            return strRetValue;
        }

        /// <summary>
        /// Taken from the entry assembly's version, not from the document.
        /// </summary>
        public String GetSoftwareVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        public String GetFirmwareVersion()
        {
            String strRetValue = "";
            if (m_pDocement != null)
            {
                strRetValue = m_pDocement.GetCurrentFirmwareVersion();
            }
            return strRetValue;
        }

        public String GetSerialNumber()
        {
            String strRetValue = "";
            if (m_pDocement != null)
            {
                strRetValue = m_pDocement.GetCurrentSerialNumber();
            }
            return strRetValue;
        }

        #region Help Function
        /// <summary>
        /// Opens the information dialog modally, owned by this window, which also receives a handle
        /// back to this window.
        /// </summary>
        private void info_Click(object sender, RoutedEventArgs e)
        {
            information information = new information();
            information.Owner = this;
            information.SetWindowHandle(this);
            information.ShowDialog();
        }
        #endregion

        /// <summary>
        /// Opens the IP dialog modally; that dialog gets this window and may call ChangeIPAddress
        /// on it.
        /// </summary>
        private void LAN_Click(object sender, RoutedEventArgs e)
        {
            IP ip = new IP();
            ip.Owner = this;
            ip.SetWindowHandle(this);
            ip.ShowDialog();
        }

        /// <summary>
        /// Runs for every close, including the title-bar close and the Close call in
        /// closeBtn_Click.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CloseEvent();
            // Refused while datalog data is being saved: the window stays open.
            e.Cancel = !m_bCloseApp;
        }

        /// <summary>
        /// Set from outside the window; all refresh and getter methods read the document through
        /// m_pDocement.
        /// </summary>
        internal DMMDocument Document
        {
            get
            {
                return this.m_pDocement;
            }
            set
            {
                this.m_pDocement = value;
            }
        }

        /// <summary>
        /// May be called from any thread. Dispatcher.Invoke runs UpdateProxy synchronously on the
        /// UI thread, and any exception raised during the invoke, including one thrown inside
        /// UpdateProxy, is written to the console and swallowed.
        /// </summary>
        public void Update(bool bOnline)
        {
            try
            {
                Dispatcher.Invoke((UpdateDelegate)UpdateProxy, bOnline);
            }
            catch (System.Exception ex)
            {
                Console.WriteLine("Dispatcher.Invoke Error.\n" + ex.Message);
            }
        }

        /// <summary>
        /// One full refresh. It stores the online state and language, swaps the canvas if the view
        /// mode changed, redraws the current view, then updates the comm selector, the shift style
        /// and the saving overlay.
        /// </summary>
        public void UpdateProxy(bool bOnline)
        {
            if (m_pDocement == null)
            {
                return;
            }

            // Set true when the new online flag differs from the previous update's.
            // UpdateCommonView then forces a full status refresh even while a datalog or progress
            // bar is running.
            m_bIsSwitchOnline = (bOnline != m_bIsOnline);
            m_bIsOnline = bOnline;
            // The power indicator is repainted on every refresh from the stored online flag.
            SwitchPowerOnOff(m_bIsOnline);
          
            m_bIsChineseLang = m_pDocement.GetCurrentSystemLanguage() == tagSystemLanguage.SYSTEM_LANG_CHINESE;

            tagViewMode pViewMode = m_pDocement.GetCurrentViewMode();
            // The graph view never becomes m_pPreViewMode and never changes the visible canvas.
            // Its dialog opens over whichever canvas was shown before.
            if (pViewMode != m_pPreViewMode)
            {
                if (pViewMode != tagViewMode.DATALOG_VIEW_GRAPH_MODE)
                {
                    this.SwitchView(pViewMode); 
                    m_pPreViewMode = pViewMode;
                }
            }
            // Runs on every refresh, even when the view did not change, so values update
            // continuously.
            this.UpdateView(pViewMode, bOnline);
            
            this.UpdateCommMode();
            this.SwitchShiftStyle();

            this.UpdateSaveDataLogDataView();
        }

        /// <summary>
        /// The old mode's canvas must be hidden before the new one is shown, because m_pPreViewMode
        /// still names the old mode at this point.
        /// </summary>
        private void SwitchView(tagViewMode pViewMode)
        {
            this.SetViewShow(m_pPreViewMode, false);
            this.SetViewShow(pViewMode, true);
        }

        /// <summary>
        /// Shows or hides the canvas that belongs to a view mode. The graph mode and any unlisted
        /// mode have no canvas and are ignored.
        /// </summary>
        private void SetViewShow(tagViewMode pViewMode, bool bShow)
        {
            switch(pViewMode)
            {
                case tagViewMode.COMMON_VIEW_MODE:
                    common_canvas.Visibility = bShow ? Visibility.Visible : Visibility.Hidden;
                    // Hiding the common view also hides its progress label, which UpdateDataArea
                    // may have made visible.
                    if (!bShow) 
                    {
                        tb_common_progress_value.Visibility = Visibility.Hidden;
                    }
                    break;
                case tagViewMode.DATALOG_VIEW_INFO_MODE:
                    datalog_info_canvas.Visibility = bShow ? Visibility.Visible : Visibility.Hidden;
                    break;
                case tagViewMode.DATALOG_VIEW_LIST_MODE:
                    datalog_list_canvas.Visibility = bShow ? Visibility.Visible : Visibility.Hidden;                
                    break;
                case tagViewMode.DATALOG_VIEW_READ_MODE:
                    datalog_read_canvas.Visibility = bShow ? Visibility.Visible : Visibility.Hidden;
                    // Leaving the read view resets its progress bar to zero, so the next read
                    // starts from an empty bar.
                    if (datalog_read_canvas.Visibility == Visibility.Hidden) 
                    {
                        pb_datalog_data_read.Value = 0;
                    }
                    break;
                case tagViewMode.DATALOG_VIEW_GRAPH_MODE:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Dispatches to the per-view refresh; an unlisted view mode redraws nothing.
        /// </summary>
        private void UpdateView(tagViewMode pViewMode, bool bOnline)
        {
            switch (pViewMode)
            {
                case tagViewMode.COMMON_VIEW_MODE:
                    this.UpdateCommonView(bOnline);
                    break;
                case tagViewMode.DATALOG_VIEW_INFO_MODE:
                    this.UpdateDataLogInfoView();
                    break;
                case tagViewMode.DATALOG_VIEW_LIST_MODE:
                    this.UpdateDataLogListView();
                    break;
                case tagViewMode.DATALOG_VIEW_GRAPH_MODE:
                    this.UpdateDataLogGraphView();
                    break;
                case tagViewMode.DATALOG_VIEW_READ_MODE:
                    this.UpdateDataLogReadView();
                    break;
            }
        }

        /// <summary>
        /// Refreshes the common view. During a firmware upgrade only the data area, which then
        /// shows the progress bar, is redrawn, and the menu and status fields are left untouched.
        /// </summary>
        private void UpdateCommonView(Boolean bOnline)
        {
            if (m_pDocement == null)
            {
                return;
            }

            //升级
            if (m_pDocement.GetCurrentShowUpgradeProcess())
            {
                this.UpdateDataArea(bOnline);
                return;   
            }

            this.UpdateMenu();
           


            // The slow-reading marker is cleared before every refresh. UpdateData sets it again
            // only when the instrument asks for it.
            this.tb_running_slow.Text = "";

            ////////数据采集刷新或仪表显示进度条////////
            this.UpdateDataArea(bOnline);

            // The status fields, terminals, panel image and USB icons are redrawn when offline, on
            // the refresh where the online state changed, or when neither a datalog nor a progress
            // bar is running. For example, online with a datalog running they stay as they were.
            if (!m_bIsOnline || m_bIsSwitchOnline || (m_pDocement.GetCurrentDataLogIsRunning() == false && m_pDocement.GetCurrentShowProgressBar() == false))//数据采集会中断通讯导致闪屏↓，这里判断只有通讯在线且数据采集结束情况给出刷新
            {
                this.UpdateState();
                this.UpdateMenuTerminal();
                this.SwitchFrontRearPanel();
                this.SwitchUSBConnection();
            }
        }

        /// <summary>
        /// Looks a TextBox up by its XAML name and sets its text; an unknown name is ignored.
        /// </summary>
        private void SetTextBoxTextValue(String strCtlName, String strValue)
        {
            TextBox tb = (TextBox)(this.FindName(strCtlName));
            if (tb != null)
            {
                tb.Text = strValue;
            }
        }

        /// <summary>
        /// Fills the datalog summary fields. The common-view progress bar is hidden here because
        /// this view does not use it.
        /// </summary>
        private void UpdateDataLogInfoView()
        {
            if (m_pDocement == null)
            {
                return;
            }

            this.UpdateMenu();
          
            if (this.pb_datalog.Visibility != Visibility.Hidden) 
            {
                this.pb_datalog.Visibility = Visibility.Hidden;
            }

            this.SetTextBoxTextValue("tb_datalog_info_type", m_pDocement.GetCurrentDataLogMeasMode());
            this.SetTextBoxTextValue("tb_datalog_info_range", m_pDocement.GetCurrentDataLogMeasRange());
            this.SetTextBoxTextValue("tb_datalog_info_counter", m_pDocement.GetCurrentDataLogTotalNumber().ToString());
            this.SetTextBoxTextValue("tb_datalog_info_max", m_pDocement.GetCurrentDataLogMaxValue());
            this.SetTextBoxTextValue("tb_datalog_info_min", m_pDocement.GetCurrentDataLogMinValue());
            this.SetTextBoxTextValue("tb_datalog_info_average", m_pDocement.GetCurrentDataLogAverageValue());
        }

        /// <summary>
        /// Fills nine visible rows starting at the document's start position. For example, start 10
        /// with four entries labels rows 10 to 18, shows the four values in the first rows and
        /// blanks rows five to nine. A null data array leaves every row unchanged.
        /// </summary>
        private void UpdateDataLogListView()
        {
            if (m_pDocement == null)
            {
                return;
            }

            this.UpdateMenu();

            /////////数据采集列表数据////////////
            String[] datalog = m_pDocement.GetCurrentDataLogData();
            int iStartPos = m_pDocement.GetCurrentDataLogStartPos();
            if (datalog != null)
            {
                int count = datalog.Length;
                for (int i = 0; i < 9; i++)
                {
                    string tbPos = "tb_datalog_pos" + (i + 1);
                    TextBox tb1 = (TextBox)(this.FindName(tbPos));
                    if (tb1 != null)
                    {
                        tb1.Text = (iStartPos + i).ToString();
                    }

                    string tbData = "tb_datalog_data" + (i + 1);
                    TextBox tb2 = (TextBox)(this.FindName(tbData));
                    if (tb2 != null)
                    {
                        if (i < count)
                        {
                            tb2.Text = datalog[i];
                        }
                        else
                        {
                            tb2.Text = "";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the graph dialog with the document's graph data and measurement mode. ShowDialog
        /// blocks this refresh until the dialog is closed, after which the reference is dropped and
        /// a garbage collection is forced.
        /// </summary>
        private void UpdateDataLogGraphView()
        {
            if (m_pDocement == null)
            {
                return;
            }

            DataLog_Window dataLog = new DataLog_Window();
            dataLog.SetDataLogSource(m_pDocement.GetGraphDataList(), m_pDocement.GetCurrentDataLogMeasMode());
            dataLog.Owner = this;
            dataLog.ShowDialog();

            dataLog = null;
            System.GC.Collect();
        }

        /// <summary>
        /// Shows read progress while online. The raw value goes to the bar, and the text divides it
        /// by ten with integer division; for example 537 gives "53% Completed.".
        /// </summary>
        private void UpdateDataLogReadView()
        {
            if (m_pDocement == null)
            {
                return;
            }

            this.UpdateMenu();
           
            if (m_bIsOnline)
            {
                datalog_read_canvas.Visibility = Visibility.Visible;

                Int32 nProgress = m_pDocement.GetCurrentProgressBarDataLogRead();
                tb_read_datalog.Text = (m_bIsChineseLang ? "正在读取采集数据，请稍候..." : "Reading Data, Please wait...");
                pb_datalog_data_read.Value = nProgress;
                tb_data_read_progress_value.Text = (nProgress / 10) + "% Completed.";
            }
            else 
            {
                datalog_read_canvas.Visibility = Visibility.Hidden;
            }
        }
       
        /// <summary>
        /// Fills the status fields while online and blanks all of them while offline.
        /// </summary>
        private void UpdateState()
        {
            if (this.m_pDocement == null)
            {
                return;
            }

            if (m_bIsOnline)
            {
                String strMeasureMode = m_pDocement.GetCurrentMeasureMode();

                tb_mode.Text = strMeasureMode;
                tb_range.Text = m_pDocement.GetCurrentRangeString();
                // The impedance field is shared: it shows impedance in DCV, the bandwidth string
                // in ACV or ACI, and nothing in other modes.
                if (strMeasureMode.Equals("DCV"))
                {
                    tb_impedance.Text = m_pDocement.GetCurrentImpedance();
                }
                else if (strMeasureMode.Equals("ACV") || strMeasureMode.Equals("ACI"))
                {
                    tb_impedance.Text = m_pDocement.GetCurrentBandWidthString();
                }
                else
                {
                    tb_impedance.Text = "";
                }
                tb_calcmode.Text = m_pDocement.GetCurrentCalcMode();
                // The error label appears only when the document reports an error. The remote
                // label is always shown while online.
                tb_error.Text = (m_pDocement.GetCurrentIsHasError() ? (m_bIsChineseLang ? "错误" : "Error") : "");
                tb_remote.Text = (m_bIsChineseLang ? "远程" : "Remote");
                tb_trigger.Text = m_pDocement.GetCurrentTriggerMode();
            }
            else
            {
                tb_mode.Text = "";
                tb_range.Text = "";
                tb_impedance.Text = "";
                tb_calcmode.Text = "";
                tb_error.Text = "";
                tb_remote.Text = "";
                tb_trigger.Text = "";
            }
        }

        /// <summary>
        /// Chooses the read-out content in priority order: auto-range tip, new-firmware tip,
        /// upgrade result, then measured data. Offline the box is blanked.
        /// </summary>
        private void UpdateData(Boolean bOnline)
        {
            if (m_pDocement == null)
            {
                return;
            }

            // Focus is restored on every refresh, which keeps keyboard input arriving in
            // OnPreviewKeyDown.
            tb_data.Focus();

            if (m_bIsOnline)
            {
                //自动量程提示,此时不支持数据采集
                if (m_pDocement.GetCurrentIsShowDataLogAtRangeAutoTips())
                {
                    // Clearing the box when the content kind changes keeps the previous kind's
                    // text from showing before the new text, font size and alignment are set.
                    if (m_pCurrentDataMode != tagDataMode.NOT_SUPPORT_AUTO)
                    {
                        m_pCurrentDataMode = tagDataMode.NOT_SUPPORT_AUTO;
                        tb_data.Text = "";
                    }

                    // All three tip messages use the same fixed font size and right alignment;
                    // measured data takes its font size from the document.
                    tb_data.FontSize = 26.667;
                    tb_data.Text = m_bIsChineseLang ? "自动量程不支持数据采集!" : "Auto Range Disable DataLog!";
                    tb_data.TextAlignment = TextAlignment.Right;
                }
                //发现新固件
                else if (m_pDocement.GetCurrentShowUpgradeTips())
                {
                    if (m_pCurrentDataMode != tagDataMode.UPGRADE_INFO)
                    {
                        m_pCurrentDataMode = tagDataMode.UPGRADE_INFO;
                        tb_data.Text = "";
                    }

                    tb_data.FontSize = 26.667;
                    tb_data.Text = (m_bIsChineseLang ? "发现新固件，立即升级？" : "New Firmware, Upgrade Now?");
                    tb_data.TextAlignment = TextAlignment.Right;
                }
                //显示升级结果
                else if (m_pDocement.GetCurrentShowUpgradeResult())
                {
                    if (m_pCurrentDataMode != tagDataMode.UPGRADE_COMPLETE)
                    {
                        m_pCurrentDataMode = tagDataMode.UPGRADE_COMPLETE;
                        tb_data.Text = "";
                    }

                    tb_data.FontSize = 26.667;
                    String strUpgradeSuccessTips = (m_bIsChineseLang ? "升级成功，重启设备!" : "Upgrade Completed, Success!");
                    String strUpgradeFailTips = (m_bIsChineseLang ? "升级失败!" : "Upgrade Completed, Failure!");
                    tb_data.Text = m_pDocement.GetCurrentUpgradeStatus() ? strUpgradeSuccessTips : strUpgradeFailTips;
                    tb_data.TextAlignment = TextAlignment.Right;
                }
                //测量数据
                else 
                {
                    if (m_pCurrentDataMode != tagDataMode.MEASURE_DATA)
                    {
                        m_pCurrentDataMode = tagDataMode.MEASURE_DATA;
                        tb_data.Text = "";
                    }

                    tb_data.FontSize = m_pDocement.GetCurrentFontSize();
                    String strDataSource = m_pDocement.GetCurrentDataSource();
                    // The asterisk is shown only when both document flags are set. It is cleared
                    // again by UpdateCommonView before each refresh.
                    if (m_pDocement.GetCurrentIsShowAsterisk() && m_pDocement.GetCurrentIsUpdateShowAsterisk())
                    {
                        tb_running_slow.Text = "*";
                    }
                    // The readings "OPEN" and "OVER" are centred; every other reading is right
                    // aligned.
                    if (strDataSource.Equals("OPEN") || strDataSource.Equals("OVER"))
                    {
                        tb_data.TextAlignment = TextAlignment.Center;
                    }
                    else
                    {
                        tb_data.TextAlignment = TextAlignment.Right;
                    }

                    tb_data.Text = strDataSource;
                    // The text is assigned first because Select works on the current text. Without
                    // a document selection the selection is collapsed to the start.
                    if (m_pDocement.GetCurrentSelected()) 
                    {
                        tb_data.Select(m_pDocement.GetCurrentSelectionStart(), m_pDocement.GetCurrentSelectionLength());
                    }
                    else
                    {
                        tb_data.Select(0, 0);
                    }
                }
            }
            else
            {
                // Offline only the text is cleared; the font, alignment and data mode stay as they
                // were.
                tb_data.Text = "";
            }
        }

        /// <summary>
        /// Shows the common-view progress bar while online, taking the datalog progress when a
        /// progress bar is active, else the firmware progress, else 0. The value is shown directly
        /// as a percent.
        /// </summary>
        private void UpdateProgressBar()
        {
            if(m_pDocement == null)
            {
                return;
            }

            if (m_bIsOnline) 
            {
                pb_datalog.Visibility = Visibility.Visible;
                tb_common_progress_value.Visibility = Visibility.Visible;

                int nValue = 0;
                if (m_pDocement.GetCurrentShowProgressBar())
                {
                    nValue = m_pDocement.GetCurrentProgressBarValue();
                }
                else if (m_pDocement.GetCurrentShowUpgradeProcess())
                {
                    nValue = m_pDocement.GetCurrentUpgradeFirmwareProgressValue();
                }
                pb_datalog.Value = nValue;
                tb_common_progress_value.Text = (nValue + "% Completed.");
            }
            else 
            {
                pb_datalog.Visibility = Visibility.Hidden;
                tb_common_progress_value.Visibility = Visibility.Hidden;
            }
            
        }

        /// <summary>
        /// Swaps the common canvas between the read-out box and the progress bar. Only one of them
        /// is a child at a time, depending on whether a progress bar or an upgrade is active.
        /// </summary>
        private void UpdateDataArea(bool bOnline)
        {
            if (m_pDocement == null)
            {
                return;
            }

            //默认显示数据
            if (!m_pDocement.GetCurrentShowProgressBar() && !m_pDocement.GetCurrentShowUpgradeProcess())
            {
                // Removing the bar also resets its value and label, so the next progress run
                // starts at 0%.
                if (common_canvas.Children.Contains(pb_datalog)) 
                {
                    pb_datalog.Visibility = Visibility.Hidden;
                    pb_datalog.Value = 0;
                    common_canvas.Children.Remove(pb_datalog);
                    tb_common_progress_value.Text = "0% Completed.";
                }
                if (!common_canvas.Children.Contains(tb_data))
                {
                    common_canvas.Children.Add(tb_data);
                }
                tb_common_progress_value.Visibility = Visibility.Hidden;
                this.UpdateData(bOnline);
            }//显示进度条
            else
            {
                if (common_canvas.Children.Contains(tb_data))
                {
                    common_canvas.Children.Remove(tb_data);
                }
                // The bar is reset to 0 only when it is first added; later refreshes keep it and
                // update its value in UpdateProgressBar.
                if (!common_canvas.Children.Contains(pb_datalog))
                {
                    common_canvas.Children.Add(pb_datalog);
                    pb_datalog.Value = 0;
                    tb_common_progress_value.Text = "0% Completed.";
                    pb_datalog.Visibility = Visibility.Visible;
                }
                tb_common_progress_value.Visibility = Visibility.Visible;
                this.UpdateProgressBar();
            }
        }

        /// <summary>
        /// Draws the six soft-key labels. While offline in the common or read view all six are
        /// blanked; otherwise the labels come from the document's menu list.
        /// </summary>
        private void UpdateMenu()
        {
            if (this.m_pDocement == null)
            {
                return;
            }

            tagViewMode viewMode = this.m_pDocement.GetCurrentViewMode();

            // Offline in a datalog info or list view the menu is still drawn from the document.
            if (!m_bIsOnline && (viewMode == tagViewMode.COMMON_VIEW_MODE || viewMode == tagViewMode.DATALOG_VIEW_READ_MODE))
            {
                for (int i = 0; i < 6; i++)
                {
                    string tbx = "tb_menu" + (i + 1);
                    TextBox tb = (TextBox)(this.FindName(tbx));
                    if (tb != null)
                    {
                        tb.Text = "";
                        tb.Background = Brushes.Transparent;
                    }
                }
            }
            else
            {
                List<tagMenu> menus = m_pDocement.GetCurrentMenuList();

                // Walks slots 1 to 6 with a cursor into the list, so entries must be in ascending
                // nPos order. For example, entries at nPos 2 and 5 fill slots 2 and 5 and blank
                // the rest. An entry whose nPos is never reached keeps every later entry from
                // showing.
                int nMenuIndex = 0;
                for (int i = 1; i <= 6; i++)
                {
                    string tbx = "tb_menu" + i;
                    TextBox tb = (TextBox)(this.FindName(tbx));
                    if (tb != null)
                    {
                        if (nMenuIndex < menus.Count)
                        {
                            tagMenu menu = menus[nMenuIndex];
                            // A matched entry with bEnabled false still takes its slot but shows no
                            // label.
                            if (i == menu.nPos)
                            {
                                if (menu.bEnabled)
                                {
                                    tb.Text = menu.strName;
                                }
                                else
                                {
                                    tb.Text = "";
                                }

                                nMenuIndex++;
                            }
                            else
                            {
                                tb.Text = "";
                            }
                        }
                        else
                        {
                            tb.Text = "";
                        }

                        // The slot matching the document's selected position is highlighted in
                        // yellow whether or not it has a label.
                        if (i == m_pDocement.GetCurrentMenuSelectedPos())
                        {
                            tb.Background = Brushes.Yellow;
                        }
                        else
                        {
                            tb.Background = Brushes.Transparent;
                        }
                    }
                }

                // In limited mode the two divider paths are removed and slots 1 and 3 widened to
                // 190; otherwise the dividers are restored and both slots return to 96.
                if (m_pDocement.GetCurrentLimited())
                {
                    for (int i = 1; i <= 2; i++)
                    {
                        string tbx = "line" + i;
                        Path path = (Path)(this.FindName(tbx));
                        if (view_canuas.Children.Contains(path))
                        {
                            view_canuas.Children.Remove(path);
                        }
                    }
                    tb_menu1.Width = 190;
                    tb_menu3.Width = 190;
                    
                }
                else
                {
                    for (int i = 1; i <= 2; i++)
                    {
                        string tbx = "line" + i;
                        Path path = (Path)(this.FindName(tbx));
                        if (!view_canuas.Children.Contains(path))
                        {
                            view_canuas.Children.Add(path);
                        }
                    }
                    tb_menu1.Width = 96;
                    tb_menu3.Width = 96;
                }
            }
        }

        /// <summary>
        /// Dims the five terminal images to 20% opacity; UpdateMenuTerminal then lights the active
        /// ones.
        /// </summary>
        private void DisableAllTerminal()
        {
            for (int i = 1; i <= 5; i++)
            {
                string strImgName = "img_terminal" + i;
                Image img = (Image)(this.FindName(strImgName));
                if (img != null)
                {
                    img.Opacity = 0.2;
                }
            }
        }
        
        /// <summary>
        /// Starts from all terminals dimmed and, while online, restores full opacity for each
        /// terminal number the document lists. A number with no matching image name finds nothing
        /// and is skipped.
        /// </summary>
        private void UpdateMenuTerminal()
        {
            if (this.m_pDocement == null)
            {
                return;
            }

            this.DisableAllTerminal();

            if (!m_bIsOnline)
            {
                return;
            }
            

            List<int> terminals = m_pDocement.GetCurrentTerminals();
            for (int i = 0; i < terminals.Count; i ++) 
            {
                String strImgName = "img_terminal" + terminals[i];
                
                Image img = (Image)(this.FindName(strImgName));
                if (img != null)
                {
                    img.Opacity = 1.0;
                }
            }
        }

        /// <summary>
        /// Builds a bitmap from a path relative to the application; BeginInit and EndInit must
        /// bracket the UriSource assignment.
        /// </summary>
        private BitmapImage LoadImageFromFile(String strPath)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(strPath, UriKind.Relative);
            image.EndInit();
            return image;
        }

        /// <summary>
        /// The front panel image is shown while offline or when the document reports the front
        /// access location; the rear image is shown only when online and it reports otherwise.
        /// </summary>
        private void SwitchFrontRearPanel()
        {
            if (this.m_pDocement == null)
            {
                return;
            }
           
            img_panel.Stretch = Stretch.Fill;
            if (!this.m_bIsOnline || this.m_pDocement.GetCurrentAccessLocation())
            {
                img_panel.Source = LoadImageFromFile("Img/front.png");
            }
            else 
            {
                img_panel.Source = LoadImageFromFile("Img/rear.png");
            }
        }

        /// <summary>
        /// Uses one pair of USB images while online and another while offline; no document is
        /// needed.
        /// </summary>
        private void SwitchUSBConnection()
        {
            if (m_bIsOnline)
            {
                img_usb1.Source = LoadImageFromFile("Img/usb1.png");
                img_usb2.Source = LoadImageFromFile("Img/usb-icon2.png");
            }else
            {
                img_usb1.Source = LoadImageFromFile("Img/usb.png");
                img_usb2.Source = LoadImageFromFile("Img/usb-icon.png");
            }
        }

        /// <summary>
        /// Paints the power image, the ON and OFF labels and their markers, with the active one in
        /// orange and the other dark grey. Returns bOn, or false without painting when there is no
        /// document.
        /// </summary>
        private bool SwitchPowerOnOff(bool bOn)
        {
            if (this.m_pDocement == null)
            {
                return false;
            }

            SolidColorBrush orange = new SolidColorBrush();
            orange.Color = Color.FromArgb(255, 208, 143, 2);

            SolidColorBrush blackgray = new SolidColorBrush();
            blackgray.Color = Color.FromArgb(255, 43, 43, 43);

            if (bOn)
            {
                img_power.Source = LoadImageFromFile("Img/power.png");
                tb_ON.Foreground = orange;
                tb_OFF.Foreground = blackgray;

                path_ON.Fill = orange;
                path_OFF.Fill = blackgray;
                return true;
            }
            else 
            {
                img_power.Source = LoadImageFromFile("Img/power2.png");
                tb_ON.Foreground = blackgray;
                tb_OFF.Foreground = orange;

                path_ON.Fill = blackgray;
                path_OFF.Fill = orange;
                return false;
            }          
        }

        private void UpdateCommMode()
        {
            if (this.m_pDocement == null)
            {
                return;
            }

            // IsEnabled is written only when it differs from what the document asks for, so
            // unchanged refreshes leave the combo box alone.
            if (m_pDocement.GetCurrentIsUseCommComboBox() && !cb_comm_mode.IsEnabled)
            {
                cb_comm_mode.IsEnabled = true;
            }
            else if (!m_pDocement.GetCurrentIsUseCommComboBox() && cb_comm_mode.IsEnabled)
            {
                cb_comm_mode.IsEnabled = false;
            }
        }

        /// <summary>
        /// The style is applied by resource reference, so it is looked up by key. The shifted state
        /// uses one key and the normal state another.
        /// </summary>
        private void SwitchShiftStyle()
        {
            if (this.m_bShift)
            {
                btn_shift.SetResourceReference(Button.StyleProperty, "bt-nor05");
            }
            else
            {
                btn_shift.SetResourceReference(Button.StyleProperty, "bt-nor5");
            }
        }

        /// <summary>
        /// Shows a loading overlay with a please-wait text while the document is saving datalog
        /// data, the same condition under which CloseEvent refuses to close; otherwise the overlay
        /// is hidden and the text cleared.
        /// </summary>
        private void UpdateSaveDataLogDataView()
        {
            bool bIsSaveingDataLogData = false;
            String strLoadingTips = "";

            if (this.m_pDocement != null && this.m_pDocement.GetCurrentIsSavingDataLogData())
            {
                bIsSaveingDataLogData = true;
                strLoadingTips = (m_bIsChineseLang ? "正在保存采集数据，请稍侯..." : "Saving Data, Please wait...");
            }

            grid_loading.Visibility = bIsSaveingDataLogData ? Visibility.Visible : Visibility.Hidden;
            tb_loading_tips.Visibility = bIsSaveingDataLogData ? Visibility.Visible : Visibility.Hidden;
            tb_loading_tips.Text = strLoadingTips;
        }
    }
}
