/*
 * Wraps a Canvas drawing as an icon control and sets a tooltip only when a non-empty text is
 * given.
 */
using System.Windows.Controls;

namespace Známky.Ikonky
{
    public partial class Ikonka : UserControl
    {

        // Konstruktor
        public Ikonka(Canvas ikonka, string toolTip = "")
        {
            InitializeComponent();

            this.ikonka.Child = ikonka;

            if (toolTip != string.Empty)
            {
                ToolTip = toolTip;
            }
        }
    }
}
