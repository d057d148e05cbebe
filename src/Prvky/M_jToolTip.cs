/*
 * A tooltip-like panel: a slightly transparent Grid pinned top-left. It stacks a rounded white
 * rectangle with a blue outline under a TextBlock that holds the given inlines.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Známky.Prvky {

    /// <summary>
    /// Upravený tooltip
    /// </summary>
    class MůjToolTip : Grid {
        
        public MůjToolTip(List<Inline> text) {
            Opacity = 0.87;
            VerticalAlignment = VerticalAlignment.Top;
            HorizontalAlignment = HorizontalAlignment.Left;
            // Pozadí
            Rectangle r = new();
            r.Stroke = new SolidColorBrush(Color.FromRgb(0, 125, 230));
            r.StrokeThickness = 1.2;
            r.RadiusX = 3;
            r.RadiusY = 3;
            r.Fill = Brushes.White;
            // It is added first so it draws behind the text. The grid takes its size from the text
            // block, and the rectangle fills that area.
            Children.Add(r);
            // Text
            TextBlock t = new();
            t.Inlines.AddRange(text);
            t.Margin = new(5, 3, 5, 3);
            Children.Add(t);
        }
    }
}
