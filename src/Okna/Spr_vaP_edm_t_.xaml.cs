/*
 * Lets the user manage subjects for the selected semester in two list boxes: totoPololetí holds
 * the subjects already in data.VybranéPololetí, and ostatní holds the other subjects from
 * data.Předměty. Each list item shows only the subject name. Every action maps an item back to
 * data by looking that name up with PředmětPodleNázvu, so names must stay unique; NovýPředmět and
 * PřejmenovatPředmět reject duplicates. Adding, removing and deleting move or drop items, update
 * data and then call data.Uložit once, and SeřaditListBox re-sorts the lists by name while keeping
 * their selection.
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
    public partial class SprávaPředmětů : Window
    {
        private Data.Data data;

        public SprávaPředmětů(object data)
        {
            InitializeComponent();
            this.data = data as Data.Data;

            foreach (Předmět předmět in this.data.VybranéPololetí.Předměty.Keys)
                this.totoPololetí.Items.Add(NováPoložka(předmět.Název));

            // ostatní gets only the subjects that are not keys of the semester's Předměty, so no
            // subject from data.Předměty is listed in both boxes.
            foreach (Předmět předmět in this.data.Předměty)
                if (!this.data.VybranéPololetí.Předměty.Keys.Contains(předmět))
                    this.ostatní.Items.Add(NováPoložka(předmět.Název));

            SeřaditListBox(totoPololetí);
            SeřaditListBox(ostatní);

            KeyDown += ZmáčknutaKlávesa;
        }

        private ListBoxItem NováPoložka(string text)
        {
            ListBoxItem novaPolozka = new ListBoxItem();
            novaPolozka.Content = text;
            // Every item in either list opens the rename dialog on double-click, and the handler
            // reads the clicked item from sender.
            novaPolozka.MouseDoubleClick += Přejmenovat;
            return novaPolozka;
        }

        private void Zavřít(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Nový(object sender, RoutedEventArgs e)
        {
            VrátitŘetězec uložitŘetězec = new VrátitŘetězec("Nový předmět", "Zadejte název nového předmětu:", "Přidat", "");
            uložitŘetězec.ShowInTaskbar = false;
            uložitŘetězec.Owner = this;
            // The dialog passes the entered text to NovýPředmět through its Ukládání event, and
            // ShowDialog blocks until the dialog closes.
            uložitŘetězec.Ukládání += NovýPředmět;
            uložitŘetězec.ShowDialog();
        }

        private void NovýPředmět(string předmět)
        {
            if (data.PředmětPodleNázvu(předmět) != null)       // Název předmětu již existuje
            {
                System.Windows.MessageBox.Show("Předmět s tímto názvem již existuje.", "Chyba", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The name check runs against all subjects in data, so a name that is already used
            // anywhere is refused. A new subject starts in ostatní because it is not yet part of
            // the semester.
            ostatní.Items.Add(NováPoložka(předmět));

            data.PřidatPředmět(new Předmět(předmět), true);
            SeřaditListBox(ostatní);
        }

        private void Smazat(object sender, RoutedEventArgs e)
        {
            if (ostatní.SelectedItems.Count == 0 && totoPololetí.SelectedItems.Count == 0)     // Není vybrán předmět
                return;

            // Only Yes goes ahead; No and Cancel both leave everything unchanged. Here subjects
            // are removed through data itself, unlike Odebrat, which works through the selected
            // semester.
            if (System.Windows.MessageBox.Show("Pokud vybrané předměty smažete, smažou se ze všech pololetí a přijdete o všechny známky v těchto předmětech. Jestli chcete předměty pouze odebrat z tohoto pololetí, použijte tlačítko \"Odebrat\". Opravdu chcete předměty smazat?", "Potvrzení", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Each pass takes the first selected item, deselects it and removes it, which also
                // drops it from SelectedItems, so the loop ends once no selection remains. The
                // data object is found by the item's name.
                while (ostatní.SelectedItems.Count != 0)
                {
                    ListBoxItem polozkaOstatni = ostatní.SelectedItems[0] as ListBoxItem;
                    polozkaOstatni.IsSelected = false;
                    ostatní.Items.Remove(polozkaOstatni);
                    data.OdebratPředmět(data.PředmětPodleNázvu(polozkaOstatni.Content as string), false);
                }

                while (totoPololetí.SelectedItems.Count != 0)
                {
                    ListBoxItem polozkaPololeti = totoPololetí.SelectedItems[0] as ListBoxItem;
                    polozkaPololeti.IsSelected = false;
                    totoPololetí.Items.Remove(polozkaPololeti);
                    data.OdebratPředmět(data.PředmětPodleNázvu(polozkaPololeti.Content as string), false);
                }

                // Data is saved once, after both lists have been processed.
                data.Uložit();
            }
        }

        private void Přidat(object sender, RoutedEventArgs e)
        {
            if (ostatní.SelectedItems.Count == 0)     // Není vybrán předmět
                return;

            // Items are moved rather than recreated, so their rename handler goes with them.
            // Deselecting first keeps the moved item from arriving selected in totoPololetí.
            while (ostatní.SelectedItems.Count != 0)
            {
                ListBoxItem vybrany = ostatní.SelectedItems[0] as ListBoxItem;
                vybrany.IsSelected = false;
                ostatní.Items.Remove(vybrany);
                totoPololetí.Items.Add(vybrany);
                data.VybranéPololetí.PřidatPředmět(data.PředmětPodleNázvu(vybrany.Content as string), false);

                SeřaditListBox(totoPololetí);
            }

            data.Uložit();
        }

        private void Odebrat(object sender, RoutedEventArgs e)
        {
            if (totoPololetí.SelectedItems.Count == 0)     // Není vybrán předmět
                return;

            if (System.Windows.MessageBox.Show("Pokud máte ve vybraných předmětech nějaké známky, při odebrání z tohoto pololetí se smažou. Opravdu chcete předměty odebrat?", "Potvrzení", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The subject is found and removed through data.VybranéPololetí, not through data
                // as in Smazat, and its item goes back to ostatní.
                while (totoPololetí.SelectedItems.Count != 0)
                {
                    ListBoxItem vybrany = totoPololetí.SelectedItems[0] as ListBoxItem;
                    vybrany.IsSelected = false;
                    totoPololetí.Items.Remove(vybrany);
                    ostatní.Items.Add(vybrany);

                    SeřaditListBox(ostatní);

                    data.VybranéPololetí.OdebratPředmět(data.VybranéPololetí.PředmětPodleNázvu(vybrany.Content as string), false);
                }

                data.Uložit();
            }
        }

        private void Přejmenovat(object sender, MouseEventArgs e)
        {
            ListBoxItem položka = sender as ListBoxItem;
            VrátitŘetězec zmenitŘetězec = new VrátitŘetězec("Přejmenovat předmět", "Zadejte nový název předmětu:", "Změnit", položka.Content.ToString());
            zmenitŘetězec.ShowInTaskbar = false;
            zmenitŘetězec.Owner = this;

            // The delegate captures položka, so the rename applies to the item that was
            // double-clicked, even though Ukládání passes only the new text.
            zmenitŘetězec.Ukládání += delegate(string text)     // Anonymní delegát
            {
                PřejmenovatPředmět(položka, text);
            };

            zmenitŘetězec.ShowDialog();
        }

        private void PřejmenovatPředmět(ListBoxItem položka, string novýNázev)
        {
            // Keeping the same name is allowed, because a match counts as an error only when it
            // differs from the item's current text. Renaming to another existing subject's name
            // shows the error and changes nothing.
            if (data.PředmětPodleNázvu(novýNázev) != null && novýNázev != položka.Content.ToString())       // Název předmětu již existuje
            {
                System.Windows.MessageBox.Show("Předmět s tímto názvem již existuje.", "Chyba", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Both the subject in data and the item's text are updated, because later lookups
            // match one against the other by name.
            Data.Předmět předmět = data.PředmětPodleNázvu(položka.Content.ToString());
            předmět.Název = novýNázev;
            položka.Content = novýNázev;

            data.Uložit();

            // Both lists are re-sorted because the renamed item may be in either one.
            SeřaditListBox(totoPololetí);
            SeřaditListBox(ostatní);
        }

        private void SeřaditListBox(ListBox listBox)
        {
            // Selection is recorded before Items.Clear, which drops it, and is restored afterwards
            // on the same item objects.
            List<ListBoxItem> položky = new List<ListBoxItem>();
            List<ListBoxItem> označené = new List<ListBoxItem>();
            foreach (ListBoxItem položka in listBox.Items)
            {
                položky.Add(položka);
                if (položka.IsSelected)
                    označené.Add(položka);
            }

            // Items are ordered by their Content string with the default comparer; they are the
            // same instances, only reordered.
            položky = (from p in položky
                       orderby (string)p.Content
                       select p).ToList();

            listBox.Items.Clear();
            foreach (ListBoxItem položka in položky)
            {
                listBox.Items.Add(položka);
                položka.IsSelected = označené.Contains(položka);
            }
        }

        private void ZmáčknutaKlávesa(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                Close();
        }
    }
}
