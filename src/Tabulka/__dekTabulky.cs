using System.Collections.Generic;

namespace Známky.Tabulka {

    /// <summary>
    /// Jeden řádek tabulky reprezentující 1 předmět
    /// </summary>
    class ŘádekTabulky {
        public delegate void Delegát();
        public event Delegát Kliknuto;

        // Buňky tabulky
        private Dictionary<string, BuňkaTabulky> buňky;
        // Jestli je řádek kliknutelný
        private bool kliknutelné;

        /// <summary>
        /// Takes object; anything other than Dictionary&lt;string, BuňkaTabulky&gt; leaves Buňky
        /// null.
        /// </summary>
        public ŘádekTabulky(object buňky, bool kliknutelné = false) {
            this.buňky = buňky as Dictionary<string, BuňkaTabulky>;
            this.kliknutelné = kliknutelné;
        }

        public Dictionary<string, BuňkaTabulky> Buňky {
            get { return buňky; }
        }

        public bool Kliknutelné {
            get { return kliknutelné; }
        }

        /// <summary>
        /// Keď se kliknelo na řádek, spustit událost
        /// </summary>
        public void ByloKliknuto() {
            if (Kliknuto != null) {
                Kliknuto();
            }
        }
    }
}
