/*
 * Shows centered text on a Canvas, which does not stretch its children. Each size change copies
 * the canvas width to the TextBlock and the text's height back to the canvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Známky.Prvky {

    /// <summary>
    /// Text vycentrovaný uprostřed
    /// </summary>
    class TextNaStřed : Canvas {

        private TextBlock blok;


        public TextNaStřed(string text) {
            blok = new TextBlock();
            blok.Text = text;
            blok.TextAlignment = TextAlignment.Center;
            Children.Add(blok);

            // Před nastavení celkové šířky nelze text vycentrovat
            SizeChanged += ZměnaVelikosti;
        }

        private void ZměnaVelikosti(object sender, EventArgs e) {
            blok.Width = ActualWidth;
            Height = blok.ActualHeight;
        }
    }
}
