/*
 * Table control that draws a header row and data rows from ZáhlavíTabulky and ŘádekTabulky
 * objects. One-pixel separator columns sit between data columns, and it supports sorting by a
 * clicked header, striped and marked row styles, and its own scrollbar. Every change of rows, sort
 * or marks goes through VypsatŘádky, which rebuilds all row grids from the řádky list. Cells are
 * found by the header's Název, so each row's Buňky keys have to match header names. Scrolling
 * shifts the rows panel up with a negative top margin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Známky.Tabulka
{
    public partial class Tabulka : UserControl
    {
        // Vlastnost - Záhlaví tabulky
        private List<ZáhlavíTabulky> záhlaví;


        // Vlastnost - Řádky tabulky
        private List<ŘádekTabulky> řádky;


        // Vlastnost - Označené řádky tabulky
        private List<ŘádekTabulky> označenéŘádky;


        // Vlastnost - Sloupce tabulky
        private ColumnDefinitionCollection sloupce;


        // Vlastnost - Text, který se zobrazí, pokud jsou řádky null
        private string alternativníText;


        // Vlastnost - Zobrazení posuvníku
        private bool zobrazitPosuvník;


        // Vlastnost - Slouce, podle kterého jsou řádky seřazeny
        private ZáhlavíTabulky řaditPodle;


        // Vlastnost - Směr zařazení
        private bool směrZařazení;


        // Vlastnost - Šipka označující směr zařazení
        private Polygon šipka;


        // Konstruktor
        public Tabulka(object záhlaví, object řádky = null, string alternativníText = "Žádná data", bool zobrazitPosuvník = true)
        {
            InitializeComponent();

            this.zobrazitPosuvník = zobrazitPosuvník;

            // A negative right margin of one scrollbar width pushes the scrollbar out past the
            // table's right edge, so it takes no room from the columns.
            posuvník.Margin = new Thickness(0, 0, -SystemParameters.ScrollWidth, 0);


            // záhlaví has to be a List<ZáhlavíTabulky>: the as cast gives null for anything else,
            // and the header loop needs the list. A null or wrong-typed rows argument starts as an
            // empty list.
            this.záhlaví = záhlaví as List<ZáhlavíTabulky>;
            this.řádky = řádky as List<ŘádekTabulky>;

            if (this.řádky == null)
            {
                this.řádky = new List<ŘádekTabulky>();
            }

            this.označenéŘádky = new List<ŘádekTabulky>();

            // The header uses the same column layout that each row grid gets later, so headers and
            // cells line up.
            NastavitSloupce(zobrazeníZáhlaví.ColumnDefinitions);

            var i = 0;

            foreach (ZáhlavíTabulky položka in this.záhlaví)
            {
                var obal = new Grid();

                // Header cells sit in the even columns 0, 2, 4, and so on. The odd columns are the
                // one-pixel separators from NastavitSloupce, hence the step of 2 below.
                Grid.SetColumn(obal, i);

                if (položka.Řaditelné)
                {
                    obal.Style = (Style)FindResource("záhlavíNajetí");

                    // Copy captured by the handler so each header sorts by itself. A click passes
                    // no direction, so Seřadit toggles it.
                    var řadiPodle = položka;

                    obal.MouseLeftButtonDown += (sender, e) => Seřadit(řadiPodle);
                }
                else
                {
                    obal.Style = (Style)FindResource("záhlaví");
                }

                zobrazeníZáhlaví.Children.Add(obal);


                var text = new TextBlock();

                text.Text = položka.Název;
                text.HorizontalAlignment = položka.Zarovnání;
                text.Margin = new Thickness(10, 3, 10, 3);

                obal.Children.Add(text);

                i = i + 2;
            }

            sloupce = zobrazeníZáhlaví.ColumnDefinitions;

            this.alternativníText = alternativníText;

            // One arrow shape is shared and moved to whichever header is sorting.
            šipka = new Polygon();

            VypsatŘádky();
        }


        // Zpracuje řádky a vypíše je
        private void VypsatŘádky()
        {
            // Cell content elements are reused between redraws. Emptying the old row grids first
            // detaches them, because a WPF element can have only one parent.
            foreach (UIElement obalŘádkuVŘádkuTabulky in zobrazeníŘádků.Children)
            {
                if (obalŘádkuVŘádkuTabulky is Grid)
                {
                    (obalŘádkuVŘádkuTabulky as Grid).Children.Clear();
                }
            }

            zobrazeníŘádků.Children.Clear();


            // With no rows, the alternative text is shown and sorting is skipped.
            if (řádky.Count == 0)
            {
                TextBlock alternativní = new TextBlock();

                alternativní.Text = alternativníText;

                alternativní.FontStyle = FontStyles.Italic;

                alternativní.TextAlignment = TextAlignment.Center;

                alternativní.Margin = new Thickness(10);

                alternativní.TextWrapping = TextWrapping.Wrap;

                zobrazeníŘádků.Children.Add(alternativní);

                return;
            }


            // Sorting stores a new list, so the list given to Řádky keeps its order while the
            // getter returns the sorted one. Each row needs a cell under the sort column's name.
            // true means ascending.
            if (řaditPodle != null)
            {
                if (směrZařazení)
                {
                    řádky = řádky.OrderBy(ř => ř.Buňky[řaditPodle.Název].Hodnota).ToList();
                }
                else
                {
                    řádky = řádky.OrderByDescending(ř => ř.Buňky[řaditPodle.Název].Hodnota).ToList();
                }
            }


            // Striping starts with a light first row. A marked row takes the marked style but
            // still counts toward the alternation.
            var sudýŘádek = false;

            foreach (var řádek in řádky)
            {

                var obalŘádkuVŘádkuTabulky = new Grid();

                if (řádek.Kliknutelné)
                {

                    if (označenéŘádky.Contains(řádek))
                    {
                        obalŘádkuVŘádkuTabulky.Style = (Style)FindResource("označenýŘádekNajetí");
                    }
                    else if (sudýŘádek)
                    {
                        obalŘádkuVŘádkuTabulky.Style = (Style)FindResource("řádekTmavýNajetí");
                    }
                    else
                    {
                        obalŘádkuVŘádkuTabulky.Style = (Style)FindResource("řádekNajetí");
                    }

                    var odkazNaŘádek = řádek;

                    // Presses whose source is an Ikonka skip the row click, so action icons inside
                    // a row work on their own.
                    obalŘádkuVŘádkuTabulky.MouseLeftButtonDown += (sender, e) =>
                    {
                        if (!(e.Source is Ikonky.Ikonka))
                            odkazNaŘádek.ByloKliknuto();
                    };
                }
                else
                {
                    if (označenéŘádky.Contains(řádek))
                    {
                        obalŘádkuVŘádkuTabulky.Style = (Style)FindResource("označenýŘádek");
                    }
                    else if (sudýŘádek)
                    {
                        obalŘádkuVŘádkuTabulky.Style = (Style)FindResource("řádekTmavý");
                    }
                    else
                    {
                        obalŘádkuVŘádkuTabulky.Style = (Style)FindResource("řádek");
                    }
                }

                NastavitSloupce(obalŘádkuVŘádkuTabulky.ColumnDefinitions);

                zobrazeníŘádků.Children.Add(obalŘádkuVŘádkuTabulky);

                var i = 0;

                // With three headers, the cells go to columns 0, 2 and 4 and the separators to 1
                // and 3; i advances once per separator and once per header.
                foreach (ZáhlavíTabulky položka in záhlaví)
                {

                    if (i != 0)
                    {
                        var čára = new System.Windows.Shapes.Line();

                        čára.Stroke = new SolidColorBrush(Color.FromRgb(216, 216, 216));

                        čára.Y2 = 1;

                        čára.Stretch = Stretch.Fill;

                        Grid.SetColumn(čára, i);

                        obalŘádkuVŘádkuTabulky.Children.Add(čára);

                        i++;
                    }

                    // A row without a cell for a header leaves that column empty. FrameworkElement
                    // content is placed as is; any other value is shown through ToString in a
                    // wrapped TextBlock aligned like its header.
                    if (řádek.Buňky.Keys.Contains(položka.Název))
                    {
                        if (řádek.Buňky[položka.Název].Obsah is FrameworkElement)
                        {
                            var text = řádek.Buňky[položka.Název].Obsah as FrameworkElement;

                            Grid.SetColumn(text, i);

                            obalŘádkuVŘádkuTabulky.Children.Add(text);
                        }
                        else
                        {
                            var text = new TextBlock();

                            text.Text = řádek.Buňky[položka.Název].Obsah.ToString();
                            text.TextWrapping = TextWrapping.Wrap;
                            text.HorizontalAlignment = položka.Zarovnání;
                            text.VerticalAlignment = VerticalAlignment.Center;

                            text.Margin = new Thickness(7, 2, 7, 2);

                            Grid.SetColumn(text, i);

                            obalŘádkuVŘádkuTabulky.Children.Add(text);
                        }
                    }

                    i++;
                }

                sudýŘádek = !sudýŘádek;
            }
        }


        // Vygeneruje sloupce pro kontejner se zobrzením tabulky z jejího záhlaví
        private void NastavitSloupce(ColumnDefinitionCollection kolekce)
        {
            // For n headers this adds 2n − 1 columns: header widths at even indices and 1-pixel
            // separators between them. For example, 5 headers give 9 columns.
            var i = 0;

            foreach (var položka in záhlaví)
            {
                if (i != 0)
                {
                    var oddělovacíSloupec = new ColumnDefinition();

                    oddělovacíSloupec.Width = new GridLength(1);

                    kolekce.Add(oddělovacíSloupec);

                    i++;
                }

                var sloupec = new ColumnDefinition();

                sloupec.Width = položka.Šířka;

                kolekce.Add(sloupec);

                i++;
            }
        }


        // Zařadí tabulku podle jednoho z jejích sloupců
        private void Seřadit(ZáhlavíTabulky podle, bool? směr = null)
        {
            // Clicking the current sort column toggles its direction, unless a direction is given.
            // A new column starts ascending unless a direction is given, and the arrow moves to
            // its header.
            if (řaditPodle == podle)
            {
                směrZařazení = směr == null ? !směrZařazení : (bool)směr;

                // The condition reduces to the new direction: ascending shows šipkaDolů and
                // descending shows šipkaNahoru.
                šipka.Style = (Style)FindResource((směr == null && směrZařazení) || (směr != null && (bool)směr) ?
                    "šipkaDolů" : "šipkaNahoru");
            }
            else
            {
                // Header grids were added in header order, so a header's index in záhlaví finds
                // its grid.
                if (řaditPodle != null)
                {
                    (zobrazeníZáhlaví.Children[záhlaví.IndexOf(řaditPodle)] as Grid)
                        .Children.Remove(šipka);
                }

                řaditPodle = podle;

                směrZařazení = směr == null ? true : (bool)směr;

                (zobrazeníZáhlaví.Children[záhlaví.IndexOf(podle)] as Grid)
                    .Children.Add(šipka);

                šipka.Style = (Style)FindResource(směr == null || (bool)směr ?
                    "šipkaDolů" : "šipkaNahoru");
            }

            // Always redraws, which also re-sorts the rows.
            VypsatŘádky();
        }


        // Vlastnost - Správa řádků
        public object Řádky
        {
            get
            {
                return řádky;
            }
            set
            {
                // A value that is not a List<ŘádekTabulky> is ignored, and the current rows stay.
                if (value is List<ŘádekTabulky>)
                {
                    řádky = value as List<ŘádekTabulky>;

                    VypsatŘádky();
                }
            }
        }


        // Seřadí tabulku podle zvoleného sloupce
        public void ŘaditPodle(object záhlaví, bool směr = true)
        {
            // Passes the direction explicitly, so repeated calls with the same direction do not
            // toggle. Headers not in this table are ignored.
            if (this.záhlaví.Contains(záhlaví as ZáhlavíTabulky))
            {
                Seřadit(záhlaví as ZáhlavíTabulky, směr);
            }
        }


        // Označí řádek
        public void OznačitŘádek(object obj)
        {
            var řádek = obj as ŘádekTabulky;

            // Only rows currently in the table can be marked, each once.
            if (řádky.Contains(řádek) && !označenéŘádky.Contains(řádek))
            {
                označenéŘádky.Add(řádek);

                VypsatŘádky();
            }
        }


        // Zruší označení řádku
        public void ZrušitOznačeníŘádku(object obj)
        {
            var řádek = obj as ŘádekTabulky;

            // An unmarked row causes no change and no redraw.
            if (označenéŘádky.Contains(řádek))
            {
                označenéŘádky.Remove(řádek);

                VypsatŘádky();
            }
        }


        // Vlastnost - Řádky řádků se stavem "Označeno"
        public object OznačenéŘádky
        {
            get
            {
                // Returns the internal list itself. A mark stays on the row object even after
                // Řádky is replaced, and shows again only if that same object is in the new list.
                return označenéŘádky;
            }
        }


        // Přepočítá ur/viditelnost posuvníku a umisťe obsah pro případnou pozici posuvníku
        private void Posuvník(object sender, EventArgs e)
        {
            // Runs only when the scrollbar was enabled in the constructor.
            if (!zobrazitPosuvník)
                return;

            // For example, a viewport of 300 and rows of 500 give Maximum 200, so Value 0–200
            // shifts the rows up by that many pixels. If the viewport is taller than the rows, the
            // bar hides and the offset resets to 0.
            if (posuvník.ActualHeight > zobrazeníŘádků.ActualHeight)
            {
                posuvník.Visibility = Visibility.Hidden;

                var margin = zobrazeníŘádků.Margin;

                margin.Top = 0;

                zobrazeníŘádků.Margin = margin;
            }
            else
            {
                posuvník.ViewportSize = posuvník.ActualHeight;
                posuvník.Maximum = zobrazeníŘádků.ActualHeight - posuvník.ActualHeight;

                posuvník.Visibility = Visibility.Visible;

                var margin = zobrazeníŘádků.Margin;

                margin.Top = -posuvník.Value;

                zobrazeníŘádků.Margin = margin;
            }
        }


        // Posune obsah tabulky podle posunu posuvníku
        private void Rolování(object sender, ScrollEventArgs e)
        {
            // Uses the same offset as the layout handler: the rows move up by the scrollbar value.
            var margin = zobrazeníŘádků.Margin;

            margin.Top = -posuvník.Value;

            zobrazeníŘádků.Margin = margin;
        }
    }
}
