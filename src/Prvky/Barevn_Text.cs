/*
 * Bold, centred text block of size 17. Its text colour is set only when a colour is given;
 * otherwise the foreground stays as inherited or styled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Známky.Prvky
{
    class BarevnýText : TextBlock
    {

        // Konstruktor
        public BarevnýText(string text, Color? barva = null)
        {
            Text = text;

            if (barva != null)
            {
                Foreground = new SolidColorBrush((Color)barva);
            }

            FontWeight = FontWeights.Bold;
            FontSize = 17;

            VerticalAlignment = VerticalAlignment.Center;
            TextAlignment = TextAlignment.Center;
        }
    }
}
