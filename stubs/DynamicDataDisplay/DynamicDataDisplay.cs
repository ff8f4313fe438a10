// A plain stand-in for the DynamicDataDisplay chart library, which no package registry serves. It
// holds only what the program uses: a plotter that draws each data source as a polyline scaled to
// the plot, a header above it, an observable point source and a cursor element.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay.DataSources;

[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay")]
[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay.DataSources")]
[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay.Charts.Navigation")]

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// A chart: headers on top, then the plot, where every line graph is drawn as a polyline
    /// scaled so that all points fit. Other children are laid over the plot.
    /// </summary>
    [ContentProperty("Children")]
    public class ChartPlotter : ContentControl
    {
        private readonly ObservableCollection<UIElement> m_pChildren = new ObservableCollection<UIElement>();
        private readonly List<KeyValuePair<ObservableDataSource<Point>, Polyline>> m_listGraphs =
            new List<KeyValuePair<ObservableDataSource<Point>, Polyline>>();
        private readonly StackPanel m_pHeaders = new StackPanel();
        private readonly StackPanel m_pLegend = new StackPanel();
        private readonly Canvas m_pCanvas = new Canvas();
        private readonly Grid m_pPlot = new Grid();

        public ChartPlotter()
        {
            m_pCanvas.ClipToBounds = true;
            m_pCanvas.Background = Brushes.White;
            m_pCanvas.SizeChanged += (sender, e) => FitToView();
            m_pLegend.HorizontalAlignment = HorizontalAlignment.Right;
            m_pLegend.VerticalAlignment = VerticalAlignment.Top;
            m_pLegend.Margin = new Thickness(8);
            m_pPlot.Children.Add(m_pCanvas);
            m_pPlot.Children.Add(m_pLegend);

            DockPanel pLayout = new DockPanel();
            DockPanel.SetDock(m_pHeaders, Dock.Top);
            pLayout.Children.Add(m_pHeaders);
            pLayout.Children.Add(m_pPlot);
            Content = pLayout;
            m_pChildren.CollectionChanged += OnChildrenChanged;
        }

        /// <summary>
        /// The plotter's elements: a Header goes above the plot, anything else over it.
        /// </summary>
        public ObservableCollection<UIElement> Children
        {
            get { return m_pChildren; }
        }

        /// <summary>
        /// Shows or hides the list of graph descriptions in the plot's top right corner.
        /// </summary>
        public bool LegendVisible
        {
            get { return m_pLegend.Visibility == Visibility.Visible; }
            set { m_pLegend.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Adds a line drawn through the source's points, redrawn whenever the source changes.
        /// </summary>
        public Polyline AddLineGraph(ObservableDataSource<Point> pSource, Color color, double dbThickness, string strDescription)
        {
            Polyline pLine = new Polyline();
            pLine.Stroke = new SolidColorBrush(color);
            pLine.StrokeThickness = dbThickness;
            m_pCanvas.Children.Add(pLine);
            m_listGraphs.Add(new KeyValuePair<ObservableDataSource<Point>, Polyline>(pSource, pLine));
            pSource.DataChanged += (sender, e) => FitToView();

            TextBlock pLabel = new TextBlock();
            pLabel.Text = strDescription;
            pLabel.Foreground = pLine.Stroke;
            m_pLegend.Children.Add(pLabel);
            FitToView();
            return pLine;
        }

        /// <summary>
        /// Scales the plot to the points of all graphs and redraws them.
        /// </summary>
        public void FitToView()
        {
            IEnumerable<Point> pAll = m_listGraphs.SelectMany(pair => pair.Key.Collection).Where(IsFinite);
            if (!pAll.Any())
            {
                m_listGraphs.ForEach(pair => pair.Value.Points = new PointCollection());
                return;
            }
            double dbLeft = pAll.Min(pt => pt.X), dbRight = pAll.Max(pt => pt.X);
            double dbBottom = pAll.Min(pt => pt.Y), dbTop = pAll.Max(pt => pt.Y);
            // A single value still gets a range, centred on it.
            double dbWidth = dbRight > dbLeft ? dbRight - dbLeft : 1.0;
            double dbHeight = dbTop > dbBottom ? dbTop - dbBottom : 1.0;
            dbLeft = dbRight > dbLeft ? dbLeft : dbLeft - 0.5;
            dbBottom = dbTop > dbBottom ? dbBottom : dbBottom - 0.5;
            // A small margin keeps the line off the edges.
            double dbMargin = 4.0;
            double dbScaleX = Math.Max(m_pCanvas.ActualWidth - 2 * dbMargin, 0) / dbWidth;
            double dbScaleY = Math.Max(m_pCanvas.ActualHeight - 2 * dbMargin, 0) / dbHeight;
            foreach (KeyValuePair<ObservableDataSource<Point>, Polyline> pair in m_listGraphs)
            {
                pair.Value.Points = new PointCollection(pair.Key.Collection.Where(IsFinite).Select(pt =>
                    new Point(dbMargin + (pt.X - dbLeft) * dbScaleX,
                              m_pCanvas.ActualHeight - dbMargin - (pt.Y - dbBottom) * dbScaleY)));
            }
        }

        private static bool IsFinite(Point pt)
        {
            return !double.IsNaN(pt.X) && !double.IsInfinity(pt.X) && !double.IsNaN(pt.Y) && !double.IsInfinity(pt.Y);
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (UIElement pElement in e.OldItems ?? new UIElement[0])
            {
                m_pHeaders.Children.Remove(pElement);
                m_pPlot.Children.Remove(pElement);
            }
            foreach (UIElement pElement in e.NewItems ?? new UIElement[0])
            {
                (pElement is Header ? m_pHeaders : (Panel)m_pPlot).Children.Add(pElement);
            }
        }
    }

    /// <summary>
    /// A title shown centred above the plot.
    /// </summary>
    public class Header : ContentControl
    {
        public Header()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            FontSize = 14;
            Margin = new Thickness(0, 4, 0, 4);
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    /// <summary>
    /// A growing list of points; DataChanged tells the plotter to redraw.
    /// </summary>
    public class ObservableDataSource<T>
    {
        private readonly ObservableCollection<T> m_pCollection = new ObservableCollection<T>();

        public ObservableCollection<T> Collection
        {
            get { return m_pCollection; }
        }

        public event EventHandler DataChanged;

        /// <summary>
        /// Appends all the items, then raises DataChanged once.
        /// </summary>
        public void AppendMany(IEnumerable<T> pItems)
        {
            foreach (T item in pItems)
            {
                m_pCollection.Add(item);
            }
            DataChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts.Navigation
{
    /// <summary>
    /// Stands for the cursor's coordinate lines; here a plain element that draws nothing.
    /// </summary>
    public class CursorCoordinateGraph : FrameworkElement
    {
        public CursorCoordinateGraph()
        {
            IsHitTestVisible = false;
        }
    }
}
