/*
 * Shows every semester in data as a sortable table row and lets the user select, add, edit and
 * delete semesters. Aktualizace rebuilds all rows from data.Pololetí after each change and
 * highlights the row of data.VybranéPololetí. Each row's click handler and icon handlers call
 * ZměnitPololetí, OtevřítÚprávuPololetí or SmazatPololetí for that row's own semester. Adding and
 * editing go through the ZadatPololetí dialog, whose Ukládání event returns the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using Známky.Tabulka;

namespace Známky.Stránky
{
    public partial class Pololetí : UserControl
    {
        private Data.Data data;

        private Tabulka.Tabulka tabulka;
        
        public Pololetí(object data)
        {
            InitializeComponent();

            this.data = data as Data.Data;

            // The column Název strings are also the keys of each row's cell dictionary in
            // Aktualizace, so the two must match exactly; only Akce is not sortable.
            List<ZáhlavíTabulky> sloupce = new List<ZáhlavíTabulky>();
            sloupce.Add(new ZáhlavíTabulky("Třída", new GridLength(1, GridUnitType.Star), HorizontalAlignment.Left, true));
            sloupce.Add(new ZáhlavíTabulky("Školní rok", new GridLength(90), HorizontalAlignment.Center, true));
            sloupce.Add(new ZáhlavíTabulky("Pololetí", new GridLength(80), HorizontalAlignment.Center, true));
            sloupce.Add(new ZáhlavíTabulky("Předmětů", new GridLength(90), HorizontalAlignment.Center, true));
            sloupce.Add(new ZáhlavíTabulky("Průměr", new GridLength(75), HorizontalAlignment.Center, true));
            sloupce.Add(new ZáhlavíTabulky("Akce", new GridLength(52), HorizontalAlignment.Center, false));
            tabulka = new Tabulka.Tabulka(sloupce, new List<ŘádekTabulky>(), "Nejsou definována žádná pololetí.", true);
            // One sort is set here, before any rows exist, and another, by Školní rok, after
            // Aktualizace has filled them.
            tabulka.ŘaditPodle(sloupce[2], true);
            vykreslení.Children.Add(tabulka);

            Aktualizace();

            tabulka.ŘaditPodle(sloupce[1], true);
        }

        private void Aktualizace()
        {
            List<ŘádekTabulky> novéŘádky = new List<ŘádekTabulky>();
            ŘádekTabulky vybranéPololetí = null;

            foreach (Data.Pololetí aktPololetí in data.Pololetí)
            {
                // The handlers below capture this variable, declared inside the loop body, so each
                // row's handlers act on that row's semester.
                Data.Pololetí odkazNaPololetí = aktPololetí;

                Dictionary<string, BuňkaTabulky> buňky = new Dictionary<string, BuňkaTabulky>();

                buňky.Add("Třída", new BuňkaTabulky(aktPololetí.Třída));
                // Along with the shown text, the Školní rok and Pololetí cells are given Rok and
                // Číslo as a second value.
                buňky.Add("Školní rok", new BuňkaTabulky(aktPololetí.ŠkolníRok(), aktPololetí.Rok));
                // Číslo 1 is shown as "I. pololetí", and any other number as "II. pololetí".
                buňky.Add("Pololetí", new BuňkaTabulky((aktPololetí.Číslo == 1 ? "I" : "II") + ". pololetí", aktPololetí.Číslo));
                buňky.Add("Předmětů", new BuňkaTabulky(aktPololetí.Předměty.Count));

                double průměr = aktPololetí.Průměr(2);
                TextBlock formátovanýPrůměr = new TextBlock();
                // An average of exactly 6 is shown as a dash; the colour comes from
                // Data.BarvaZnámky in either case.
                formátovanýPrůměr.Text = (průměr == 6) ? "-" : průměr.ToString();
                formátovanýPrůměr.Foreground = new SolidColorBrush(Data.Data.BarvaZnámky(průměr));
                formátovanýPrůměr.FontWeight = FontWeights.Bold;
                formátovanýPrůměr.FontSize = 17;
                formátovanýPrůměr.VerticalAlignment = VerticalAlignment.Center;
                formátovanýPrůměr.TextAlignment = TextAlignment.Center;
                buňky.Add("Průměr", new BuňkaTabulky(formátovanýPrůměr, průměr));

                StackPanel akce = new StackPanel();
                akce.Orientation = Orientation.Horizontal;
                akce.HorizontalAlignment = HorizontalAlignment.Center;

                Ikonky.Ikonka upravit = new Ikonky.Ikonka(new Ikonky.Obrázky.Upravit(), "Upravit pololetí");
                upravit.MouseLeftButtonDown += delegate
                {
                    OtevřítÚprávuPololetí(odkazNaPololetí);
                };
                akce.Children.Add(upravit);
                Ikonky.Ikonka smazat = new Ikonky.Ikonka(new Ikonky.Obrázky.Smazat(), "Smazat pololetí");
                smazat.MouseLeftButtonDown += delegate
                {
                    SmazatPololetí(odkazNaPololetí);
                };
                akce.Children.Add(smazat);

                akce.VerticalAlignment = VerticalAlignment.Center;
                buňky.Add("Akce", new BuňkaTabulky(akce));

                // Clicking a row makes its semester the selected one.
                ŘádekTabulky řádek = new ŘádekTabulky(buňky, true);

                řádek.Kliknuto += delegate()        // Anonymní delegát
                {
                    ZměnitPololetí(odkazNaPololetí);
                };

                novéŘádky.Add(řádek);

                // A reference comparison picks the row to highlight; if no semester matches, null
                // is passed to OznačitŘádek.
                if (aktPololetí == data.VybranéPololetí)
                    vybranéPololetí = řádek;
            }

            // All rows are replaced at once, so each change further down simply calls Aktualizace.
            tabulka.Řádky = novéŘádky;
            tabulka.OznačitŘádek(vybranéPololetí);
        }

        private void ZměnitPololetí(Data.Pololetí pololetí)
        {
            // Rebuilding the table moves the highlight to the newly selected row.
            data.ZměnitPololetí(pololetí, true);
            Aktualizace();
        }

        private void PřidatPololetí(object sender, RoutedEventArgs e)
        {
            Okna.ZadatPololetí okno = new Okna.ZadatPololetí();
            okno.ShowInTaskbar = false;
            // The dialog is owned by the main window because this control is not a window.
            okno.Owner = Application.Current.MainWindow;
            okno.Ukládání += UložitPololetí;
            okno.ShowDialog();
        }

        private void UložitPololetí(object obj)
        {
            Data.Pololetí pololetí = obj as Data.Pololetí;

            data.PřidatPololetí(pololetí, true);
            Aktualizace();
        }

        private void SmazatPololetí(Data.Pololetí pololetí)
        {
            if (data.VybranéPololetí == pololetí)        // Jedná se o označené pololetí
            {
                System.Windows.MessageBox.Show("Nelze odstranit vybrané pololetí. Vyberte jiné a potom můžete toto odstranit.", "Chyba", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Only Yes deletes; No and Cancel both keep the semester.
            if (System.Windows.MessageBox.Show("Odstraněním přijdete o všechny známky v tomto pololetí. I přesto chcete pololetí odstranit?", "Potvrzení", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                data.OdebratPololetí(pololetí);
                Aktualizace();
            }
        }

        private void OtevřítÚprávuPololetí(Data.Pololetí pololetí)
        {
            Okna.ZadatPololetí okno = new Okna.ZadatPololetí(pololetí.Klon());      // Nové okno pracuje s klonem pololetí
            okno.Owner = Application.Current.MainWindow;
            okno.ShowInTaskbar = false;
            
            // On save, the edited clone and the listed semester are both passed on, so the same
            // semester object stays in data and in the rows.
            okno.Ukládání += delegate(object obj)
                {
                    UpravitPololetí((Data.Pololetí)obj, pololetí);
                };

            okno.ShowDialog();
        }

        private void UpravitPololetí(Data.Pololetí upravené, Data.Pololetí původní)
        {
            // The period check runs only when Rok or Číslo has changed, so editing only Třída
            // skips it. For example, changing Číslo from 1 to 2 when a second semester already
            // exists for that year shows the message and leaves the original unchanged.
            if (upravené.Rok != původní.Rok || upravené.Číslo != původní.Číslo)
            {
                if (data.ExistujePololetíVeStejnémObdobí(upravené))
                {
                    MessageBox.Show("V roce " + upravené.ŠkolníRok() + " již existuje " + (upravené.Číslo == 1 ? "I" : "II") + ". pololetí.");
                    return;
                }
            }

            // Only Rok, Číslo and Třída are copied back from the edited copy.
            původní.Rok = upravené.Rok;
            původní.Číslo = upravené.Číslo;
            původní.Třída = upravené.Třída;

            data.Uložit();
            Aktualizace();

            if (původní == data.VybranéPololetí)        // Aktualizovat záhlaví okna
                ((Okna.HlavníOkno)Application.Current.MainWindow).Aktualizace();
        }
    }
}
