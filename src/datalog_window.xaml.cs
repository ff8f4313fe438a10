/*
 * Window that plots a logged series as a green line. SetDataLogSource appends the points to an
 * observable source and picks a header caption from the measurement mode. Window_Loaded attaches
 * that source to the plotter and copies the caption into the header. The caption is read only at
 * load, so it must be set before the window loads to appear.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.Collections;

namespace Lorraria.DMM
{
    /// <summary>
    /// datalog_window.xaml 的交互逻辑
    /// </summary>
    public partial class DataLog_Window : Window
    {
         private ObservableDataSource<Point> m_pDataSource = new ObservableDataSource<Point>();
         private string m_strMeasContent;

         public DataLog_Window()
        {
           this.InitializeComponent();
           this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }

        //启用数据仓区绘图
        public void SetDataLogSource(IEnumerable<Point> data,string strMeasMode)
        {
            m_pDataSource.AppendMany(data);
            
            // The comparison is case-sensitive. A mode not listed leaves the caption as it was,
            // which is null on the first call.
            if (strMeasMode.Equals("DCV"))
            {
                m_strMeasContent = "直流电压" + "  单位：伏特(V)";
            }
            else if (strMeasMode.Equals("DCI"))
            {
                m_strMeasContent = "直流电流" + "  单位：安培(A)";
            }
            else if (strMeasMode.Equals("RES"))
            {
                m_strMeasContent = "二线电阻" +"  单位：欧姆(Ω)";
            }
            else if (strMeasMode.Equals("FRES"))
            {
                m_strMeasContent = "四线电阻" + "  单位：欧姆(Ω)";
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            plotter.AddLineGraph(m_pDataSource, Colors.Green, 2, "DataLog");
            plotter.LegendVisible = false;
            header_title.Content = m_strMeasContent;
            // Adds a cursor coordinate overlay, then fits the view to the data already appended.
            plotter.Children.Add(new Microsoft.Research.DynamicDataDisplay.Charts.Navigation.CursorCoordinateGraph());
            plotter.FitToView();

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Drops the window's reference to the point source before a collection is requested.
            m_pDataSource = null;

            GC.Collect();
        }
    }
}
