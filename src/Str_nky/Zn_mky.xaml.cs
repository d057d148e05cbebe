/*
 * Shows the grades of the selected term in a sortable table and lets the user add, edit and delete
 * them. The constructor fills the subject combo box, may preselect one subject, then builds the
 * columns and fills the rows. VykreslitTabulku rebuilds the column set, which depends on whether
 * filtrPředmět is null, while Aktualizace only rebuilds the rows; every data or filter change ends
 * with Aktualizace. Adding and editing go through the modal ZadatZnámku dialog, whose Ukládání
 * event hands back the subject and grade to store.
 */
using Známky.Ikonky;
using Známky.Ikonky.Obrázky;
using Známky.Okna;
using Známky.Tabulka;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Známky.Stránky
{
    public partial class Známky : UserControl
    {
        Data.Data data;
        Tabulka.Tabulka tabulka;
        /// <summary>
        /// Null means grades from all subjects are shown; otherwise only this subject's grades.
        /// </summary>
        Data.Předmět filtrPředmět;

        public Známky(object data, object filtrPředmět = null)
        {
            InitializeComponent();
            // data is assigned only after InitializeComponent, so ZměnaFiltru sees null until
            // here.
            this.data = data as Data.Data;
            // Subjects come from the keys of the term's Předměty dictionary and are listed
            // alphabetically by Název.
            IEnumerable<Data.Předmět> předměty = this.data.VybranéPololetí.Předměty.Keys.OrderBy(p => p.Název);
            foreach (Data.Předmět předmět in předměty)
            {
                ComboBoxItem item = new ComboBoxItem() { Content = předmět.Název };
                výběrPředmětů.Items.Add(item);
                //Najdu předmět, z něhož známky vybrané na začátku
                if ((object)předmět == filtrPředmět)
                {
                    // Inside the constructor filtrPředmět is the parameter, not the field, and the
                    // match is by reference, so only the same Předmět instance is preselected.
                    výběrPředmětů.SelectedItem = item;
                    //Následující funkce nastaví filtrPředmět na vybraný předmět
                    ZměnaFiltru(null, EventArgs.Empty);
                }
            }
            // Builds the columns first, because Aktualizace assigns rows to the tabulka created
            // here.
            VykreslitTabulku();
            Aktualizace();
        }

        #region Konstrukce
        private void VykreslitTabulku()
        {
            // Takes the previous table off the panel so that only the newly built one is shown.
            vykreslení.Children.Remove(tabulka);
            List<ZáhlavíTabulky> záhlaví = new List<ZáhlavíTabulky>();
            //Pokud se zobrazují známky ze všech předmětů, přidám sloupec, podle něhož lze tabulku řadit
            záhlaví.Add(new ZáhlavíTabulky("Datum", new GridLength(84), HorizontalAlignment.Center, true));
            // Row cells are looked up by header title, so Aktualizace must add a Předmět cell
            // under exactly this same condition.
            if (filtrPředmět == null)
            {
                záhlaví.Add(new ZáhlavíTabulky("Předmět", new GridLength(130), HorizontalAlignment.Left, true));
            }
            záhlaví.Add(new ZáhlavíTabulky("Známka", new GridLength(75), HorizontalAlignment.Center, true));
            záhlaví.Add(new ZáhlavíTabulky("Důležitost", new GridLength(85), HorizontalAlignment.Center, true));
            //Sloupec s poznámkou vždy zabere zbývající místo v tabulce
            záhlaví.Add(new ZáhlavíTabulky("Poznámka", new GridLength(1, GridUnitType.Star), HorizontalAlignment.Left, false));
            //Nemá smysl podle něj řadit, tak je vypnuté
            záhlaví.Add(new ZáhlavíTabulky("Akce", new GridLength(52), HorizontalAlignment.Center, false));
            string nevybránaŽádnáZnámka = filtrPředmět == null ? "V tomto pololetí nejsou žádné známky." : "V tomto předmětu nejsou žádné známky.";
            tabulka = new Tabulka.Tabulka(záhlaví, new List<ŘádekTabulky>(), nevybránaŽádnáZnámka, true);
            // Datum is always the first header, so the table starts sorted by date.
            tabulka.ŘaditPodle(záhlaví[0], false);
            vykreslení.Children.Add(tabulka);
        }
        #endregion

        #region Události
        private void Aktualizace()
        {
            List<ŘádekTabulky> řádky = new List<ŘádekTabulky>();
            foreach (KeyValuePair<Data.Předmět, Data.Známka> dvojice in data.VybranéPololetí.Známky(filtrPředmět))
            {
                //Proměnné, které se předají do událostí
                Data.Předmět odkazNaPředmět = dvojice.Key;
                Data.Známka odkazNaZnámku = dvojice.Value;

                Dictionary<string, BuňkaTabulky> buňky = new Dictionary<string, BuňkaTabulky>();
                // Day and month are not zero padded; the raw DateTime goes with the text as the
                // second argument, as the numeric grade value and the importance do for their
                // columns.
                buňky.Add("Datum", new BuňkaTabulky($"{dvojice.Value.Datum.Day}.{dvojice.Value.Datum.Month}.{dvojice.Value.Datum.Year}", dvojice.Value.Datum));
                //Pokud se zobrazují známky ze všech předmětů, přidám do řádku sloupec s názvem předmětu
                if (filtrPředmět == null)
                {
                    buňky.Add("Předmět", new BuňkaTabulky(dvojice.Key.Název));
                }
                //Do sloupce Známka nelze zapsat hodnotu Data.Známka.Hodnota, protože bude považována za tabulkovou buňku, 
                //ale bude to libovolný další text v podstatě bez omezní délky.
                Prvky.BarevnýText barevnýText = new Prvky.BarevnýText(dvojice.Value.HodnotaZnámky, Data.Data.BarvaZnámky(Data.Data.HodnotyZnámek[dvojice.Value.HodnotaZnámky]));
                buňky.Add("Známka", new BuňkaTabulky(barevnýText, Data.Data.HodnotyZnámek[dvojice.Value.HodnotaZnámky]));
                buňky.Add("Důležitost", new BuňkaTabulky($"{dvojice.Value.Důležitost}%", dvojice.Value.Důležitost));
                buňky.Add("Poznámka", new BuňkaTabulky(dvojice.Value.Poznámka));

                StackPanel ikonky = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };

                // Each lambda captures this iteration's subject and grade, so the icon acts on its
                // own row.
                Ikonka upravit = new Ikonka(new Upravit(), "Upravit známku");
                upravit.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler((sender, e) => { UpravitZnámku(odkazNaPředmět, odkazNaZnámku); });
                ikonky.Children.Add(upravit);

                Ikonka smazat = new Ikonka(new Smazat(), "Smazat známku");
                smazat.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler((sender, e) => { SmazatZnámku(odkazNaPředmět, odkazNaZnámku); });
                ikonky.Children.Add(smazat);

                ikonky.VerticalAlignment = VerticalAlignment.Center;
                buňky.Add("Akce", new BuňkaTabulky(ikonky));

                řádky.Add(new ŘádekTabulky(buňky, false));
            }
            // Replaces the whole row set; each refresh rebuilds every row from the data.
            tabulka.Řádky = řádky;
        }
        #endregion

        private void PřidatZnámku(object sender, RoutedEventArgs e)
        {
            //Je nutné, aby v pololetí, pro které se přidává známka, byly nejdříve přidány nějaké předměty
            if (data.VybranéPololetí.Předměty.Count == 0)
            {
                MessageBox.Show("Nelze přidat známku, protože v tomto pololetí nejsou žádné předměty.", "Chyba", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The current filter is passed along; it is null when all subjects are shown. The
            // dialog is modal and owned by the main window.
            ZadatZnámku přidatNové = new ZadatZnámku(data, filtrPředmět) { Owner = Application.Current.MainWindow, ShowInTaskbar = false };
            // The dialog raises Ukládání with the subject and the grade as objects, which
            // PřidáníZnámky casts back.
            přidatNové.Ukládání += new ZadatZnámku.Delegát(PřidáníZnámky);
            přidatNové.ShowDialog();
        }

        private void PřidáníZnámky(object objPředmět, object objZnámka)
        {
            Data.Předmět upravenýPředmět = (Data.Předmět)objPředmět;
            Data.Známka upravenáZnámka = (Data.Známka)objZnámka;
            // The grade is stored in the term under the subject chosen in the dialog, which may
            // differ from the filtered one.
            data.VybranéPololetí.PřidatZnámku(upravenýPředmět, upravenáZnámka, true);
            Aktualizace();
        }

        #region Známe
        private void UpravitZnámku(Data.Předmět předmět, Data.Známka známka)
        {
            // The dialog opens prefilled with the existing subject and grade.
            ZadatZnámku upravit = new ZadatZnámku(data, předmět, známka) { ShowInTaskbar = false, Owner = Application.Current.MainWindow };
            // The dialog passes the subject first and the grade second.
            upravit.Ukládání += new ZadatZnámku.Delegát(delegate (object upravenýPředmět, object upravenáZnámka){
                // The closure keeps the original pair so it can be removed before the edited pair
                // is stored.
                ÚpravaZnámky(předmět, známka, (Data.Předmět)upravenýPředmět, (Data.Známka)upravenáZnámka);
            });
            upravit.ShowDialog();
        }

        private void ÚpravaZnámky(Data.Předmět původníPředmět, Data.Známka původníZnámka, Data.Předmět novýPředmět, Data.Známka nováZnámka)
        {
            // Editing is a removal followed by an addition, so a changed subject moves the grade
            // to the new subject. The third argument is false here and true on the addition.
            data.VybranéPololetí.SmazatZnámku(původníPředmět, původníZnámka, false);
            data.VybranéPololetí.PřidatZnámku(novýPředmět, nováZnámka, true);
            Aktualizace();
        }
        #endregion

        private void SmazatZnámku(Data.Předmět předmět, Data.Známka známka)
        {
            // The grade is removed straight from the click, with no confirmation step in this
            // method.
            data.VybranéPololetí.SmazatZnámku(předmět, známka, true);
            Aktualizace();
        }

        private void ZměnaFiltru(object sender, EventArgs e)
        {
            //Podmínka je, aby se nespustilo při inicializaci
            if (data != null)
            {
                ComboBoxItem item = (ComboBoxItem)výběrPředmětů.SelectedItem;
                // Only this item has that Name; items added in the constructor have none and fall
                // to the else branch.
                if (item.Name == "všechnyPředměty")
                {
                    filtrPředmět = null;
                    //Pokud se aktuálně zobrazují známky jen z jednoho vybraného všech a pak se vybere zobrazení známek ze všech předmětů, je třeba vykreslit tabulku znovu
                    VykreslitTabulku();
                }
                else
                {
                    // Columns are rebuilt only when switching from all subjects to one, because
                    // the Předmět column disappears; switching between two subjects keeps the same
                    // columns.
                    bool zobrazenySpecifickýPředmět = filtrPředmět != null;
                    // The subject is found by the name shown in the combo box item.
                    filtrPředmět = data.VybranéPololetí.PředmětPodleNázvu(item.Content as string);
                    if (!zobrazenySpecifickýPředmět)
                    {
                        VykreslitTabulku();
                    }
                }
                // Rows are refreshed after every filter change, whether or not the columns were
                // rebuilt.
                Aktualizace();
            }
        }
        
    }
}
