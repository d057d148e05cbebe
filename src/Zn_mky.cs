/*
 * The entry point: it loads data, then opens the half-year dialog if no half-year exists,
 * otherwise the main window. Saving in the dialog adds the half-year and shows the main window.
 */
using System;
using System.Windows;
using Známky.Okna;
using Známky.Data;

namespace Známky {

    /// <summary>
    /// Hlavní třída programu
    /// </summary>
    partial class Známky : Application {

        public Data.Data Data;

        [STAThread]
        public static void Main() {
            new Známky();
        }

        public Známky() {
            InitializeComponent();

            ShutdownMode = ShutdownMode.OnLastWindowClose;

            Data = new Data.Data();

            // Zjistit jestli už je nějaké pololetí
            if (Data.Pololetí.Count == 0) {
                ZadatPololetí pololetí = new();
                pololetí.Ukládání += PřidáváníPololetí;
                // OnLastWindowClose keeps the app running after the dialog closes, because the
                // save handler shows the main window before the dialog calls Close.
                Run(pololetí);
            } else {
                Run(new HlavníOkno());
            }
        }

        private void PřidáváníPololetí(object pololetí) {
            Data.PřidatPololetí(pololetí as Data.Pololetí, true);
            HlavníOkno hlavníOkno = new HlavníOkno();
            hlavníOkno.Show();
            MainWindow = hlavníOkno;
        }

    }
}
