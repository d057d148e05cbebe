using System;
using System.Windows;
using System.Windows.Input;

namespace Známky.Okna {
    /// <summary>
    /// Vlastní okno pro použití return value
    /// </summary>
    public partial class VrátitŘetězec : Window {

        /// <summary>
        /// Raised with the text field's contents when the user confirms; the window closes whether
        /// or not anyone subscribed.
        /// </summary>
        public delegate void Řetězec(string předmět);
        public event Řetězec Ukládání;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="nadpis">Nadpis okna</param>
        /// <param name="text">Popisek</param>
        /// <param name="tlačítko">Popisek tlačítka</param>
        /// <param name="pole">Počáteční hodnota pole (volitelný)</param>
        public VrátitŘetězec(string nadpis, string text, string tlačítko, string pole = "") {
            InitializeComponent();

            Title = nadpis;
            this.text.Text = text;
            this.tlačítko.Content = tlačítko;
            this.pole.Text = pole;
            this.pole.Focus();
            this.pole.SelectAll();
        }

        private void Klik(object sender, EventArgs e) {
            // The same handler serves the button's Click and the field's KeyDown, so key presses
            // other than Return must be ignored here.
            if (e is KeyEventArgs && (e as KeyEventArgs).Key != Key.Return) {
                return;
            }
            if (Ukládání != null) {
                Ukládání(pole.Text);
            }
            Close();
        }
    }
}
