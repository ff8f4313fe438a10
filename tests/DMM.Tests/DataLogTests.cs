/*
 * xUnit tests that drive the menu and the device proxy of a Panel fed with simulated readings. The
 * first test runs a counted data log of twelve values, reads it back, checks its statistics and
 * paging, exits, and then reads the log again with a count larger than the log holds. The second
 * test checks that under auto range the start key only shows a tip. xUnit builds a fresh instance
 * for each test and disposes its Panel afterwards.
 */
using System;
using Xunit;

namespace Lorraria.DMM.Tests
{
    public class DataLogTests : IDisposable
    {
        private readonly Panel m_pPanel = new Panel();

        public void Dispose()
        {
            m_pPanel.Dispose();
        }

        [Fact]
        public void CountedLogIsReadBackAndPaged()
        {
            DMMDeviceProxy pProxy = m_pPanel.Proxy;
            MenuParser pMenu = m_pPanel.Menu;
            pProxy.GetCurrentMeasMode();
            pProxy.SetRangeAutoOff();
            // These twelve readings are what the log holds later, which gives minimum 1, maximum
            // 12 and mean 6.5.
            m_pPanel.Send("SIM:INP 1,2,3,4,5,6,7,8,9,10,11,12");

            // DATA > Stop > Count: the count 0000100 becomes 0000012.
            pMenu.GenMenuTrigAndUtility("DATA");
            Assert.True(m_pPanel.Press(3));
            Assert.True(m_pPanel.Press(2));
            Assert.Equal("0000100", pProxy.StrEditValue);
            // ID 42 is the right arrow, so four presses move the cursor to the fifth digit. Each
            // typed character then replaces one digit and steps right, so "0000100" becomes
            // "0000012".
            for (int i = 0; i < 4; ++i)
            {
                pMenu.OnCommand(42);
            }
            foreach (char ch in "012")
            {
                pProxy.ReplaceEditValue(ch);
                pMenu.OnCommand(42);
            }
            Assert.Equal("0000012", pProxy.StrEditValue);
            Assert.True(m_pPanel.Press(1));

            pMenu.GenMenuTrigAndUtility("DATA");
            Assert.True(m_pPanel.Press(4));
            Assert.True(pProxy.ShowProgressBar);
            // Waits until the run has finished and the view has switched to read-back mode.
            Assert.True(Panel.WaitUntil(() => pProxy.GetProgressBarValue() == 100 && pProxy.CurrentViewMode == tagViewMode.DATALOG_VIEW_READ_MODE));

            // What the frame's tick does on the read view.
            Assert.True(pProxy.FirstIntoReadView);
            pProxy.FirstIntoReadView = false;
            pProxy.StartReadAllDataLogData();
            pMenu.GenMenuTrigAndUtility("DATALOG");
            Assert.True(Panel.WaitUntil(() => pProxy.CurrentViewMode == tagViewMode.DATALOG_VIEW_INFO_MODE));
            Assert.Equal(12, pProxy.CurrentDataLogTotalCount);
            Assert.Equal(12.0, pProxy.DataLogMaxValue);
            Assert.Equal(1.0, pProxy.DataLogMinValue);
            // The sum 1 + … + 12 is 78, and 78 / 12 = 6.5, compared to nine decimal places.
            Assert.Equal(6.5, pProxy.DataLogAverageValue, 9);

            Assert.True(m_pPanel.Press(2));
            Assert.Equal(tagViewMode.DATALOG_VIEW_LIST_MODE, pProxy.CurrentViewMode);
            string[] strPage = pProxy.GetDataLogDataFromArray();
            // Pages hold nine entries, so the twelve values fill a page of 9 and a page of 3.
            Assert.Equal(9, strPage.Length);
            Assert.Equal((1.0).ToString("E7"), strPage[0]);
            Assert.True(m_pPanel.Press(2));
            strPage = pProxy.GetDataLogDataFromArray();
            Assert.Equal(new[] { (10.0).ToString("E7"), (11.0).ToString("E7"), (12.0).ToString("E7") }, strPage);
            // Pressing next on the last page stays there.
            Assert.True(m_pPanel.Press(2));
            Assert.Equal(10, pProxy.CurrentDataLogStartPos);
            Assert.True(m_pPanel.Press(1));
            Assert.Equal((1.0).ToString("E7"), pProxy.GetDataLogDataFromArray()[0]);

            // Exit: back to the live reading and the DATA menu, the read-back data released.
            Assert.True(m_pPanel.Press(3));
            Assert.True(m_pPanel.Press(5));
            Assert.Equal(tagViewMode.COMMON_VIEW_MODE, pProxy.CurrentViewMode);
            Assert.Equal("DataLog", pMenu.GetMenuPath());
            // Leaving the log view empties the graph data.
            Assert.Empty(pProxy.GetGraphDataList());

            // Counted 14 but the log holds 12: the empty replies past its end add no sample.
            pProxy.CurrentDataLogTotalCount = 14;
            // Entries 13 and 14 get empty replies, so the statistics are unchanged.
            pProxy.ReadBulkData(null);
            Assert.Equal(12, pProxy.GetGraphDataList().Count);
            Assert.Equal(1.0, pProxy.DataLogMinValue);
            Assert.Equal(6.5, pProxy.DataLogAverageValue, 9);
        }

        [Fact]
        public void AutoRangeShowsTipInsteadOfRunning()
        {
            DMMDeviceProxy pProxy = m_pPanel.Proxy;
            pProxy.GetCurrentMeasMode();
            // A fresh measurement mode starts with auto range on.
            Assert.True(pProxy.GetCurrentRangeAuto());
            m_pPanel.Menu.GenMenuTrigAndUtility("DATA");

            Assert.True(m_pPanel.Press(4));
            Assert.True(pProxy.IsShowDataLogAtRangeAutoTips);
            Assert.False(pProxy.GetDataLogRunState());
            Assert.False(pProxy.ShowProgressBar);
        }
    }
}
