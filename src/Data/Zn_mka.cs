using System;
using System.Linq;

namespace Známky.Data
{
    /// <summary>
    /// A single grade: date, value, note and weight.
    /// </summary>
    internal class Známka
    {
        private string známka;
        private int důležitost;

        public DateTime Datum { get; set; }
        /// <summary>
        /// Hodnota známky. Viz. HodnotyZnámek v Data.cs
        /// </summary>
        public string HodnotaZnámky
        {
            get
            {
                return známka;
            }
            set
            {
                //Známkou může být jen povolená hodnota známky
                if (Data.HodnotyZnámek.Keys.Contains(value))
                {
                    známka = value;
                    return;
                }
                //Pokud se nepoužije hodnota známky, použije se první známka ze seznamu Data.HodnotyZnámek
                známka = Data.HodnotyZnámek.Keys.First();
            }
        }
        /// <summary>
        /// Popis známky. Nemají nastavenou omezenou délku.
        /// </summary>
        public string Poznámka { get; set; }
        /// <summary>
        /// Za jak důležitou se tato známka považuje. Vyjádřeno procentem.
        /// </summary>
        public int Důležitost
        {
            get
            {
                return důležitost;
            }
            // Out-of-range weights are clamped, not rejected: 150 is stored as 100, and -5 as 0.
            set
            {
                důležitost = value;
                if (důležitost > 100)
                {
                    důležitost = 100;
                }
                else if (důležitost < 0)
                {
                    důležitost = 0;
                }
            }
        }

        /// <summary>
        /// Vytvoří známku.
        /// </summary>
        /// <param name="datum">Datum, kdy byla známka napsána.</param>
        /// <param name="známka">Hodnota známky.</param>
        /// <param name="poznámka">Popis známky.</param>
        /// <param name="důležitost">Důležitost známky v procentech.</param>
        public Známka(DateTime datum, string známka, string poznámka = "", int důležitost = 100)
        {
            Datum = datum;
            // Set through the property so the constructor applies the same checks as later edits.
            HodnotaZnámky = známka;
            Poznámka = poznámka;
            Důležitost = důležitost;
        }
    }//class Známka
}//namespace Známky.Data
