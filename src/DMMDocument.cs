/*
 * Connects one MainWindow view to one DMMDeviceProxy and an optional MenuParser. All three are
 * attached after construction: AddView binds the window both ways, the DeviceProxy setter supplies
 * the device and AddMenu supplies the menu. Each GetCurrent… method reads straight from the proxy
 * or the menu parser and returns a fixed default while that source is null, so callers can query
 * it before anything is attached. The main logic is GetCurrentDataSource, which turns the proxy's
 * selected data source into the main display string and remembers it. A later call falls back to
 * that remembered string when the source index no longer matches. UpdateView passes an online flag
 * back to the bound window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Globalization;

namespace Lorraria.DMM
{
    class DMMDocument
    {
        /// <summary>
        /// Menu source for GetCurrentMenuList and GetCurrentMenuSelectedPos. It stays null until
        /// AddMenu is called, and until then those methods return null and 0.
        /// </summary>
        protected MenuParser m_pMenu;

        /// <summary>
        /// Device state behind almost every getter. It is null until the DeviceProxy setter runs,
        /// and every method checks it before use, so no method calls through a null proxy.
        /// </summary>
        DMMDeviceProxy m_pDeviceProxy = null;
        /// <summary>
        /// The one view this document drives. AddView sets it, RemoveView clears it, and UpdateView
        /// does nothing while it is null.
        /// </summary>
        MainWindow m_pWindow;

        /// <summary>
        /// The string GetCurrentDataSource returned last time. JudgeModeAndCorrectDataSource
        /// substitutes it when the data source index changes during a call. It starts empty, so a
        /// fallback on the very first call yields "".
        /// </summary>
        string strPrevDataSource = "";

        public DMMDocument(){ }
        /// <summary>
        /// Links window and document in both directions. It ignores a null window and any window
        /// whose Document is already set, even to this document. Adding a second window replaces
        /// m_pWindow, but the first window's Document still refers here, so RemoveView still
        /// accepts it.
        /// </summary>
        public void AddView(MainWindow pWindow)
        {
            if (pWindow == null || pWindow.Document != null) { return; }
            this.m_pWindow = pWindow;
            this.m_pWindow.Document = this;
        }

        /// <summary>
        /// Unlinks only a window bound to this document. m_pWindow is cleared only when it is that
        /// same window, so removing an older window leaves the current view in place.
        /// </summary>
        public void RemoveView(MainWindow pWindow)
        {
            if (pWindow == null || pWindow.Document != this) { return; }
            pWindow.Document = null;
            if (this.m_pWindow == pWindow) { this.m_pWindow = null; }
        }

        /// <summary>
        /// Write-only. Assigning null puts every getter back on its no-device default.
        /// </summary>
        public DMMDeviceProxy DeviceProxy
        {
            set { this.m_pDeviceProxy = value; }
        }


        public string GetCurrentMeasureMode()
        {
            string strRet = "";
            if (m_pDeviceProxy != null)
            {
                strRet = m_pDeviceProxy.GetCurrentMode();
            }
            return strRet;
        }

        /// <summary>
        /// Builds the range label. In TEMP mode it shows the temperature sensor type instead of a
        /// range. Otherwise it shows a localized "Auto" when autorange is on, or the proxy's range
        /// text when it is off.
        /// </summary>
        public string GetCurrentRangeString()
        {
            string strRet = "";
            if (m_pDeviceProxy != null)
            {
                if (!m_pDeviceProxy.GetCurrentMode().Equals("TEMP"))
                {
                    if (m_pDeviceProxy.GetCurrentRangeAuto())
                    {
                        // Only SYSTEM_LANG_CHINESE gets the Chinese text. Every other language
                        // value gets the English text.
                        strRet = m_pDeviceProxy.SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE ? "自动" : "Auto";
                    }
                    else
                    {
                        strRet = m_pDeviceProxy.GetCurrentRangeString();
                    }
                }
                else
                {
                    strRet = m_pDeviceProxy.GetCurrentTempSensorType();
                }
            }
            return strRet;
        }

        public string GetCurrentImpedance() 
        {
            string strRet = "";
            if (m_pDeviceProxy != null)
            {
                strRet = m_pDeviceProxy.GetCurrentImpedance();
            }
            return strRet;
        }
        
        /// <summary>
        /// Returns a display name for the active math function. The raw mode codes AVER, LIM, DB,
        /// DBM and NULL map to short labels, and the first three and NULL depend on the system
        /// language.
        /// </summary>
        public string GetCurrentCalcMode() 
        {
            string strRet = "";
            if (m_pDeviceProxy != null)
            {
                // While the calc state is off, strRet stays "", none of the comparisons below
                // match, and the method returns "".
                if (m_pDeviceProxy.GetCalcState())
                {
                    strRet = m_pDeviceProxy.GetCalcMode();
                }

                // A mode code not listed here is returned unchanged, so a new proxy mode shows its
                // raw code rather than nothing.
                if (strRet.Equals("AVER"))
                {
                    strRet = m_pDeviceProxy.SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE ? "统计" : "Stat";
                }
                else if (strRet.Equals("LIM"))
                {
                    strRet = m_pDeviceProxy.SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE ? "限值" : "Limit";
                }
                else if (strRet.Equals("DB"))
                {
                    strRet = "dB";
                }
                else if (strRet.Equals("DBM"))
                {
                    strRet = "dBm";
                }
                else if (strRet.Equals("NULL"))
                {
                    strRet = m_pDeviceProxy.SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE ? "消零" : "NULL";
                }
            }

            return strRet;
        }

        /// <summary>
        /// Validates a freshly built display string against the proxy's data source index, read
        /// again now. If the index no longer equals the case that built the string, strResult is
        /// replaced by the previous call's string. For example, if the index moves from DATA_MAX to
        /// DATA_MIN between the switch and this check, the last shown value is kept instead of a
        /// max value labelled under the new index.
        /// </summary>
        void JudgeModeAndCorrectDataSource(tagDataSourceIndex nIndex, ref string strResult)
        {
            if (this.m_pDeviceProxy != null)
            {
                if (nIndex != m_pDeviceProxy.DataSourceIndex)
                {
                    strResult = this.strPrevDataSource;
                }
            }
        }

        /// <summary>
        /// Produces the main display text for whichever source the proxy has selected. The result
        /// is always stored in strPrevDataSource before returning. It returns "" when there is no
        /// proxy or the index has no case below.
        /// </summary>
        public string GetCurrentDataSource() 
        {
            string strDataSource = "";
            if (m_pDeviceProxy != null)
            {
                // The index is read once here to choose the case. Each case then passes its own
                // index to JudgeModeAndCorrectDataSource, which reads the index again.
                switch (m_pDeviceProxy.DataSourceIndex)
                {
                    case tagDataSourceIndex.DATA_READ:
                        {
                            string strCalcMode = m_pDeviceProxy.GetCalcMode();
                            bool bCalcState = m_pDeviceProxy.GetCalcState();
                            double dData = 0;
                            // The value this call writes into dData is not used. dData is set next
                            // from CurrentMeasData, or forced to 0 while IsResetUpdateData is set.
                            m_pDeviceProxy.GetCurrentMeasureDataFetch(ref dData);
                            if (!m_pDeviceProxy.IsResetUpdateData)
                            {
                                dData = m_pDeviceProxy.CurrentMeasData;
                            }
                            else
                            {
                                dData = 0;
                            }

                            // The mode comparison ignores case, and the dB and dBm formats apply
                            // only while the calc state is on. With calc off, a DB mode falls
                            // through to the plain number path below.
                            if (strCalcMode.ToUpper() == "DB" && bCalcState)
                            {
                                strDataSource = m_pDeviceProxy.FormatDoubleToStringFordBAnddBmRead(dData, "dB");
                            }
                            else if (strCalcMode.ToUpper() == "DBM" && bCalcState)
                            {
                                strDataSource = m_pDeviceProxy.FormatDoubleToStringFordBAnddBmRead(dData, "dBm");
                            }
                            else
                            {
                                // The comparison is exact double equality. Only a reading of
                                // exactly 9.9E+37 becomes text: "OPEN" in CONT or DIOD mode,
                                // "OVER" in any other mode. Every other value goes through
                                // FormatDoubleToString.
                                if (dData.Equals(9.9E+37))
                                {
                                    if (m_pDeviceProxy.GetCurrentMode().Equals("CONT") || m_pDeviceProxy.GetCurrentMode().Equals("DIOD"))
                                    {
                                        strDataSource = "OPEN";
                                    }
                                    else
                                    {
                                        strDataSource = "OVER";
                                    }
                                }
                                else
                                {
                                    strDataSource = m_pDeviceProxy.FormatDoubleToString(dData);
                                }
                            }

                            JudgeModeAndCorrectDataSource(tagDataSourceIndex.DATA_READ, ref strDataSource);
                        }
                        break;
                    case tagDataSourceIndex.DATA_MAX:
                        // Statistics are read by position: GetCalcStatValue index 0 for max, 1 for
                        // min, 2 for average and 3 for the reading count in DATA_RDG.
                        strDataSource = m_pDeviceProxy.FormatDoubleToStringTwo(m_pDeviceProxy.GetCalcStatValue(0));
                        JudgeModeAndCorrectDataSource(tagDataSourceIndex.DATA_MAX, ref strDataSource);
                        break;
                    case tagDataSourceIndex.DATA_MIN:
                        strDataSource = m_pDeviceProxy.FormatDoubleToStringTwo(m_pDeviceProxy.GetCalcStatValue(1));
                        JudgeModeAndCorrectDataSource(tagDataSourceIndex.DATA_MIN, ref strDataSource);
                        break;
                    case tagDataSourceIndex.DATA_AVG:
                        strDataSource = m_pDeviceProxy.FormatDoubleToStringTwo(m_pDeviceProxy.GetCalcStatValue(2));
                        JudgeModeAndCorrectDataSource(tagDataSourceIndex.DATA_AVG, ref strDataSource);
                        break;
                    case tagDataSourceIndex.DATA_RDG:
                        // The cast to int truncates toward zero, so a count returned as 12.9 shows
                        // as 12.
                        strDataSource = m_pDeviceProxy.FormatIntToString((int)m_pDeviceProxy.GetCalcStatValue(3), 0, null);
                        JudgeModeAndCorrectDataSource(tagDataSourceIndex.DATA_RDG, ref strDataSource);
                        break;
                    case tagDataSourceIndex.DATA_DBM:
                        // The dBm value is formatted as an integer with an Ω unit suffix, unlike
                        // the other cases.
                        strDataSource = m_pDeviceProxy.FormatIntToString(m_pDeviceProxy.GetCurrentDBMValue(), 0, "Ω");
                        JudgeModeAndCorrectDataSource(tagDataSourceIndex.DATA_DBM, ref strDataSource);
                        break;
                    case tagDataSourceIndex.DATA_NULL:
                        strDataSource = m_pDeviceProxy.FormatDoubleToStringTwo(m_pDeviceProxy.GetNULLOffset());
                        JudgeModeAndCorrectDataSource(tagDataSourceIndex.DATA_NULL, ref strDataSource);
                        break;
                    case tagDataSourceIndex.DATA_EDIT:
                        strDataSource = m_pDeviceProxy.StrEditValue;
                        JudgeModeAndCorrectDataSource(tagDataSourceIndex.DATA_EDIT, ref strDataSource);
                        break;
                    case tagDataSourceIndex.DATA_FETCH:
                        {
                            double dData = 0;
                            // If the fetch returns false, strDataSource stays "". The check below
                            // can still replace that with the previous string.
                            if (m_pDeviceProxy.GetCurrentMeasureDataFetch(ref dData))
                            {
                                strDataSource = m_pDeviceProxy.FormatDoubleToString(dData);
                            }
                            JudgeModeAndCorrectDataSource(tagDataSourceIndex.DATA_FETCH, ref strDataSource);
                        }
                        break;
                    case tagDataSourceIndex.DATA_LOG_RATE:
                        {
                            strDataSource = m_pDeviceProxy.GetDataLogRateString();
                            JudgeModeAndCorrectDataSource(tagDataSourceIndex.DATA_LOG_RATE, ref strDataSource);
                        }
                        break;
                    // DATA_DB, DATA_UPP and DATA_LOW have no case. They return "", and that ""
                    // also becomes the stored previous string.
                    default:
                        break;
                }
            }

            // This is stored on every call, including the "" returned when no proxy is attached.
            // Detaching the proxy therefore clears the fallback value.
            this.strPrevDataSource = strDataSource;

            return strDataSource;
        }

        public int GetCurrentDigits() 
        {
            // Without a proxy the display assumes 7 digits, the same as MEAS_SEVEN_DIGITS.
            int nDigits = 7;

            if (m_pDeviceProxy != null)
            {
                nDigits = m_pDeviceProxy.GetCurrentDigit();
            }

            return nDigits;
        }

        public int GetCurrentSelectionStart() 
        {
            int nStart = 0;

            if (m_pDeviceProxy != null)
            {
                nStart = m_pDeviceProxy.SelectionStart;
            }

            return nStart;
        }

        public int GetCurrentSelectionLength()
        {
            int nLength = 0;

            if (m_pDeviceProxy != null)
            {
                nLength = m_pDeviceProxy.SelectionLength;
            }

            return nLength;
        }

        public bool GetCurrentSelected() 
        {
            bool bSelect = false;

            if (m_pDeviceProxy != null)
            {
                bSelect = m_pDeviceProxy.Selected;
            }

            return bSelect;
        }

        public bool GetCurrentLimited() 
        {
            bool bLimited = false;

            if (m_pDeviceProxy != null)
            {
                bLimited = m_pDeviceProxy.Limited;
            }

            return bLimited;
        }

        public int GetCurrentFontSize() 
        {
            // Default font size used while no proxy is attached.
            int nFontSize = 60;

            if (m_pDeviceProxy != null)
            {
                nFontSize = m_pDeviceProxy.CurrentFontSize;
            }

            return nFontSize;
        }

        public void AddMenu(MenuParser pMenu) 
        {
            this.m_pMenu = pMenu;
        }

        /// <summary>
        /// Returns null, not an empty list, when no menu is attached, so callers must check for
        /// null before iterating.
        /// </summary>
        public List<tagMenu> GetCurrentMenuList() 
        {
            if (m_pMenu != null)
            {
                return m_pMenu.GetMenuList();
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Also returns null without a proxy.
        /// </summary>
        public List<int> GetCurrentTerminals() 
        {
            if (m_pDeviceProxy != null)
            {
                return m_pDeviceProxy.GetTerminals();
            }
            else
            {
                return null;
            }
        }

        public bool GetCurrentAccessLocation() 
        {
            // The default is true, unlike most boolean getters here, which default to false.
            bool bAccessLocation = true;

            if (m_pDeviceProxy != null)
            {
                bAccessLocation = m_pDeviceProxy.GetAccessLocation();
            }

            return bAccessLocation;
        }

        /// <summary>
        /// The device counts as online only when a proxy exists and its GetDeviceTest call returns
        /// true.
        /// </summary>
        public bool GetCurrentDeviceOnline() 
        {
            return m_pDeviceProxy != null && m_pDeviceProxy.GetDeviceTest();
        }

        public int GetCurrentMenuSelectedPos() 
        {
            if (m_pMenu != null)
            {
                return m_pMenu.GetCurrentSelectedPos();
            }

            return 0;
        }

        public bool GetCurrentKeyboard() 
        {
            return m_pDeviceProxy != null && m_pDeviceProxy.Keyboard;
        }

        public bool GetCurrentCharKeyboard()
        {
            return m_pDeviceProxy != null && m_pDeviceProxy.CharKeyboard;
        }

        public string GetCurrentTriggerMode() 
        {
            string strTriggerMode = "";

            if (m_pDeviceProxy != null)
            {
                strTriggerMode = m_pDeviceProxy.GetTriggerMode();
            }

            return strTriggerMode;
        }

        public string GetCurrentBandWidthString() 
        {
            if (m_pDeviceProxy != null)
            {
                return m_pDeviceProxy.GetBandWidthString();
            }

            return "";
        }

        public bool GetCurrentDataLogIsRunning() 
        {
            return m_pDeviceProxy != null && m_pDeviceProxy.GetDataLogRunState();
        }

        public int GetCurrentDataLogTotalNumber() 
        {
            if (m_pDeviceProxy != null)
            {
                return m_pDeviceProxy.CurrentDataLogTotalCount;
            }
            else
            {
                return 0;
            }
        }

        public string GetCurrentDataLogMeasMode()
        {
            if (m_pDeviceProxy != null)
            {
                return m_pDeviceProxy.CurrentDataLogMeasMode;
            }
            else
            {
                return "";
            }
        }

        public string GetCurrentDataLogMeasRange() 
        {
            if (m_pDeviceProxy != null)
            {
                return m_pDeviceProxy.CurrentDataLogMeasRange;
            }
            else
            {
                return "";
            }
        }

        public int GetCurrentDataLogCount() 
        {
            if (m_pDeviceProxy != null)
            {
                return m_pDeviceProxy.GetDataLogCurrentCount();
            }
            else
            {
                return 0;
            }
        }

        public int GetCurrentProgressBarValue()
        {
            if (m_pDeviceProxy != null)
            {
                return m_pDeviceProxy.GetProgressBarValue();
            }
            else
            {
                return 0;
            }
        }

        public bool GetCurrentShowProgressBar()
        {
            return m_pDeviceProxy != null && m_pDeviceProxy.ShowProgressBar;
        }

        public tagViewMode GetCurrentViewMode()
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.CurrentViewMode;
            }
            else
            {
                return tagViewMode.COMMON_VIEW_MODE;
            }
        }

        public string[] GetCurrentDataLogData()
        {
            if (m_pDeviceProxy != null)
            {
                return m_pDeviceProxy.GetDataLogDataFromArray();
            }
            else
            {
                return null;
            }
        }

        public bool GetCurrentIsUseCommComboBox()
        {
            // Also true when no proxy is attached, the reverse of the other boolean getters.
            return this.m_pDeviceProxy == null || this.m_pDeviceProxy.IsUseCommComboBox;
        }

        public int GetCurrentDataLogStartPos()
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.CurrentDataLogStartPos;
            }
            else
            {
                // The data log start position defaults to 1 rather than 0.
                return 1;
            }
        }

        public int GetCurrentProgressBarDataLogRead()
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.ProgressBarDataLogRead;
            }
            else
            {
                return 0;
            }
        }

        public string GetCurrentDataLogMaxValue()
        {
            if (m_pDeviceProxy != null)
            {
                // Formats with 7 decimal places in exponent form using the invariant culture, so
                // the decimal separator is always '.'. For example, 1.5 becomes "1.5000000E+000".
                // The min and average getters below use the same format.
                return this.m_pDeviceProxy.DataLogMaxValue.ToString("E7", CultureInfo.InvariantCulture);
            }
            else
            {
                return "";
            }
        }

        public string GetCurrentDataLogMinValue()
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.DataLogMinValue.ToString("E7", CultureInfo.InvariantCulture);
            }
            else
            {
                return "";
            }
        }

        public string GetCurrentDataLogAverageValue()
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.DataLogAverageValue.ToString("E7", CultureInfo.InvariantCulture);
            }
            else
            {
                return "";
            }
        }

        public float[] GetCurrentDataLogDrawingData()
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.GetDataLogDrawingData();
            }
            else
            {
                return null;
            }
        }

        public string GetCurrentIPAddr()
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.CurrentIPAddr;
            }
            else
            {
                return "";
            }
        }

        public bool GetCurrentIsHasError()
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.GetIsDeviceHasError();
            }
            else
            {
                return false;
            }
        }

        public bool GetCurrentIsShowAsterisk()
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.IsShowAsterisk;
            }
            else
            {
                return false;
            }
        }

        public bool GetCurrentIsUpdateShowAsterisk()
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.IsUpdateShowAsterisk;
            }
            else
            {
                return false;
            }
        }

        public bool GetCurrentIsSavingDataLogData()
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.IsSaveingDataLogData;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Despite this method's name, it returns the proxy's GetFirmwareVersion result.
        /// </summary>
        public string GetCurrentHardwareVersion() 
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.GetFirmwareVersion();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the proxy's GetFirmwareUpgradeVersion result.
        /// </summary>
        public string GetCurrentFirmwareVersion()
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.GetFirmwareUpgradeVersion();
            }
            else
            {
                return "";
            }
        }

        public string GetCurrentSerialNumber() 
        {
            if (m_pDeviceProxy != null)
            {
                return m_pDeviceProxy.GetDeviceSerialNumber();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns null without a proxy. Otherwise it returns whatever list the proxy supplies.
        /// </summary>
        public List<Point> GetGraphDataList()
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.GetGraphDataList();
            }
            else
            {
                return null;
            }
        }

        public bool GetCurrentShowUpgradeTips() 
        {
            if (m_pDeviceProxy == null)
            {
                return false;
            }
            else
            {
                return this.m_pDeviceProxy.ShowUpgradeTips;
            }
        }

        public bool GetCurrentShowUpgradeProcess()
        {
            if (m_pDeviceProxy == null)
            {
                return false;
            }
            else
            {
                return this.m_pDeviceProxy.ShowUpgradeProcess;
            }
        }

        public bool GetCurrentShowUpgradeResult() 
        {
            if (m_pDeviceProxy == null)
            {
                return false;
            }
            else
            {
                return this.m_pDeviceProxy.ShowUpgradeResult;
            }
        }

        public bool GetCurrentUpgradeStatus() 
        {
            if (m_pDeviceProxy == null)
            {
                return false;
            }
            else
            {
                return this.m_pDeviceProxy.GetUpgradeStatus();
            }
        }

        /// <summary>
        /// Upgrade progress reads 0 when no proxy is attached.
        /// </summary>
        public int GetCurrentUpgradeFirmwareProgressValue() 
        {
            if (m_pDeviceProxy == null)
            {
                return 0;
            }
            else
            {
                return this.m_pDeviceProxy.GetUpgradeFirmwareProgressValue();
            }
        }

        public tagSystemLanguage GetCurrentSystemLanguage()
        {
            if (m_pDeviceProxy != null)
            {
                return this.m_pDeviceProxy.SystemLanguage;
            }
            else
            {
                // Without a proxy the language reads as Chinese. The label builders above still
                // return "" in that state, because they check the proxy first.
                return tagSystemLanguage.SYSTEM_LANG_CHINESE;
            }
        }

        public bool GetCurrentIsShowDataLogAtRangeAutoTips()
        {
            if (m_pDeviceProxy != null)
            {
                return m_pDeviceProxy.IsShowDataLogAtRangeAutoTips;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Passes the online flag to the bound window's Update. The call is skipped when no view is
        /// attached or the view has been removed.
        /// </summary>
        public void UpdateView(bool bOnline) 
        {
            if (this.m_pWindow != null)
            {
                m_pWindow.Update(bOnline);
            }
        }
    }
}
