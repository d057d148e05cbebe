/*
 * Subject page that lists each subject of the selected semester in a Tabulka. Each row shows the
 * mark count, the average, a change value over the last month, and rename and remove icons.
 * Aktualizace rebuilds all rows from Data and hands the list to the table, which sorts and draws
 * it. The constructor, the management dialog, renaming and removal all end by calling it. Clicking
 * a row asks the main window to open that subject's Známky page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Známky.Data;
using Známky.Okna;
using Známky.Tabulka;

namespace Známky.Stránky
{
    public partial class Předměty : UserControl
    {

        // Atribut
        private Data.Data data;


        // Atribut
        private Tabulka.Tabulka tabulka;


        // Konstruktor
        public Předměty(object data)
        {
            InitializeComponent();

            this.data = data as Data.Data;

            var záhlaví = new List<ZáhlavíTabulky>();
            // The star width gives the subject column whatever the four fixed-width columns leave.
            // Akce is the one column that cannot be sorted.
            záhlaví.Add(new ZáhlavíTabulky("Předmět", new GridLength(1, GridUnitType.Star),
                System.Windows.HorizontalAlignment.Left, true));
            záhlaví.Add(new ZáhlavíTabulky("Známek", new GridLength(80), System.Windows.HorizontalAlignment.Center, true));
            záhlaví.Add(new ZáhlavíTabulky("Průměr", new GridLength(80), System.Windows.HorizontalAlignment.Center, true));
            záhlaví.Add(new ZáhlavíTabulky("Za měsíc", new GridLength(86), System.Windows.HorizontalAlignment.Center, true));
            záhlaví.Add(new ZáhlavíTabulky("Akce", new GridLength(52), System.Windows.HorizontalAlignment.Center, false));

            tabulka = new Tabulka.Tabulka(záhlaví, null, "V tomto pololetí nejsou žádné předměty.");

            // Sorting is chosen before any rows exist, so the rows set later by Aktualizace appear
            // ordered by subject name, ascending.
            tabulka.ŘaditPodle(záhlaví[0]);

            vykreslení.Children.Add(tabulka);

            Aktualizace();
        }


        // Aktualizuje zobrazení
        private void Aktualizace()
        {
            var řádky = new List<ŘádekTabulky>();

            foreach (Předmět p in data.VybranéPololetí.Předměty.Keys)
            {
                // Local copy captured by the icon and row handlers below, so each handler acts on
                // its own subject.
                var odkazNaPředmět = p;

                var buňky = new Dictionary<string, BuňkaTabulky>();

                // Cell keys must equal the header names, because Tabulka looks cells up by header
                // Název.
                buňky.Add("Předmět", new BuňkaTabulky(p.Název));
                buňky.Add("Známek", new BuňkaTabulky(data.VybranéPololetí.Předměty[p].Count));

                // An average of 6 means there is no average and shows as "-". The number itself is
                // the cell's sort value, so the column sorts numerically.
                var průměrn = data.VybranéPololetí.Průměr(p, 2);

                buňky.Add("Průměr", new BuňkaTabulky(new Prvky.BarevnýText(průměrn == 6 ? "-" : průměrn.ToString(),
                    Data.Data.BarvaZnámky(průměrn)), průměrn));


                var barva = Data.Data.BarvaZnámky(5);
                var průměr = data.VybranéPololetí.Průměr(p, DateTime.Now - TimeSpan.FromDays(30), 15, 0);
                var průměrCelý = data.VybranéPololetí.Průměr(p, 15);
                // 6 again means "no value": it stays 6 when the whole-semester average is 6.
                var rozdíl = 6D;

                if (průměrCelý != 6)
                {
                    // When Průměr returns 6 for the date 30 days back, the comparison uses the
                    // mark PrvníZnámka returns for that date instead, mapped through
                    // HodnotyZnámek.
                    if (průměr == 6)
                    {
                        rozdíl = Math.Round(průměrCelý - Data.Data.HodnotyZnámek[data.VybranéPololetí.PrvníZnámka(p, DateTime.Now - TimeSpan.FromDays(30)).HodnotaZnámky], 2);
                    }
                    else
                    {
                        rozdíl = Math.Round(průměrCelý - průměr, 2);
                    }
                }

                var hodnota = string.Empty;

                // For example, 2.40 − 1.90 = 0.5 shows "+0.5" in the grade-5 colour, 0 shows in
                // the grade-3 colour, and −0.5 prints with its own minus in the grade-1 colour.
                if (rozdíl != 6)
                {
                    if (rozdíl == 0)
                        barva = Data.Data.BarvaZnámky(3);
                    else if (rozdíl > 0)
                        hodnota = "+";
                    else
                        barva = Data.Data.BarvaZnámky(1);
                    hodnota += rozdíl.ToString();
                }
                else
                {
                    hodnota = "-";
                }

                buňky.Add("Za měsíc", new BuňkaTabulky(new Prvky.BarevnýText(hodnota, barva), rozdíl));

                var akce = new StackPanel();

                akce.Orientation = System.Windows.Controls.Orientation.Horizontal;
                akce.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

                var upravit = new Ikonky.Ikonka(new Ikonky.Obrázky.Upravit(), "Přejmenovat předmět");
                upravit.MouseLeftButtonDown += (sender, e) => PřejmenovatPředmět(odkazNaPředmět);

                akce.Children.Add(upravit);

                var smazat = new Ikonky.Ikonka(new Ikonky.Obrázky.Smazat(), "Odebrat předmět z tohoto pololetí");
                smazat.MouseLeftButtonDown += (sender, e) => OdebratPředmět(odkazNaPředmět);

                akce.Children.Add(smazat);

                akce.VerticalAlignment = VerticalAlignment.Center;

                buňky.Add("Akce", new BuňkaTabulky(akce));


                // true makes the row clickable. The table ignores presses on Ikonka icons, so the
                // rename and remove icons do not also open the subject.
                var řádek = new ŘádekTabulky(buňky, true);
                // Passing a ready page with the name "Známky" shows this subject's marks and
                // highlights the Známky menu item; MainWindow has to be a HlavníOkno.
                řádek.Kliknuto += () => {
                    ((Okna.HlavníOkno)Application.Current.MainWindow).OtevřítStránku("Známky", new Známky(data, odkazNaPředmět));
                };

                řádky.Add(řádek);
            }

            tabulka.Řádky = řádky;
        }


        // Otevře okno pro správu předmětů
        private void SprávaPředmětů(object sender, RoutedEventArgs e)
        {
            var okno = new Okna.SprávaPředmětů(data);

            okno.ShowInTaskbar = false;
            okno.Owner = Application.Current.MainWindow;

            // Closed is attached before ShowDialog, which blocks until the dialog closes; the list
            // is then rebuilt to show changes made in the dialog.
            okno.Closed += (senderOkna, eOkna) =>
            {
                Aktualizace();
            };

            okno.ShowDialog();
        }


        // Otevře okno s výzvou k přejmenování předmětu
        private void PřejmenovatPředmět(Data.Předmět předmět)
        {
            // The dialog opens prefilled with the current name, and Ukládání hands the entered
            // text to PřejmenováníPředmětu.
            var okno = new VrátitŘetězec("Přejmenovat předmět", "Zadejte nový název předmětu:", "Změnit", předmět.Název);

            okno.ShowInTaskbar = false;
            okno.Owner = Application.Current.MainWindow;

            okno.Ukládání += (text) =>
            {
                PřejmenováníPředmětu(předmět, text);
            };

            okno.ShowDialog();
        }


        // Přejmenuje předmět
        private void PřejmenováníPředmětu(Data.Předmět předmět, string novýNázev)
        {
            // The subject object is renamed in place, so every reference to it sees the new name
            // before the data are saved and the list redrawn.
            předmět.Název = novýNázev;
            data.Uložit();
            Aktualizace();
        }


        // Odebere předmět ze zvoleného pololetí
        private void OdebratPředmět(Data.Předmět předmět)
        {
            // A subject with no marks is removed without asking. Otherwise any answer but Yes
            // leaves the subject in place, including Cancel or closing the box.
            if (data.VybranéPololetí.Předměty[předmět].Count > 0)
            {
                var dialog = MessageBox.Show(
                    "V tomto předmětů máte " + data.VybranéPololetí.Předměty[předmět].Count.ToString() + " známek, pokud předmět odeberete, tyto známky se smažou. Opravdu chcete předmět odebrat?",
                    "Potvrzení", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                if (dialog != MessageBoxResult.Yes)
                    return;
            }

            data.VybranéPololetí.OdebratPředmět(předmět, true);

            Aktualizace();
        }
    }
}
