using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using System.IO;
using Microsoft.Win32;

namespace Lorraria.DMM
{
    /// <summary>
    /// 万用表设备操作代理类,该类负责SCPI指令的格式化和通讯连接使用
    /// </summary>
    class DMMDeviceProxy
    {
        /// <summary>
        /// 编辑框占位字符
        /// </summary>
        private const char m_chPlaceChar = ' ';

        /// <summary>
        /// 当前测量的功能
        /// </summary>
        private string m_strCurrentMode = "DCV";

        /// <summary>
        /// 获取当前测量功能,DCV/DCI/ACV...RATE
        /// </summary>
        public string StrCurrentMode
        {
            // The stored mode string drives the whole class: FindDictionaryRange maps it to a
            // table row, m_pScpi maps it to command templates and digit slots, and the formatters
            // branch on it. Only this setter and GetCurrentMeasMode change it; SwitchMode does
            // not.
            get { return m_strCurrentMode; }
            set { m_strCurrentMode = value; }
        }

        /// <summary>
        /// 当前界面显示的功能使用二维数组中第几行指示
        /// </summary>
        private int m_nDataRow = -1;

        /// <summary>
        /// 当前界面显示的功能使用二维数组中第几行指示
        /// </summary>
        public int DataRow
        {
            // DataRow and DataCol record the range chosen for the value last formatted by
            // FormatDoubleToStringTwoForPositive or FormatDoubleToFreqString.
            // GetDataStringFromEditValue then steps the column to move the edited value to a
            // neighbouring range. A row of -1 is left by the frequency formatter, whose columns
            // index the frequency arrays instead.
            get { return m_nDataRow; }
            set { m_nDataRow = value; }
        }

        /// <summary>
        /// 当前界面显示的功能使用二维数组中第几列指示
        /// </summary>
        private int m_nDataCol = -1;

        /// <summary>
        /// 当前界面显示的功能使用二维数组中第几列指示
        /// </summary>
        public int DataCol
        {
            get { return m_nDataCol; }
            set { m_nDataCol = value; }
        }

        /// <summary>
        /// 当前显示的字体大小
        /// </summary>
        private int m_nCurrentFontSize = 60;

        /// <summary>
        /// 当前显示的字体大小
        /// </summary>
        public int CurrentFontSize
        {
            get { return m_nCurrentFontSize; }
            set { m_nCurrentFontSize = value; }
        }

        /// <summary>
        /// 各功能下的档位值
        /// </summary>
        private double[][] m_dbRangeArray = new double[][]
        {
            new double[]{0.1, 1.0, 10, 100, 1000},          //DC VOLTAGE
            new double[]{0.1, 1.0, 10, 100, 750},           //AC VOLTAGE
            new double[]{0.0001, 0.001, 0.01, 0.1, 1.0, 3.0},   //DC CURRENT
            new double[]{0.001, 0.01, 0.1, 1.0, 3.0},           //AC CURRENT
            new double[]{ 1.0e2, 1.0e3, 1.0e4, 1.0e5, 1.0e6, 1.0e7, 1.0e8, 1.0e9 }, //RESISTANCE
            new double[]{ 1.0e-9, 1.0e-8, 1.0e-7, 1.0e-6, 1.0e-5, 1.0e-4 }          //TEST ONLY CAPACITY
        };

        /// <summary>
        /// 各功能下的档位值字符串
        /// </summary>
        private string[][] m_strRangeArray = new string[][]
        {
            new string[]{"100mV", "1V", "10V", "100V", "1000V"},    //DC VOLTAGE
            new string[]{"100mV", "1V", "10V", "100V", "750V"},      //AC VOLTAGE
            new string[]{"100uA", "1mA", "10mA", "100mA", "1A", "3A"},   //DC CURRENT
            new string[]{"1mA", "10mA", "100mA", "1A", "3A"},            //AC CURRENT
            new string[]{"100Ω", "1KΩ", "10KΩ", "100KΩ", "1MΩ", "10MΩ", "100MΩ", "1GΩ"}, //RESISTANCE
            new string[]{"1nF", "10nF", "100nF", "1uF", "10uF", "100uF"}                //TEST ONLY CAPACITY
        };

        /// <summary>
        /// 各功能下档位值单位字符串
        /// </summary>
        private string[][] m_strDataUnits = new string[][]
        {
            new string[]{"mV", "V", "V", "V", "V"},    //DC VOLTAGE
            new string[]{"mV", "V", "V", "V", "V"},     //AC VOLTAGE
            new string[]{"uA", "mA", "mA", "mA", "A", "A"},    //DC CURRENT
            new string[]{"mA", "mA", "mA", "A", "A"},           //AC CURRENT
            new string[]{"Ω", "KΩ", "KΩ", "KΩ", "MΩ", "MΩ", "MΩ", "GΩ"}, //RESISTANCE
            new string[]{"nF", "nF", "nF", "uF", "uF", "uF"}              //TEST ONLY CAPACITY
        };

        /// <summary>
        /// 整数小数小数点位数
        /// </summary>
        private int[][] m_nNumDecimalLeft = new int[][]
        {
            new int[]{3, 1, 2, 3, 4},
            new int[]{3, 1, 2, 3, 4},
            new int[]{3, 1, 2, 3, 1, 2},
            new int[]{1, 2, 3, 1, 2},
            new int[]{3, 1, 2, 3, 1, 2, 3, 1},
            new int[]{1, 2, 3, 1, 2, 3}
        };

        /// <summary>
        /// 展开系数
        /// </summary>
        private int[][] m_nExponentiation = new int[][]
        {
            new int[]{3, 0, 0, 0, 0},
            new int[]{3, 0, 0, 0, 0},
            new int[]{6, 3, 3, 3, 0, 0},
            new int[]{3, 3, 3, 0, 0},
            new int[]{0, -3, -3, -3, -6, -6, -6, -9},
            new int[]{9, 9, 9, 6, 6, 6}
        };

        /// <summary>
        /// 频率功能下的档位的单位数组
        /// </summary>
        private string[] m_strFreqUnitsArray = new string[]{"Hz", "Hz", "Hz", "KHz", "KHz", "KHz"};

        /// <summary>
        /// 频率功能下的档位计量数组
        /// </summary>
        private int[] m_nFreqRangeArray = new int[]{10, 100, 1000, 10000, 100000, 1000000};

        /// <summary>
        /// 频率功能下的档位整数左侧小数点位数
        /// </summary>
        private int[] m_nFreqDecimalLeftArray = new int[]{1, 2, 3, 1, 2, 3};

        /// <summary>
        /// 频率功能下的档位展开系数
        /// </summary>
        private int[] m_nFreqExponentiationArray = new int[]{0, 0, 0, -3, -3, -3};

        /// <summary>
        /// dBm模块，相对mW的阻抗值
        /// </summary>
        private int[] m_ndBmArray = new int[]{50, 75, 93, 110, 124, 125, 135, 150, 250, 300, 500, 600, 800, 900, 1000, 1200, 8000};

        /// <summary>
        /// SCPI命令类的实例化对象
        /// </summary>
        private SCPICommand m_pScpi = new SCPICommand();

        /// <summary>
        /// 监视地址字典
        /// </summary>
        private Dictionary<string, int> m_pDictRange = new Dictionary<string,int>();

        /// <summary>
        /// 各种功能的数据显示长度数组
        /// </summary>
        private int[] m_arrDigits = new int[]{7, 7, 7, 7, 7, 7, 5, 7, 5, 5};

        /// <summary>
        /// 各种功能的数据显示长度数组(STD Resistance)
        /// </summary>
        private int[] m_arrDigitsUnchanged = new int[] { 7, 7, 7, 7, 7, 7, 5, 7, 5, 5 };

        /// <summary>
        /// 初始化功能键索引的键值对应关系
        /// </summary>
        private void InitDictionaryRange()
        {
            // Each mode maps to a row of the parallel range tables (values, labels, units, integer
            // digits, exponents), and the column is the range index within that row. RES and FRES
            // share the resistance row and FREQ is given the AC voltage row. CONT and DIOD map to
            // -1, so table lookups for them fail. Modes that are not added, such as TEMP, also
            // come back as -1 through FindDictionaryRange.
            m_pDictRange.Add("DCV", 0);
            m_pDictRange.Add("ACV", 1);
            m_pDictRange.Add("DCI", 2);
            m_pDictRange.Add("ACI", 3);
            m_pDictRange.Add("RES", 4);
            m_pDictRange.Add("FRES", 4);
            m_pDictRange.Add("CAP", 5);
            m_pDictRange.Add("FREQ", 1);
            m_pDictRange.Add("CONT", -1);
            m_pDictRange.Add("DIOD", -1);
        }

        /// <summary>
        /// 根据指定的功能模块，查找档位的索引值
        /// </summary>
        /// <param name="strKey"></param>
        /// <returns></returns>
        private int FindDictionaryRange(string strKey)
        {
            // Returns -1 for unknown modes and for modes mapped to -1. It also returns -1 for
            // every mode until InitDMMDeviceProxy has filled the dictionary.
            if (m_pDictRange.ContainsKey(strKey))
            {
                return m_pDictRange[strKey];
            }

            return -1;
        }

        /// <summary>
        /// 写入式统计功能的索引值
        /// </summary>
        private int m_nStatType = -1;

        /// <summary>
        /// DMMDeviceProxy构造函数
        /// </summary>
        public DMMDeviceProxy()
        {
            // The upgrade file path is a field initializer built from the static firmware folder,
            // so it is already set when this line passes it on, and m_pAB is assigned for every
            // constructed instance.
            m_pAB = new AccessBin(m_strUpgradeFilePath);
        }

        /// <summary>
        /// 设备的初始初始化
        /// </summary>
        public void InitDMMDeviceProxy()
        {
            // Call this once before any mode-dependent formatting. The dictionary is filled with
            // Add, which throws on a repeated key, so a second call raises an exception before
            // CreatePrivateInterface is reached.
            InitDictionaryRange();
            // m_pUpgradePtr is passed by reference so the interface call can set it up. The
            // firmware methods later call StartUpgrade, StopUpgrade, GetFirmwareVersion and
            // GetUpgradeState on it.
            DMMDeviceInterface.CreatePrivateInterface(ref m_pUpgradePtr);
        }

        /// <summary>
        /// 获取写入式统计的索引值
        /// </summary>
        public int StatType
        {
            get { return m_nStatType; }
            set { m_nStatType = value; }
        }

        /// <summary>
        /// 记录当前数据源类型
        /// </summary>
        private tagDataSourceIndex m_nDataSourceIndex;

        /// <summary>
        /// 获取或设置当前数据源的枚举类型
        /// </summary>
        public tagDataSourceIndex DataSourceIndex
        {
            get { return m_nDataSourceIndex; }
            set { m_nDataSourceIndex = value; }
        }

        /// <summary>
        /// 编辑框中的字符串
        /// </summary>
        private string m_strEditValue = "";

        /// <summary>
        /// 获取或设置编辑框中的字符串
        /// </summary>
        public string StrEditValue
        {
            get { return m_strEditValue; }
            set { m_strEditValue = value; }
        }

        /// <summary>
        /// 编辑框选择的开始位置
        /// </summary>
        private int m_nSelectionStart;

        /// <summary>
        /// 获取或设置编辑框选择的开始位置
        /// </summary>
        public int SelectionStart
        {
            // Index into StrEditValue of the single character that increment, decrement and
            // replace act on.
            get { return m_nSelectionStart; }
            set { m_nSelectionStart = value; }
        }

        /// <summary>
        /// 编辑框选择的长度
        /// </summary>
        private int m_nSelectionLength = 1;

        /// <summary>
        /// 获取或设置编辑框选择的长度
        /// </summary>
        public int SelectionLength
        {
            // Normally 1, meaning one character. FormatEditString and SetEditValueRight widen it
            // to cover the whole unit.
            get { return m_nSelectionLength; }
            set { m_nSelectionLength = value; }
        }

        /// <summary>
        /// 编辑框是否被选中
        /// </summary>
        private bool m_bSelected;

        /// <summary>
        /// 获取或设置编辑框是否被选中
        /// </summary>
        public bool Selected
        {
            get { return m_bSelected; }
            set { m_bSelected = value; }
        }

        /// <summary>
        /// 编辑框是否受限
        /// </summary>
        private bool m_bLimited;

        /// <summary>
        /// 获取或设置编辑框是否受限
        /// </summary>
        public bool Limited
        {
            get { return m_bLimited; }
            set { m_bLimited = value; }
        }

        /// <summary>
        /// 是否使用键盘
        /// </summary>
        private bool m_bKeyboard;

        /// <summary>
        /// 获取或设置是否使用键盘
        /// </summary>
        public bool Keyboard
        {
            get { return m_bKeyboard; }
            set { m_bKeyboard = value; }
        }

        /// <summary>
        /// 是否使用字符键盘
        /// </summary>
        private bool m_bCharKeyboard;

        /// <summary>
        /// 获取或设置是否使用字符键盘
        /// </summary>
        public bool CharKeyboard
        {
            // Switches editing from plain digits to a character set that cycles through 0-9, a-z
            // and A-Z, where a blank acts as an empty placeholder.
            get { return m_bCharKeyboard; }
            set { m_bCharKeyboard = value; }
        }

        /// <summary>
        /// 保存当前测量数据
        /// </summary>
        private double m_dbCurrentMeasData = 0.0;

        /// <summary>
        /// 获取或设置当前测量数据
        /// </summary>
        public double CurrentMeasData
        {
            // Updated by GetCurrentMeasureData and by successful fetches in
            // GetCurrentMeasureDataFetch.
            get { return m_dbCurrentMeasData; }
            set { m_dbCurrentMeasData = value; }
        }

        /// <summary>
        /// 格式化频率功能时的数字
        /// </summary>
        /// <param name="dbValue"></param>
        /// <param name="bChangedFlag"></param>
        /// <returns></returns>
        private string FormatDoubleToFreqString(double dbValue, bool bChangedFlag)
        {
            int nNumDecimalLeft = 0;
            string strUnit = "";
            bool bHasValue = false;
            // Scans for the first threshold the value lies below. Example: 1234.5 Hz is not below
            // 10, 100 or 1000 but is below 10000 at i = 3. It is therefore scaled by 10^-3 to
            // 1.2345, shown with one integer digit in KHz, and DataCol becomes 3.
            for (int i = 0; i < m_nFreqRangeArray.Length; ++i)
            {
                if (dbValue < m_nFreqRangeArray[i])
                {
                    // DataCol records the chosen frequency range so GetDataStringFromEditValue,
                    // which uses the frequency arrays in FREQ mode, can step it. DataRow is
                    // cleared because no row of the main tables applies.
                    DataRow = -1;
                    DataCol = i;
                    bHasValue = true;
                    nNumDecimalLeft = m_nFreqDecimalLeftArray[i];
                    dbValue = dbValue * Math.Pow(10, m_nFreqExponentiationArray[i]);
                    strUnit = m_strFreqUnitsArray[i];
                    break;
                }
            }
            // Values of 1,000,000 Hz or more pass every threshold and are formatted with the last
            // KHz entry, so 2,500,000 becomes 2500 KHz. DataRow and DataCol keep their earlier
            // values in this case.
            if (bHasValue == false)
            {
                nNumDecimalLeft = m_nFreqDecimalLeftArray[m_nFreqRangeArray.Length - 1];
                dbValue = dbValue * Math.Pow(10, m_nFreqExponentiationArray[m_nFreqRangeArray.Length - 1]);
                strUnit = m_strFreqUnitsArray[m_nFreqRangeArray.Length - 1];
            }

            // The flag picks the digit count. True uses the per-mode count that SetCurrentDigit
            // can change; false uses the fixed counts in m_arrDigitsUnchanged.
            if (bChangedFlag)
            {
                return FormatStringDefault(dbValue, nNumDecimalLeft, strUnit);
            }
            else
            {
                return FormatStringDefaultTwo(dbValue, nNumDecimalLeft, strUnit);
            }
        }

        /// <summary>
        /// 将具有double数据类型的数据格式化成需要显示的字符串
        /// </summary>
        /// <param name="dbValue"></param>
        /// <returns></returns>
        public string FormatDoubleToString(double dbValue)
        {
            string strUnit = "";
            string strMode = GetCurrentMode();
            // The integer-digit count is first taken from the value's own text. The CONT, DIOD and
            // TEMP branches keep it, while the table branch replaces it with the range's fixed
            // count.
            int nNumDecimalLeft = GetNumLeftFromDoubleValue(dbValue);
            if (strMode.Equals("CONT"))
            {
                strUnit = "Ω";
                // Continuity shows at least three integer digits and two fraction digits. For
                // example, 12.5 yields 2 from its text, which is raised to 3, and it is then
                // formatted with 3 + 2 = 5 digits in total.
                if (nNumDecimalLeft <= 3) nNumDecimalLeft = 3;
                return FormatString(dbValue, nNumDecimalLeft, strUnit, nNumDecimalLeft + 2);
            }
            else if (strMode.Equals("DIOD"))
            {
                strUnit = "V";
                return FormatStringDefault(dbValue, nNumDecimalLeft, strUnit);
            }
            else if (strMode.Equals("TEMP"))
            {
                // Called only to refresh m_strTempUnit from the device (℃, ℉ or K). Its return
                // value is not used here.
                GetCurrentTempUnit();
                if (nNumDecimalLeft <= 3) nNumDecimalLeft = 3;
                return FormatString(dbValue, nNumDecimalLeft, m_strTempUnit, nNumDecimalLeft + 2);
            }
            else if (strMode.Equals("FREQ"))
            {
                return FormatDoubleToFreqString(dbValue, true);
            }
            else
            {
                int nRow = -1;
                int nCol = -1;
                // GetRangeRowCol and GetCurrentRangeValue below each query the device for its
                // range, so this branch makes two range round trips per formatted reading.
                GetRangeRowCol(ref nRow, ref nCol);
                double dbRangeValue = GetCurrentRangeValue();
                // Readings above 120% of the current range are shown as zero. On the 10 V DC
                // range, 11.9 is kept but 12.5 becomes 0. If the range lookup failed the range
                // value is 0 and any positive reading is zeroed, though the table check below then
                // returns empty text anyway.
                if ( dbValue > 1.2* dbRangeValue)
                {
                    dbValue = 0;
                }
                // All five tables share one shape, with the row taken from the mode and the column
                // from the range. The exponent rescales the reading into the range's unit. Example
                // on DC voltage with 7 digits: the 10 V range (column 2) gives unit V, 2 integer
                // digits and exponent 0, so 5.1234567 prints as 05.123,46 V. On the 100 mV range
                // (column 0), exponent 3 turns 0.0123 V into 12.3 mV.
                if (nRow >= 0 && nRow < m_strDataUnits.Length && nCol >= 0 && nCol < m_strDataUnits[nRow].Length)
                {
                    strUnit = m_strDataUnits[nRow][nCol];
                    nNumDecimalLeft = m_nNumDecimalLeft[nRow][nCol];
                    int nExponentiation = m_nExponentiation[nRow][nCol];
                    dbValue = dbValue * Math.Pow(10, nExponentiation);
                    return FormatStringDefault(dbValue, nNumDecimalLeft, strUnit);
                }
            }
            // Reached when the table lookup fails, for example for CONT-like modes without a row
            // or a range reply that matches no table entry. Callers get empty text rather than an
            // exception.
            return "";
        }

        /// <summary>
        /// 格式化double值为字符string值
        /// </summary>
        /// <param name="dbValue">将要被格式化的值:参数范围0.0 ~ Infinity</param>
        /// <param name="nNumDecimalLeft">小数点左侧需要保留的位数:参数范围0 ~ 整数部分的最大位数</param>
        /// <param name="strUnit">附加单位字符串:参数范围长度0 ~ 10</param>
        /// <returns></returns>
        private string FormatStringDefault(double dbValue, int nNumDecimalLeft, string strUnit)
        {
            // Uses the adjustable per-mode digit count from GetCurrentDigit, or 5 when the mode
            // has no digit slot.
            return FormatString(dbValue, nNumDecimalLeft, strUnit, GetCurrentDigit());
        }

        /// <summary>
        /// 格式化double值为字符string值
        /// </summary>
        /// <param name="dbValue">将要被格式化的值:参数范围0.0 ~ Infinity</param>
        /// <param name="nNumDecimalLeft">小数点左侧需要保留的位数:参数范围0 ~ 整数部分的最大位数</param>
        /// <param name="strUnit">附加的单位字符串:参数范围长度0 ~ 10</param>
        /// <returns></returns>
        private string FormatStringDefaultTwo(double dbValue, int nNumDecimalLeft, string strUnit)
        {
            // Same as FormatStringDefault but with the fixed per-mode count from
            // m_arrDigitsUnchanged, which SetCurrentDigit never writes.
            return FormatString(dbValue, nNumDecimalLeft, strUnit, GetCurrentDigitUnchanged());
        }

        /// <summary>
        /// 格式化double值为字符串值
        /// </summary>
        /// <param name="dbValue">将要被格式化的值:参数范围0.0 ~ Infinity</param>
        /// <param name="nNumDecimalLeft">小数点左侧需要保留的位数:参数范围0 ~ 整数部分的最大位数</param>
        /// <param name="strUnit">附加的单位字符串:参数范围长度0 ~ 10</param>
        /// <param name="nDigit">本身需要保留的位数:参数范围5 ~ 7</param>
        /// <returns></returns>
        private string FormatString(double dbValue, int nNumDecimalLeft, string strUnit, int nDigit)
        {
            // The sign is removed first and put back at the end, so the grouping steps below only
            // handle non-negative values.
            bool bIsNegative = false;
            if (dbValue < 0)
            {
                bIsNegative = true;
                dbValue = Math.Abs(dbValue);
            }
            int nCount = 0;
            string strAddition = "";
            string strDigit = "";
            // Builds the integer part of a .NET custom format with one '0' per required integer
            // digit, so short values are zero-padded. A ',' is added in front of every third zero
            // to request grouping. Four digits give 0,000, which prints 10 as 0,010 when the group
            // separator is a comma, the form of the default StrContRes.
            while (nCount < nNumDecimalLeft)
            {
                nCount++;
                strDigit = strDigit.Insert(0, "0");
                if (nCount % 3 == 0)
                {
                    strDigit = strDigit.Insert(0, ",");
                }
            }
            strDigit += ".";
            int i;
            // Each fraction digit (nDigit minus the integer digits) gets a '0' placeholder. A
            // parallel integer format, strAddition, gets a '-' before every third digit after the
            // first, because the fraction is later reformatted as an integer and grouped by hand.
            // Example: nDigit 7 with 1 integer digit gives 0.000000 and 000-000.
            for (i = 0; i < nDigit - nNumDecimalLeft; ++i)
            {
                if (i != 0 && i % 3 == 0)
                {
                    strAddition += "-";
                }
                strDigit += "0";
                strAddition += "0";
            }
            // ToString rounds to the placeholder count. The text after the '.' is cut off, parsed
            // as an integer and re-rendered with strAddition, which brings back any leading zeros.
            // Example: 1.2345678 becomes 1.234568 with fraction 234568, rendered as 234-568.
            string strResult = dbValue.ToString(strDigit);
            int nIndex = strResult.IndexOf('.');
            string strTemp = strResult.Substring(nIndex + 1);
            strResult = strResult.Remove(nIndex + 1);
            string result = Convert.ToInt32(strTemp).ToString(strAddition);
            // The literal '-' separators become commas, so fraction digits are grouped in threes.
            // For example, 1.234568 ends as 1.234,568 followed by a space and the unit, with '-'
            // prefixed for negative input.
            result = result.Replace('-', ',');
            strResult = strResult + result + " " + strUnit;
            if (bIsNegative)
            {
                strResult = "-" + strResult;
            }

            return strResult;
        }

        /// <summary>
        /// 将具有int类型的数据格式化成字符串
        /// </summary>
        /// <param name="nValue"></param>
        /// <param name="nDigit"></param>
        /// <param name="strUnit"></param>
        /// <returns></returns>
        public string FormatIntToString(int nValue, int nDigit, string strUnit)
        {
            // One '0' per requested digit zero-pads the value, so 42 with 6 digits and unit S
            // gives 000042 S. Longer values are not truncated, and a null or empty unit drops the
            // trailing space.
            string strFormat = "";
            for (int i = 0; i < nDigit; ++i)
            {
                strFormat += "0";
            }
            if (strUnit != null && strUnit.Length > 0)
            {
                return nValue.ToString(strFormat) + " " + strUnit;
            }
            else
            {
                return nValue.ToString(strFormat);
            }
        }

        /// <summary>
        /// 此方法按照第二种格式显示数据
        /// </summary>
        /// <param name="dbValue"></param>
        /// <returns></returns>
        public string FormatDoubleToStringTwo(double dbValue)
        {
            // Negative values are formatted as their magnitude with a '-' in front, so the range
            // search in FormatDoubleToStringTwoForPositive only ever compares non-negative values.
            if (dbValue < 0)
            {
                return "-" + FormatDoubleToStringTwoForPositive(Math.Abs(dbValue));
            }
            else
            {
                return FormatDoubleToStringTwoForPositive(dbValue);
            }
        }

        /// <param name="dbValue"></param>
        /// <returns></returns>
        public string FormatDoubleToStringTwoForPositive(double dbValue)
        {
            string strUnit = "";
            int nNumDecimalLeft;

            string strMode = GetCurrentMode();
            // Frequency uses its own thresholds with the fixed digit counts. Temperature, as in
            // FormatDoubleToString, shows at least three integer digits and two fraction digits in
            // the unit read from the device.
            if (strMode.Equals("FREQ"))
            {
                return FormatDoubleToFreqString(dbValue, false);
            }
            else if (strMode.Equals("TEMP"))
            {
                GetCurrentTempUnit();
                nNumDecimalLeft = GetNumLeftFromDoubleValue(dbValue);
                if (nNumDecimalLeft <= 3) nNumDecimalLeft = 3;
                return FormatString(dbValue, nNumDecimalLeft, m_strTempUnit, nNumDecimalLeft + 2);
            }

            // Unlike FormatDoubleToString, the range here is chosen from the value rather than
            // read from the device: the first range whose 120% limit is at least the value wins.
            // Its row and column are saved in DataRow/DataCol for later unit stepping. Example:
            // 0.5 in DCV exceeds 0.12 but is within 1.2, so column 1 is used (unit V, one integer
            // digit).
            int nMode = FindDictionaryRange(strMode);
            int nRange = -1;
            if (nMode >= 0 && nMode < m_dbRangeArray.Length)
            {
                for (int i = 0; i < m_dbRangeArray[nMode].Length; ++i)
                {
                    if (dbValue.CompareTo(1.2 * m_dbRangeArray[nMode][i]) <= 0)
                    {
                        nRange = i;
                        DataRow = nMode;
                        DataCol = nRange;
                        strUnit = m_strDataUnits[nMode][nRange];
                        nNumDecimalLeft = m_nNumDecimalLeft[nMode][nRange];
                        int nExponentiation = m_nExponentiation[nMode][nRange];
                        dbValue = dbValue * Math.Pow(10, nExponentiation);
                        return FormatStringDefaultTwo(dbValue, nNumDecimalLeft, strUnit);
                    }
                }
            }
            // Empty text results for modes without a table row (CONT, DIOD or unknown) and for
            // values above 120% of the largest range, for example above 1200 in DCV.
            return "";
        }

        /// <summary>
        /// 格式化dB和dBm
        /// </summary>
        /// <param name="dbValue"></param>
        /// <param name="strUnit"></param>
        /// <returns></returns>
        public string FormatDoubleToStringFordBAnddBm(double dbValue, string strUnit)
        {
            // The integer digits come from the value's own text (-12.5 gives 2), and the
            // adjustable digit count applies.
            int nNumDecimalLeft = GetNumLeftFromDoubleValue(dbValue);
            return FormatStringDefault(dbValue, nNumDecimalLeft, strUnit);
        }

        /// <summary>
        /// 格式化dB和dBm只读界面的数字
        /// </summary>
        /// <param name="dbValue"></param>
        /// <param name="strUnit"></param>
        /// <returns></returns>
        public string FormatDoubleToStringFordBAnddBmRead(double dbValue, string strUnit)
        {
            int nNumDecimalLeft = GetNumLeftFromDoubleValue(dbValue);
            // The read-only view always uses six digits in total, independent of the mode's digit
            // setting.
            return FormatString(dbValue, nNumDecimalLeft, strUnit, 6);
        }

        /// <summary>
        /// 获取小数点左边有效数字位数
        /// </summary>
        /// <param name="dbValue"></param>
        /// <returns></returns>
        private int GetNumLeftFromDoubleValue(double dbValue)
        {
            int nNumDecimalLeft;
            // Counts the characters before the '.' in the default ToString text, or the whole text
            // when there is no point, then discounts the minus sign. Examples: 123.45 gives 3, 5
            // gives 1, -12.5 gives 2 and 0.5 gives 1.
            string strData = dbValue.ToString();
            int nInx = strData.IndexOf('.');
            if (nInx == -1)
            {
                nNumDecimalLeft = strData.Length;
            }
            else
            {
                nNumDecimalLeft = nInx;
            }
            if (dbValue < 0)
            {
                nNumDecimalLeft--;
            }
            return nNumDecimalLeft;
        }

        /// <summary>
        /// 将延迟时间显示成字符串格式
        /// </summary>
        /// <param name="dbValue"></param>
        /// <returns></returns>
        public string FormatDelayTimeToString(double dbValue)
        {
            // The fixed pattern pads to four integer digits and rounds to thousandths, so 1.5
            // gives 0001.500 S.
            return dbValue.ToString("0000.000") + " S";
        }

        /// <summary>
        /// 当前万用表上显示的有效数字位数
        /// </summary>
        /// <returns></returns>
        public int GetCurrentDigit()
        {
            // 5 is the fallback when m_pScpi gives a slot index outside m_arrDigits.
            int nDigit = 5;
            if (m_pScpi != null)
            {
                string strCurrentMode = GetCurrentMode();
                int nIndex = m_pScpi.FindDictionaryValue(strCurrentMode);
                if (nIndex >= 0 && nIndex < m_arrDigits.Length)
                {
                    nDigit = m_arrDigits[nIndex];
                }
            }
            return nDigit;
        }

        /// <summary>
        /// 当前万用表上显示的有效数字位数，该方法获取的是固有的小数位根据值得大小不做更改
        /// </summary>
        /// <returns></returns>
        public int GetCurrentDigitUnchanged()
        {
            int nDigit = 5;
            if (m_pScpi != null)
            {
                string strCurrentMode = GetCurrentMode();
                int nIndex = m_pScpi.FindDictionaryValue(strCurrentMode);
                if (nIndex >= 0 && nIndex < m_arrDigitsUnchanged.Length)
                {
                    nDigit = m_arrDigitsUnchanged[nIndex];
                }
            }
            return nDigit;
        }

        /// <summary>
        /// 设定当前数字显示位数
        /// </summary>
        /// <param name="nDigit"></param>
        public void SetCurrentDigit(int nDigit)
        {
            // Only 5 to 7 digits are accepted, matching the nDigit range documented for
            // FormatString. SetResolution calls this with its resolution plus one, so resolutions
            // 4 to 6 map to 5 to 7 digits.
            if (nDigit < 5 || nDigit > 7)
            {
                return;
            }
            if (m_pScpi != null)
            {
                string strCurrentMode = GetCurrentMode();
                int nIndex = m_pScpi.FindDictionaryValue(strCurrentMode);
                if (nIndex >= 0 && nIndex < m_arrDigits.Length)
                {
                    // Nothing is sent to the device; only the display digit count in the current
                    // mode's slot changes.
                    m_arrDigits[nIndex] = nDigit;
                }
            }
        }

        /// <summary>
        /// 万用表DMM设备操作线程
        /// </summary>
        private WorkThreadModule m_pWorkThreadMod;

        /// <summary>
        /// 获取或设置万用表DMM设备操作线程
        /// </summary>
        public WorkThreadModule pWorkThreadModual
        {
            // Until this is set, WriteCommand and ReadCommand send nothing and return DMM_FAILURE.
            get { return m_pWorkThreadMod; }
            set { m_pWorkThreadMod = value; }
        }


        /// <summary>
        /// DMM设备本身操作的线程锁
        /// </summary>
        private static object m_objLock = new object();

        
        /// <summary>
        /// 发送SCPI指令给指定的万用表DMM设备，此方法仅仅发送指令不返回数据
        /// </summary>
        /// <param name="strComm"></param>
        /// <returns></returns>
        private int WriteCommand(string strComm)
        {
            try
            {
                // m_objLock is static, so all instances share it, and commands issued through this
                // method or ReadCommand from different threads never overlap. The finally block
                // releases the lock even if ExecutiveCommand throws.
                System.Threading.Monitor.Enter(m_objLock);
                // Without a WorkThreadModule nothing is sent and DMM_FAILURE is returned.
                int nResult = DMMResult.DMM_FAILURE;
                if (m_pWorkThreadMod != null)
                {
                    string strResult = "";
                    // The reply, if any, is received into a local and discarded.
                    nResult = m_pWorkThreadMod.ExecutiveCommand(strComm, ref strResult);
                }
                return nResult;
            }
            finally
            {
                System.Threading.Monitor.Exit(m_objLock);
            }
        }

        /// <summary>
        /// 记录日志函数，该方法目前暂时没有任何实现
        /// </summary>
        /// <param name="strLog"></param>
        private void WriteLog(string strLog)
        {

        }

        /// <summary>
        /// 发送SCPI指令给指定的万用表DMM设备，此方法先发送指令，再从DMM设备中接收数据，但是在该方法中并不作任何数据类型的转化
        /// </summary>
        /// <param name="strComm"></param>
        /// <param name="strResult"></param>
        /// <returns></returns>
        private int ReadCommand(string strComm, ref string strResult)
        {
            try
            {
                System.Threading.Monitor.Enter(m_objLock);
                // With no WorkThreadModule, strResult keeps the caller's value, which is "" at
                // every call site here, so checks such as Equals("ON") in the callers come out
                // false.
                int nResult = DMMResult.DMM_FAILURE;
                if (m_pWorkThreadMod != null)
                {
                    WriteLog("-----------Begin Read Data <" + strComm + ">-----------");
                    nResult = m_pWorkThreadMod.ExecutiveCommand(strComm, ref strResult);
                    WriteLog("-----------End Read Data <" + strComm + "," + strResult + ">-----------");
                }
                return nResult;
            }
            finally
            {
                System.Threading.Monitor.Exit(m_objLock);
            }
        }

        /// <summary>
        /// 连接万用表DMM设备的通讯方式
        /// </summary>
        private tagCommMode m_nCommMode = tagCommMode.COMM_LAN;

        /// <summary>
        /// 获取或者设置通讯方式
        /// </summary>
        public tagCommMode CurrentCommMode
        {
            // Setting this changes the active mode only. UpdateCommunication then overwrites it
            // with the staged mode whenever the two differ.
            get { return m_nCommMode; }
            set { m_nCommMode = value; }
        }

        /// <summary>
        /// 记录当前万用表设备的网络地址
        /// </summary>
        private string m_strCommIP = "192.168.4.1";

        /// <summary>
        /// 记录当前万用表设备选择的网络地址
        /// </summary>
        private string m_strNewCommIP = "192.168.4.1";

        /// <summary>
        /// 获取或设置当前万用表设备的网络地址
        /// </summary>
        public string CurrentIPAddr
        {
            get
            {
                // A staged address from NewCommIPAddr wins in the getter until UpdateCommunication
                // copies it into m_strCommIP. The setter writes the active address directly and
                // does not reconnect.
                if (!m_strCommIP.Equals(m_strNewCommIP))
                {
                    return m_strNewCommIP;
                }
                else
                {
                    return m_strCommIP;
                }
            }
            set
            {
                m_strCommIP = value;
            }
        }

        /// <summary>
        /// 获取或设置万用表设备选择的网络地址
        /// </summary>
        public string NewCommIPAddr
        {
            // Staged address that UpdateCommunication applies in LAN mode.
            get { return m_strNewCommIP; }
            set { m_strNewCommIP = value; }
        }

        /// <summary>
        /// 记录当前选择的万用表设备的连接方式
        /// </summary>
        private tagCommMode m_nNewCommMode = tagCommMode.COMM_LAN;

        /// <summary>
        /// 更新万用表通讯方式和设定网络参数方法
        /// </summary>
        /// <param name="bOnline"></param>
        public bool UpdateCommunication(bool bOnline)
        {
            bool bFlag = false;
            // The mode staged by SelectCommunication becomes active here, not when it is chosen.
            if (m_nCommMode != m_nNewCommMode)
            {
                m_nCommMode = m_nNewCommMode;
            }

            // USB always reselects. LAN reselects when the staged address differs from the active
            // one, or when the caller reports it is offline. With an unchanged address while
            // online nothing is attempted and false is returned, so false does not by itself mean
            // a failed connection.
            if (m_nCommMode == tagCommMode.COMM_USB)
            {
                bFlag = SelectCommMode(m_nCommMode);
            }
            else if (m_nCommMode == tagCommMode.COMM_LAN)
            {
                if (!m_strCommIP.Equals(m_strNewCommIP))
                {
                    m_strCommIP = m_strNewCommIP;
                    bFlag = SelectCommMode(m_strCommIP);
                }
                else if (!bOnline)
                {
                    bFlag = SelectCommMode(m_strCommIP);
                }
            }
            return bFlag;
        }

        /// <summary>
        /// 根据指定的通讯方式初始通讯环境
        /// </summary>
        /// <param name="nMode"></param>
        /// <returns></returns>
        private bool SelectCommMode(tagCommMode nMode)
        {
            // The mode is recorded even if the selection then fails. USB selects with a null
            // address and LAN with the active address.
            m_nCommMode = nMode;
            bool bFlag = false;
            switch (nMode)
            {
                case tagCommMode.COMM_USB:
                    bFlag = SelectCommMode((string)null);
                    break;
                case tagCommMode.COMM_LAN:
                    bFlag = SelectCommMode(m_strCommIP);
                    break;
            }
            return bFlag;
        }

        /// <summary>
        /// SelectCommunication
        /// </summary>
        /// <param name="nMode"></param>
        public void SelectCommunication(int nMode)
        {
            // Only 1 stages LAN; every other value, including 0 and negatives, stages USB. Nothing
            // changes on the connection until UpdateCommunication runs.
            if (nMode == 1)
            {
                m_nNewCommMode = tagCommMode.COMM_LAN;
            }
            else
            {
                m_nNewCommMode = tagCommMode.COMM_USB;
            }
        }

        /// <summary>
        /// 打开与指定的DMM设备的地址连接
        /// </summary>
        /// <param name="strIP"></param>
        private bool SelectCommMode(string strIP)
        {
            // True only when dmm_select reports DMM_SUCCESS.
            if (DMMDeviceInterface.dmm_select(strIP) != DMMResult.DMM_SUCCESS)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取当前使用过的功能模块
        /// </summary>
        /// <returns></returns>
        public string GetCurrentMode()
        {
            return StrCurrentMode;
        }

        /// <summary>
        /// 获取当前万用表DMM设备上的测试功能
        /// </summary>
        /// <returns></returns>
        public string GetCurrentMeasMode()
        {
            // The reply is stored as the current mode without any check. An empty or unexpected
            // reply therefore makes FindDictionaryRange return -1 and sends the formatters down
            // their fallback paths.
            string strCommand = "SENS:FUNC?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            StrCurrentMode = strResult;
            return strResult;
        }

        /// <summary>
        /// 获取当前测量功能模块下的档位信息字符串
        /// </summary>
        /// <returns></returns>
        public string GetCurrentRange()
        {
            string strCurrentMode = GetCurrentMode();
            // SENSE:DCV:RANGE?
            string strCommand = m_pScpi.GetCommand(4, strCurrentMode);
            string strResult = "";
            // The reply is returned as raw text. GetRangeRowCol parses it, while SetCurrentProfile
            // stores it unchanged.
            ReadCommand(strCommand, ref strResult);
            return strResult;
        }

        /// <summary>
        /// 获取当前功能模块和其档位的二维数组索引值
        /// </summary>
        /// <returns></returns>
        public void GetRangeRowCol(ref int nRow, ref int nCol)
        {                        
            string strCurrentMode = GetCurrentMode();
            int nMode = FindDictionaryRange(strCurrentMode);
            string strRange = GetCurrentRange();
            try
            {
                double dbRange = Convert.ToDouble(strRange);
                nRow = nMode;
                nCol = -1;
                if (nMode >= 0 && nMode < m_dbRangeArray.Length)
                {
                    for (int i = 0; i < m_dbRangeArray[nMode].Length; ++i)
                    {
                        // The column is found by exact equality with the table, so the reply must
                        // parse to the very same double. Example: DCV with a reply of 10 gives row
                        // 0, column 2, while a reply of 2 matches nothing and leaves the column at
                        // -1.
                        if (dbRange.Equals(m_dbRangeArray[nMode][i]))
                        {
                            nCol = i;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                nRow = -1;
                nCol = -1;
                Console.WriteLine("EXCEPTION: Range String Can't Format Double. " + ex.Message);
            }
        }

        /// <summary>
        /// 获取当前万用表上功能模块和其档位对应的字符串
        /// </summary>
        /// <returns></returns>
        public string GetCurrentRangeString()
        {
            string strRange = "";
            int nRow = -1;
            int nCol = -1;
            // Maps the device range to its label, so row 2, column 0 gives 100uA. A failed lookup
            // gives empty text.
            GetRangeRowCol(ref nRow, ref nCol);
            if (nRow >= 0 && nRow < m_strRangeArray.Length && nCol >= 0 && nCol < m_strRangeArray[nRow].Length)
            {
                strRange = m_strRangeArray[nRow][nCol];
            }
            return strRange;
        }

        /// <summary>
        /// 获取当前万用表操作的功能模块和其档位下对应数据值
        /// </summary>
        /// <returns></returns>
        public double GetCurrentRangeValue()
        {
            double dbRange = 0;
            int nRow = -1;
            int nCol = -1;
            // Returns 0 when the range cannot be matched, and SetResolution and
            // GetCurrentResolution then compute with a zero range.
            GetRangeRowCol(ref nRow, ref nCol);
            if (nRow >= 0 && nRow < m_dbRangeArray.Length && nCol >= 0 && nCol < m_dbRangeArray[nRow].Length)
            {
                dbRange = m_dbRangeArray[nRow][nCol];
            }
            return dbRange;
        }

        /// <summary>
        /// 获取前万用表设备操作的功能模块和其档位下对应数据值
        /// </summary>
        /// <param name="nMode"></param>
        public void SetPrevNextRange(int nMode)
        {
            string strCurrentMode = GetCurrentMode();
            // When the device reports autorange on, template 2 for the mode is sent instead of a
            // step and the method returns. The step itself only happens on a call made while
            // autorange reads as off.
            bool bAutoRange = GetCurrentRangeAuto();
            if (bAutoRange)
            {
                string strComm = m_pScpi.GetCommand(2, strCurrentMode);
                WriteCommand(strComm);
                return;
            }
            // Template 3 is a prefix; the new range value is appended to it as text.
            string strRange = m_pScpi.GetCommand(3, strCurrentMode);
            double dbRange = 0;
            int nRow = -1;
            int nCol = -1;
            GetRangeRowCol(ref nRow, ref nCol);
            // nMode 0 steps down one column and 1 steps up; any other value keeps the column and
            // resends the current range. Example: DCV on 10 V (column 2) stepping up sends the
            // prefix followed by 100. At either end of the row the new column falls outside it and
            // nothing is sent.
            if (nRow >= 0 && nRow < m_strRangeArray.Length && nCol >= 0 && nCol < m_strRangeArray[nRow].Length)
            {
                //DMM_DOWN_RANGE = 0,
                //DMM_UP_RANGE = 1,
                if (nMode == 0)
                {
                    nCol--;
                }
                else if (nMode == 1)
                {
                    nCol++;
                }
                if (nCol >= 0 && nCol < m_strRangeArray[nRow].Length)
                {
                    dbRange = m_dbRangeArray[nRow][nCol];
                    strRange = strRange + dbRange;
                    WriteCommand(strRange);
                }
            }            
        }

        

        /// <summary>
        /// 发送自动挡的SCPI命令给万用表设备，把当前万用表的功能模块设置成自动挡的档位模式
        /// </summary>
        public void SetRangeAutoOff()
        {
            // Sends template 2 for the current mode, the same command SetPrevNextRange sends when
            // autorange reads as on.
            string strCurrentMode = GetCurrentMode();
            string strComm = m_pScpi.GetCommand(2, strCurrentMode);
            WriteCommand(strComm);
        }

        /// <summary>
        /// 获取当前万用表功能模块模式是不是自动挡模式
        /// </summary>
        /// <returns></returns>
        public bool GetCurrentRangeAuto()
        {
            string strCurrentMode = GetCurrentMode();
            string strInput = m_pScpi.GetCommand(7, strCurrentMode);
            string strOutPut = "";
            ReadCommand(strInput, ref strOutPut);
            // Only the exact reply ON counts as autorange. Any other text, including an empty
            // reply, reads as manual range.
            if (strOutPut.Equals("ON"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取当前功能模块的字符表示形式的分辨率
        /// </summary>
        /// <returns></returns>
        public string GetCurrentResolutionString()
        {
            string strCurrentMode = GetCurrentMode();
            string strInput = m_pScpi.GetCommand(6, strCurrentMode);
            string strOutPut = "";
            ReadCommand(strInput, ref strOutPut);
            return strOutPut;
        }

        /// <summary>
        /// 获取当前功能模块的分辨率
        /// </summary>
        /// <returns></returns>
        public int GetCurrentResolution()
        {
            int nResolution = 0;
            try
            {
                string strResolu = GetCurrentResolutionString();
                // Recovers the 4, 5 or 6 setting from the device's resolution. The range divided
                // by the resolution is rounded and compared with 10^4, 10^5 and 10^6 in turn, and
                // the first power not below it wins. Example: range 10 with resolution 0.0001
                // gives 100000, which is above 10^4 but within 10^5, so the result is 5.
                double dbResolu = Convert.ToDouble(strResolu);
                double dbRangeValue = GetCurrentRangeValue();
                for (int i = 4; i <= 6; ++i)
                {
                    // A zero resolution gives an infinite quotient that Convert.ToInt32 rejects
                    // with an exception, so the result stays 0. Quotients above 10^6 also leave 0,
                    // while a failed range lookup gives a quotient of 0 and therefore 4.
                    int nQuote = Convert.ToInt32(dbRangeValue / dbResolu);
                    int nTemp = Convert.ToInt32(Math.Pow(10, i));
                    if (nQuote <= nTemp)
                    {
                        nResolution = i;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("EXCEPTION: Resolution String Can't Format Double. " + ex.Message);
            }            
            return nResolution;
        }

        /// <summary>
        /// 设置当前功能模块的分辨率
        /// </summary>
        /// <param name="nResolu"></param>
        public void SetResolution(int nResolu)
        {
            if (nResolu < 4 || nResolu > 6)
            {
                return;
            }
            // The display digit count follows the resolution: 4 gives 5 digits and 6 gives 7.
            SetCurrentDigit(nResolu + 1);
            double dbRangeValue = GetCurrentRangeValue();
            if (dbRangeValue.Equals(750)) {		// Special handing for AC 750V
                dbRangeValue = 1000;
            }
            else if(dbRangeValue.Equals(3.0)) { // Special handing for AC/DC 3.0A
                dbRangeValue = 10;
            }
            // The resolution sent is the (possibly substituted) range divided by 10^n, appended to
            // template 5 with default double-to-text conversion. Example: the 10 V range with n =
            // 5 sends 0.0001, and 750 counts as 1000, so n = 6 sends 0.001. The 3.0 check matches
            // any row holding 3.0, which in the tables means only the current ranges.
            double dbResolu = dbRangeValue / Math.Pow(10, nResolu);
            string strCurrentMode = GetCurrentMode();
            string strComm = m_pScpi.GetCommand(5, strCurrentMode);
            strComm = strComm + dbResolu;
            WriteCommand(strComm);
        }

        /// <summary>
        /// 设置前后的分辨率
        /// </summary>
        /// <param name="nMode"></param>
        public void SetPrevNextResolution(int nMode)
        {
            // Steps from the device's present setting: nMode 0 lowers it and 1 raises it. If the
            // setting could not be determined (0), the step gives -1 or 1, which is outside 4..6,
            // so nothing is sent.
            int nResolu = GetCurrentResolution();
            //0为后一个
            if (nMode == 0)
            {
                nResolu--;
            }
            else if (nMode == 1)
            {
                nResolu++;
            }
            if (nResolu >= 4 && nResolu <= 6)
            {
                SetResolution(nResolu);
            }
        }

        /// <summary>
        /// 获取当前功能模块的输入阻抗
        /// </summary>
        /// <param name="nCount"></param>
        /// <returns></returns>
        public int GetInputImpedance(ref int nCount)
        {
            int nImp = 0;
            int nRow = -1;
            int nCol = -1;
            // nCount tells the caller how many impedance choices apply: 2 normally, and 1 on the
            // DC voltage row at column 3 or above (the 100 V and 1000 V ranges).
            nCount = 2;
            GetRangeRowCol(ref nRow, ref nCol);
            if (nRow == 0 && nCol >= 3)
            {
                nCount = 1;
            }

            string strCommand = "INP:IMP:AUTO?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            if (strResult.Equals("ON"))
            {
                nImp = 2;	//10G
            }
            else if (strResult.Equals("OFF"))
            {
                nImp = 1;	//10M
            }
            // With a single choice the result is forced to 1, whatever the device reported.
            // Otherwise ON gives 2, OFF gives 1 and any other reply gives 0.
            if (nCount == 1)
            {
                nImp = 1;
            }
            return nImp;
        }

        /// <summary>
        /// 获取在射频模式下的输入阻抗的模式10MΩ/10GΩ
        /// </summary>
        /// <returns></returns>
        public string GetCurrentImpedance()
        {
            string strImpmode = "";
            string strCommand = "INP:IMP:AUTO?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            if (strResult.Equals("ON"))
            {
                strImpmode = "10GΩ";
            }
            else if (strResult.Equals("OFF"))
            {
                strImpmode = "10MΩ";
            }
            int nRow = -1;
            int nCol = -1;
            GetRangeRowCol(ref nRow, ref nCol);
            // On the 100 V and 1000 V DC ranges the label is forced to 10MΩ, matching
            // GetInputImpedance forcing 1 there. An unrecognized reply on other ranges gives empty
            // text.
            if (nRow == 0 && nCol >= 3)
            {
                strImpmode = "10MΩ";
            }
            return strImpmode;
        }

        /// <summary>
        /// 设置输入的阻抗模式
        /// </summary>
        /// <param name="bFlag"></param>
        public void SetInputImpedance(bool bFlag)
        {
            string strCommand = "INP:IMP:AUTO ";
            if (bFlag)
            {
                strCommand += "ON";
            }
            else
            {
                strCommand += "OFF";
            }
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 获取当前的AC电压和AC电流的带宽值
        /// </summary>
        public string GetBandWidthStringOriginal()
        {
            string strCommand = "SENS:DET:BAND?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            return strResult;
        }

        public int GetBandWidth()
        {
            string strValue = GetBandWidthStringOriginal();
            int nBandWidth = 0;
            try 
            {
                // The reply is parsed as a double and truncated, then mapped to an index: 3 gives
                // 1, 20 gives 2, 200 gives 3 and anything else 0. A reply that fails to parse
                // throws before the assignment and also leaves 0.
                nBandWidth = (int)Convert.ToDouble(strValue);
                switch (nBandWidth)
                {
                    case 3:
                        nBandWidth = 1;
                        break;
                    case 20:
                        nBandWidth = 2;
                        break;
                    case 200:
                        nBandWidth = 3;
                        break;
                    default:
                        nBandWidth = 0;
                        break;
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("EXCEPTION: BandWidth String Can't Format int. " + ex.Message);
            }

            return nBandWidth;
        }

        public string GetBandWidthString()
        {
            int nBandWidth = GetBandWidth();
            string[] strAry = new string[] { "3Hz", "20Hz", "200Hz" };
            string strResult = "";
            // Index 1..3 maps back to a label; 0 gives empty text.
            if (nBandWidth >= 1 && nBandWidth <= 3)
            {
                strResult = strAry[nBandWidth - 1];
            }
            return strResult;
        }
 
        /// <summary>
        /// 设置AC电压和AC电流的带宽值
        /// </summary>
        /// <param name="nValue"></param>
        public void SetBandWidth(int nValue)
        {
            // nValue is appended as is. There is no mapping here from the 1..3 index returned by
            // GetBandWidth back to 3, 20 or 200.
            string strCommand = "SENS:DET:BAND " + nValue;
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 获取当前的计算模式
        /// </summary>
        /// <returns></returns>
        public string GetCalcMode()
        {
            string strCommand = "CALC:FUNC?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            return strResult;
        }

        /// <summary>
        /// 获取当前计算的状态
        /// </summary>
        /// <returns></returns>
        public bool GetCalcState()
        {
            string strCommand = "CALC:STAT?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            if (strResult.Equals("ON"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置计算模式并且开启计算的功能，如果当前正在开启该功能则关闭此计算功能
        /// </summary>
        /// <param name="strMode"></param>
        public void SetCalcModeAndStartOrStop(string strMode)
        {
            string strCurCalcMode = GetCalcMode();
            // Mode names are compared case-insensitively. If the requested function is already
            // selected, its state is toggled after a separate state query. Otherwise the function
            // is selected and switched on, so choosing a different function never turns
            // calculation off.
            if (strCurCalcMode.ToUpper() == strMode.ToUpper())
            {
                string strComm;
                if (GetCalcState())
                {
                    strComm = "CALC:STAT OFF";
                }
                else
                {
                    strComm = "CALC:STAT ON";
                }
                WriteCommand(strComm);
            }
            else
            {
                string strComm = "CALC:FUNC " + strMode;
                WriteCommand(strComm);
                strComm = "CALC:STAT ON";
                WriteCommand(strComm);
            }            
        }

        /// <summary>
        /// 开启或关闭计算的功能
        /// </summary>
        /// <param name="strMode"></param>
        /// <returns></returns>
        public bool GetCalcStartOrStop(string strMode)
        {
            string strCurCalcMode = GetCalcMode();
            bool bState = GetCalcState();
            // Both the function and the state are queried on every call. The result is true only
            // when the requested function is selected and calculation is on.
            if (strCurCalcMode.ToUpper() == strMode.ToUpper())
            {
                if (bState)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取当前dBm的值
        /// </summary>
        /// <returns></returns>
        public int GetCurrentDBMValue()
        {
            string strComm = "CALC:DBM:REF?";
            string strResult = "";
            ReadCommand(strComm, ref strResult);
            int nResult;
            try
            {
                // The reference is truncated to an integer (600.0 gives 600) so it can be matched
                // against the integer list in SetDBMVaule. An unparsable reply gives 0, which
                // matches none.
                nResult = (int)Convert.ToDouble(strResult);
            }
            catch (Exception ex)
            {
                nResult = 0;
                Console.WriteLine("EXCEPTION: DBM String Can't Format Double. " + strComm + ex.Message);
            }
            return nResult;
        }

        /// <summary>
        /// 设置dBm和dB的值
        /// </summary>
        /// <param name="nMode"></param>
        public void SetDBMVaule(int nMode)
        {
            int nCurDbmValue = GetCurrentDBMValue();
            int nIndex = -1;
            // Finds the present reference among the allowed impedances; if it is not one of them,
            // nothing is sent.
            for (int i = 0; i < m_ndBmArray.Length; ++i)
            {
                if (m_ndBmArray[i] == nCurDbmValue)
                {
                    nIndex = i;
                    break;
                }
            }
            if (nIndex < 0)
            {
                return;
            }
            // 1 steps up and 0 steps down, wrapping at both ends: 8000 up becomes 50 and 50 down
            // becomes 8000. Other values resend the present reference.
            if (nMode == 1)
            {
                nIndex++;
                if (nIndex == m_ndBmArray.Length)
                {
                    nIndex = 0;
                }
            }
            else if (nMode == 0)
            {
                nIndex--;
                if (nIndex == -1)
                {
                    nIndex = m_ndBmArray.Length - 1;
                }
            }
            string strComm = "CALC:DBM:REF " + m_ndBmArray[nIndex];
            WriteCommand(strComm);
        }

        /// <summary>
        /// 根据当前模式切换到指定万用表设备的功能模块测量模式
        /// </summary>
        /// <param name="strMode"></param>
        public void SwitchMode(string strMode)
        {
            // Template 0 selects the new function and calculation is then switched off.
            // StrCurrentMode is not updated here, so mode-based lookups keep the old mode until
            // the property is set or GetCurrentMeasMode refreshes it.
            string strComm = m_pScpi.GetCommand(0, strMode);
            WriteCommand(strComm);
            strComm = "CALC:STAT OFF";
            WriteCommand(strComm);
        }

        /// <summary>
        /// 设置DMM设备当前模块为设备测量模块的自动模式
        /// </summary>
        public void SetAutoRange()
        {
            string strCurrentMode = GetCurrentMode();
            string strComm = m_pScpi.GetCommand(1, strCurrentMode);
            WriteCommand(strComm);
        }

        /// <summary>
        /// 获取上限/下限的数值
        /// </summary>
        /// <param name="bMode"></param>
        /// <returns></returns>
        public double GetUpperAndLowerValue(bool bMode)
        {
            string strCommand;
            // True reads the upper limit and false the lower; an unreadable reply gives 0.
            if (bMode)
            {
                strCommand = "CALC:LIM:UPP?";
            }
            else
            {
                strCommand = "CALC:LIM:LOW?";
            }
            return GetDoubleDataFromCommand(strCommand);
        }

        /// <summary>
        /// 设置比较模式的上下限
        /// </summary>
        /// <param name="bMode"></param>
        /// <param name="dbValue"></param>
        public void SetUpperLowerValue(bool bMode, double dbValue)
        {
            string strCommand;
            if(bMode)
            {
                strCommand = "CALC:LIM:UPP " + dbValue;
            }
            else
            {
                strCommand = "CALC:LIM:LOW " + dbValue;
            }
            WriteCommand(strCommand);
        }

        /// <summary>
        /// StatType枚举类型的枚举结构
        /// Stat_Type_Max = 0, 
        /// Stat_Type_Min = 1,
        /// Stat_Type_Avg = 2,
        /// Stat_Type_Counter = 3
        /// </summary>
        /// <param name="nMode"></param>
        /// <returns></returns>
        public double GetCalcStatValue(int nMode)
        {
            string strCommand;
            switch (nMode)
            {
                case 0:     //最大数值
                    strCommand = "CALC:AVER:MAX?";
                    break;
                case 1:     //最小数值
                    strCommand = "CALC:AVER:MIN?";
                    break;
                case 2:     //平均数值
                    strCommand = "CALC:AVER:AVER?";
                    break;
                case 3:     //采样次数
                    strCommand = "CALC:AVER:COUN?";
                    break;
                default:
                    strCommand = "";
                    break;
            }
            // The sample count is returned as a double like the other statistics, and replies that
            // do not parse give 0.
            return GetDoubleDataFromCommand(strCommand);
        }

        /// <summary>
        /// 设置当前的基准值
        /// </summary>
        /// <param name="dbValue"></param>
        public void SetDBValue(double dbValue)
        {
            string strCommand = "CALC:DB:REF " + dbValue;
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 获取当前的Relative值
        /// </summary>
        /// <returns></returns>
        public double GetCurrentDBValue()
        {
            string strCommand = "CALC:DB:REF?";
            return GetDoubleDataFromCommand(strCommand);
        }

        /// <summary>
        /// 获取当前的NULL值
        /// </summary>
        /// <returns></returns>
        public double GetNULLOffset()
        {
            string strCommand = "CALC:NULL:OFFS?";
            return GetDoubleDataFromCommand(strCommand);
        }

        /// <summary>
        /// 获取当前万用表设备所显示的功能模块测量的数值
        /// </summary>
        /// <returns></returns>
        public double GetCurrentMeasureData()
        {
            string strCommand = "READ?";
            // A failed parse gives 0, and that 0 is also stored as CurrentMeasData.
            double dbResult = GetDoubleDataFromCommand(strCommand);
            CurrentMeasData = dbResult;
            return dbResult;
        }

        /// <summary>
        /// 记录上一次命令读取的数据是否是INIT初始化的新数据 TRUE 为新数据
        /// </summary>
        private bool m_bHasFetchData = false;

        /// <summary>
        /// 获取或设置读取的数据是否是初始化的新数据
        /// </summary>
        public bool bHasFetchData
        {
            // Set by successful fetches in GetCurrentMeasureDataFetch. Nothing in this class sets
            // it back to false except this setter.
            get { return m_bHasFetchData; }
            set { m_bHasFetchData = value; }
        }

        /// <summary>
        /// 只读取初始化后的数据，获取后该数据为过去的数据
        /// </summary>
        /// <param name="dbFetchValue"></param>
        /// <returns></returns>
        public bool GetCurrentMeasureDataFetch(ref double dbFetchValue)
        {
            string strCommand = "FETC?";
            // An empty reply returns false with 0. A non-empty reply that fails to parse still
            // returns true with 0 when the transfer succeeded. Only a true result updates
            // CurrentMeasData and sets bHasFetchData.
            bool bResult = GetDoubleDataFromCommand(strCommand, ref dbFetchValue);
            if (bResult)
            {
                CurrentMeasData = dbFetchValue; 
                m_bHasFetchData = true;
            }
            return bResult;
        }

        /// <summary>
        /// 发送INIT指令启动一次测量
        /// </summary>
        public void SetTriggerOnly()
        {
            string strCommand = "INIT";
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 根据给出的SCPI指令和期望的返回数值类型返回数据
        /// </summary>
        /// <param name="strCommand"></param>
        /// <returns></returns>
        private double GetDoubleDataFromCommand(string strCommand)
        {
            string strResult = "";
            // Parse failures, including an empty reply after a failed read, give 0 rather than an
            // exception.
            int nResult = ReadCommand(strCommand, ref strResult);
            double dbResult;
            try
            {
                dbResult = Convert.ToDouble(strResult);
            }
            catch (Exception ex)
            {
                dbResult = 0;
                Console.WriteLine("EXCEPTION: Commands String Can't Format Double. One Param. " + strCommand + ex.Message);                
            }

            // A successful transfer sets the asterisk flag even when the text did not parse. The
            // flag is cleared only through the IsShowAsterisk setter.
            if (nResult == DMMResult.DMM_SUCCESS)
            {
                m_bIsShowAsterisk = true;
            }
            return dbResult;
        }

        /// <summary>
        /// 根据指定的命令从万用表设备中读取数据，该方法有第二个参数无返回值
        /// </summary>
        /// <param name="strCommand"></param>
        /// <param name="dbValue"></param>
        /// <returns></returns>
        private bool GetDoubleDataFromCommand(string strCommand, ref double dbValue)
        {
            string strResult = "";
            int nResult = ReadCommand(strCommand, ref strResult);
            // Unlike the one-parameter overload, an empty reply returns false without parsing and
            // without touching the asterisk flag.
            if (string.IsNullOrEmpty(strResult))
            {
                dbValue = 0;
                return false;
            }
            try
            {
                dbValue = Convert.ToDouble(strResult);
            }
            catch (Exception ex)
            {
                dbValue = 0;
                Console.WriteLine("EXCEPTION: Commands String Can't Format Double. Two Params. " + strCommand + ex.Message);
            }

            // The return value follows the transfer status, not the parse: an unparsable reply
            // from a successful transfer gives true with dbValue 0.
            if (nResult == DMMResult.DMM_SUCCESS)
            {
                m_bIsShowAsterisk = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取万用表当前的输入接口是在前面板Front/ 还是在后面板Rear
        /// </summary>
        /// <returns></returns>
        public bool GetAccessLocation()
        {
            string strCommand = "ROUT:TERM?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            // Defaults to the front terminals: only the exact reply REAR gives false, so an empty
            // reply after a failed read reports front.
            bool bResult = true;
            if (strResult.Equals("REAR"))
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// 获取当前万用表的固件版本号
        /// </summary>
        /// <returns></returns>
        public string GetFirmwareVersion()
        {
            string strCommand = "SYST:VERS?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            return strResult;
        }

        /// <summary>
        /// 获取当前存在的时候
        /// </summary>
        /// <returns></returns>
        public string GetErrorInfo()
        {
            string strCommand = "SYST:ERR?";
            string strResult = "";
            // The raw reply is returned; GetIsDeviceHasError splits it into code and message.
            ReadCommand(strCommand, ref strResult);
            return strResult;
        }

        /// <summary>
        /// 由设备发声指令，此方法在该应用程序中未被使用
        /// </summary>
        public void SetBeeper()
        {
            string strCommand = "SYST:BEEP";
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 设置万用表设备的蜂鸣器是否工作
        /// </summary>
        /// <param name="bFlag"></param>
        public void SetBeeperState(bool bFlag)
        {
            string strCommand = "SYST:BEEP:STAT ";
            if (bFlag)
            {
                strCommand += "ON";
            }
            else
            {
                strCommand += "OFF";
            }
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 获取万用表设备的蜂鸣器是否工作
        /// </summary>
        /// <returns></returns>
        public bool GetBeeperState()
        {
            string strCommand = "SYST:BEEP:STAT?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            if (strResult.Equals("ON"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据指定的万用表的功能模块获取该功能模块下档位可用的端口
        /// </summary>
        /// <returns></returns>
        public List<int> GetTerminals()
        {
            string strCurrentMode = GetCurrentMode();
            if (m_pScpi != null)
            {
                return m_pScpi.GetTerminalArray(strCurrentMode);
            }
            return null;
        }

        /// <summary>
        /// 发送指令获取万用表设备的测试结果
        /// </summary>
        /// <returns></returns>
        public bool GetDeviceTest()
        {
            string strCommand = "*TST?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            // Only the exact text SUCCESS passes, so an empty reply counts as a failed test.
            bool bResult = strResult.Equals("SUCCESS");
            return bResult;
        }

        /// <summary>
        /// 设置万用表设备的编辑框的值自增1
        /// </summary>
        public void SetEditValueIncrement()
        {
            // Two editing modes share this method. When the cursor has reached the unit
            // (SetEditValueRight clears Move) and UnitExchange is on, the value moves to the next
            // range, or for dBm its point shifts. Otherwise only the selected character changes.
            if (!m_bMove && UnitExchange)
            {
                if (!dBmChange)
                {
                    m_strEditValue = GetDataStringFromEditValue(true, m_strEditValue);
                }
                else
                {
                    m_strEditValue = FormatdBmStringFromEditValue(true, m_strEditValue);
                }
            }
            else
            {
                StringBuilder sb = new StringBuilder(m_strEditValue);
                if (SelectionStart < m_strEditValue.Length)
                {
                    char ch = m_strEditValue[SelectionStart];
                    // The character keyboard cycles 0-9, then a-z, then A-Z, and wraps back to 0,
                    // while a blank placeholder becomes 0. On the numeric keyboard digits stop at
                    // 9 with no carry into the next digit, and a '-' sign turns into '+'. Other
                    // characters are written back unchanged.
                    if (CharKeyboard)
                    {
                        if (ch.Equals('9'))
                        {
                            ch = 'a';
                        }
                        else if (ch.Equals('z'))
                        {
                            ch = 'A';
                        }
                        else if (ch.Equals('Z') || ch.Equals(' '))
                        {
                            ch = '0';
                        }
                        else
                        {
                            ch++;
                        }
                    }
                    else if (Char.IsNumber(ch))
                    {
                        if (ch < '9')
                        {
                            ch++;
                        }
                    }
                    else if (ch.Equals('-'))
                    {
                        ch = '+';
                    }
                    sb[SelectionStart] = ch;

                    bool bRet = true;
                    // With SupportMaxValue on, the edited text is parsed as a whole and the change
                    // is dropped if it exceeds SettingMaximumValue. Example: with a maximum of
                    // 1800, raising the first digit of 1799 S gives 2799, which is rejected, so
                    // 1799 S stays. If the text cannot be parsed, the change is kept and a message
                    // is written to the console.
                    if (SupportMaxValue)
                    {
                        double dbValue = 0;
                        if (StringToDouble(sb.ToString(), ref dbValue))
                        {
                            if (dbValue > SettingMaximumValue)
                            {
                                bRet = false;
                            }
                        }
                        else
                        {
                            Console.WriteLine("Error, the StringToDouble function exec must be success!");
                        }
                    }
                    if (bRet)
                    {
                        m_strEditValue = sb.ToString();
                    }                    
                }
            }
        }

        /// <summary>
        /// 设置万用表设备的编辑框的值自减1
        /// </summary>
        public void SetEditValueDecrement()
        {
            // Mirrors SetEditValueIncrement: the unit path moves to the previous range, and
            // character editing steps backwards.
            if (!m_bMove && UnitExchange)
            {
                if (!dBmChange)
                {
                    m_strEditValue = GetDataStringFromEditValue(false, m_strEditValue);
                }
                else
                {
                    m_strEditValue = FormatdBmStringFromEditValue(false, m_strEditValue);
                }
            }
            else
            {
                StringBuilder sb = new StringBuilder(m_strEditValue);
                if (SelectionStart < m_strEditValue.Length)
                {
                    char ch = m_strEditValue[SelectionStart];
                    // Backward cycle: a goes to 9, A to z, and 0 or a blank to Z. Numeric digits
                    // stop at 0, and '+' becomes '-'. The upper-limit check still runs afterwards;
                    // there is no lower limit.
                    if (CharKeyboard)
                    {
                        if (ch.Equals('a'))
                        {
                            ch = '9';
                        }
                        else if (ch.Equals('A'))
                        {
                            ch = 'z';
                        }
                        else if (ch.Equals('0') || ch.Equals(' '))
                        {
                            ch = 'Z';
                        }
                        else
                        {
                            ch--;
                        }
                    }
                    else if (Char.IsNumber(ch))
                    {
                        if (ch > '0')
                        {
                            ch--;
                        }
                    }
                    else if (ch.Equals('+'))
                    {
                        ch = '-';
                    }
                    sb[SelectionStart] = ch;
                    
                    bool bRet = true;
                    if (SupportMaxValue)
                    {
                        double dbValue = 0;
                        if (StringToDouble(sb.ToString(), ref dbValue))
                        {
                            if (dbValue > SettingMaximumValue)
                            {
                                bRet = false;
                            }
                        }
                        else
                        {
                            Console.WriteLine("Error, the StringToDouble function exec must be success!");
                        }
                    }
                    if (bRet)
                    {
                        m_strEditValue = sb.ToString();
                    }                    
                }
            }
        }

        /// <summary>
        /// 将指定值变化格式化成万用表支持的字符串格式在编辑框上显示出来
        /// </summary>
        /// <param name="bIncrease"></param>
        /// <param name="strEditValue"></param>
        /// <returns></returns>
        private string GetDataStringFromEditValue(bool bIncrease, string strEditValue)
        {
            // Empty text is returned unchanged, and DataCol is left alone.
            if (strEditValue.Length > 0)
            {
                if (bIncrease)
                {
                    // The column is moved first and moved back below if it falls outside the row,
                    // so a step that fails leaves DataCol where it was.
                    DataCol += 1;
                }
                else
                {
                    DataCol -= 1;
                }
                string strUnit = "";
                int nDecimasLeft = 0;
                bool bHas = false;
                // In FREQ mode the frequency arrays are used and DataRow is ignored. Otherwise
                // DataRow and DataCol index the main tables, so a DataRow of -1 makes every step
                // fail.
                if (!GetCurrentMode().Equals("FREQ"))
                {
                    if (DataRow >= 0 && DataRow < m_strDataUnits.Length && DataCol >= 0 && DataCol < m_strDataUnits[DataRow].Length)
                    {
                        strUnit = m_strDataUnits[DataRow][DataCol];
                        nDecimasLeft = m_nNumDecimalLeft[DataRow][DataCol];
                        bHas = true;
                    }
                }
                else
                {
                    if (DataCol >= 0 && DataCol < m_strFreqUnitsArray.Length)
                    {
                        strUnit = m_strFreqUnitsArray[DataCol];
                        nDecimasLeft = m_nFreqDecimalLeftArray[DataCol];
                        bHas = true;
                    }
                }
                if (bHas)
                {
                    // The digits are kept and only the point and unit change. Example with 7
                    // digits: 1.234,560 V on the 1 V range, stepped up to the 10 V range (2
                    // integer digits), becomes 12.345,60 V.
                    return FormatEditString(strEditValue, nDecimasLeft, strUnit);
                }
                else
                {
                    if (bIncrease)
                    {
                        DataCol -= 1;
                    }
                    else
                    {
                        DataCol += 1;
                    }
                }
            }
            return strEditValue;
        }

        /// <summary>
        /// 格式化编辑框的字符串
        /// </summary>
        /// <param name="strEditValue"></param>
        /// <param name="nNumDecimalLeft"></param>
        /// <param name="strUnit"></param>
        /// <returns></returns>
        public string FormatEditString(string strEditValue, int nNumDecimalLeft, string strUnit)
        {
            try
            {
                if (strEditValue.Length > 0)
                {
                    // Expects a number, a space and a unit. Text without a space comes back
                    // trimmed, and any parse failure is logged and returns the text instead of
                    // throwing.
                    strEditValue = strEditValue.Trim();
                    int nLeng = strEditValue.IndexOf(" ");
                    if (nLeng != -1)
                    {
                        char ch = strEditValue[0];
                        bool bHasSign = false;
                        // A leading sign is removed before parsing and put back in front of the
                        // formatted result.
                        if (ch.Equals('+') || ch.Equals('-'))
                        {
                            bHasSign = true;
                            strEditValue = strEditValue.Substring(1);
                        }
                        strEditValue = strEditValue.Substring(0, nLeng);
                        // Commas and the point are both stripped, leaving only the digit string,
                        // and a point is inserted after nNumDecimalLeft digits. This is how a
                        // range step moves the point without changing the digits. Insert throws
                        // when there are fewer digits than that, and the catch handles it.
                        string strValue = strEditValue.Replace(",", "");
                        strValue = strValue.Replace(".", "");
                        this.SelectionLength = strUnit.Length;
                        strValue = strValue.Insert(nNumDecimalLeft, ".");
                        double dbValue = Convert.ToDouble(strValue);

                        string strResult;
                        if (bHasSign)
                        {
                            strResult = ch + FormatStringDefault(dbValue, nNumDecimalLeft, strUnit);
                        }
                        else
                        {
                            strResult = FormatStringDefault(dbValue, nNumDecimalLeft, strUnit);
                        }
                        // The selection is placed on the unit (start at its first character,
                        // length of the unit), so the cursor stays there and further presses keep
                        // stepping ranges.
                        this.SelectionStart = strResult.Length - strUnit.Length;
                        return strResult;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("EXCEPTION: Format Edit String Failure. " + ex.Message);
            }
            return strEditValue;
        }

        /// <summary>
        /// 格式化dBm功能模块的字符串
        /// </summary>
        /// <param name="bIncrease"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        private string FormatdBmStringFromEditValue(bool bIncrease, string strValue)
        {
            // dBm has no range table: stepping up reformats with 2 integer digits and stepping
            // down with 1, moving the point one place over the same digits. Example: 1.2345 dBm
            // stepped up is parsed as 12.345 before formatting.
            if (bIncrease)
            {
                return FormatEditString(strValue, 2, "dBm");
            }
            else
            {
                return FormatEditString(strValue, 1, "dBm");
            }
        }

        /// <summary>
        /// 定义编辑框是否可以移动光标
        /// </summary>
        private bool m_bMove = true;

        /// <summary>
        /// 获取编辑框是否可以移动光标
        /// </summary>
        public bool Move
        {
            // False while the unit is selected. SetEditValueRight clears it on reaching the unit
            // and SetEditValueLeft sets it again.
            get { return m_bMove; }
            set { m_bMove = value; }
        }

        /// <summary>
        /// UnitExchange
        /// </summary>
        private bool m_bUnitExchange = false;

        /// <summary>
        /// UnitExchange
        /// </summary>
        public bool UnitExchange
        {
            // When true, increment and decrement with the unit selected step the range instead of
            // a character.
            get { return m_bUnitExchange; }
            set { m_bUnitExchange = value; }
        }

        /// <summary>
        /// dBmChange
        /// </summary>
        private bool m_bdBmChange = false;

        /// <summary>
        /// dBmChange
        /// </summary>
        public bool dBmChange
        {
            // Selects the dBm point shift instead of the range tables for that unit step.
            get { return m_bdBmChange; }
            set { m_bdBmChange = value; }
        }

        /// <summary>
        /// 设置编辑框的数据光标向左移动一个单位
        /// </summary>
        public void SetEditValueLeft()
        {
            if (SelectionStart > 0)
            {
                // Moving left skips one separator (blank, comma or point) so the cursor lands on a
                // digit; from the first fraction digit of 05.123,46 it goes straight to the 5. It
                // also turns Move back on, which returns increment and decrement to character
                // editing after the unit was selected.
                this.SelectionStart--;
                if (m_strEditValue[SelectionStart].Equals(' ') || m_strEditValue[SelectionStart].Equals(',') || m_strEditValue[SelectionStart].Equals('.'))
                {
                    if (SelectionStart > 0)
                    {
                        this.SelectionStart--;
                    }
                }
                this.SelectionLength = 1;
                m_bMove = true;
            }
        }

        /// <summary>
        /// 设置编辑框的数据光标向右移动一个单位
        /// </summary>
        public void SetEditValueRight()
        {
            // Right moves are blocked while Move is false, that is after the unit has been
            // reached, until SetEditValueLeft or the Move setter turns it back on.
            if (SelectionStart < m_strEditValue.Length - 1 && m_bMove)
            {
                SelectionStart++;
                this.SelectionLength = 1;
                if (m_strEditValue[SelectionStart].Equals(' ') || m_strEditValue[SelectionStart].Equals(',') || m_strEditValue[SelectionStart].Equals('.'))
                {
                    if (SelectionStart < m_strEditValue.Length - 1)
                    {
                        SelectionStart++;
                    }
                }
                // Landing on an ASCII letter or any character from Ω upward in code order (which
                // covers ℃ and ℉) selects the rest of the text as one block and clears Move. This
                // does not happen with the character keyboard, where letters are ordinary editable
                // characters.
                if ((m_strEditValue[SelectionStart] >= 'a' && m_strEditValue[SelectionStart] <= 'z') ||
                    (m_strEditValue[SelectionStart] >= 'A' && m_strEditValue[SelectionStart] <= 'Z') ||
                    m_strEditValue[SelectionStart] >= 'Ω')
                {
                    if (!CharKeyboard)
                    {
                        this.SelectionLength = m_strEditValue.Length - SelectionStart;
                        m_bMove = false;
                        return;
                    }
                }
                // With the character keyboard, a move that lands just after a blank steps back
                // onto it, so the cursor stops at the first blank placeholder after the entered
                // text.
                if (CharKeyboard)
                {
                    if (StrEditValue[SelectionStart - 1].Equals(' '))
                    {
                        SelectionStart--;
                    }
                }
            }
        }

        /// <summary>
        /// 替换数据为指定的值
        /// </summary>
        /// <param name="chValue"></param>
        public void ReplaceEditValue(char chValue)
        {
            StringBuilder sb = new StringBuilder(m_strEditValue);
            if (SelectionStart < m_strEditValue.Length)
            {
                char ch = m_strEditValue[SelectionStart];
                // Numeric mode only overwrites digits, so signs, separators and the unit cannot be
                // typed over, and the cursor stays put. In character mode any position is
                // overwritten: a blank acts as delete and moves the cursor left, and other
                // characters advance it through SetEditValueRight.
                if (Char.IsNumber(ch) || CharKeyboard)
                {
                    sb[SelectionStart] = chValue;
                    m_strEditValue = sb.ToString();
                    if (chValue.Equals(' ') && SelectionStart > 0)
                    {
                        SelectionStart--;
                    }
                    else
                    {
                        if (CharKeyboard)
                        {
                            SetEditValueRight();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 设置指定的万用表设备的触发模式
        /// </summary>
        /// <param name="nMode"></param>
        public void SetTriggerMode(tagTriggerMode nMode)
        {
            string strCommand = "TRIG:SOUR ";
            switch (nMode)
            {
                case tagTriggerMode.TRIG_BUS:
                    strCommand += "BUS";
                    break;
                case tagTriggerMode.TRIG_IMM:
                    strCommand += "IMM";
                    break;
                case tagTriggerMode.TRIG_EXT:
                    strCommand += "EXT";
                    break;
            }
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 获取指定的万用表设备的触发模式
        /// </summary>
        /// <returns></returns>
        public string GetTriggerMode()
        {
            string strCommand = "TRIG:SOUR?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            // IMM and BUS are both shown as the run label and EXT as the trigger label, in the
            // language chosen by SystemLanguage. Any other reply is returned as sent.
            if (strResult.Equals("IMM") || strResult.Equals("BUS"))
            {
                strResult = (SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE) ? "自动" : "Run";
            }
            else if (strResult.Equals("EXT"))
            {
                strResult = (SystemLanguage == tagSystemLanguage.SYSTEM_LANG_CHINESE) ? "触发" : "Trig";
            }
            return strResult;
        }

        /// <summary>
        /// 设置触发的延迟类型 TRUE: AUTO FALSE: MANUAL
        /// </summary>
        /// <param name="bFlag"></param>
        public void SetTriggerDelayMode(bool bFlag)
        {
            string strCommand;
            if (bFlag)
            {
                strCommand = "TRIG:DEL:AUTO ON";
            }
            else
            {
                strCommand = "TRIG:DEL:AUTO OFF";
            }
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 获取是否是自动模式 TRUE:定时系统自动执行测试指令（这个模式局限于测试指令触发模式） FALSE:非自动模式，即手动模式
        /// </summary>
        /// <returns></returns>
        public bool GetTriggerDelayMode()
        {
            string strCommand = "TRIG:DEL:AUTO?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            // The reply is compared case-insensitively here, unlike GetBeeperState and
            // GetCalcState, which need the exact upper-case text.
            if(strResult.ToUpper().Equals("ON"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据指定的命令从万用表设备中读取整数型类型的数据
        /// </summary>
        /// <param name="strCommand"></param>
        /// <returns></returns>
        private int GetIntDataFromCommand(string strCommand)
        {
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            double dbResult;
            try
            {
                // Parsed as a double and truncated toward zero, so a reply of 5.9 gives 5, and
                // failures give 0. Unlike GetDoubleDataFromCommand, this never sets the asterisk
                // flag.
                dbResult = Convert.ToDouble(strResult);
            }
            catch (Exception ex)
            {
                dbResult = 0;
                Console.WriteLine("EXCEPTION:  Commands String Can't Format int. " + strCommand + ex.Message);                
            }
            return (int)dbResult;
        }

        /// <summary>
        /// 设置触发的延迟时间
        /// </summary>
        /// <param name="dbTime"></param>
        public void SetTriggerDelayTime(double dbTime)
        {
            string strCommand = "TRIG:DEL " + dbTime;
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 获取触发的延迟时间
        /// </summary>
        /// <returns></returns>
        public double GetTriggerDelayTime()
        {
            string strCommand = "TRIG:DEL?";
            return GetDoubleDataFromCommand(strCommand);
        }

        /// <summary>
        /// 设置万用表设备触发时的采样点数
        /// </summary>
        /// <param name="nCount"></param>
        public void SetTriggerSampleCount(int nCount)
        {
            string strCommand = "SAMP:COUN " + nCount;
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 获取万用表设备触发时的采样点数
        /// </summary>
        /// <returns></returns>
        public int GetTriggerSampleCount()
        {
            string strCommand = "SAMP:COUN?";
            return GetIntDataFromCommand(strCommand);
        }

        /// <summary>
        /// 设置触发的次数
        /// </summary>
        /// <param name="nCount"></param>
        public void SetTriggerCount(int nCount)
        {
            string strCommand = "TRIG:COUN " + nCount;
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 获取触发的次数
        /// </summary>
        /// <returns></returns>
        public int GetTriggerCount()
        {
            string strCommand = "TRIG:COUN?";
            return GetIntDataFromCommand(strCommand);
        }

        /// <summary>
        /// 设置触发的边缘检测方式
        /// </summary>
        /// <param name="bFlag"></param>
        public void SetTriggerExt(bool bFlag)
        {
            string strSend = bFlag ? "RISE" : "FALL";
            string strCommand = "TRIG:EXT " + strSend;
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 获取触发的边缘检测方式
        /// </summary>
        /// <returns></returns>
        public int GetTriggerExt()
        {
            string strCommand = "TRIG:EXT?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            int nResult = 0;
            // 1 for RISE, 2 for FALL, and 0 for anything else, including an empty reply.
            if (strResult.Equals("RISE"))
            {
                nResult = 1;
            }
            else if (strResult.Equals("FALL"))
            {
                nResult = 2;
            }
            return nResult;
        }

        /// <summary>
        /// 设置用于测量最小值/最大值触发器设定的边缘检测方式
        /// </summary>
        /// <param name="bFlag"></param>
        public void SetTriggerVMC(bool bFlag)
        {
            string strSend = bFlag ? "RISE" : "FALL";
            string strCommand = "TRIG:VMC " + strSend;
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 获取用于测量最小值/最大值触发器设定的边缘检测方式
        /// </summary>
        /// <returns></returns>
        public int GetTriggerVMC()
        {
            string strCommand = "TRIG:VMC?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            int nResult = 0;
            if (strResult.Equals("RISE"))
            {
                nResult = 1;
            }
            else if (strResult.Equals("FALL"))
            {
                nResult = 2;
            }
            return nResult;
        }

        /// <summary>
        /// 查询校准结果，已经发送过CAL命令之后用来判断校准的命令
        /// </summary>
        /// <returns></returns>
        public bool GetCalibrationResult()
        {
            string strCommand = "CAL?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            if (strResult.Equals("SUCCESS"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取万用表设备的累计校准次数
        /// </summary>
        /// <returns></returns>
        public int GetCalibrationCount()
        {
            string strCommand = "CAL:COUN?";
            return GetIntDataFromCommand(strCommand);
        }

        /// <summary>
        /// 获取万用表设备的校准开关状态
        /// </summary>
        /// <returns></returns>
        public bool GetCalibrationState()
        {
            string strCommand = "CAL:SEC:STAT?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            // True means the device reported the security state OFF; any other reply gives false.
            if (strResult.Equals("OFF"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置万用表设备的开关校准情况
        /// </summary>
        /// <param name="strCode"></param>
        public void SetCalibrationOnorOff(string strCode)
        {
            string strCommand;
            // Toggles the security state with strCode appended after a comma. If the state did not
            // read OFF (including an empty reply), OFF is sent; otherwise ON is sent.
            if (!GetCalibrationState())
            {
                strCommand = "CAL:SEC:STAT OFF, " + strCode;
            }
            else
            {
                strCommand = "CAL:SEC:STAT ON, " + strCode;
            }
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 显示当前功能和档位下的校准数据
        /// </summary>
        /// <param name="dbValue"></param>
        public void SetCalibrationData(double dbValue)
        {
            Calibrator pCalibrator = new Calibrator();
            // Looks up the entries for the current mode and the device's present range label and
            // joins them with a ';' after each, so a and b give a;b;. The result is shown in a
            // modal message box, and the calling thread waits until it is closed.
            List<string> listData = pCalibrator.GetCalibratorData(GetCurrentMode(), GetCurrentRangeString());
            string strData = "";
            for (int i = 0; i < listData.Count; ++i)
            {
                strData = strData + listData[i] + ";";
            }
            MessageBox.Show(strData);
        }

        /// <summary>
        /// 获取无故校准时的校准数据
        /// </summary>
        /// <returns></returns>
        public double GetCalibrationData()
        {
            string strCommand = "CAL:VAL?";
            return GetDoubleDataFromCommand(strCommand);
        }

        /// <summary>
        /// 获取校准对之日志存放的内容
        /// </summary>
        /// <returns></returns>
        public string GetCalibrationInfo()
        {
            string strCommand = "CAL:STR?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            return strResult;
        }

        /// <summary>
        /// 根据指定的字符串显示的格式返回实际的数值
        /// </summary>
        /// <param name="strValue"></param>
        /// <param name="dbValue"></param>
        /// <returns></returns>
        private bool StringToDouble(string strValue, ref double dbValue)
        {
            try
            {
                // Text with a space is split at the first space into number and unit, and commas
                // are removed so the grouped display format parses; 1.234,56 mV gives 1.23456
                // scaled by 10^-3. Text without a space is parsed as a plain number, which covers
                // raw device replies.
                int nLeng = strValue.IndexOf(" ");
                if (nLeng != -1)
                {
                    string strTemp = strValue.Substring(0, nLeng).Trim();
                    string strUnit = strValue.Substring(nLeng).Trim();
                    strTemp = strTemp.Replace(",", "");
                    dbValue = Convert.ToDouble(strTemp);

                    int nExponentiation = 0;
                    // Only the unit's first character is checked, and case matters except for K: M
                    // is 10^6, m is 10^-3, u 10^-6, n 10^-9, p 10^-12 and G 10^9. Units such as V,
                    // Ω, Hz, S or dBm keep a factor of 1, so 0,010.00 Ω parses as 10.
                    if (strUnit.IndexOf("K") == 0 || strUnit.IndexOf("k") == 0)
                    {
                        nExponentiation = 3;
                    }
                    else if (strUnit.IndexOf("M") == 0)
                    {
                        nExponentiation = 6;
                    }
                    else if (strUnit.IndexOf("G") == 0)
                    {
                        nExponentiation = 9;
                    }
                    else if (strUnit.IndexOf("m") == 0)
                    {
                        nExponentiation = -3;
                    }
                    else if (strUnit.IndexOf("u") == 0)
                    {
                        nExponentiation = -6;
                    }
                    else if (strUnit.IndexOf("n") == 0)
                    {
                        nExponentiation = -9;
                    }
                    else if (strUnit.IndexOf("p") == 0)
                    {
                        nExponentiation = -12;
                    }
                    dbValue = dbValue * Math.Pow(10, nExponentiation);
                }
                else
                {
                    dbValue = Convert.ToDouble(strValue);
                }
            }
            catch (Exception ex)
            {
                // Any parse error returns false, and dbValue keeps the value it had before the
                // failing conversion.
                Console.WriteLine("EXCEPTION: String To Double Failure." + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取万用表设备中编辑框中的数值
        /// </summary>
        /// <param name="dbValue"></param>
        /// <returns></returns>
        public bool GetDoubleDataFromEditValue(ref double dbValue)
        {
            return StringToDouble(StrEditValue, ref dbValue);
        }

        /// <summary>
        /// 获取当前测量温度的时候传感探头的热电阻类型
        /// </summary>
        /// <returns></returns>
        public string GetCurrentTempSensorType()
        {
            string strCommand = "SENS:TEMP:TYPE?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            return strResult;
        }

        /// <summary>
        /// 记录温度探头的热电阻类型数组
        /// </summary>
        string[] m_strTempSensorTypeArray = new string[] { "PT100", "PT200", "PT500", "PT800", "PT1000" };

        /// <summary>
        /// 获取在测量温度的时候传感探头的热电阻类型数组下标
        /// </summary>
        /// <returns></returns>
        public int GetTempSensorTypeIndex()
        {
            string strTempSensorType = GetCurrentTempSensorType();
            for (int i = 0; i < m_strTempSensorTypeArray.Length; ++i)
            {
                // Returns a 1-based index (PT100 is 1) or 0 when the reply is not in the list.
                // SetCurrentTempSensorType takes a 0-based index, so the two differ by one.
                if (m_strTempSensorTypeArray[i].Equals(strTempSensorType))
                {
                    return i + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// 设置当前热电阻的类型
        /// </summary>
        /// <param name="nIndex"></param>
        public void SetCurrentTempSensorType(int nIndex)
        {
            if (nIndex >= 0 && nIndex < m_strTempSensorTypeArray.Length)
            {
                string strComm = "SENS:TEMP:TYPE " + m_strTempSensorTypeArray[nIndex];
                WriteCommand(strComm);
            }
        }

        /// <summary>
        /// 记录当前的温度等级
        /// </summary>
        private string m_strTempUnit = "℃";

        /// <summary>
        /// 温度等级数组
        /// </summary>
        private string[] m_strTempUnitArray = new string[] { "C", "F", "K" };

        /// <summary>
        /// 获取当前万用表设备显示的温度等级
        /// </summary>
        /// <returns></returns>
        public int GetCurrentTempUnit()
        {
            string strCommand = "SENS:TEMP:UNIT?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            // Returns 1 for C, 2 for F and 3 for K. Any other reply also returns 1 but leaves
            // m_strTempUnit unchanged, so the previous symbol stays in use. This is the only place
            // m_strTempUnit is refreshed.
            int nResult = 1;
            if (strResult.Equals("C"))
            {
                m_strTempUnit = "℃";
                nResult = 1;
            }
            else if (strResult.Equals("F"))
            {
                m_strTempUnit = "℉";
                nResult = 2;
            }
            else if (strResult.Equals("K"))
            {
                m_strTempUnit = strResult;
                nResult = 3;
            }
            return nResult;
        }

        /// <summary>
        /// 设置万用表设备显示的温度等级
        /// </summary>
        /// <param name="nIndex"></param>
        public void SetCurrentTempUnit(int nIndex)
        {
            // Takes a 0-based index into C, F, K, one less than the value GetCurrentTempUnit
            // returns.
            if (nIndex >= 0 && nIndex < m_strTempUnitArray.Length)
            {
                string strComm = "SENS:TEMP:UNIT " + m_strTempUnitArray[nIndex];
                WriteCommand(strComm);
            }
        }

        /// <summary>
        /// 获取当前的数据采集速率值数组
        /// </summary>
        private double[] m_dbDLRateArray = new double[] 
        {
            2.5, 5, 10, 15, 25, 30, 50, 60, 100, 500, 1000, 2000, 3750, 7500, 15000, 30000 
        };

        /// <summary>
        /// 获取当前的数据采集速率值的字符串数组
        /// </summary>
        private string[] m_strDLRateArray = new string[]
        {
            "2.5Hz", "5Hz", "10Hz", "15Hz", "25Hz", "30Hz", "50Hz", "60Hz", "100Hz", "500Hz", "1kHz", "2kHz", "3.75kHz", "7.5kHz", "15kHz", "30kHz"
        };

        /// <summary>
        /// 当前的数据采集速率值索引
        /// </summary>
        private int m_nCurrentDLRateIndex = -1;

        /// <summary>
        /// 获取当前的数据采集速率值
        /// </summary>
        /// <returns></returns>
        public double GetDataLogRate()
        {
            string strCommand = "DAT:CONF:RATE?";
            return GetDoubleDataFromCommand(strCommand);
        }

        /// <summary>
        /// 获取当前的数据采集速率值的字符串
        /// </summary>
        /// <returns></returns>
        public string GetDataLogRateString()
        {
            double dbCurrentDataLogRateValue = GetDataLogRate();
            for (int i = 0; i < m_dbDLRateArray.Length; ++i)
            {
                // The rate is found by exact double equality; 1000 gives 1kHz at index 10. The
                // index is cached for SetPrevNextDataLogRate, and an unknown rate sets it to -1
                // and returns empty text.
                if (m_dbDLRateArray[i].Equals(dbCurrentDataLogRateValue))
                {
                    m_nCurrentDLRateIndex = i;
                    return m_strDLRateArray[i];
                }
            }
            m_nCurrentDLRateIndex = -1;
            return "";
        }

        /// <summary>
        /// 同比增加和减少数据采集的速率值
        /// </summary>
        /// <param name="bFlag"></param>
        public void SetPrevNextDataLogRate(bool bFlag)
        {
            // Steps the cached index, not a fresh device value, so it depends on
            // GetDataLogRateString having run. Both directions wrap: 30kHz up gives 2.5Hz and
            // 2.5Hz down gives 30kHz. From -1, up and down both land on 2.5Hz.
            if (bFlag)
            {
                m_nCurrentDLRateIndex++;
                if (m_nCurrentDLRateIndex == m_dbDLRateArray.Length)
                {
                    m_nCurrentDLRateIndex = 0;
                }
            }
            else
            {
                if (m_nCurrentDLRateIndex == 0)
                {
                    m_nCurrentDLRateIndex = m_dbDLRateArray.Length - 1;
                }
                else if (m_nCurrentDLRateIndex < 0)
                {
                    m_nCurrentDLRateIndex = 0;
                }
                else
                {
                    m_nCurrentDLRateIndex--;
                }
            }
            // The rate is sent as default double text, for example 2.5 or 3750.
            string strCommand = "DAT:CONF:RATE " + m_dbDLRateArray[m_nCurrentDLRateIndex];
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 设置数据采集的开始方式 bFlag: trure:AUTO false: EXT
        /// </summary>
        /// <param name="bFlag"></param>
        public void SetDataLogStartMode(bool bFlag)
        {
            string strCommand = "DAT:CONF:STAR ";
            if (bFlag)
            {
                strCommand += "AUTO"; // AUTO 为自动触发
            }
            else
            {
                strCommand += "EXT";//EXT 为计算机指令触发
            }
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 获取数据采集的开始方式 1: AUTO 自动触发  2: EXT 计算机指令触发
        /// </summary>
        /// <returns></returns>
        public int GetDataLogStartMode()//AUTO, EXT
        {
            string strCommand = "DAT:CONF:STAR?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            int nResult = 0;
            if (strResult.Equals("AUTO"))
            {
                nResult = 1;
            }
            else if (strResult.Equals("EXT"))
            {
                nResult = 2;
            }
            return nResult;
        }

        /// <summary>
        /// 设置数据采集时候的延迟时间
        /// </summary>
        /// <param name="dbTime"></param>
        public void SetDataLogDelayTime(double dbTime)
        {
            string strCommand = "DAT:CONF:DEL " + dbTime;
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 获取数据采集时候的延迟时间
        /// </summary>
        /// <returns></returns>
        public double GetDataLogDelayTime()
        {
            string strCommand = "DAT:CONF:DEL?";
            return GetDoubleDataFromCommand(strCommand);
        }

        /// <summary>
        /// 获取数据采集时候的停止时间
        /// </summary>
        /// <returns></returns>
        public double GetDataLogStopTime()
        {
            string strCommand = "DAT:CONF:STOP:TIM?";
            return GetDoubleDataFromCommand(strCommand);
        }

        /// <summary>
        /// 获取数据采集时候的停止计数
        /// </summary>
        /// <returns></returns>
        public double GetDataLogStopCounter()
        {
            string strCommand = "DAT:CONF:STOP:COUN?";
            return GetDoubleDataFromCommand(strCommand);
        }

        /// <summary>
        /// 获取的数据采集时候的停止时间。根据时间和速率判断时间最大值，获取该最大值的字符串位数
        /// </summary>
        /// <returns></returns>
        public string GetDataLogStopTimeString()
        {
            double dbStopTime = GetDataLogStopTime();
            double dbCurrentDataLogRateValue = GetDataLogRate();
            // The longest stop time is 1,800,000 samples divided by the rate. Its digit count sets
            // the field width and its rounded value becomes the edit limit. Example: a rate of
            // 1000 gives 1800, so 4 digits and a maximum of 1800, and a stop time of 60 shows as
            // 0060 S. The stop time itself is truncated to whole seconds.
            if (dbCurrentDataLogRateValue != 0)
            {
                double dbMaxSampleCount = 1800000.0;
                double dbMaxTime = dbMaxSampleCount / dbCurrentDataLogRateValue;
                string strValue = Math.Abs(Convert.ToInt32(dbMaxTime)).ToString();
                int nDigits = strValue.Length;

                SupportMaxValue = true;
                SettingMaximumValue = Convert.ToInt32(dbMaxTime);

                return FormatIntToString((int)dbStopTime, nDigits, "S");
            }

            // A rate of 0, including one from an unreadable reply, falls back to 6 digits and the
            // fixed limit below.
            SupportMaxValue = true;
            SettingMaximumValue = 720000;

            return FormatIntToString((int)dbStopTime, 6, "S");
        }

        /// <summary>
        /// 获取数据采集时候的停止的计数
        /// </summary>
        /// <returns></returns>
        public double GetDataLogStopCount()
        {
            // Setting the edit limit is a side effect of reading the count, so every caller of
            // this method, GetDataLogTotalNumber included, also changes SupportMaxValue and
            // SettingMaximumValue.
            SupportMaxValue = true;
            SettingMaximumValue = 1800000.0;
            string strCommand = "DAT:CONF:STOP:COUN?";
            return GetDoubleDataFromCommand(strCommand);
        }

        /// <summary>
        /// 设置数据采集时候的停止时间或者计数
        /// </summary>
        /// <param name="bFlag"></param>
        public void SetDataLogStopTIMAndCounterMode(bool bFlag)
        {
            string strCommand = "DAT:CONF:STOP ";
            if (bFlag)
            {
                // Switches the stop mode while keeping the value the device already holds for it:
                // the stored timer or counter is read back, truncated to an integer and sent with
                // the chosen keyword.
                strCommand = strCommand + "TIMer " + (int)GetDataLogStopTime();
            }
            else
            {
                strCommand = strCommand + "COUNter " + (int)GetDataLogStopCounter();
            }
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 依据bFlag设置数据采集停止的方式和对应的数据
        /// </summary>
        /// <param name="bFlag"></param>
        /// <param name="dbValue"></param>
        public void SetDataLogStopMode(bool bFlag, double dbValue)
        {
            string strCommand = "DAT:CONF:STOP ";
            if (bFlag)
            {
                // dbValue is truncated, so 90.9 is sent as 90.
                strCommand += "TIMer " + (int)dbValue;
            }
            else
            {
                strCommand += "COUNter " + (int)dbValue;
            }
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 获取当前的数据采集停止的方式 1: TIME 时间 2: COUNTher 计数
        /// </summary>
        /// <returns></returns>
        public int GetDataLogStopMode()
        {
            string strCommand = "DAT:CONF:STOP?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            strResult = strResult.Trim();
            // Only the first word of the trimmed reply is checked, case-insensitively: TIMER 60
            // gives 1, COUNTER 500 gives 2, and anything else gives 0. An empty reply splits into
            // one empty word, so indexing [0] is always valid.
            string[] strArray = strResult.Split(' ');
            int nResult = 0;
            if (strArray[0].ToUpper().Equals("TIMER"))
            {
                nResult = 1;
            }
            else if (strArray[0].ToUpper().Equals("COUNTER"))
            {
                nResult = 2;
            }
            return nResult;
        }

        /// <summary>
        /// 记录数据采集是否正在运行
        /// </summary>
        private bool m_bIsDataLogRun = false;

        /// <summary>
        /// 获取或者设置数据采集是否正在运行的标志
        /// </summary>
        public bool IsDataLogRun
        {
            // Also written by GetDataLogRunState. GetProgressBarValue reads this cached value
            // rather than querying the device.
            get { return m_bIsDataLogRun; }
            set { m_bIsDataLogRun = value; }
        }

        /// <summary>
        /// 记录进度条上需要显示一共点的数据
        /// </summary>
        private int m_nDataLogTotalNumber = 0;

        /// <summary>
        /// 获取或设置进度条上需要显示一共点的数据
        /// </summary>
        public int DataLogTotalNumber
        {  
            // Set by GetDataLogTotalNumber when a log starts and used as the progress denominator.
            get { return m_nDataLogTotalNumber; }
            set { m_nDataLogTotalNumber = value; }
        }

        /// <summary>
        /// 记录进度条是否需要显示
        /// </summary>
        private bool m_bShowProgressBar = false;

        /// <summary>
        /// 获取或设置进度条是否需要显示
        /// </summary>
        public bool ShowProgressBar
        {
            // Set by SetDataLogRun once logging runs; nothing in this class clears it.
            get { return m_bShowProgressBar; }
            set { m_bShowProgressBar = value; }
        }

        /// <summary>
        /// 记录数据日志数据采集决定启动时自动选位元是否开启
        /// </summary>
        private bool m_bIsDataLogAtRangeAuto = false;

        /// <summary>
        /// 记录数据日志数据采集决定启动时自动选位元是否开启
        /// </summary>
        public bool IsDataLogAtRangeAuto
        {
            // Set true by SetDataLogRun when autorange prevents logging, and false when logging is
            // toggled.
            get { return m_bIsDataLogAtRangeAuto; }
            set { m_bIsDataLogAtRangeAuto = value; }
        }

        /// <summary>
        /// 记录数据日志自动档提示已显示的计数
        /// </summary>
        private int m_nDataLogAtRangeAutoCount = 0;

        /// <summary>
        /// 记录数据日志自动档提示已显示的计数
        /// </summary>
        public int DataLogAtRangeAutoCount
        {
            // Reset to 0 each time the autorange tip is raised.
            get { return m_nDataLogAtRangeAutoCount; }
            set { m_nDataLogAtRangeAutoCount = value; }
        }

        /// <summary>
        /// 记录数据日志在自动挡时是否提醒
        /// </summary>
        private bool m_bIsShowDataLogAtRangeAutoTips = false;

        /// <summary>
        /// 记录数据日志在自动挡时是否提醒
        /// </summary>
        public bool IsShowDataLogAtRangeAutoTips
        {
            get { return m_bIsShowDataLogAtRangeAutoTips; }
            set { m_bIsShowDataLogAtRangeAutoTips = value; }
        }

        /// <summary>
        /// 获取数据采集是否正在运行
        /// </summary>
        /// <returns></returns>
        public bool GetDataLogRunState()
        {
            string strCommand = "DAT:RUN?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            // Returns the state and also caches it in IsDataLogRun. Only the exact reply RUN
            // counts as running, so a failed read marks logging as stopped.
            if (strResult.Equals("RUN"))
            {
                m_bIsDataLogRun = true;
            }
            else
            {
                m_bIsDataLogRun = false;
            }
            return m_bIsDataLogRun;
        }

        /// <summary>
        /// 开始或者停止数据日志
        /// </summary>
        public void SetDataLogRun()
        {
            // Logging is only toggled in DCV, DCI, RES and FRES; in other modes the call does
            // nothing.
            if (!StrCurrentMode.Equals("DCV") && !StrCurrentMode.Equals("DCI") && !StrCurrentMode.Equals("RES") && !StrCurrentMode.Equals("FRES"))
            {
                return;
            }
            // With auto range on, the log is not started. Flags are raised so the UI shows a tip,
            // and the tip's count is reset.
            if (GetCurrentRangeAuto())
            {
                IsDataLogAtRangeAuto = true;
                IsShowDataLogAtRangeAutoTips = true;
                DataLogAtRangeAutoCount = 0;
                return;
            }
            this.IsDataLogAtRangeAuto = false;
            this.IsShowDataLogAtRangeAutoTips = false;
            string strCommand;
            // The command depends on the device's own state, so this toggles: a running log is
            // stopped and a stopped one is started.
            bool bWasRunning = GetDataLogRunState();
            if (bWasRunning)
            {
                strCommand = "DAT:STOP";
            }
            else
            {
                strCommand = "DAT:RUN";
            }
            WriteCommand(strCommand);

            // The total is computed only when starting, before the progress bar is shown, so
            // GetProgressBarValue has a denominator.
            if (!bWasRunning)
            {
                GetDataLogTotalNumber();
            }            

            // The state is queried again after the command. Only if the device now reports RUN
            // does the progress bar show and the connection selector lock.
            if (GetDataLogRunState())
            {
                ShowProgressBar = true;
                IsUseCommComboBox = false;
            }
        }

        /// <summary>
        /// 获取数据日志需要的总共的记录条数
        /// </summary>
        private void GetDataLogTotalNumber()
        {
            int nStopMode = GetDataLogStopMode();
            // Timer mode uses stop time × rate, so 60 s at 100 Hz gives 6000 samples. Counter mode
            // uses the stop count directly. Any other mode leaves the previous total.
            if (nStopMode == 1)
            {
                double dbTime = GetDataLogStopTime();
                double dbRate = GetDataLogRate();
                m_nDataLogTotalNumber = Convert.ToInt32(dbTime * dbRate);
            }
            else if (nStopMode == 2)
            {
                m_nDataLogTotalNumber = Convert.ToInt32(GetDataLogStopCount());
            }
        }

        /// <summary>
        /// 获取当前已经采集的数据的数量
        /// </summary>
        /// <returns></returns>
        public int GetDataLogCurrentCount()
        {
            string strCommand = "DAT:COUN?";
            // Convert.ToInt32 rounds the parsed count to the nearest integer, and an unreadable
            // reply gives 0.
            int nResult = Convert.ToInt32(GetDoubleDataFromCommand(strCommand));
            return nResult;
        }

        /// <summary>
        /// 记录当前的界面显示模式
        /// </summary>
        private tagViewMode m_nViewMode = tagViewMode.DATALOG_VIEW_READ_MODE;

        /// <summary>
        /// 获取或设置当前的界面显示模式
        /// </summary>
        public tagViewMode CurrentViewMode
        {
            get
            {
                return m_nViewMode;
            }
            set
            {
                m_nViewMode = value;
            }
        }

        /// <summary>
        /// 记录进度条是否已经需要展示
        /// </summary>
        private bool m_bCollapsedProgressBar;

        /// <summary>
        /// 获取当前进度条的值
        /// </summary>
        /// <returns></returns>
        public int GetProgressBarValue()
        {
            int nValue = GetDataLogCurrentCount();
            int nProgressBarValue = 0;
            double dbValue = (double)nValue;
            // A zero total, or a log not marked running, shows 100%. Otherwise the percentage is
            // floored: 450 of 6000 samples is 7.5%, shown as 7.
            if (DataLogTotalNumber == 0 || !IsDataLogRun)
            {
                nProgressBarValue = 100;
            }
            else
            {
                nProgressBarValue = Convert.ToInt32(Math.Floor((dbValue / (double)DataLogTotalNumber) * 100.0));
            }

            //进度条不同时处于刷新界面和处于显示进度条界面所以判断进度条到100%且已经进入展示界面
            if (nProgressBarValue == 100 && m_bCollapsedProgressBar && !IsDataLogRun)
            {
                //进度条不需要展示
                m_bCollapsedProgressBar = false;
                // Completion is handled over two calls. The first at 100% with the device stopped
                // sets m_bCollapsedProgressBar. The next one with IsDataLogRun false clears it,
                // marks the read view as newly entered and switches to READ mode, which
                // ReadBulkData later moves on to INFO mode.
                FirstIntoReadView = true;//设置第一次进入界面因为特别快所以两次读取
                m_nViewMode = tagViewMode.DATALOG_VIEW_READ_MODE;
                
            }
            else if (nProgressBarValue == 100 && !GetDataLogRunState())
            {
                //设置进度条需要展示
                m_bCollapsedProgressBar = true;
            }

            return nProgressBarValue;
        }

        /// <summary>
        /// 记录当前需要显示的文本框数据需要开始的数据下标
        /// </summary>
        private int m_nCurrentDataLogStartPos = 1;

        /// <summary>
        /// 获取或设置当前需要显示的文本框数据需要开始的数据下标
        /// </summary>
        public int CurrentDataLogStartPos
        {
            get { return m_nCurrentDataLogStartPos; }
            set { m_nCurrentDataLogStartPos = value; }
        }

        /// <summary>
        /// 记录每一次能够在文本框上展示的最大数量
        /// </summary>
        private int m_nShowDataLength = 9;//更改数据采集显示时候同时展示的条数

        /// <summary>
        /// 获取数据日志采集的数据
        /// </summary>
        /// <returns></returns>
        public string[] GetDataLogData()
        {
            // Requests one page from the device: m_nShowDataLength values starting at the 1-based
            // CurrentDataLogStartPos, for example DAT:DATA? 10,9 for the second page. The reply is
            // split on commas without parsing, and an empty reply yields one empty string.
            string strCommand = "DAT:DATA? " + m_nCurrentDataLogStartPos + "," + m_nShowDataLength;
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            string[] strArray = strResult.Split(',');
            return strArray;
        }

        /// <summary>
        /// 获取数据日志采集的数据从指定的数据数组中
        /// </summary>
        /// <returns></returns>
        public string[] GetDataLogDataFromArray()
        {
            // Builds the same page from the local copy: a full page of 9, or whatever remains, so
            // 20 samples with start 19 give 2. It needs m_pGraphList to hold at least m_nTotalNum
            // points, as ReadBulkData leaves it when it finishes. Values are printed in E7
            // exponent notation.
            int nValue = m_nTotalNum - m_nCurrentDataLogStartPos + 1 >= m_nShowDataLength ? m_nShowDataLength : m_nTotalNum - m_nCurrentDataLogStartPos + 1;
            string[] strArray = new string[nValue];
            for (int i = 0; i < nValue; ++i)
            {
                strArray[i] = m_pGraphList[m_nCurrentDataLogStartPos + i - 1].Y.ToString("E7");
            }

            return strArray;
        }

        /// <summary>
        /// 增加或减少当前数据采集的数据日志显示的开始的记录数量
        /// </summary>
        /// <param name="bMode"></param>
        public void SetPrevNextDataLogListData(bool bMode)
        {
            if (bMode)
            {
                // True pages back and false pages forward, one page of 9 at a time, with the start
                // kept 1-based. With 20 samples the start moves 1, 10, 19 and no further, because
                // 28 would pass the count. Paging back goes from 19 to 10 to 1 and stops, since 1
                // - 9 is not positive.
                if (m_nCurrentDataLogStartPos - m_nShowDataLength > 0)
                {
                    m_nCurrentDataLogStartPos -= m_nShowDataLength;
                }
            }
            else
            {
                if (m_nCurrentDataLogStartPos + m_nShowDataLength <= CurrentDataLogTotalCount)
                {
                    m_nCurrentDataLogStartPos += m_nShowDataLength;
                }
            }
        }

        /// <summary>
        /// 记录当前是否重新启动定时器
        /// </summary>
        private bool m_bRestartFrameTimer = false;

        /// <summary>
        /// 获取或设置当前是否重新启动定时器
        /// </summary>
        public bool RestartFrameTimer
        {
            get { return m_bRestartFrameTimer; }
            set { m_bRestartFrameTimer = value; }
        }

        /// <summary>
        /// 记录当前的选择串口和网口的下拉列表是否可用
        /// </summary>
        private bool m_bIsUseCommComboBox = true;

        /// <summary>
        /// 获取或设置当前的选择串口和网口的下拉列表是否可用
        /// </summary>
        public bool IsUseCommComboBox
        {
            // Cleared by SetDataLogRun once logging runs; nothing in this class sets it back to
            // true.
            get { return m_bIsUseCommComboBox; }
            set { m_bIsUseCommComboBox = value; }
        }

        /// <summary>
        /// 记录当前数据采集的数据日志的最大值
        /// </summary>
        private double m_dbDataLogMaxValue = 0;

        /// <summary>
        /// 记录当前数据采集的数据日志的最大值
        /// </summary>
        public double DataLogMaxValue
        {
            get { return m_dbDataLogMaxValue; }
            set { m_dbDataLogMaxValue = value; }
        }

        /// <summary>
        /// 记录当前数据采集的数据日志的最小值
        /// </summary>
        private double m_dbDataLogMinValue = 0;

        /// <summary>
        /// 记录当前数据采集的数据日志的最小值
        /// </summary>
        public double DataLogMinValue
        {
            get { return m_dbDataLogMinValue; }
            set { m_dbDataLogMinValue = value; }
        }



        /// <summary>
        /// 记录当前数据采集的数据日志的平均值
        /// </summary>
        private double m_dbDataLogAverageValue = 0;

        /// <summary>
        /// 记录当前数据采集的数据日志的平均值
        /// </summary>
        public double DataLogAverageValue
        {
            get { return m_dbDataLogAverageValue; }
            set { m_dbDataLogAverageValue = value; }
        }

        /// <summary>
        /// 记录大数据读取到当前的值
        /// </summary>
        private int m_nProgressBarDataLogRead = 0;

        /// <summary>
        /// 获取或设置大数据读取到当前的值
        /// </summary>
        public int ProgressBarDataLogRead
        {
            // Ranges over 0..1000 in tenths of a percent and is written by the ReadBulkData
            // thread.
            get { return m_nProgressBarDataLogRead; }
            set { m_nProgressBarDataLogRead = value; }
        }

        /// <summary>
        /// 记录当前数据采集的数据日志数据一共的总数
        /// </summary>
        private int m_nTotalNum = 0;

        /// <summary>
        /// 记录当前数据采集的数据日志数据一共的总数
        /// </summary>
        public int CurrentDataLogTotalCount
        {
            // Set from the device count when a bulk read starts, and lowered by ReadBulkData if
            // reads keep failing. Paging, drawing and the CSV header use it.
            get { return m_nTotalNum; }
            set { m_nTotalNum = value; }
        }

        /// <summary>
        /// 记录当前数据采集的数据日志的测量功能
        /// </summary>
        private string m_strDataLogMeasMode;

        /// <summary>
        /// 记录当前数据采集的数据日志的测量功能
        /// </summary>
        public string CurrentDataLogMeasMode
        {
            get { return m_strDataLogMeasMode; }
            set { m_strDataLogMeasMode = value; }
        }

        /// <summary>
        /// 记录当前数据采集的数据日志的测量功能的量程
        /// </summary>
        private string m_strDataLogMeasRange;

        /// <summary>
        /// 记录当前数据采集的数据日志的测量功能的量程
        /// </summary>
        public string CurrentDataLogMeasRange
        {
            get { return m_strDataLogMeasRange; }
            set { m_strDataLogMeasRange = value; }
        }

        /// <summary>
        /// 记录是否读取数据日志线程正在执行此时不能在去执行读取操作
        /// </summary>
        private bool m_bReadDataLogThreadIsRunning = false;

        /// <summary>
        /// 记录是否保存数据日志线程正在执行此时不能在去执行读取操作
        /// </summary>
        private bool m_bSaveDataLogThreadIsRunning = false;

        /// <summary>
        /// 记录当前数据采集的统计功能下的数据存储管理
        /// </summary>
        private List<Point> m_pGraphList = new List<Point>();

        /// <summary>
        /// 获取当前的数据集合数据列表
        /// </summary>
        /// <returns></returns>
        public List<Point> GetGraphDataList()
        {
            // Returns the live list, not a copy. StartReadAllDataLogData clears it and
            // ReadBulkData refills it.
            return m_pGraphList;
        }

        /// <summary>
        /// 开始读取数据日志中的所有数据
        /// </summary>
        public void StartReadAllDataLogData()
        {
            if (!m_bReadDataLogThreadIsRunning)
            {
                // The sample count, mode and range label are captured before the thread starts, so
                // the saved file describes the log as it was read.
                m_nTotalNum = GetDataLogCurrentCount();
                m_strDataLogMeasMode = StrCurrentMode;
                m_strDataLogMeasRange = GetCurrentRangeString();
                m_pGraphList.Clear();
                // The read runs on a separate thread. Progress is exposed through
                // ProgressBarDataLogRead, and completion shows as the view switching from READ to
                // INFO.
                Thread pThread = new Thread(new ParameterizedThreadStart(ReadBulkData));
                pThread.Start();
            }
        }

        /// <summary>
        /// 线程函数，大量读取数据
        /// </summary>
        /// <param name="obj"></param>
        public void ReadBulkData(Object obj)
        {
            try
            {
                int nCount = 0;
                int nMaxFailCount = 5;
                m_bReadDataLogThreadIsRunning = true;
                if (m_nTotalNum > 0)
                {
                    m_dbDataLogMaxValue = 0;
                    m_dbDataLogMinValue = 0;
                    m_dbDataLogAverageValue = 0;
                    m_nProgressBarDataLogRead = 0;
                    // Samples are requested in blocks of 100, starting at 1-based index 1, each
                    // into a 2000-character buffer.
                    int nBlockCount = 100;
                    int nBufferLength = 2000;
                    string strPreOutPut = "DAT:DATA? ";
                    string strOutput;
                    StringBuilder sb = new StringBuilder(2000);

                    int nIndex = 1;
                    double dbSum = 0;
                    double dbValue = 0;
                    while (nIndex <= m_nTotalNum)
                    {
                        sb.Clear();
                        strOutput = "";
                        string strSendCommandComm = strPreOutPut + nIndex + "," + nBlockCount;
                        // The length is reset on every pass because dmm_read receives it by
                        // reference and may change it.
                        nBufferLength = 2000;

                        //直接发送最大可以发送的数据的量
                        int nReceiveResult = DMMDeviceInterface.dmm_read(strSendCommandComm, sb, ref nBufferLength);

                        // A failed transfer or an empty buffer retries the same block. On the 6th
                        // consecutive failure, the total is cut to the samples read so far and
                        // progress is forced to complete. Any success resets the failure count.
                        if (nReceiveResult != DMMResult.DMM_SUCCESS || sb.Length <= 0)
                        {
                            nCount++;
                            if (nCount > nMaxFailCount)
                            {
                                m_nTotalNum = nIndex - 1;
                                m_nProgressBarDataLogRead = 1000;
                                break;
                            }
                            // Nothing was read: the same block is asked for again.
                            continue;
                        }
                        else
                        {
                            nCount = 0;
                            strOutput = sb.ToString();
                        }

                        //转换为字符串数组并读取数据
                        string[] strArray = strOutput.Split(',');
                        for (int i = 0; i < strArray.Length; ++i)
                        {
                            int nCopyIndex = i + nIndex - 1;
                            // The device may return more values than remain. Anything past
                            // m_nTotalNum is dropped before the statistics, so neither they nor
                            // the list go beyond the count taken at start.
                            if (nCopyIndex >= m_nTotalNum)
                            {
                                break;
                            }

                            dbValue = 0;
                            // An entry that does not parse counts as 0 in both the statistics and
                            // the list.
                            StringToDouble(strArray[i], ref dbValue);

                            // The first sample seeds both maximum and minimum, so a log of only
                            // negative values does not keep the initial 0 as its maximum.
                            if (nIndex == 1 && i == 0)
                            {
                                m_dbDataLogMaxValue = dbValue;
                                m_dbDataLogMinValue = dbValue;
                            }
                            else
                            {
                                if (m_dbDataLogMaxValue < dbValue)
                                {
                                    m_dbDataLogMaxValue = dbValue;
                                }

                                if (m_dbDataLogMinValue > dbValue)
                                {
                                    m_dbDataLogMinValue = dbValue;
                                }
                            }
                            dbSum += dbValue;
                            // X is the 0-based sample index; the CSV writer adds 1 to it.
                            Point pPoint = new Point((double)nCopyIndex, dbValue);
                            m_pGraphList.Add(pPoint);
                        }
                        // nIndex advances by the number of values actually returned, so after a
                        // short reply the next request starts right after the last value received.
                        // Progress is in tenths of a percent: with 300 samples it reads 333, 666
                        // and 1000 after the three blocks.
                        nIndex += strArray.Length;
                        m_nProgressBarDataLogRead = Convert.ToInt32(Math.Floor(((nIndex - 1) * 1000.0) / m_nTotalNum));
                    }
                    // The average divides by the total, which may have been reduced by failed
                    // reads.
                    m_dbDataLogAverageValue = dbSum / m_nTotalNum;
                }
                else
                {
                    // An empty log is reported as fully read straight away.
                    m_nProgressBarDataLogRead = 1000;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("EXCEPTION: DataLog Read Exception. " + ex.Message);
            }
            finally
            {
                m_bReadDataLogThreadIsRunning = false;
                // Leaving READ view for INFO signals completion; a view already changed elsewhere
                // is left as it is.
                if (m_nViewMode == tagViewMode.DATALOG_VIEW_READ_MODE)
                {
                    m_nViewMode = tagViewMode.DATALOG_VIEW_INFO_MODE;
                }
            }
            return;
        }

        /// <summary>
        /// 清除已经分配的空间
        /// </summary>
        public void DisposeArraySpace()
        {
            m_pGraphList.Clear();
            // TrimExcess releases the list's storage after Clear, and the count is zeroed so
            // paging and drawing see an empty log.
            m_pGraphList.TrimExcess();
            m_nTotalNum = 0;
        }

        /// <summary>
        /// 开启线程保存数据日志数据
        /// </summary>
        public void StartSaveDataLogData()
        {
            if (!m_bSaveDataLogThreadIsRunning && m_pGraphList.Count > 0)
            {
                // The busy flag is set before the dialog opens, so a second request while the
                // dialog is up is refused, and cancelling clears it again.
                m_bSaveDataLogThreadIsRunning = true;
                SaveFileDialog pSFDialog = new SaveFileDialog();
                pSFDialog.Filter = "CSV(逗号分隔文件)(*.csv)|*.csv";
                pSFDialog.FilterIndex = 0;
                pSFDialog.RestoreDirectory = true;
                bool? bResult = pSFDialog.ShowDialog();
                if (bResult == true)
                {
                    string strFileName = pSFDialog.FileName;
                    string strTemp = strFileName.ToUpper();
                    // The extension check ignores case: log.csv is kept as is, and log becomes
                    // log.CSV.
                    if (!strTemp.EndsWith(".CSV"))
                    {
                        strFileName += ".CSV";
                    }
                    Thread pThread = new Thread(new ParameterizedThreadStart(SaveDataLogDataToFile));
                    // Writing happens on another thread. IsSaveingDataLogData is true while it
                    // writes, and all three flags are cleared when it ends, whether or not it
                    // succeeded.
                    pThread.Start(strFileName);
                }
                else
                {
                    this.m_bSaveDataLogThreadIsRunning = false;
                    IsStartSaveData = false;
                }
            }
            else
            {
                IsStartSaveData = false;
            }
        }

        /// <summary>
        /// 保存数据日志数据到指定的文本
        /// </summary>
        /// <param name="lpParam"></param>
        private void SaveDataLogDataToFile(object lpParam)
        {
            try
            {
                IsSaveingDataLogData = true;
                string strFileName = (string)lpParam;
                // Encoding.Default writes in the system ANSI code page. The file is closed even
                // when a write fails.
                using (FileStream fs = new FileStream(strFileName, FileMode.Create, FileAccess.Write))
                using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                {
                    // Layout: a heading line; key,value rows for mode, range, count, maximum,
                    // minimum, average and the save time; an empty line; then one index,value row
                    // per sample. Numbers use default text conversion.
                    sw.WriteLine("数据采集配置信息:");
                    sw.WriteLine("Measure Type," + this.m_strDataLogMeasMode);
                    sw.WriteLine("Measure Range," + this.m_strDataLogMeasRange);
                    sw.WriteLine("Data Count," + this.m_nTotalNum);
                    sw.WriteLine("Maximum Value," + this.m_dbDataLogMaxValue);
                    sw.WriteLine("Minimum Value," + this.m_dbDataLogMinValue);
                    sw.WriteLine("Average Value," + this.m_dbDataLogAverageValue);
                    sw.WriteLine("DataLog Time," + DateTime.Now.ToString());
                    sw.WriteLine("");

                    for (int i = 0; i < this.m_pGraphList.Count; ++i)
                    {
                        // Rows are numbered from 1, so the point with X 0 and Y 0.5 is written as
                        // 1,0.5.
                        sw.WriteLine((this.m_pGraphList[i].X + 1.0) + "," + this.m_pGraphList[i].Y);
                    }
                    sw.Flush();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("EXCEPTION: Save File Exception. " + ex.Message);
            }
            finally
            {
                IsSaveingDataLogData = false;
                m_bSaveDataLogThreadIsRunning = false;
                IsStartSaveData = false;
            }
        }

        /// <summary>
        /// 获取数据采集曲线的绘制数据
        /// </summary>
        /// <returns></returns>
        public float[] GetDataLogDrawingData()
        {
            // Up to 170 points are drawn, and a smaller log gives one point per sample.
            int nNumber = 170;
            if (m_nTotalNum < nNumber)
            {
                nNumber = m_nTotalNum;
            }
            float[] pArrayGraph = new float[nNumber];
            if (nNumber > 0)
            {
                // The stride is the integer quotient, so samples are picked evenly from the start.
                // For example, 1000 samples give stride 5 and indices 0, 5, ..., 845, and the
                // samples after the last pick are not drawn.
                int nQuotient = m_nTotalNum / nNumber;
                if (nQuotient <= 0)
                {
                    nQuotient = 1;
                }
                int nIndex = 0;
                double dbTempValue = m_dbDataLogMaxValue - m_dbDataLogMinValue;
                // A flat log (max equal to min) draws every value at 0.
                if (dbTempValue == 0)
                {
                    dbTempValue = 1;
                }
                for (int i = 0; i < nNumber; ++i)
                {
                    // Each point is scaled to 0..1 between the minimum and maximum found by
                    // ReadBulkData; with min 2 and max 6, a value of 5 gives 0.75.
                    pArrayGraph[i] = (float)((this.m_pGraphList[nIndex].Y - m_dbDataLogMinValue) / dbTempValue);
                    nIndex += nQuotient;
                }
            }
            return pArrayGraph;
        }

        /// <summary>
        /// 将当前的测试状态保存到INI文件中
        /// </summary>
        public void SetCurrentProfile()
        {
            // Settings go to config.ini in the application folder, one section per mode, with RES
            // and FRES written under RES-2W and RES-4W.
            string strFullFileName = AppDomain.CurrentDomain.BaseDirectory + "config.ini";
            string strCurrentMode = GetCurrentMode();
            string strRange = "Range";
            string strResolution = "Resolution";
            string strRangeMode = "RangeMode";
            string strFilter = "Filter";
            string strSensorType = "SensorType";
            if (strCurrentMode.Equals("DCV") || strCurrentMode.Equals("DCI") ||
                strCurrentMode.Equals("RES") || strCurrentMode.Equals("FRES"))
            {
                // DC and resistance modes store the raw range and resolution replies together with
                // Auto or Man; each value is a separate device query.
                string dcAndRange = GetCurrentRange();
                string dcAndResolution = GetCurrentResolutionString();
                string dcAndRangeMode = GetCurrentRangeAuto() ? "Auto" : "Man";
                if (strCurrentMode.Equals("RES"))
                {
                    strCurrentMode = "RES-2W";
                }
                else if (strCurrentMode.Equals("FRES"))
                {
                    strCurrentMode = "RES-4W";
                }
                DMMDeviceInterface.WritePrivateProfileString(strCurrentMode, strRange, dcAndRange, strFullFileName);
                DMMDeviceInterface.WritePrivateProfileString(strCurrentMode, strResolution, dcAndResolution, strFullFileName);
                DMMDeviceInterface.WritePrivateProfileString(strCurrentMode, strRangeMode, dcAndRangeMode, strFullFileName);
            }
            else if (strCurrentMode.Equals("ACV") || strCurrentMode.Equals("ACI") || strCurrentMode.Equals("CAP"))
            {
                // AC modes and CAP store the range and range mode only, and ACV adds the raw
                // bandwidth reply as Filter. TEMP stores only the sensor type, and other modes
                // write nothing.
                string acAndRange = GetCurrentRange();
                string acAndRangeMode = GetCurrentRangeAuto() ? "Auto" : "Man";
                DMMDeviceInterface.WritePrivateProfileString(strCurrentMode, strRange, acAndRange, strFullFileName);
                DMMDeviceInterface.WritePrivateProfileString(strCurrentMode, strRangeMode, acAndRangeMode, strFullFileName);
                if (strCurrentMode.Equals("ACV"))
                {
                    string strBandWidth = GetBandWidthStringOriginal();
                    DMMDeviceInterface.WritePrivateProfileString(strCurrentMode, strFilter, strBandWidth, strFullFileName);
                }
            }
            else if (strCurrentMode.Equals("TEMP"))
            {
                string strTmp = GetCurrentTempSensorType();
                DMMDeviceInterface.WritePrivateProfileString(strCurrentMode, strSensorType, strTmp, strFullFileName);
            }
        }

        /// <summary>
        /// 记录设备返回的错误信息队列
        /// </summary>
        private Queue<string> m_listErrorInfo = new Queue<string>();

        /// <summary>
        /// 获取设备是否有错误，此错误只限于设备可以报出的错误，
        /// 是否有并不意味着返回n个，而是肯定返回n个，此种情况
        /// 是由于返回的错误信息不足队列一下造成的。
        /// </summary>
        /// <returns></returns>
        public bool GetIsDeviceHasError()
        {
            // A queued error answers true without another device query; the queue only shrinks
            // through GetFirstErrorInfo.
            if (m_listErrorInfo.Count > 0)
            {
                return true;
            }
            string strErroInfo = GetErrorInfo();
            if (strErroInfo.Length == 0)
            {
                return false;
            }
            string[] strArray = strErroInfo.Split(',');
            // Only a reply with exactly one comma, code then message, is considered. Code 0, or a
            // code that fails to parse, counts as no error; any other code is queued whole for
            // GetFirstErrorInfo. A message that itself contains a comma splits into more than two
            // parts and is reported as no error.
            if (strArray.Length == 2)
            {
                int nErrorCode = 0;
                try
                {
                    nErrorCode = Convert.ToInt32(strArray[0]);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("EXCEPTION: Function GetIsDeviceHasError Convert Error! " + ex.Message);
                }
                if (nErrorCode == 0)
                {
                    return false;
                }
                m_listErrorInfo.Enqueue(strErroInfo);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取队列中队头的存储数据
        /// </summary>
        /// <returns></returns>
        public string GetFirstErrorInfo()
        {
            // Returns the queued error first. With the queue empty it asks the device directly, so
            // the text may be a no-error reply.
            if (m_listErrorInfo.Count > 0)
            {
                return m_listErrorInfo.Dequeue();
            }
            return GetErrorInfo();
        }

        /// <summary>
        /// 记录当前的线阻测试阀值数值
        /// </summary>
        private string m_strContRes = "0,010.00 Ω";

        /// <summary>
        /// 获取或设置当前的线阻测试阀值数值
        /// </summary>
        public string StrContRes
        {
            get { return m_strContRes; }
            set {
                double dbValue = 0;
                // Only text that parses as a threshold up to 1200 Ω is stored.
                if (StringToDouble(value, ref dbValue) && dbValue <= 1200)
                {
                    // Example: 0,010.00 Ω parses as 10 and is stored, while 1,500.00 Ω parses as
                    // 1500 and the old value stays.
                    m_strContRes = value; 
                }
            }
        }

        /// <summary>
        /// 记录当前是否需要重置显示界面的标志
        /// </summary>
        private volatile bool m_bIsResetUpdateData = false;

        /// <summary>
        /// 获取或设置当前是否需要重置显示界面的标志
        /// </summary>
        public bool IsResetUpdateData
        {
            get { return m_bIsResetUpdateData; }
            set
            {
                // The field is volatile, so a write here is seen by readers on other threads
                // without locking.
                m_bIsResetUpdateData = value;
            }
        }

        /// <summary>
        /// 记录当前是否需要显示星号
        /// </summary>
        private bool m_bIsShowAsterisk = false;

        /// <summary>
        /// 记录当前是否需要显示星号
        /// </summary>
        public bool IsShowAsterisk
        {
            get { return m_bIsShowAsterisk; }
            set { m_bIsShowAsterisk = value; }
        }

        /// <summary>
        /// 记录是否更新到显示用星号
        /// </summary>
        private bool m_bIsUpdateShowAsterisk = false;

        /// <summary>
        /// 记录是否更新到显示用星号
        /// </summary>
        public bool IsUpdateShowAsterisk
        {
            get { return m_bIsUpdateShowAsterisk; }
            set { m_bIsUpdateShowAsterisk = value; }
        }

        /// <summary>
        /// 记录当前保存数据日志的数据是否正在进行中
        /// </summary>
        private bool m_bIsSaveingDataLogData = false;

        /// <summary>
        /// 记录当前保存数据日志的数据是否正在进行中
        /// </summary>
        public bool IsSaveingDataLogData
        {
            get { return m_bIsSaveingDataLogData; }
            set { m_bIsSaveingDataLogData = value; }
        }

        /// <summary>
        /// 记录当前是否已经点击保存所按钮开始保存数据
        /// </summary>
        private bool m_bIsStartSaveData = false;

        /// <summary>
        /// 记录当前是否已经点击保存所按钮开始保存数据
        /// </summary>
        public bool IsStartSaveData
        {
            get { return m_bIsStartSaveData; }
            set { m_bIsStartSaveData = value; }
        }

        /// <summary>
        /// 获取当前万用表的显示状态
        /// </summary>
        /// <returns></returns>
        public int GetCurrentDisplayIndex()
        {
            string strCommand = "DISP?";
            string strResult = "";
            ReadCommand(strCommand, ref strResult);
            // 1 for ON; anything else, including a failed read, gives 2.
            if (strResult.Equals("ON"))
            {
                return 1;
            }
            return 2;
        }

        /// <summary>
        /// 设置万用表的显示状态，防轻触发
        /// </summary>
        /// <param name="bFlag"></param>
        public void SetDisplayStatus(bool bFlag)
        {
            string strCommand = "DISP ";
            if (bFlag)
            {
                strCommand += "ON";
            }
            else
            {
                strCommand += "OFF";
            }
            WriteCommand(strCommand);
        }

        /// <summary>
        /// 记录当前文本控制是否需要判断最大值功能
        /// </summary>
        private bool m_bIsSupportMaxVaule = false;

        /// <summary>
        /// 记录当前文本控制是否需要判断最大值功能
        /// </summary>
        public bool SupportMaxValue
        {
            // Set by GetDataLogStopTimeString and GetDataLogStopCount and checked by the increment
            // and decrement methods. Nothing in this class sets it back to false.
            get { return m_bIsSupportMaxVaule; }
            set { m_bIsSupportMaxVaule = value; }
        }

        /// <summary>
        /// 记录当前文本控制最大容许值
        /// </summary>
        private double m_dbSettingMaximumValue = 0;

        /// <summary>
        /// 记录当前文本控制最大容许值
        /// </summary>
        public double SettingMaximumValue
        {
            get { return m_dbSettingMaximumValue; }
            set { m_dbSettingMaximumValue = value; }
        }

        //--------------------------------以下为固件升级定义-------------------------------------------

        /// <summary>
        /// 万用表设备的固件文件绝对路径
        /// </summary>
        public static string g_strFirmwarePath = AppDomain.CurrentDomain.BaseDirectory + "Firmware";

        /// <summary>
        /// 万用表设备的固件升级文件路径
        /// </summary>
        private string m_strUpgradeFilePath = g_strFirmwarePath + "\\DMM6000.bin";

        /// <summary>
        /// 万用表设备固件升级的函数表
        /// </summary>
        private tagFirmwareUpgrade m_pUpgradePtr = new tagFirmwareUpgrade();

        /// <summary>
        /// 启动数据线程
        /// </summary>
        public void StartUpgradeFirmware()
        {
            // The upgrade runs on its own thread; callers follow it through
            // GetUpgradeFirmwareProgressValue and the ShowUpgradeProcess/ShowUpgradeResult flags.
            Thread pThread = new Thread(new ThreadStart(ProcessFirmwareUpgrade));
            pThread.Start();
        }

        /// <summary>
        /// 升级固件
        /// </summary>
        public void ProcessFirmwareUpgrade()
        {
            if (m_pAB != null)
            {
                // Data is sent only after StartUpgrade succeeds, and StopUpgrade follows the
                // transfer.
                int nResult = m_pUpgradePtr.StartUpgrade();
                if (nResult == DMMResult.DMM_SUCCESS)
                {
                    m_pAB.UpgradeAndSendDataToDevice(m_pUpgradePtr);
                    m_pUpgradePtr.StopUpgrade();
                }
            }
            // The flags switch from progress to result on every path, including when the upgrade
            // could not start; GetUpgradeStatus then tells success from failure.
            this.ShowUpgradeProcess = false;
            this.ShowUpgradeResult = true;
        }

        /// <summary>
        /// 获取升级后固件的值
        /// </summary>
        /// <returns></returns>
        public string GetFirmwareUpgradeVersion()
        {
            // The buffer capacity is passed in with its length by reference. Empty text means the
            // call did not succeed.
            int nBufferLength = 100;
            StringBuilder sb = new StringBuilder(nBufferLength);
            int nResult = m_pUpgradePtr.GetFirmwareVersion(sb, ref nBufferLength);
            if (nResult == DMMResult.DMM_SUCCESS)
            {
                return sb.ToString();
            }
            return "";
        }

        /// <summary>
        /// 获取固件升级状态
        /// </summary>
        /// <returns></returns>
        public bool GetUpgradeStatus()
        {
            bool bResult = false;
            int nBufferLength = 100;
            StringBuilder sb = new StringBuilder(nBufferLength);
            int nResult = m_pUpgradePtr.GetUpgradeState(sb, ref nBufferLength);
            if (nResult == DMMResult.DMM_SUCCESS)
            {
                // Success needs both a successful call and the exact text SUCCESS.
                bResult = (sb.ToString().Equals("SUCCESS"));
            }
            return bResult;
        }

        /// <summary>
        /// 记录是否是否加载固件文件
        /// </summary>
        private AccessBin m_pAB = null;

        /// <summary>
        /// 获取当前固件文件的版本号
        /// </summary>
        /// <returns></returns>
        public string GetUpgradeFileVersion()
        {
            if (m_pAB == null)
            {
                return "";
            }
            return m_pAB.GetCurrentBinVersion();
        }

        /// <summary>
        /// 获取固件文件的CRC校验是否正确
        /// </summary>
        /// <returns></returns>
        public bool GetUpgradeFileIsCRC()
        {
            if (m_pAB == null)
            {
                return false;
            }
            return m_pAB.JudgeBinIsCRC();
        }

        /// <summary>
        /// 是否需要显示提示语
        /// </summary>
        private bool m_bShowUpgradeTips = false;

        /// <summary>
        /// 是否需要显示提示语
        /// </summary>
        public bool ShowUpgradeTips
        {
            get { return m_bShowUpgradeTips; }
            set { m_bShowUpgradeTips = value; }
        }

        /// <summary>
        /// 是否需要显示查询过程
        /// </summary>
        private bool m_bShowUpgradeProcess = false;

        /// <summary>
        /// 是否需要显示查询过程
        /// </summary>
        public bool ShowUpgradeProcess
        {
            get { return m_bShowUpgradeProcess; }
            set { m_bShowUpgradeProcess = value; }
        }

        /// <summary>
        /// 是否需要显示查询结果
        /// </summary>
        private bool m_bShowUpgradeResult = false;

        /// <summary>
        /// 是否需要显示查询结果
        /// </summary>
        public bool ShowUpgradeResult
        {
            get { return m_bShowUpgradeResult; }
            set { m_bShowUpgradeResult = value; }
        }

        /// <summary>
        /// 获取升级过程的比例
        /// </summary>
        /// <returns></returns>
        public int GetUpgradeFirmwareProgressValue()
        {
            if (m_pAB != null)
            {
                // Returns m_pAB's CurrentUpgradeValue as is, or 0 when m_pAB is null.
                return m_pAB.CurrentUpgradeValue;
            }
            return 0;
        }

        //--------------------------------以上为固件升级定义-------------------------------------------

        /// <summary>
        /// 判断是否是第一次显示读展示
        /// </summary>
        private bool m_bFirstIntoReadView = true;

        /// <summary>
        /// 判断是否是第一次显示读展示
        /// </summary>
        public bool FirstIntoReadView
        {
            // Set to true by GetProgressBarValue when the log view returns to READ mode.
            get { return m_bFirstIntoReadView; }
            set { m_bFirstIntoReadView = value; }
        }

        /// <summary>
        /// 记录当前的语言环境
        /// </summary>
        private tagSystemLanguage m_nSystemLanguage = tagSystemLanguage.SYSTEM_LANG_CHINESE;

        /// <summary>
        /// 记录当前的语言环境
        /// </summary>
        public tagSystemLanguage SystemLanguage
        {
            // Chooses between the Chinese and English labels in GetTriggerMode.
            get { return m_nSystemLanguage; }
            set { m_nSystemLanguage = value; }
        }

        /// <summary>
        /// 获取万用表设备序列号
        /// </summary>
        /// <returns></returns>
        public string GetDeviceSerialNumber()
        {
            string strCommand = "SYST:SER?";
            string strResult = "";
            // The raw reply is returned, and a failed read gives empty text.
            ReadCommand(strCommand, ref strResult);
            return strResult;
        }
    }
}
