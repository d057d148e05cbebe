/*
 * Describes one table column, holding its header text, width, alignment and whether it can be
 * sorted; the constructor sets all four and they can be changed later.
 */
using System.Windows;

namespace Známky.Tabulka
{
    class ZáhlavíTabulky
    {
        public string Název
        {
            get;
            set;
        }

        public GridLength Šířka
        {
            get;
            set;
        }

        public HorizontalAlignment Zarovnání
        {
            get;
            set;
        }

        public bool Řaditelné
        {
            get;
            set;
        }

        /// <summary>
        /// Řaditelné is false when omitted.
        /// </summary>
        public ZáhlavíTabulky(string název, GridLength šířka, HorizontalAlignment zarovnání, bool řaditelné = false)
        {
            Název = název;
            Šířka = šířka;
            Zarovnání = zarovnání;
            Řaditelné = řaditelné;
        }
    }
}
