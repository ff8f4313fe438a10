/*
 * Turns a measurement-mode name such as "DCV" into an integer, then uses that integer as a column
 * index into a fixed table of SCPI command strings and a table of input terminal numbers.
 * GetCommand picks a command by kind (row) and mode name, and GetTerminalArray gives the terminals
 * for a mode. Both go through FindDictionaryValue and return an empty result for an unknown name
 * or an index outside the table. The constructor fills every table once, and nothing in this class
 * changes them later.
 */
using System.Collections.Generic;
namespace Lorraria.DMM
{
    /// <summary>
    /// SCPI命令行
    /// </summary>
    class SCPICommand
    {
        /// <summary>
        /// 测试项目与序号字典
        /// </summary>
        Dictionary<string, int> m_pDictionary;

        /// <summary>
        /// 所有SCPI命令行列表, 列为MeasureMode, 行为TestItem: [][], [0][0]: "VOLT:DC"   [0][1]: "VOLT:AC"
        /// </summary>
        string[][] m_strCommand;

        /// <summary>
        /// 所有测试项目的接线端子列表[][]，行为测试项目，列表示该测试项目的端子: [0][] -> {1, 2} [1][] -> {2, 3}
        /// </summary>
        int[][] m_nTerminal;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SCPICommand()
        {
            // The dictionary must exist before InitDictionary runs, because that method adds to it
            // directly.
            m_pDictionary = new Dictionary<string, int>();
            InitDictionary();
            // Rows are command kinds: 0 selects the function, 1 and 2 turn auto range on and off,
            // 3 sets the range, 4 queries it, 5 sets resolution, 6 queries it, and 7 queries the
            // auto-range state. Row lengths differ: row 0 has eleven modes, the range rows eight
            // and the resolution rows six, so later modes have no entry in the shorter rows. In
            // every row a column's position must equal that mode's MeasureMode value. Rows 3 and 5
            // end in a trailing space.
            m_strCommand = new string[][]
                { new string[]
                  {
                      "SENS:FUNC \"VOLT:DC\"" ,
                      "SENS:FUNC \"VOLT:AC\"" ,
                      "SENS:FUNC \"CURR:DC\"" ,
                      "SENS:FUNC \"CURR:AC\"" ,
                      "SENS:FUNC \"RES\"" ,
                      "SENS:FUNC \"FRES\"" ,
                      "SENS:FUNC \"CAP\"" ,
                      "SENS:FUNC \"FREQ\"",
                      "SENS:FUNC \"CONT\"",
                      "SENS:FUNC \"DIOD\"",
                      "SENS:FUNC \"TEMP\"",
                  },
                  new string[]
                  {
                      "SENS:VOLT:DC:RANG:AUTO ON",
                      "SENS:VOLT:AC:RANG:AUTO ON",
                      "SENS:CURR:DC:RANG:AUTO ON",
                      "SENS:CURR:AC:RANG:AUTO ON",
                      "SENS:RES:RANG:AUTO ON",
                      "SENS:FRES:RANG:AUTO ON",
                      "SENS:CAP:RANG:AUTO ON",
                      "SENS:FREQ:VOLT:RANG:AUTO ON"
                  },
                  new string[]
                  {
                      "SENS:VOLT:DC:RANG:AUTO OFF",
                      "SENS:VOLT:AC:RANG:AUTO OFF",
                      "SENS:CURR:DC:RANG:AUTO OFF",
                      "SENS:CURR:AC:RANG:AUTO OFF",
                      "SENS:RES:RANG:AUTO OFF",
                      "SENS:FRES:RANG:AUTO OFF",
                      "SENS:CAP:RANG:AUTO OFF",
                      "SENS:FREQ:VOLT:RANG:AUTO OFF"
                  },
                  new string[]
                  {
                      "SENS:VOLT:DC:RANG ",
                      "SENS:VOLT:AC:RANG ",
                      "SENS:CURR:DC:RANG ",
                      "SENS:CURR:AC:RANG ",
                      "SENS:RES:RANG ",
                      "SENS:FRES:RANG ",
                      "SENS:CAP:RANG ",
                      "SENS:FREQ:VOLT:RANG "
                  },
                  new string[]
                  {
                      "SENS:VOLT:DC:RANG?",
                      "SENS:VOLT:AC:RANG?",
                      "SENS:CURR:DC:RANG?",
                      "SENS:CURR:AC:RANG?",
                      "SENS:RES:RANG?",
                      "SENS:FRES:RANG?",
                      "SENS:CAP:RANG?",
                      "SENS:FREQ:VOLT:RANG?"
                  },
                  new string[]
                  {
                      "SENS:VOLT:DC:RES " ,
                      "SENS:VOLT:AC:RES " ,
                      "SENS:CURR:DC:RES " ,
                      "SENS:CURR:AC:RES " ,
                      "SENS:RES:RES " ,
                      "SENS:FRES:RES " ,
                  },
                  new string[]
                  {
                      "SENS:VOLT:DC:RES?" ,
                      "SENS:VOLT:AC:RES?" ,
                      "SENS:CURR:DC:RES?" ,
                      "SENS:CURR:AC:RES?" ,
                      "SENS:RES:RES?" ,
                      "SENS:FRES:RES?" ,
                  },
                  new string[]
                  {
                      "SENS:VOLT:DC:RANG:AUTO?",
                      "SENS:VOLT:AC:RANG:AUTO?",
                      "SENS:CURR:DC:RANG:AUTO?",
                      "SENS:CURR:AC:RANG:AUTO?",
                      "SENS:RES:RANG:AUTO?",
                      "SENS:FRES:RANG:AUTO?",
                      "SENS:CAP:RANG:AUTO?",
                      "SENS:FREQ:VOLT:RANG:AUTO?"
                  }
                };

            // There is one row per mode, indexed by the same MeasureMode value as the command
            // columns, so both tables must keep the same order. The sixth row, at the FRES
            // position of row 0, is the only one with four terminals. The third and fourth rows,
            // at the CURR positions, use terminals 2 and 3.
            m_nTerminal = new int[][]
                 {
                      new int[]{ 1, 2 },
                      new int[]{ 1, 2 },
                      new int[]{ 2, 3 },
                      new int[]{ 2, 3 },
                      new int[]{ 1, 2 },
                      new int[]{ 1, 2, 4, 5 },
                      new int[]{ 1, 2 },
                      new int[]{ 1, 2 },
                      new int[]{ 1, 2 },
                      new int[]{ 1, 2 },
                      new int[]{ 1, 2 }
                 };
        }

        /// <summary>
        /// 初始化字典
        /// </summary>
        private void InitDictionary()
        {
            // Each value is the enum's integer, and the tables use it as a column index.
            // Dictionary.Add throws on a duplicate key, so each name may appear only once. Keys
            // are compared case-sensitively, so "dcv" is not found.
            m_pDictionary.Add("DCV", (int)MeasureMode.DCV);
            m_pDictionary.Add("ACV", (int)MeasureMode.ACV );
            m_pDictionary.Add("DCI", (int)MeasureMode.DCI );
            m_pDictionary.Add("ACI", (int)MeasureMode.ACI);
            m_pDictionary.Add("RES", (int)MeasureMode.RES );
            m_pDictionary.Add("FRES", (int)MeasureMode.FRES);
            m_pDictionary.Add("CAP", (int)MeasureMode.CAP );
            m_pDictionary.Add("FREQ", (int)MeasureMode.FREQ );
            m_pDictionary.Add("CONT", (int)MeasureMode.CONT );
            m_pDictionary.Add("DIOD", (int)MeasureMode.DIOD );
            m_pDictionary.Add("TEMP", (int)MeasureMode.TEMP);
        }

        /// <summary>
        /// 查找词典中Key对应的Value值.
        /// </summary>
        /// <param name="strKey">Key.</param>
        /// <returns>int</returns>
        public int FindDictionaryValue(string strKey)
        {
            // An unknown name gives -1, and both callers treat that as out of range. A null key
            // makes ContainsKey throw ArgumentNullException.
            if (m_pDictionary.ContainsKey(strKey))
                return m_pDictionary[strKey];

            return -1;
        }

        /// <summary>
        /// 取得某种测试模式下，某个测试项目的命令行.
        /// </summary>
        /// <param name="nCommandKind">命令种类</param>
        /// <param name="strMode">测试模式字符串</param>
        /// <returns>对应命令行字符串</returns>
        public string GetCommand(int nCommandKind, string strMode)
        {
            // An out-of-range kind or mode returns an empty string. For example, GetCommand(5,
            // "CAP") gives "" because the resolution row has only six entries, while GetCommand(0,
            // "CAP") returns the function command.
            if (nCommandKind >= 0 && nCommandKind < m_strCommand.Length)
            {
                int nItem = FindDictionaryValue(strMode);
                // This length check is needed because the rows are jagged. Without it, a mode past
                // the end of a short row would throw IndexOutOfRangeException.
                if (nItem >= 0 && nItem < m_strCommand[nCommandKind].Length)
                    return m_strCommand[nCommandKind][nItem];
            }
            // The same empty string comes back for a bad kind and for a bad mode, so callers
            // cannot tell the two apart.
            return "";
        }

        /// <summary>
        /// 根据测试模式取得接线端子.
        /// </summary>
        /// <param name="strMode">测试模式字符串</param>
        /// <returns>该测试项目接线端子列表.</returns>
        public List<int> GetTerminalArray(string strMode)
        {
            // A new list is built on each call, so a caller that changes it leaves m_nTerminal
            // untouched. An unknown mode yields this empty list rather than null.
            List<int> vecTerminal = new List<int>();

            int nItem = FindDictionaryValue(strMode);
            if (nItem >= 0 && nItem < m_nTerminal.Length)
            {
                // Copies the row element by element. For "FRES", if its enum value is 5, the
                // result is [1, 2, 4, 5].
                for (int i = 0; i < m_nTerminal[nItem].Length; i++)
                {
                    vecTerminal.Add(m_nTerminal[nItem][i]);
                }
            }

            return vecTerminal;
        }
    }
}
