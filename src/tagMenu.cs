/*
 * Holds one menu entry's name, position and enabled flag; a new entry starts with an empty name,
 * position zero and enabled.
 */
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Lorraria.DMM
{
    internal class tagMenu
    {
        public string strName;
        public int nPos;
        public bool bEnabled;
        public tagMenu()
        {
            strName = "";
            nPos = 0;
            bEnabled = true;
        }
    }
}
