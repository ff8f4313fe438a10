using System.Collections.Generic;

namespace Lorraria.DMM
{
    /// <summary>
    /// 校准点数据
    /// </summary>
    class Calibrator
    {
        /// <summary>
        /// 取得指定功能和档位的校准点：零点和该档位的满量程, 如("DCV", "10V")为"0V", "10V"
        /// </summary>
        /// <param name="strMode">测量功能</param>
        /// <param name="strRange">档位字符串</param>
        /// <returns>校准点列表，档位为空时为空列表</returns>
        public List<string> GetCalibratorData(string strMode, string strRange)
        {
            List<string> listData = new List<string>();
            if (string.IsNullOrEmpty(strRange))
            {
                return listData;
            }
            // The unit is what follows the number of the range text, e.g. "mV" of "100mV".
            string strUnit = strRange.TrimStart('0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '.');
            listData.Add("0" + strUnit);
            listData.Add(strRange);
            return listData;
        }
    }
}
