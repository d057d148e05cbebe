using System;

namespace Známky.Tabulka {

    /// <summary>
    /// Jedna buňka tabulky
    /// </summary>
    class BuňkaTabulky {
        /// <summary>
        /// Objekt, který se zobrazuje v buňce
        /// </summary>
        public object Obsah { get; set; }
        /// <summary>
        /// Hodnota, podle které lze řadit
        /// </summary>
        public object Hodnota { get; set; }

        /// <summary>
        /// Display value doubles as the sort key, so it must itself be comparable for sorting.
        /// </summary>
        public BuňkaTabulky(object obsah) {
            Obsah = obsah;
            Hodnota = obsah;
        }
        /// <summary>
        /// Separate sort key for cells whose displayed object is not directly comparable.
        /// </summary>
        public BuňkaTabulky(object obsah, IComparable hodnota) {
            Obsah = obsah;
            Hodnota = hodnota;
        }
    }
}
