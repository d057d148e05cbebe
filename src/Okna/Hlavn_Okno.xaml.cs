/*
 * Main window that shows the selected semester's class, school year and half in its header, and
 * swaps pages inside the vykreslení panel. The constructor takes the shared Data from the
 * application object and makes sure a semester is selected. It then fills the header and opens the
 * overview page. OtevřítStránku serves both menu clicks and other pages: it replaces the panel
 * content and highlights only the menu item whose text matches.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Známky.Stránky;

namespace Známky.Okna
{
    public partial class HlavníOkno : Window
    {

        // Atribut
        private Data.Data data;


        // Konstruktor
        public HlavníOkno()
        {
            InitializeComponent();

            // Every page built here gets this same Data instance.
            data = (System.Windows.Application.Current as Známky).Data;

            // Aktualizace reads VybranéPololetí without a null check, so a semester has to be
            // chosen before it runs.
            if (data.VybranéPololetí == null)
            {
                data.VybratAktuálníPololetí();
            }

            Aktualizace();


            // Reserves one system scrollbar width on the left and right of the page area and keeps
            // the top and bottom margins set in XAML.
            vykreslení.Margin = new System.Windows.Thickness(
                SystemParameters.ScrollWidth,
                vykreslení.Margin.Top, SystemParameters.ScrollWidth,
                vykreslení.Margin.Bottom);

            vykreslení.Children.Add(new Stránky.Přehled(data));
        }


        // Aktualizuje obsah
        public void Aktualizace()
        {
            třída.Text = data.VybranéPololetí.Třída;
            rok.Text = data.VybranéPololetí.ŠkolníRok();
            // Číslo 2 gives "II. pololetí"; any other number gives "I. pololetí".
            pololetí.Text = (data.VybranéPololetí.Číslo == 2 ? "II" : "I") + ". pololetí";
        }


        // Otevře stránku
        private void Odkaz(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.autor.example/");
        }


        // Načte stránku v závislosti na tom, kde se nachází kurzor
        private void KliknutoNaMenu(object sender, MouseEventArgs e)
        {
            // The menu item's own text is the page key, so it must match one of the names handled
            // in OtevřítStránku.
            var text = (sender as TextBlock);

            OtevřítStránku(text.Text);
        }


        // Otevře zvolenou stránku
        public void OtevřítStránku(string text, UIElement stránka = null)
        {
            vykreslení.Children.Clear();

            // A ready page passed by the caller takes priority over the name, and the name then
            // only picks the highlighted menu item. A subject row does this when it opens its
            // Známky page.
            if (stránka != null)
            {
                vykreslení.Children.Add(stránka);
            }
            else
            {
                // A name not listed here leaves the panel empty.
                switch (text)
                {
                    case "Přehled":
                        vykreslení.Children.Add(new Stránky.Přehled(data));
                        break;

                    case "Předměty":
                        vykreslení.Children.Add(new Stránky.Předměty(data));
                        break;

                    case "Pololetí":
                        vykreslení.Children.Add(new Stránky.Pololetí(data));
                        break;

                    case "Známky":
                        vykreslení.Children.Add(new Stránky.Známky(data, null));
                        break;

                    case "Grafy":
                        vykreslení.Children.Add(new Stránky.Grafy.Grafy(data));
                        break;

                    case "Nápověda":
                        vykreslení.Children.Add(new Stránky.Nápověda());
                        break;
                }
            }

            // Every child of menu is cast to TextBlock here, so the menu may hold nothing else.
            foreach (TextBlock item in menu.Children)
            {
                if (item.Text == text)
                {
                    item.Style = (Style)FindResource("označené");
                }
                else
                {
                    item.Style = (Style)FindResource("tlačítkoMenu");
                }
            }
        }
    }
}
