/*
 * Draws a float series as a green polyline with a small dot at each sample, all into one
 * DrawingVisual built once in the constructor. The element shows that visual as its only child
 * through VisualChildrenCount and GetVisualChild.
 */
using System.Windows;
using System.Windows.Media;

namespace Lorraria.DMM
{
    class DrawingModule : FrameworkElement
    {
        private VisualCollection _children;
        float[] m_fDataArray;

        public DrawingModule(float[] fDataArray)
        {
            m_fDataArray = fDataArray;
            // Passing this to VisualCollection parents the added visuals to this element, so WPF
            // can reach them through the two overrides below.
            _children = new VisualCollection(this);
            _children.Add(CreateDrawingVisualEllipse());
        }

        private DrawingVisual CreateDrawingVisualEllipse()
        {
            DrawingVisual drawingVisual = new DrawingVisual();

            // A null array gives an empty visual, so the element still has exactly one child.
            if (m_fDataArray == null)
            {
                return drawingVisual;
            }

            DrawingContext drawingContext = drawingVisual.RenderOpen();

            Color     scrColor = Color.FromArgb(255, 42, 180, 14);
            SolidColorBrush scrBrush = new SolidColorBrush(scrColor);
            Pen pen = new Pen(scrBrush, 0.5);
            int nStartPos = 70;
            int nDataValue = 0;
            const int nYCoodinate = 12;
            const int nHeight = 105;

            Point pointCurrent, pointPrev = new Point();

            for (int i = 0; i < m_fDataArray.Length; i++)
            {
                // Samples in 0..1 map to y between 117 and 12. For example, 0.5 gives (int)52.5 =
                // 52, then 105 - 52 + 12 = 65. Larger values go higher because WPF y grows
                // downward.
                nDataValue = (int)(m_fDataArray[i] * nHeight);
                nDataValue = nHeight - nDataValue + nYCoodinate;

                pointCurrent = new Point(nStartPos, nDataValue);
                drawingContext.DrawEllipse(scrBrush, pen, pointCurrent, 1, 1);
                // The first sample has no predecessor, so it gets a dot but no line.
                if (i != 0)
                {
                    drawingContext.DrawLine(pen, pointPrev, pointCurrent);
                }
                pointPrev = pointCurrent;
                // The x position starts at 70 and moves 3 units per sample. The sample at index 10
                // is drawn at x = 100.
                nStartPos = nStartPos + 3;
            }

            // Closing the context commits the recorded drawing to the visual.
            drawingContext.Close();

            return drawingVisual;
        }

        protected override int VisualChildrenCount
        {
            get { return _children.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= _children.Count)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            return _children[index];
        }
    }
}
