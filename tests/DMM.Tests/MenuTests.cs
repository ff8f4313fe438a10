/*
 * Drives the menu parser through a Panel the way soft keys are pressed on the front panel,
 * checking the labels, the highlighted choices and the proxy state that each press sets.
 * Panel.Press asks the parser to take the key and runs the command it returns only on success, so
 * a false result means the key was refused. Labels are in Chinese after reset. Tests open menus
 * directly with SetDeviceModeAndGenMenu, GenMenuByBtn or GenMenuTrigAndUtility before pressing
 * keys, and some steps call OnCommand with a bare command number instead of a key.
 */
using System;
using Xunit;

namespace Lorraria.DMM.Tests
{
    public class MenuTests : IDisposable
    {
        private readonly Panel m_pPanel = new Panel();

        public void Dispose()
        {
            m_pPanel.Dispose();
        }

        [Fact]
        public void FunctionMenuFollowsTheLanguage()
        {
            m_pPanel.Menu.SetDeviceModeAndGenMenu("DCV");
            // After reset the function menu is in Chinese.
            Assert.Equal(new[] { "分辨率", "位数", "输入阻抗", "数学", "配置" }, m_pPanel.Labels());

            m_pPanel.Menu.GenMenuTrigAndUtility("Utility");
            // Utility's key 3 opens a choice highlighted at position 1. Picking its second item
            // moves the highlight to 2, and the DCV menu regenerated below then has English
            // labels.
            Assert.True(m_pPanel.Press(3));
            Assert.Equal(1, m_pPanel.Menu.GetCurrentSelectedPos());
            Assert.True(m_pPanel.Press(2));
            Assert.Equal(2, m_pPanel.Menu.GetCurrentSelectedPos());

            m_pPanel.Menu.SetDeviceModeAndGenMenu("DCV");
            Assert.Equal(new[] { "Resolution", "Digits", "Impedance", "Math", "Config" }, m_pPanel.Labels());
        }

        [Fact]
        public void SubmenuHighlightsTheChoiceAndBackReturns()
        {
            m_pPanel.Menu.SetDeviceModeAndGenMenu("DCV");

            // Key 1 opens the resolution choice with 6½, the third item, highlighted and 返回 (back)
            // last.
            Assert.True(m_pPanel.Press(1));
            Assert.Equal(3, m_pPanel.Menu.GetCurrentSelectedPos());
            Assert.Equal(new[] { "4½", "5½", "6½", "返回" }, m_pPanel.Labels());

            // Choosing 5½ sets resolution 5 and moves the highlight to item 2, while the digit
            // count reads 6.
            Assert.True(m_pPanel.Press(2));
            Assert.Equal(5, m_pPanel.Proxy.GetCurrentResolution());
            Assert.Equal(2, m_pPanel.Menu.GetCurrentSelectedPos());
            Assert.Equal(6, m_pPanel.Proxy.GetCurrentDigit());

            // Key 4 is back, and it returns to the function menu.
            Assert.True(m_pPanel.Press(4));
            Assert.Equal("分辨率", m_pPanel.Labels()[0]);
        }

        [Fact]
        public void StatisticsShowMaxAndMin()
        {
            DMMDeviceProxy pProxy = m_pPanel.Proxy;
            m_pPanel.Menu.SetDeviceModeAndGenMenu("DCV");
            m_pPanel.Menu.GenMenuByBtn("Math");
            // Key 2 opens statistics and key 5 starts them, which turns that key's label into 停止
            // (stop).
            Assert.True(m_pPanel.Press(2));
            Assert.True(m_pPanel.Press(5));
            Assert.Equal("停止", m_pPanel.Labels()[4]);

            // Two readings, 1 and 3, are queued and both are read, so the statistics hold a
            // maximum of 3 and a minimum of 1.
            m_pPanel.Send("SIM:INP 1,3");
            pProxy.GetCurrentMeasureData();
            pProxy.GetCurrentMeasureData();

            // Keys 1 and 2 choose the maximum or minimum as the data source, and GetCalcStatValue
            // takes index 0 for the maximum and 1 for the minimum.
            Assert.True(m_pPanel.Press(1));
            Assert.Equal(tagDataSourceIndex.DATA_MAX, pProxy.DataSourceIndex);
            Assert.Equal(3.0, pProxy.GetCalcStatValue(0));
            Assert.True(m_pPanel.Press(2));
            Assert.Equal(tagDataSourceIndex.DATA_MIN, pProxy.DataSourceIndex);
            Assert.Equal(1.0, pProxy.GetCalcStatValue(1));
        }

        [Fact]
        public void TypedLowerLimitIsSentAndShownOnLimitKeys()
        {
            DMMDeviceProxy pProxy = m_pPanel.Proxy;
            m_pPanel.Menu.SetDeviceModeAndGenMenu("DCV");
            m_pPanel.Menu.GenMenuByBtn("Math");
            // Key 3 opens the limit menu and key 1 edits the lower limit, which opens the keyboard
            // editor on the current value in mV.
            Assert.True(m_pPanel.Press(3));
            Assert.True(m_pPanel.Press(1));
            Assert.True(pProxy.Keyboard);
            Assert.Equal("+000.000,0 mV", pProxy.StrEditValue);

            // The sign cannot be typed over; the caret moves on to the digits.
            pProxy.ReplaceEditValue('9');
            m_pPanel.Menu.OnCommand(42);
            m_pPanel.Menu.OnCommand(42);
            // Typed digits replace characters in place, so the text keeps its length, sign and
            // unit.
            pProxy.ReplaceEditValue('5');
            Assert.Equal("+050.000,0 mV", pProxy.StrEditValue);

            Assert.True(m_pPanel.Press(1));
            // Confirming 50 mV stores the lower limit as 0.05 V, and the false argument asks for
            // the lower value.
            Assert.Equal(0.05, pProxy.GetUpperAndLowerValue(false), 9);

            Assert.True(m_pPanel.Press(2));
            Assert.True(m_pPanel.Press(6));
            Assert.True(m_pPanel.Press(3));
            // The limit keys show each limit with an L or H prefix. The upper limit was never
            // typed and stays at zero.
            Assert.Equal("L+050.000,0 mV", m_pPanel.Labels()[0]);
            Assert.Equal("H+000.000,0 mV", m_pPanel.Labels()[1]);
        }

        [Fact]
        public void BeeperOffReadsBack()
        {
            m_pPanel.Menu.GenMenuTrigAndUtility("Utility");
            // Key 1 opens the beeper choice, which is on at position 1. Key 2 turns it off, and
            // the highlight follows.
            Assert.True(m_pPanel.Press(1));
            Assert.Equal(1, m_pPanel.Menu.GetCurrentSelectedPos());
            Assert.True(m_pPanel.Press(2));
            Assert.False(m_pPanel.Proxy.GetBeeperState());
            Assert.Equal(2, m_pPanel.Menu.GetCurrentSelectedPos());
        }

        [Fact]
        public void RunningDataLogRefusesAllButRun()
        {
            DMMDeviceProxy pProxy = m_pPanel.Proxy;
            pProxy.GetCurrentMeasMode();
            // Auto range is turned off and the stop value is set to 1000000 before the log starts,
            // and the run is still going when the key presses below are checked.
            pProxy.SetRangeAutoOff();
            pProxy.SetDataLogStopMode(false, 1000000);
            m_pPanel.Menu.GenMenuTrigAndUtility("DATA");
            Assert.Equal("确定", m_pPanel.Labels()[3]);

            // Key 4 toggles the run: while the label reads 确定 (OK) it starts the log, and the
            // label then turns to 取消 (cancel).
            Assert.True(m_pPanel.Press(4));
            Assert.True(pProxy.GetDataLogRunState());
            Assert.Equal("取消", m_pPanel.Labels()[3]);
            // Panel passes the run state to GenMenuByF, which refuses key 1 while the log runs and
            // keeps the DataLog menu.
            Assert.False(m_pPanel.Press(1));
            Assert.Equal("DataLog", m_pPanel.Menu.GetMenuPath());

            // Pressing key 4 again stops the run and restores the label.
            Assert.True(m_pPanel.Press(4));
            Assert.False(pProxy.GetDataLogRunState());
            Assert.Equal("确定", m_pPanel.Labels()[3]);
        }

        [Fact]
        public void TriggerHoldsItsReadingAndDelayIsTyped()
        {
            DMMDeviceProxy pProxy = m_pPanel.Proxy;
            m_pPanel.Menu.SetDeviceModeAndGenMenu("DCV");
            m_pPanel.Send("SIM:INP 1.5,2.5");

            // In 触发 (triggered) mode a fetch returns the first queued reading, 1.5, and 自动 (auto)
            // mode is restored after command 67.
            m_pPanel.Menu.OnCommand(61);
            Assert.Equal("触发", pProxy.GetTriggerMode());
            double dbValue = 0;
            Assert.True(pProxy.GetCurrentMeasureDataFetch(ref dbValue));
            Assert.Equal(1.5, dbValue);
            m_pPanel.Menu.OnCommand(67);
            Assert.Equal("自动", pProxy.GetTriggerMode());

            m_pPanel.Menu.GenMenuByBtn("Config");
            // Key 2 of Config edits the trigger delay in seconds. After the 2 and the 5 are typed,
            // the text reads 2.5 s, and key 1 confirms it.
            Assert.True(m_pPanel.Press(2));
            Assert.Equal("0000.000 S", pProxy.StrEditValue);
            for (int i = 0; i < 3; ++i)
            {
                m_pPanel.Menu.OnCommand(42);
            }
            pProxy.ReplaceEditValue('2');
            m_pPanel.Menu.OnCommand(42);
            pProxy.ReplaceEditValue('5');
            Assert.Equal("0002.500 S", pProxy.StrEditValue);
            Assert.True(m_pPanel.Press(1));
            Assert.Equal(2.5, pProxy.GetTriggerDelayTime());
        }
    }
}
