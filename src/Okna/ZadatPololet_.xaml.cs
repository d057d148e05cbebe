using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Známky.Okna {
    /// <summary>
    /// Nastavení pololetí
    /// </summary>
    public partial class ZadatPololetí : Window {

        public delegate void Pololetí(object pololetí);
        public event Pololetí Ukládání;

        /// <summary>
        /// Pro vytvoření pololetí
        /// </summary>
        public ZadatPololetí() {
            InitializeComponent();

            // Nastavit rok
            int rok = DateTime.Today.Year;
            // Before July the school year began in the previous calendar year, so a date in March
            // gives this year minus one.
            if (DateTime.Today < new DateTime(DateTime.Today.Year, 7, 1)) {
                rok--;
            }
            rok1.Text = rok.ToString();

            // Nastavit pololetí
            if (DateTime.Today >= new DateTime(DateTime.Today.Year, 2, 1) && DateTime.Today < new DateTime(DateTime.Today.Year, 7, 1)) {
                // From February through June the second half is preselected; the index is
                // zero-based, so 1 means II.
                pololetí.SelectedIndex = 1;
            } else {
                // July through January selects the first half.
                pololetí.SelectedIndex = 0;
            }

            NastavitFormulář();
        }

        /// <summary>
        /// Pro editování pololetí
        /// </summary>
        public ZadatPololetí(object obj) {
            InitializeComponent();
            Title = "Upravit pololetí";

            Data.Pololetí p = (Data.Pololetí)obj;

            rok1.Text = p.Rok.ToString();
            // The Číslo setter only stores 1 or 2, so subtracting one always yields a valid index
            // of 0 or 1.
            pololetí.SelectedIndex = p.Číslo - 1;
            třída.Text = p.Třída;

            NastavitFormulář();
        }

        private void NastavitFormulář() {
            rok1.Focus();
            rok1.SelectAll();
            // Because this is attached to the window, Enter saves from any focused control.
            KeyDown += ZmáčknutaKlávesa;
        }

        #region Textová pole

        /// <summary>
        /// Dbát na správný formát roků
        /// </summary>
        private void KontrolaRoku(object sender, EventArgs e) {
            TextBox t = (TextBox)sender;
            string f = string.Empty;
            int délka = 0;
            // Keeps only the first four digits and drops everything else, so "a20b245" becomes
            // "2024"; this also keeps int.Parse within range.
            foreach (char c in t.Text) {
                if (délka < 4 && c >= '0' && c <= '9') {
                    f += c;
                    délka++;
                }
            }
            if (f != string.Empty) {
                int roky = int.Parse(f);
                // Rewriting the text strips leading zeros, so "0099" becomes 99. Editing rok2
                // fills rok1 with the year before, unless rok2 is 0, which leaves both boxes
                // unchanged.
                if (t.Name == "rok1") {
                    rok1.Text = roky.ToString();
                    rok2.Text = (roky + 1).ToString();
                } else if (roky != 0) {
                    rok1.Text = (roky - 1).ToString();
                    rok2.Text = roky.ToString();
                }
            } else {
                // Clearing either box clears both.
                rok1.Text = string.Empty;
                rok2.Text = string.Empty;
            }
        }

        private void DeaktivaceRoku(object sender, RoutedEventArgs e) {
            TextBox t = (TextBox)sender;
            // Because && binds tighter than ||, both boxes reset to 0 and 1 when a box loses focus
            // while empty, or when rok2 is "0".
            if (t.Text == string.Empty || t.Name == "rok2" && t.Text == "0") {
                rok1.Text = "0";
                rok2.Text = "1";
            }
        }
        
        #endregion

        private void Zrušit(object sender, RoutedEventArgs e) {
            Close();
        }

        private void Uložit(object sender, EventArgs e) {
            if (Ukládání != null) {
                int rok = 0;
                // If rok1 is empty, year 0 is saved.
                if (rok1.Text != string.Empty) {
                    rok = int.Parse(rok1.Text);
                }
                int pololetí = 1;
                // Any combo text that starts with "II" selects the second half; everything else
                // selects the first.
                if (this.pololetí.Text.StartsWith("II")) {
                    pololetí = 2;
                }
                Ukládání(new Data.Pololetí(pololetí, rok, třída.Text));
            }
            // The window closes even when nobody subscribed to Ukládání.
            Close();
        }

        private void ZmáčknutaKlávesa(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                // Uložit ignores its arguments, so passing null here is fine.
                Uložit(null, EventArgs.Empty);
            }
        }
        
    }
}
