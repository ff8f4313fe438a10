/*
 * Drives a soft-key menu from an XML menu tree loaded from resources, and turns key presses into
 * calls on a shared DMMDeviceProxy. A menu is chosen by mode, by button name or by node name
 * (GenMenuByMode, GenMenuByBtn, GenMenuTrigAndUtility). Each of these moves m_CurrentElement and
 * rebuilds m_MenuList from that element's child elements. GenMenuByF then descends on a soft key
 * and records the pressed element, so GetMenuID can report its ID. OnCommand takes a menu ID and
 * changes device settings, edit state and the highlighted position m_nSelected. GetMenuList
 * patches labels and selection for a few menus before display, and ResetSettings puts the proxy's
 * edit and display flags back to defaults when a new menu is entered.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Lorraria.DMM.Properties;

namespace Lorraria.DMM
{
    /// <summary>
    /// Keeps two cursors into the menu tree: the element whose children are on the keys, and the
    /// element whose ID is reported. They are the same after a menu is entered and differ after a
    /// leaf key press.
    /// </summary>
    class MenuParser
    {
        /// <summary>
        /// Parsed once in the constructor; every element the cursors point at belongs to this
        /// document.
        /// </summary>
        private XmlDocument m_XmlDoc;
        /// <summary>
        /// Document element of the menu tree. Lookups use absolute "/MENU/..." paths, and
        /// GetMenuPath stops at an element named MENU.
        /// </summary>
        private XmlElement m_XmlRoot;
        /// <summary>
        /// Menu whose child elements make up m_MenuList. It is null until a menu is first selected,
        /// and most methods return early while it is null.
        /// </summary>
        private XmlElement m_CurrentElement;
        /// <summary>
        /// Element whose ID attribute GetMenuID reads. After a leaf key press in GenMenuByF it
        /// stays on the leaf while m_CurrentElement goes back to the parent. It is set to null when
        /// a press finds nothing.
        /// </summary>
        private XmlElement m_pCurrentElementForID;
        /// <summary>
        /// One entry per child element of m_CurrentElement, in document order. GenMenuList clears
        /// and rebuilds it, and the Switch helpers and OnCommand case 18 rewrite its labels in
        /// place.
        /// </summary>
        private List<tagMenu> m_MenuList;
        /// <summary>
        /// Shared device state. When it is null, most methods do nothing or return defaults.
        /// </summary>
        private DMMDeviceProxy m_pDeviceProxy;
        /// <summary>
        /// Highlighted position reported by GetCurrentSelectedPos. ResetSettings sets it to 0, and
        /// so does OnCommand when it sees a different parent menu.
        /// </summary>
        private int m_nSelected;
        /// <summary>
        /// Mode string last passed to GenMenuByMode, kept as given, so FRES stays FRES even though
        /// the RES subtree is shown. It is empty until the first call.
        /// </summary>
        private string m_strCurrentMode;
        /// <summary>
        /// ID of the menu that was shown at the previous OnCommand. The start value -1 equals what
        /// GetCurrentParentMenuID returns for a menu without an ID, so a first command in such a
        /// menu does not reset the selection.
        /// </summary>
        private int m_nParentPrevID = -1;

        /// <summary>
        /// Parses the menu resource at construction, so malformed XML throws XmlException here. No
        /// menu is selected yet, so m_CurrentElement stays null until one of the GenMenu calls
        /// succeeds.
        /// </summary>
        public MenuParser(DMMDeviceProxy pDevice)
        {
            m_XmlDoc = new XmlDocument();
            m_XmlDoc.LoadXml(Resources.menu);
            m_XmlRoot = m_XmlDoc.DocumentElement;
            m_MenuList = new List<tagMenu>();
            m_pDeviceProxy = pDevice;
            m_strCurrentMode = "";
        }

        /// <summary>
        /// Builds one tagMenu per element child of m_CurrentElement; text and comment nodes are
        /// skipped. Each label starts as the element name, is replaced by a "name" attribute, and
        /// in Chinese is replaced again by a "zh-cn" attribute.
        /// </summary>
        private void GenMenuList()
        {
            int iPos = 1;
            m_MenuList.Clear();
            // The list is cleared before this check, so a missing menu or proxy leaves an empty
            // list rather than stale entries.
            if (m_CurrentElement == null || m_pDeviceProxy == null)
            {
                return;
            }
            for (int i = 0; i < m_CurrentElement.ChildNodes.Count; i++)
            {
                if (m_CurrentElement.ChildNodes[i].NodeType == XmlNodeType.Element)
                {
                    tagMenu tagmenu = new tagMenu();
                    if (m_CurrentElement.ChildNodes[i] is XmlElement)
                    {
                        XmlElement element = (XmlElement)m_CurrentElement.ChildNodes[i];
                        if (element != null)
                        {
                            tagmenu.strName = element.Name;
                            // By default, positions count only element children, starting at 1. A
                            // "pos" attribute overrides this; for example, three children where
                            // the second carries pos="5" give positions 1, 5, 3.
                            tagmenu.nPos = iPos;
                            XmlAttribute nameAttribute = element.Attributes["name"];
                            if (nameAttribute != null)
                            {
                                tagmenu.strName = nameAttribute.Value;
                            }
                            // zh-cn is checked after name, so it wins in Chinese. In any other
                            // language, or without zh-cn, the name attribute or element name
                            // stays.
                            if (m_pDeviceProxy.SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE)
                            {
                                XmlAttribute chineseAttribute = element.Attributes["zh-cn"];
                                if (chineseAttribute != null)
                                {
                                    tagmenu.strName = chineseAttribute.Value;
                                }
                            }
                            XmlAttribute posAttribute = element.Attributes["pos"];
                            if (posAttribute != null)
                            {
                                // Convert.ToInt32 throws FormatException on non-numeric text, and
                                // nothing in this method catches it.
                                tagmenu.nPos = Convert.ToInt32(posAttribute.Value);
                            }
                            m_MenuList.Add(tagmenu);
                            // The counter grows even when "pos" overrides it, so later default
                            // positions keep counting elements.
                            iPos++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the child of MENU named after the measurement mode and rebuilds the list from
        /// it. Settings are not reset here; SetDeviceModeAndGenMenu does that afterwards.
        /// </summary>
        public void GenMenuByMode(string strMode)
        {
            // An empty mode returns without changing anything, including m_strCurrentMode.
            if ((strMode.Length == 0) || (m_XmlRoot == null))
            {
                return;
            }
            // Stored before the lookup, so the mode is recorded even when no element matches and
            // the current menu stays as it was.
            m_strCurrentMode = strMode;
            string strNodeName = strMode;
            // FRES shares the RES subtree, while m_strCurrentMode still records "FRES".
            if (strMode == "FRES")
            {
                strNodeName = "RES";
            }
            XmlElement element = (XmlElement)m_XmlRoot.SelectSingleNode("/MENU/" + strNodeName);
            if (element != null)
            {
                // Both cursors move to the mode element, so GetMenuID reports the mode menu's own
                // ID until a key is pressed.
                m_CurrentElement = element;
                m_pCurrentElementForID = m_CurrentElement;
                GenMenuList();
            }
        }

        /// <summary>
        /// Does the same lookup as GenMenuByMode but with no FRES mapping, and it leaves
        /// m_strCurrentMode untouched. It calls ResetSettings after rebuilding; OnCommand case 106
        /// uses it with "DATA".
        /// </summary>
        public void GenMenuTrigAndUtility(string strValue)
        {
            if ((strValue.Length == 0) || (m_XmlRoot == null))
            {
                return;
            }
            XmlElement element = (XmlElement)m_XmlRoot.SelectSingleNode("/MENU/" + strValue);
            if (element != null)
            {
                m_CurrentElement = element;
                m_pCurrentElementForID = m_CurrentElement;
                GenMenuList();
                ResetSettings();
            }
        }

        /// <summary>
        /// Returns true only when the device had to switch mode. In both branches the menu is
        /// rebuilt and settings are reset. A null proxy returns false and changes nothing.
        /// </summary>
        public bool SetDeviceModeAndGenMenu(string strMode)
        {
            if (m_pDeviceProxy != null)
            {
                string strCurMode = m_pDeviceProxy.GetCurrentMeasMode();
                if (!strCurMode.Equals(strMode))
                {
                    // After switching, the menu is built from the mode the proxy reports, not from
                    // strMode, so the menu follows what the device says it is in.
                    m_pDeviceProxy.SwitchMode(strMode);
                    GenMenuByMode(m_pDeviceProxy.GetCurrentMeasMode());
                    ResetSettings();
                    return true;
                }
                else
                {
                    // Same mode: the menu is still rebuilt and settings reset, but false is
                    // returned.
                    GenMenuByMode(strCurMode);
                    ResetSettings();
                }
            }
            return false;
        }

        public string GetCurrentMode()
        {
            return m_strCurrentMode;
        }

        /// <summary>
        /// Finds a named element below the current mode's subtree with the relative XPath
        /// "mode//name", evaluated from the root, and takes the first match in document order. For
        /// example, RES and X give "RES//X". Without a proxy the mode is empty, and "//X" searches
        /// the whole document.
        /// </summary>
        public void GenMenuByBtn(string strName)
        {
            if (m_XmlRoot == null)
            {
                return;
            }
            string strMode = "";
            if (m_pDeviceProxy != null)
            {
                // Uses the proxy's GetCurrentMode rather than m_strCurrentMode; FRES again maps to
                // the RES subtree.
                strMode = m_pDeviceProxy.GetCurrentMode();
                if (strMode == "FRES")
                {
                    strMode = "RES";
                }
            }
            string str = strMode + "//" + strName;
            XmlElement element = (XmlElement)m_XmlRoot.SelectSingleNode(str);
            if (element != null)
            {
                // A childless match still becomes the current element and the ID source, but the
                // list and settings are left as they were.
                m_CurrentElement = element;
                m_pCurrentElementForID = m_CurrentElement;
                if (m_CurrentElement.ChildNodes.Count > 0)
                {
                    GenMenuList();
                    ResetSettings();
                }
            }
        }

        /// <summary>
        /// Handles soft key nPos (1 to 6). Returns false only when a running data log blocks the
        /// selected item. A null current menu, an out-of-range key, or a disabled item (bEnabled
        /// false) clears the ID so the press does nothing.
        /// </summary>
        public bool GenMenuByF(int nPos, bool bIsDataLogRunning)
        {
            if (m_CurrentElement == null)
            {
                m_pCurrentElementForID = null;
                return true;
            }
            if ((nPos < 1) || (nPos > 6))
            {
                m_pCurrentElementForID = null;
                return true;
            }
            string strSelectedName = "";
            bool bFound = false;
            // Takes the first list entry at position nPos that is enabled; its list index i is
            // also the index used to pick the child node.
            for (int i = 0; i < m_MenuList.Count; i++)
            {
                if (m_MenuList[i].nPos == nPos)
                {
                    if (m_MenuList[i].bEnabled)
                    {
                        if (m_CurrentElement.ChildNodes.Count > 0)
                        {
                            m_CurrentElement = (XmlElement)m_CurrentElement.ChildNodes[i];
                            strSelectedName = m_MenuList[i].strName;
                            bFound = true;
                            break;
                        }
                    }
                }
            }
            if ((m_CurrentElement != null) && bFound)
            {
                m_pCurrentElementForID = m_CurrentElement;
                // While a data log runs, only an item with ID 93 goes through. Any other item
                // stays the ID source, but m_CurrentElement steps back to the menu that was shown
                // and false is returned. OnCommand case 93 calls SetDataLogRun.
                if (bIsDataLogRunning && (GetMenuID() != 93))
                {
                    m_CurrentElement = (XmlElement)m_CurrentElement.ParentNode;
                    return false;
                }
                // A submenu is entered and listed. Settings are not reset here, so m_nSelected
                // keeps its value until OnCommand sees the new parent ID.
                if (m_CurrentElement.ChildNodes.Count > 0)
                {
                    GenMenuList();
                    return true;
                }
                // For a leaf, m_CurrentElement returns to the shown menu while the ID source stays
                // on the leaf, so GetMenuID gives the leaf's ID and the list stays unchanged.
                m_CurrentElement = (XmlElement)m_CurrentElement.ParentNode;
                // A Back leaf, matched by its English or Chinese label as built by GenMenuList,
                // goes one more level up, rebuilds and resets. Any other leaf returns true with
                // the list unchanged.
                if ((strSelectedName == "Back") || (strSelectedName == "返回"))
                {
                    m_CurrentElement = (XmlElement)m_CurrentElement.ParentNode;
                    GenMenuList();
                    ResetSettings();
                    return true;
                }
            }
            else
            {
                m_pCurrentElementForID = null;
            }
            return true;
        }

        /// <summary>
        /// Puts the proxy's editing and display flags back to defaults and clears m_nSelected. The
        /// data source returns to DATA_READ only from DATA_EDIT, DATA_NULL, DATA_DBM or
        /// DATA_LOG_RATE; any other value, such as the statistic source set by
        /// SetStatTypeSelectedPos, is kept.
        /// </summary>
        private void ResetSettings()
        {
            if (m_pDeviceProxy != null)
            {
                if ((m_pDeviceProxy.DataSourceIndex == tagDataSourceIndex.DATA_EDIT) || 
                    (m_pDeviceProxy.DataSourceIndex == tagDataSourceIndex.DATA_NULL) || 
                    (m_pDeviceProxy.DataSourceIndex == tagDataSourceIndex.DATA_DBM) || 
                    (m_pDeviceProxy.DataSourceIndex == tagDataSourceIndex.DATA_LOG_RATE))
                {
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_READ;
                }
                m_pDeviceProxy.Limited = false;
                m_nSelected = 0;
                m_pDeviceProxy.Selected = false;
                m_pDeviceProxy.Keyboard = false;
                m_pDeviceProxy.SelectionStart = 0;
                m_pDeviceProxy.SelectionLength = 1;
                m_pDeviceProxy.Move = true;
                m_pDeviceProxy.CurrentFontSize = 60;
                m_pDeviceProxy.CharKeyboard = false;
                m_pDeviceProxy.dBmChange = false;
                m_pDeviceProxy.SupportMaxValue = false;
            }
        }

        /// <summary>
        /// Goes up one level and rebuilds the list, and stops at the document element, whose parent
        /// is the XmlDocument node. It leaves m_pCurrentElementForID and the settings untouched.
        /// </summary>
        public void GetMenuFromBack()
        {
            if (m_CurrentElement == null)
            {
                return;
            }
            if (m_CurrentElement.ParentNode.NodeType != XmlNodeType.Document)
            {
                m_CurrentElement = (XmlElement)m_CurrentElement.ParentNode;
                if (m_CurrentElement != null)
                {
                    GenMenuList();
                }
            }
        }

        /// <summary>
        /// Returns the live list instance after adjusting it for the menu shown, picked by its ID
        /// (11, 18 or 97). Callers therefore see later in-place label changes. Without a proxy the
        /// list is returned unadjusted.
        /// </summary>
        public List<tagMenu> GetMenuList()
        {
            if (m_pDeviceProxy == null)
            {
                return m_MenuList;
            }
            int nParentID = GetCurrentParentMenuID();
            // For menu ID 11, m_nSelected comes from the impedance query. The second entry is
            // disabled when the count returned through the ref argument is 1, which makes
            // GenMenuByF ignore that key.
            if (nParentID == 11)
            {
                int nImpedanceCount = 0;
                m_nSelected = m_pDeviceProxy.GetInputImpedance(ref nImpedanceCount);
                if ((nImpedanceCount == 1) && (m_MenuList.Count >= 2))
                {
                    m_MenuList[1].bEnabled = false;
                }
                else
                {
                    m_MenuList[1].bEnabled = true;
                }
            }
            else if (nParentID == 18)
            {
                // For menu ID 18, with LIM running, the reading is compared to the limits: below
                // the lower limit gives 1, above the upper gives 3, otherwise 0. A reading equal
                // to a limit counts as within. For example, with limits -1 and 1, a reading of 2.5
                // gives 3.
                if (m_pDeviceProxy.GetCalcStartOrStop("LIM"))
                {
                    if (m_pDeviceProxy.CurrentMeasData < m_pDeviceProxy.GetUpperAndLowerValue(false))
                    {
                        m_nSelected = 1;
                    }
                    else if (m_pDeviceProxy.CurrentMeasData > m_pDeviceProxy.GetUpperAndLowerValue(true))
                    {
                        m_nSelected = 3;
                    }
                    else
                    {
                        m_nSelected = 0;
                    }
                }
                else
                {
                    m_nSelected = 0;
                }
            }
            else if (nParentID == 97)
            {
                // For menu ID 97, the fourth entry is relabelled Enter or Cancel from the data log
                // run state.
                SwitchDatalogEnterCancel();
            }
            return m_MenuList;
        }

        /// <summary>
        /// Returns -1 when there is no ID element, no ID attribute, or ID text that Convert.ToInt32
        /// cannot parse. That exception is written to the console and swallowed.
        /// </summary>
        public int GetMenuID()
        {
            int nId = -1;
            if (m_pCurrentElementForID != null)
            {
                try
                {
                    XmlAttribute attribute = m_pCurrentElementForID.Attributes["ID"];
                    if (attribute != null)
                    {
                        nId = Convert.ToInt32(attribute.Value);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("EXCEPTION: MENU ID. " + ex.Message);
                }
            }
            return nId;
        }

        /// <summary>
        /// Same rule as GetMenuID but reads from m_CurrentElement, the menu being shown. OnCommand
        /// and GetMenuList use it to tell which menu is on screen.
        /// </summary>
        private int GetCurrentParentMenuID()
        {
            int nId = -1;
            if (m_CurrentElement != null)
            {
                try
                {
                    XmlAttribute attribute = m_CurrentElement.Attributes["ID"];
                    if (attribute != null)
                    {
                        nId = Convert.ToInt32(attribute.Value);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("EXCEPTION: Parent Menu ID. " + ex.Message);
                }
            }
            return nId;
        }

        public int GetCurrentSelectedPos()
        {
            return m_nSelected;
        }

        /// <summary>
        /// Picks the label from the run state of the calculation strMode: Start or Stop, or On or
        /// Off in English for NULL, with the same Chinese pair for all modes. Every entry whose
        /// label is any of the six labels is renamed, whichever mode it belongs to. For example, a
        /// running NULL in English turns "On" into "Off".
        /// </summary>
        private void SwitchStartStop(string strMode)
        {
            string strResult;
            if (!m_pDeviceProxy.GetCalcStartOrStop(strMode))
            {
                strResult = (m_pDeviceProxy.SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE) ? "启动" : "Start";
                if (strMode == "NULL")
                {
                    strResult = (m_pDeviceProxy.SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE) ? "启动" : "On";
                }
            }
            else
            {
                strResult = (m_pDeviceProxy.SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE) ? "停止" : "Stop";
                if (strMode == "NULL")
                {
                    strResult = (m_pDeviceProxy.SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE) ? "停止" : "Off";
                }
            }
            for (int i = 0; i < m_MenuList.Count; i++)
            {
                string strTemp = m_MenuList[i].strName;
                // ToUpper on both sides makes the English match case-insensitive, so "stop" also
                // matches. The Chinese labels are compared as they are.
                if (((strTemp.ToUpper() == "Start".ToUpper()) || (strTemp.ToUpper() == "Stop".ToUpper())) ||
                    ((((strTemp.ToUpper() == "On".ToUpper()) || (strTemp.ToUpper() == "Off".ToUpper())) ||
                    (strTemp.ToUpper() == "启动")) || (strTemp.ToUpper() == "停止")))
                {
                    m_MenuList[i].strName = strResult;
                }
            }
        }

        /// <summary>
        /// Sets the fifth entry (index 4) to On while GetCalibrationState is false and Off while it
        /// is true, in English only. It assumes the list has at least five entries.
        /// </summary>
        private void SwitchCaliOnOff()
        {
            if (m_pDeviceProxy != null)
            {
                if (!m_pDeviceProxy.GetCalibrationState())
                {
                    m_MenuList[4].strName = "On";
                }
                else
                {
                    m_MenuList[4].strName = "Off";
                }
            }
        }

        /// <summary>
        /// Sets the fourth entry (index 3) to Cancel while a data log runs and Enter otherwise. It
        /// assumes at least four entries.
        /// </summary>
        private void SwitchDatalogEnterCancel()
        {
            if (m_pDeviceProxy != null)
            {
                if (m_pDeviceProxy.GetDataLogRunState())
                {
                    m_MenuList[3].strName = (m_pDeviceProxy.SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE) ? "取消" : "Cancel";
                }
                else
                {
                    m_MenuList[3].strName = (m_pDeviceProxy.SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE) ? "确定" : "Enter";
                }
            }
        }

        /// <summary>
        /// Walks from m_CurrentElement up to the first ancestor named MENU, putting each label in
        /// front, using the name attribute or else the element name. For example, MENU &gt; A &gt;
        /// B, where B has name "Bee", gives "A/Bee". The result is empty when there is no current
        /// element or when it is MENU itself; zh-cn is not used here.
        /// </summary>
        public string GetMenuPath()
        {
            string strPath = "";
            if (m_CurrentElement == null)
            {
                return strPath;
            }
            for (XmlElement element = m_CurrentElement; element.Name != "MENU"; element = (XmlElement)element.ParentNode)
            {
                string name = element.Name;
                try
                {
                    XmlAttribute attribute = element.Attributes["name"];
                    if (attribute != null)
                    {
                        name = attribute.Value;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("EXCEPTION: XML Node Exception. " + ex.Message);
                }
                if (strPath.Length != 0)
                {
                    strPath = name + "/" + strPath;
                }
                else
                {
                    strPath = name;
                }
            }
            return strPath;
        }

        /// <summary>
        /// Maps digit counts 5, 6 and 7 to positions 3, 2 and 1 (Math.Abs(n - 8) equals 8 - n
        /// here). Any other count leaves m_nSelected unchanged.
        /// </summary>
        private void SetDigitsSelectedPos()
        {
            if (m_pDeviceProxy != null)
            {
                int nDigitPos = m_pDeviceProxy.GetCurrentDigit();
                if ((nDigitPos >= 5) && (nDigitPos <= 7))
                {
                    m_nSelected = Math.Abs(nDigitPos - 8);
                }
            }
        }

        /// <summary>
        /// Maps resolution 4, 5 and 6 to positions 1, 2 and 3 and sets the digit count one higher;
        /// for example, 6 gives position 3 and 7 digits. There is no null check, and OnCommand has
        /// already returned on a null proxy before calling it.
        /// </summary>
        private void SetResolutionSelectedPos()
        {
            int nResPos = m_pDeviceProxy.GetCurrentResolution();
            if ((nResPos >= 4) && (nResPos <= 6))
            {
                m_nSelected = nResPos - 3;
                m_pDeviceProxy.SetCurrentDigit(nResPos + 1);
            }
        }

        /// <summary>
        /// A StatType n from 0 to 3 shows position n + 1 and sets the data source to
        /// (tagDataSourceIndex)(n + 1); for example, 2 gives 3. With bFlag true this also requires
        /// AVER to be running; if it is not, StatType is cleared to -1 and the selection and source
        /// are left alone. Out of range, including -1, gives position 0 and DATA_READ.
        /// </summary>
        private void SetStatTypeSelectedPos(bool bFlag)
        {
            if (m_pDeviceProxy == null)
            {
                return;
            }
            int nStatType = m_pDeviceProxy.StatType;
            if ((nStatType >= 0) && (nStatType <= 3))
            {
                if (bFlag)
                {
                    if (m_pDeviceProxy.GetCalcStartOrStop("AVER"))
                    {
                        m_nSelected = nStatType + 1;
                        m_pDeviceProxy.DataSourceIndex = (tagDataSourceIndex)(1 + nStatType);
                        return;
                    }
                    else
                    {
                        m_pDeviceProxy.StatType = -1;
                        return;
                    }
                }
                else
                {
                    m_nSelected = nStatType + 1;
                    m_pDeviceProxy.DataSourceIndex = (tagDataSourceIndex)(1 + nStatType);
                    return;
                }
            }
            else
            {
                m_nSelected = 0;
                m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_READ;
            }
        }

        /// <summary>
        /// Toggles the statistic type: choosing the current type clears it to -1, and any other
        /// type replaces it. For example, StatType 1 with nType 1 gives -1, and with nType 2 gives
        /// 2.
        /// </summary>
        private void SwitchStatType(int nType)
        {
            if (m_pDeviceProxy == null)
            {
                return;
            }
            if (nType == m_pDeviceProxy.StatType)
            {
                m_pDeviceProxy.StatType = -1;
            }
            else
            {
                m_pDeviceProxy.StatType = nType;
            }
        }

        /// <summary>
        /// Takes the selection from the proxy and falls back to 0 when it exceeds the returned
        /// count; for example, 3 with a count of 2 gives 0.
        /// </summary>
        private void SetInputImpedanceSelectedPos()
        {
            int nImpedanceCount = 0;
            m_nSelected = m_pDeviceProxy.GetInputImpedance(ref nImpedanceCount);
            if (m_nSelected > nImpedanceCount)
            {
                m_nSelected = 0;
            }
        }

        /// <summary>
        /// Prefixes "+" unless the text already starts with a sign: "1.5" becomes "+1.5", "-2"
        /// stays "-2", and empty text stays empty.
        /// </summary>
        private string InsertPlusToString(string strValue)
        {
            if (strValue.Length > 0)
            {
                if (!strValue[0].Equals('+') && !strValue[0].Equals('-'))
                {
                    strValue = "+" + strValue;
                }
            }
            return strValue;
        }

        /// <summary>
        /// Runs the action for a menu ID from the XML. The font size is reset first, and some cases
        /// raise it for long text.
        /// </summary>
        public void OnCommand(int nID)
        {
            if (m_pDeviceProxy == null)
            {
                return;
            }
            // When the menu shown differs from the one at the last command, the selection restarts
            // at 0. Cases that read state then set m_nSelected again.
            if (m_nParentPrevID != GetCurrentParentMenuID())
            {
                m_nSelected = 0;
                m_nParentPrevID = GetCurrentParentMenuID();
            }
            // IDs without a case, such as 50, do only this font reset and the selection tracking
            // above.
            m_pDeviceProxy.CurrentFontSize = 60;
            switch (nID)
            {
                // IDs 1 and 2 step the range by passing 1 and 0 to SetPrevNextRange.
                case 1:
                    m_pDeviceProxy.SetPrevNextRange(1);
                    return;
                case 2:
                    m_pDeviceProxy.SetPrevNextRange(0);
                    return;
                // ID 3 only shows the resolution; IDs 4 to 6 set it first and then show it.
                case 3:
                    SetResolutionSelectedPos();
                    return;
                case 4:
                    m_pDeviceProxy.SetResolution(4);
                    SetResolutionSelectedPos();
                    return;
                case 5:
                    m_pDeviceProxy.SetResolution(5);
                    SetResolutionSelectedPos();
                    return;
                case 6:
                    m_pDeviceProxy.SetResolution(6);
                    SetResolutionSelectedPos();
                    return;
                // ID 7 only shows the digit count; IDs 8 to 10 set it first and then show it.
                case 7:
                    SetDigitsSelectedPos();
                    return;
                case 8:
                    m_pDeviceProxy.SetCurrentDigit((int)tagDMMMeasDigits.MEAS_FIVE_DIGITS);
                    SetDigitsSelectedPos();
                    return;
                case 9:
                    m_pDeviceProxy.SetCurrentDigit((int)tagDMMMeasDigits.MEAS_SIX_DIGITS);
                    SetDigitsSelectedPos();
                    return;
                case 10:
                    m_pDeviceProxy.SetCurrentDigit((int)tagDMMMeasDigits.MEAS_SEVEN_DIGITS);
                    SetDigitsSelectedPos();
                    return;
                case 11:
                    SetInputImpedanceSelectedPos();
                    return;
                case 12:
                    // The AVER check in SetStatTypeSelectedPos runs before relabelling, so a
                    // stopped AVER also clears StatType.
                    SetStatTypeSelectedPos(true);
                    SwitchStartStop("AVER");
                    return;
                case 13:
                    // IDs 13 to 16 toggle a statistic type. For example, pressing 14 while
                    // StatType is 1 clears it to -1, which gives position 0 and DATA_READ.
                    SwitchStatType(0);
                    SetStatTypeSelectedPos(false);
                    return;
                case 14:
                    SwitchStatType(1);
                    SetStatTypeSelectedPos(false);
                    return;
                case 15:
                    SwitchStatType(2);
                    SetStatTypeSelectedPos(false);
                    return;
                case 16:
                    SwitchStatType(3);
                    SetStatTypeSelectedPos(false);
                    return;
                case 17:
                    // Toggles AVER; once it has stopped, the data source is forced back to
                    // DATA_READ.
                    m_pDeviceProxy.SetCalcModeAndStartOrStop("AVER");
                    SetStatTypeSelectedPos(false);
                    SwitchStartStop("AVER");
                    if (!m_pDeviceProxy.GetCalcStartOrStop("AVER"))
                    {
                        m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_READ;
                    }
                    return;
                case 18:
                    {
                        // Relabels Start or Stop, sets Limited, and writes signed limits into the
                        // first two labels; for example, a lower limit formatted as "1.50" gives
                        // "L+1.50". The labels change only when there are at least two entries.
                        SwitchStartStop("LIM");
                        m_pDeviceProxy.Limited = true;
                        double dLowerValue = m_pDeviceProxy.GetUpperAndLowerValue(false);
                        double dUpperValue = m_pDeviceProxy.GetUpperAndLowerValue(true);
                        if (m_MenuList.Count >= 2)
                        {
                            m_MenuList[0].strName = "L" + InsertPlusToString(m_pDeviceProxy.FormatDoubleToStringTwo(dLowerValue));
                            m_MenuList[1].strName = "H" + InsertPlusToString(m_pDeviceProxy.FormatDoubleToStringTwo(dUpperValue));
                        }
                        return;
                    }
                case 19:
                    // IDs 19 and 20 open the keyboard editor on the lower or upper limit as signed
                    // text with unit exchange on; IDs 44 and 45 store the edited value.
                    m_pDeviceProxy.Limited = false;
                    m_pDeviceProxy.Selected = true;
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    m_pDeviceProxy.SelectionStart = 0;
                    m_pDeviceProxy.StrEditValue = InsertPlusToString(m_pDeviceProxy.FormatDoubleToStringTwo(m_pDeviceProxy.GetUpperAndLowerValue(false)));
                    m_pDeviceProxy.Keyboard = true;
                    m_pDeviceProxy.UnitExchange = true;
                    return;
                case 20:
                    m_pDeviceProxy.Limited = false;
                    m_pDeviceProxy.Selected = true;
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    m_pDeviceProxy.SelectionStart = 0;
                    m_pDeviceProxy.StrEditValue = InsertPlusToString(m_pDeviceProxy.FormatDoubleToStringTwo(m_pDeviceProxy.GetUpperAndLowerValue(true)));
                    m_pDeviceProxy.Keyboard = true;
                    m_pDeviceProxy.UnitExchange = true;
                    return;
                case 21:
                    SwitchStartStop("DB");
                    return;
                case 22:
                    // Opens the editor on the current dB value formatted for dBm; dBmChange is
                    // raised here, and ResetSettings clears it.
                    m_pDeviceProxy.Selected = true;
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    m_pDeviceProxy.SelectionStart = 0;
                    m_pDeviceProxy.StrEditValue = m_pDeviceProxy.FormatDoubleToStringFordBAnddBm(m_pDeviceProxy.GetCurrentDBValue(), "dBm");
                    m_pDeviceProxy.Keyboard = true;
                    m_pDeviceProxy.UnitExchange = true;
                    m_pDeviceProxy.dBmChange = true;
                    return;
                case 23:
                    // ID 23 switches the data source to DATA_DBM; IDs 24 and 25 pass 0 and 1 to
                    // SetDBMVaule.
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_DBM;
                    return;
                case 24:
                    m_pDeviceProxy.SetDBMVaule(0);
                    return;
                case 25:
                    m_pDeviceProxy.SetDBMVaule(1);
                    return;
                case 26:
                    // ID 26 relabels for NULL; ID 27 switches the source to DATA_NULL.
                    SwitchStartStop("NULL");
                    return;
                case 27:
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_NULL;
                    return;
                case 28:
                    // IDs 28 to 31 toggle a calculation mode, relabel its keys and return the
                    // source to DATA_READ.
                    m_pDeviceProxy.SetCalcModeAndStartOrStop("NULL");
                    SwitchStartStop("NULL");
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_READ;
                    return;
                case 29:
                    m_pDeviceProxy.SetCalcModeAndStartOrStop("LIM");
                    SwitchStartStop("LIM");
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_READ;
                    return;
                case 30:
                    m_pDeviceProxy.SetCalcModeAndStartOrStop("DB");
                    SwitchStartStop("DB");
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_READ;
                    return;
                case 31:
                    m_pDeviceProxy.SetCalcModeAndStartOrStop("DBM");
                    SwitchStartStop("DBM");
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_READ;
                    return;
                case 32:
                    SwitchStartStop("DBM");
                    return;
                case 33:
                    m_pDeviceProxy.SetAutoRange();
                    return;
                case 34:
                    // IDs 34 and 35 set the input impedance flag and then show the resulting
                    // position.
                    m_pDeviceProxy.SetInputImpedance(false);
                    SetInputImpedanceSelectedPos();
                    return;
                case 35:
                    m_pDeviceProxy.SetInputImpedance(true);
                    SetInputImpedanceSelectedPos();
                    return;
                case 36:
                    // ID 36 shows the bandwidth; IDs 37 to 39 set 3, 20 or 200 and read the value
                    // back, so m_nSelected is whatever GetBandWidth returns.
                    m_nSelected = m_pDeviceProxy.GetBandWidth();
                    return;
                case 37:
                    m_pDeviceProxy.SetBandWidth(3);
                    m_nSelected = m_pDeviceProxy.GetBandWidth();
                    return;
                case 38:
                    m_pDeviceProxy.SetBandWidth(20);
                    m_nSelected = m_pDeviceProxy.GetBandWidth();
                    return;
                case 39:
                    m_pDeviceProxy.SetBandWidth(200);
                    m_nSelected = m_pDeviceProxy.GetBandWidth();
                    return;
                case 40:
                    // IDs 40 to 43 pass digit and cursor edits to the proxy.
                    m_pDeviceProxy.SetEditValueIncrement();
                    return;
                case 41:
                    m_pDeviceProxy.SetEditValueDecrement();
                    return;
                case 42:
                    m_pDeviceProxy.SetEditValueRight();
                    return;
                case 43:
                    m_pDeviceProxy.SetEditValueLeft();
                    return;
                case 44:
                    {
                        // IDs 44 to 46 store the edited value only when GetDoubleDataFromEditValue
                        // parses it; a failed parse leaves the setting unchanged.
                        double dLowerValue = 0.0;
                        if (m_pDeviceProxy.GetDoubleDataFromEditValue(ref dLowerValue))
                        {
                            m_pDeviceProxy.SetUpperLowerValue(false, dLowerValue);
                        }
                        return;
                    }
                case 45:
                    {
                        double dUpperValue = 0.0;
                        if (m_pDeviceProxy.GetDoubleDataFromEditValue(ref dUpperValue))
                        {
                            m_pDeviceProxy.SetUpperLowerValue(true, dUpperValue);
                        }
                        return;
                    }
                case 46:
                    {
                        double dBValue = 0.0;
                        if (m_pDeviceProxy.GetDoubleDataFromEditValue(ref dBValue))
                        {
                            m_pDeviceProxy.SetDBValue(dBValue);
                        }
                        return;
                    }
                case 47:
                    // ID 47 stores the edited text; ID 48 reopens the numeric editor with that
                    // stored text.
                    m_pDeviceProxy.StrContRes = m_pDeviceProxy.StrEditValue;
                    return;
                case 48:
                    m_pDeviceProxy.SelectionStart = 0;
                    m_pDeviceProxy.Selected = true;
                    m_pDeviceProxy.Keyboard = true;
                    m_pDeviceProxy.CharKeyboard = false;
                    m_pDeviceProxy.UnitExchange = false;
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    m_pDeviceProxy.StrEditValue = m_pDeviceProxy.StrContRes;
                    return;
                case 49:
                    // Opens the character keyboard with a blank twelve-space value and relabels
                    // the calibration key. ID 71 later trims those spaces.
                    m_pDeviceProxy.Selected = true;
                    m_pDeviceProxy.Keyboard = true;
                    m_pDeviceProxy.CharKeyboard = true;
                    m_pDeviceProxy.UnitExchange = false;
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    m_pDeviceProxy.StrEditValue = "            ";
                    m_pDeviceProxy.CurrentFontSize = 60;
                    SwitchCaliOnOff();
                    return;
                case 51:
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    // IDs 51 and 52 put the calibration count or info into the edit text without
                    // raising the keyboard; 52 uses the smaller font.
                    m_pDeviceProxy.StrEditValue = m_pDeviceProxy.GetCalibrationCount().ToString();
                    return;
                case 52:
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    m_pDeviceProxy.StrEditValue = m_pDeviceProxy.GetCalibrationInfo();
                    m_pDeviceProxy.CurrentFontSize = 25;
                    return;
                // This case and 73 and 79 use break instead of return. They still leave the
                // switch with no further work.
                case 53:
                    // Position 1 means the beeper is on and 2 means off; IDs 54 and 55 set it and
                    // read it back.
                    m_nSelected = m_pDeviceProxy.GetBeeperState() ? 1 : 2;
                    break;
                case 54:
                    m_pDeviceProxy.SetBeeperState(true);
                    m_nSelected = m_pDeviceProxy.GetBeeperState() ? 1 : 2;
                    return;
                case 55:
                    m_pDeviceProxy.SetBeeperState(false);
                    m_nSelected = m_pDeviceProxy.GetBeeperState() ? 1 : 2;
                    return;
                case 56:
                    // Opens the editor with a dotted template and font size 45.
                    m_pDeviceProxy.Selected = true;
                    m_pDeviceProxy.Keyboard = true;
                    m_pDeviceProxy.UnitExchange = false;
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    m_pDeviceProxy.StrEditValue = "000.000.000.000";
                    m_pDeviceProxy.CurrentFontSize = 45;
                    return;
                case 57:
                    // IDs 57 and 58 show error or firmware text at font size 25.
                    m_pDeviceProxy.StrEditValue = m_pDeviceProxy.GetFirstErrorInfo();
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    m_pDeviceProxy.CurrentFontSize = 25;
                    return;
                case 58:
                    m_pDeviceProxy.StrEditValue = m_pDeviceProxy.GetFirmwareVersion();
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    m_pDeviceProxy.CurrentFontSize = 25;
                    return;
                case 59:
                    // IDs 59, 60, 62 and 63 set a trigger flag and read its position back; ID 61
                    // selects TRIG_EXT and then calls SetTriggerOnly.
                    m_pDeviceProxy.SetTriggerExt(true);
                    m_nSelected = m_pDeviceProxy.GetTriggerExt();
                    return;
                case 60:
                    m_pDeviceProxy.SetTriggerExt(false);
                    m_nSelected = m_pDeviceProxy.GetTriggerExt();
                    return;
                case 61:
                    m_pDeviceProxy.SetTriggerMode(tagTriggerMode.TRIG_EXT);
                    m_pDeviceProxy.SetTriggerOnly();
                    return;
                case 62:
                    m_pDeviceProxy.SetTriggerVMC(true);
                    m_nSelected = m_pDeviceProxy.GetTriggerVMC();
                    return;
                case 63:
                    m_pDeviceProxy.SetTriggerVMC(false);
                    m_nSelected = m_pDeviceProxy.GetTriggerVMC();
                    return;
                case 64:
                    // Opens a five-digit editor on the sample count with a maximum of 50000.0; ID
                    // 69 stores the result.
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    m_pDeviceProxy.StrEditValue = m_pDeviceProxy.FormatIntToString(m_pDeviceProxy.GetTriggerSampleCount(), 5, "");
                    m_pDeviceProxy.Selected = true;
                    m_pDeviceProxy.Keyboard = true;
                    m_pDeviceProxy.UnitExchange = false;
                    m_pDeviceProxy.SupportMaxValue = true;
                    m_pDeviceProxy.SettingMaximumValue = 50000.0;
                    return;
                case 65:
                    // Opens the editor on the trigger delay with a maximum of 3600.0; ID 70 stores
                    // the result.
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    m_pDeviceProxy.Selected = true;
                    m_pDeviceProxy.Keyboard = true;
                    m_pDeviceProxy.StrEditValue = m_pDeviceProxy.FormatDelayTimeToString(m_pDeviceProxy.GetTriggerDelayTime());
                    m_pDeviceProxy.UnitExchange = false;
                    m_pDeviceProxy.SupportMaxValue = true;
                    m_pDeviceProxy.SettingMaximumValue = 3600.0;
                    return;
                case 67:
                    m_pDeviceProxy.SetTriggerMode(tagTriggerMode.TRIG_IMM);
                    return;
                case 69:
                    {
                        double dTempValue = 0.0;
                        if (m_pDeviceProxy.GetDoubleDataFromEditValue(ref dTempValue))
                        {
                            // The cast truncates toward zero, so 12.7 becomes 12.
                            m_pDeviceProxy.SetTriggerSampleCount((int)dTempValue);
                        }
                        return;
                    }
                case 70:
                    {
                        double dDeley = 0.0;
                        if (m_pDeviceProxy.GetDoubleDataFromEditValue(ref dDeley))
                        {
                            m_pDeviceProxy.SetTriggerDelayTime(dDeley);
                        }
                        return;
                    }
                case 71:
                    {
                        // Passes the trimmed edit text, without the padding from ID 49, to the
                        // proxy, then relabels the calibration key from the new state.
                        m_pDeviceProxy.SetCalibrationOnorOff(m_pDeviceProxy.StrEditValue.Trim());
                        SwitchCaliOnOff();
                        return;
                    }
                case 72:
                    // Leaves an AVER statistic view in place while AVER runs; otherwise the source
                    // returns to DATA_READ.
                    if (!m_pDeviceProxy.GetCalcStartOrStop("AVER"))
                    {
                        m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_READ;
                    }
                    return;
                case 73:
                    m_nSelected = m_pDeviceProxy.GetTempSensorTypeIndex();
                    break;
                case 74:
                case 75:
                case 76:
                case 77:
                case 78:
                    {
                        // IDs 74 to 78 map to sensor indexes 0 to 4. For example, 76 gives
                        // index 2.
                        int nTempTypeIndex = nID - 74;
                        m_pDeviceProxy.SetCurrentTempSensorType(nTempTypeIndex);
                        m_nSelected = m_pDeviceProxy.GetTempSensorTypeIndex();
                        return;
                    }
                case 79:
                    m_nSelected = m_pDeviceProxy.GetCurrentTempUnit();
                    break;
                case 80:
                case 81:
                case 82:
                    {
                        // IDs 80 to 82 map to unit indexes 0 to 2; for example, 81 gives 1.
                        int nTempUnitIndex = nID - 80;
                        m_pDeviceProxy.SetCurrentTempUnit(nTempUnitIndex);
                        m_nSelected = m_pDeviceProxy.GetCurrentTempUnit();
                        return;
                    }
                case 83:
                    // ID 83 shows the log rate; IDs 84 and 85 step it backward and forward.
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_LOG_RATE;
                    return;
                case 84:
                    m_pDeviceProxy.SetPrevNextDataLogRate(false);
                    return;
                case 85:
                    m_pDeviceProxy.SetPrevNextDataLogRate(true);
                    return;
                case 86:
                    // ID 86 shows the start mode; IDs 87 and 88 set it and read it back.
                    m_nSelected = m_pDeviceProxy.GetDataLogStartMode();
                    return;
                case 87:
                    m_pDeviceProxy.SetDataLogStartMode(true);
                    m_nSelected = m_pDeviceProxy.GetDataLogStartMode();
                    return;
                case 88:
                    m_pDeviceProxy.SetDataLogStartMode(false);
                    m_nSelected = m_pDeviceProxy.GetDataLogStartMode();
                    return;
                case 89:
                    // Opens a four-digit editor on the log delay with "S" as its suffix and a
                    // maximum of 3600.0; ID 94 stores it.
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    m_pDeviceProxy.Selected = true;
                    m_pDeviceProxy.Keyboard = true;
                    m_pDeviceProxy.StrEditValue = m_pDeviceProxy.FormatIntToString((int)m_pDeviceProxy.GetDataLogDelayTime(), 4, "S");
                    m_pDeviceProxy.UnitExchange = false;
                    m_pDeviceProxy.SupportMaxValue = true;
                    m_pDeviceProxy.SettingMaximumValue = 3600.0;
                    return;
                case 90:
                    // ID 90 shows the stop mode; IDs 91 and 92 pick time or count stop and open
                    // editors (the count uses seven digits). IDs 95 and 96 store the values.
                    m_nSelected = m_pDeviceProxy.GetDataLogStopMode();
                    return;
                case 91:
                    m_pDeviceProxy.SetDataLogStopTIMAndCounterMode(true);
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    m_pDeviceProxy.Selected = true;
                    m_pDeviceProxy.Keyboard = true;
                    m_pDeviceProxy.StrEditValue = m_pDeviceProxy.GetDataLogStopTimeString();
                    m_pDeviceProxy.UnitExchange = false;
                    return;
                case 92:
                    m_pDeviceProxy.SetDataLogStopTIMAndCounterMode(false);
                    m_pDeviceProxy.DataSourceIndex = tagDataSourceIndex.DATA_EDIT;
                    m_pDeviceProxy.Selected = true;
                    m_pDeviceProxy.Keyboard = true;
                    m_pDeviceProxy.StrEditValue = m_pDeviceProxy.FormatIntToString((int)m_pDeviceProxy.GetDataLogStopCount(), 7, null);
                    m_pDeviceProxy.UnitExchange = false;
                    return;
                case 93:
                    // This is the only ID that GenMenuByF lets through while a data log runs.
                    m_pDeviceProxy.SetDataLogRun();
                    return;
                case 94:
                    {
                        double dDelayTime = 0.0;
                        if (m_pDeviceProxy.GetDoubleDataFromEditValue(ref dDelayTime))
                        {
                            m_pDeviceProxy.SetDataLogDelayTime(dDelayTime);
                        }
                        return;
                    }
                case 95:
                    {
                        double dStopTime = 0.0;
                        if (m_pDeviceProxy.GetDoubleDataFromEditValue(ref dStopTime))
                        {
                            m_pDeviceProxy.SetDataLogStopMode(true, dStopTime);
                        }
                        return;
                    }
                case 96:
                    {
                        double dStopCount = 0.0;
                        if (m_pDeviceProxy.GetDoubleDataFromEditValue(ref dStopCount))
                        {
                            m_pDeviceProxy.SetDataLogStopMode(false, dStopCount);
                        }
                        return;
                    }
                case 98:
                    // IDs 98 and 99 only read the trigger flags into the selection.
                    m_nSelected = m_pDeviceProxy.GetTriggerExt();
                    return;
                case 99:
                    m_nSelected = m_pDeviceProxy.GetTriggerVMC();
                    return;
                case 100:
                    // IDs 100 to 104 switch data log views; the list view starts at position 1,
                    // and 102 and 103 page through it.
                    m_pDeviceProxy.CurrentViewMode = tagViewMode.DATALOG_VIEW_INFO_MODE;
                    return;
                case 101:
                    m_pDeviceProxy.CurrentDataLogStartPos = 1;
                    m_pDeviceProxy.CurrentViewMode = tagViewMode.DATALOG_VIEW_LIST_MODE;
                    return;
                case 102:
                    m_pDeviceProxy.SetPrevNextDataLogListData(true);
                    return;
                case 103:
                    m_pDeviceProxy.SetPrevNextDataLogListData(false);
                    return;
                case 104:
                    m_pDeviceProxy.CurrentViewMode = tagViewMode.DATALOG_VIEW_GRAPH_MODE;
                    return;
                case 105:
                    // Returns to the info view, sets the save and frame timer flags, and starts
                    // saving the log data.
                    m_pDeviceProxy.CurrentViewMode = tagViewMode.DATALOG_VIEW_INFO_MODE;
                    m_pDeviceProxy.IsStartSaveData = true;
                    m_pDeviceProxy.RestartFrameTimer = true;
                    m_pDeviceProxy.StartSaveDataLogData();
                    return;
                case 106:
                    // Leaves the log views, loads the DATA menu (GenMenuTrigAndUtility also resets
                    // settings) and calls DisposeArraySpace.
                    m_pDeviceProxy.CurrentViewMode = tagViewMode.COMMON_VIEW_MODE;
                    GenMenuTrigAndUtility("DATA");
                    m_pDeviceProxy.IsUseCommComboBox = true;
                    m_pDeviceProxy.RestartFrameTimer = true;
                    m_pDeviceProxy.DisposeArraySpace();
                    return;
                case 107:
                    // IDs 107, 108 and 113 rebuild the menu of the proxy's current mode without
                    // resetting settings; an empty mode leaves the menu as it was.
                    GenMenuByMode(m_pDeviceProxy.GetCurrentMode());
                    return;
                case 108:
                    GenMenuByMode(m_pDeviceProxy.GetCurrentMode());
                    return;
                case 109:
                    m_nSelected = m_pDeviceProxy.GetCurrentDisplayIndex();
                    return;
                case 110:
                    m_pDeviceProxy.SetDisplayStatus(true);
                    m_nSelected = m_pDeviceProxy.GetCurrentDisplayIndex();
                    return;
                case 111:
                    m_pDeviceProxy.SetDisplayStatus(false);
                    m_nSelected = m_pDeviceProxy.GetCurrentDisplayIndex();
                    return;
                case 112:
                    // Hides the tips, shows upgrade progress, turns off the comm combo box and
                    // starts the firmware upgrade.
                    m_pDeviceProxy.ShowUpgradeTips = false;
                    m_pDeviceProxy.ShowUpgradeProcess = true;
                    m_pDeviceProxy.IsUseCommComboBox = false;
                    m_pDeviceProxy.StartUpgradeFirmware();
                    return;
                case 113:
                    GenMenuByMode(m_pDeviceProxy.GetCurrentMode());
                    m_pDeviceProxy.ShowUpgradeTips = false;
                    m_pDeviceProxy.ShowUpgradeResult = false;
                    m_pDeviceProxy.IsUseCommComboBox = true;
                    return;
                case 114:
                    // Position 1 means Chinese and 2 means any other language.
                    m_nSelected = (m_pDeviceProxy.SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE) ? 1 : 2;
                    return;
                case 115:
                    // IDs 115 and 116 set the language and rebuild the shown list so labels pick
                    // up or drop zh-cn. Labels rewritten by the Switch helpers are replaced by the
                    // XML labels until they are recomputed.
                    m_pDeviceProxy.SystemLanguage = tagSystemLanguage.SYSTEM_LANG_CHINESE;
                    m_nSelected = (m_pDeviceProxy.SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE) ? 1 : 2;
                    GenMenuList();
                    return;
                case 116:
                    m_pDeviceProxy.SystemLanguage = tagSystemLanguage.SYSTEM_LANG_ENGLISH;
                    m_nSelected = (m_pDeviceProxy.SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE) ? 1 : 2;
                    GenMenuList();
                    return;
            }
        }
    }
}
