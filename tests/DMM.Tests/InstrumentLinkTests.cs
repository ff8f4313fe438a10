/*
 * Exercises the device proxy's link, reading format, range stepping, profile saving and error
 * reporting against a Panel that is connected over USB and reset. xUnit builds a new instance of
 * the class for each test, so each test gets its own Panel, and Dispose stops that Panel's worker
 * thread afterwards. Readings are queued with SIM:INP commands sent through the Panel, and the
 * proxy's fetch and read calls take them out one at a time.
 */
using System;
using System.IO;
using Xunit;

namespace Lorraria.DMM.Tests
{
    public class InstrumentLinkTests : IDisposable
    {
        private readonly Panel m_pPanel = new Panel();

        public void Dispose()
        {
            m_pPanel.Dispose();
        }

        [Fact]
        public void UsbConnectsAndLanOnlyAtThisMachine()
        {
            DMMDeviceProxy pProxy = m_pPanel.Proxy;
            Assert.True(pProxy.GetDeviceTest());

            pProxy.SelectCommunication(1);
            pProxy.NewCommIPAddr = "127.0.0.2";
            Assert.False(pProxy.UpdateCommunication(true));
            Assert.False(pProxy.GetDeviceTest());

            pProxy.NewCommIPAddr = "127.0.0.1";
            Assert.True(pProxy.UpdateCommunication(false));
            Assert.True(pProxy.GetDeviceTest());
        }

        [Fact]
        public void SwitchedFunctionShowsReadingsInTheirRange()
        {
            DMMDeviceProxy pProxy = m_pPanel.Proxy;
            pProxy.SwitchMode("ACV");
            Assert.Equal("ACV", pProxy.GetCurrentMeasMode());

            // Two readings, 0.0123 and 5, are queued in order, and each fetch takes the next one.
            m_pPanel.Send("SIM:INP 0.0123,5");
            double dbValue = 0;
            Assert.True(pProxy.GetCurrentMeasureDataFetch(ref dbValue));
            // A value of 0.0123 V is below 1 V and shows as 12.3 mV, while 5 shows in volts; both
            // keep a fixed count of digits, with a comma splitting the fractional ones.
            Assert.Equal("012.300,0 mV", pProxy.FormatDoubleToString(dbValue));
            Assert.True(pProxy.GetCurrentMeasureDataFetch(ref dbValue));
            Assert.Equal("05.000,00 V", pProxy.FormatDoubleToString(dbValue));
        }

        [Fact]
        public void RangeStepsOnlyOnceAutoIsOff()
        {
            DMMDeviceProxy pProxy = m_pPanel.Proxy;
            pProxy.GetCurrentMeasMode();
            m_pPanel.Send("SIM:INP 5");
            // One reading of 5 lets auto range settle, and the expected 10V below is the range it
            // chose.
            pProxy.GetCurrentMeasureData();
            Assert.True(pProxy.GetCurrentRangeAuto());

            // The first step only leaves auto range, on the range it had chosen.
            pProxy.SetPrevNextRange(1);
            Assert.False(pProxy.GetCurrentRangeAuto());
            Assert.Equal("10V", pProxy.GetCurrentRangeString());

            // Once the range is manual, each step moves one decade: 10V goes up to 100V, then two
            // steps go down through 10V to 1V.
            pProxy.SetPrevNextRange(1);
            Assert.Equal("100V", pProxy.GetCurrentRangeString());
            pProxy.SetPrevNextRange(0);
            pProxy.SetPrevNextRange(0);
            Assert.Equal("1V", pProxy.GetCurrentRangeString());

            pProxy.SetAutoRange();
            Assert.True(pProxy.GetCurrentRangeAuto());
        }

        [Fact]
        public void SaveWritesTheFunctionSection()
        {
            DMMDeviceProxy pProxy = m_pPanel.Proxy;
            string strFile = AppDomain.CurrentDomain.BaseDirectory + "config.ini";
            // The file is deleted first, so the lines read below come only from SetCurrentProfile.
            File.Delete(strFile);
            pProxy.SwitchMode("ACV");
            pProxy.GetCurrentMeasMode();
            pProxy.SetPrevNextRange(1);
            pProxy.SetBandWidth(200);

            pProxy.SetCurrentProfile();

            string[] strLines = File.ReadAllLines(strFile);
            // The file starts with a section named after the current function.
            Assert.Equal("[ACV]", strLines[0]);
            Assert.Contains("Range=" + pProxy.GetCurrentRange(), strLines);
            // The earlier range step turned auto range off, so the mode is saved as Man, and
            // bandwidth 200 is saved as Filter=200.
            Assert.Contains("RangeMode=Man", strLines);
            Assert.Contains("Filter=200", strLines);
        }

        [Fact]
        public void UnknownCommandIsReportedOnce()
        {
            DMMDeviceProxy pProxy = m_pPanel.Proxy;
            Assert.False(pProxy.GetIsDeviceHasError());

            // An undefined header raises SCPI error -113, and reading the first error clears the
            // flag again.
            m_pPanel.Send("SENS:NONE 1");
            Assert.True(pProxy.GetIsDeviceHasError());
            Assert.Equal("-113,\"Undefined header\"", pProxy.GetFirstErrorInfo());
            Assert.False(pProxy.GetIsDeviceHasError());
        }
    }
}
