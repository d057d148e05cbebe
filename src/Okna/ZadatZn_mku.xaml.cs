/*
 * Dialog for entering a new mark or editing an existing one. Both constructors fill the subject
 * and mark combo boxes and limit the date picker through NastavitFormulář, then preselect values.
 * On save it builds a new Známka from the controls, looks the subject up by its displayed name,
 * passes both to the subscribers of Ukládání and closes. The window itself only reads data.
 */
using Známky.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Známky.Okna
{
    public partial class ZadatZnámku : Window
    {
        public delegate void Delegát(object předmět, object známka);
        /// <summary>
        /// Raised from Uložit with the subject and the new mark; it has no effect when nothing is
        /// subscribed, and closing the window any other way does not raise it.
        /// </summary>
        public event Delegát Ukládání;

        private Data.Data data;

        public ZadatZnámku(object objData, object objPředmět = null)
        {
            InitializeComponent();
            data = (Data.Data)objData;
            NastavitFormulář();

            // The first mark value is preselected. The first subject is selected unless objPředmět
            // is given; then the item with the matching name is selected, and if no name matches,
            // no subject is selected.
            známka.SelectedIndex = 0;
            if (objPředmět == null)
                předmět.SelectedIndex = 0;
            else
            {
                Předmět vybranýPředmět = (Předmět)objPředmět;
                foreach (ComboBoxItem položka in předmět.Items)
                    if ((string)položka.Content == vybranýPředmět.Název)
                    {
                        položka.IsSelected = true;
                        break;
                    }
            }
        }

        public ZadatZnámku(object objData, object objPředmět, object objZnámka)
        {
            InitializeComponent();
            data = (Data.Data)objData;
            NastavitFormulář();

            Title = "Upravit známku";

            Předmět vybranýPředmět = (Předmět)objPředmět;
            Známka známka = (Známka)objZnámka;

            // Replaces the default date set by NastavitFormulář with the mark's own date.
            datum.Text = známka.Datum.ToString();

            foreach (ComboBoxItem položka in this.předmět.Items)
                if (položka.Content.ToString() == vybranýPředmět.Název)
                {
                    položka.IsSelected = true;
                    break;
                }

            foreach (ComboBoxItem položka in this.známka.Items)
                if (položka.Content.ToString() == známka.HodnotaZnámky)
                {
                    položka.IsSelected = true;
                    break;
                }

            důležitost.Value = známka.Důležitost;
            poznámka.Text = známka.Poznámka;
        }

        private void NastavitFormulář()
        {
            // Only subjects of the selected semester are offered, sorted by name. The mark values
            // are the keys of Data.HodnotyZnámek, in the order the dictionary enumerates them.
            IEnumerable<string> řaditelnéPředměty = from p in data.VybranéPololetí.Předměty.Keys
                                                    select p.Název into n
                                                    orderby n
                                                    select n;

            foreach (string název in řaditelnéPředměty)
            {
                ComboBoxItem položka = new ComboBoxItem();
                položka.Content = název;
                předmět.Items.Add(položka);
            }

            foreach (string hodnota in Data.Data.HodnotyZnámek.Keys)
            {
                ComboBoxItem položka = new ComboBoxItem();
                položka.Content = hodnota;
                známka.Items.Add(položka);
            }

            // The picker blocks every day up to and including začátekLetníchPrázdnin, and every
            // day from koniecPoslední onward. For Číslo 1 and Rok R, that leaves 1 June of R
            // through 31 January of R+1. For any other Číslo, it leaves 2 January through 30 June
            // of R+1.
            DateTime začátekLetníchPrázdnin = (data.VybranéPololetí.Číslo == 1 ? new DateTime(data.VybranéPololetí.Rok, 5, 31) : new DateTime(data.VybranéPololetí.Rok + 1, 1, 1));
            DateTime koniecPoslední = (data.VybranéPololetí.Číslo == 1 ? new DateTime(data.VybranéPololetí.Rok + 1, 2, 1) : new DateTime(data.VybranéPololetí.Rok + 1, 7, 1));
            datum.BlackoutDates.Add(new CalendarDateRange(DateTime.MinValue, začátekLetníchPrázdnin));
            datum.BlackoutDates.Add(new CalendarDateRange(koniecPoslední, DateTime.MaxValue));

            // The default date is today when today lies between the two bounds. Otherwise it is
            // the semester's Začátek() or Konec(false), depending on which side today falls.
            if (DateTime.Today < začátekLetníchPrázdnin)
                datum.Text = data.VybranéPololetí.Začátek().ToString();
            else if (DateTime.Today > koniecPoslední)
                datum.Text = data.VybranéPololetí.Konec(false).ToString();
            else
                datum.Text = DateTime.Today.ToString();

            KeyDown += ZmáčknutaKlávesa;
        }

        private void Zrušit(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Uložit(object sender, EventArgs e)
        {
            ComboBoxItem položkaPředmět = (ComboBoxItem)předmět.SelectedItem;
            Data.Předmět vybranýPředmět = data.PředmětPodleNázvu((string)položkaPředmět.Content);

            ComboBoxItem položkaZnámka = (ComboBoxItem)známka.SelectedItem;
            // An empty date picker falls back to today, and the slider value is truncated to int
            // for Důležitost.
            Data.Známka vybranáZnámka = new Známka((datum.SelectedDate != null ? datum.SelectedDate.Value : DateTime.Today), (string)položkaZnámka.Content, poznámka.Text, (int)důležitost.Value);

            if (Ukládání != null)
                Ukládání(vybranýPředmět, vybranáZnámka);

            Close();
        }

        private void ZměnaDůležitosti(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            důležitostProcenta.Content = důležitost.Value.ToString() + '%';
        }

        private void ZmáčknutaKlávesa(object sender, KeyEventArgs e)
        {
            // Enter calls Uložit directly, so it saves and closes the window.
            if (e.Key == Key.Return)
                Uložit(null, EventArgs.Empty);
        }
    }
}
