using System;
using System.Collections.Generic;
using System.Linq;

namespace Známky.Data {

    /// <summary>
    /// Reprezentuje pololetí
    /// </summary>
    class Pololetí : IComparable {
        
        /// <summary>
        /// Raised after a change when saving is requested; subscribers persist the term.
        /// </summary>
        public delegate void Prázdný();
        public event Prázdný Změna;

        private int číslo;
        private int rok;
        private string třída;
        private Dictionary<Předmět, List<Známka>> předměty;

        /// <summary>
        /// Funkce vracející datum známky pro řazení
        /// </summary>
        static Func<Známka, DateTime> rDatum = z => z.Datum;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="číslo">Které pololetí budě, I nebo II</param>
        /// <param name="rok">V kterém roce</param>
        /// <param name="třída">Název třídy</param>
        public Pololetí(int číslo, int rok, string třída) {
            // Goes through the setter, so any number other than 2 becomes term 1.
            Číslo = číslo;
            Rok = rok;
            Třída = třída;
            předměty = new Dictionary<Předmět, List<Známka>>();
        }

        /// <summary>
        /// Jaký je to rok
        /// </summary>
        public int Rok {
            get { return rok; }
            set { rok = value; }
        }

        /// <summary>
        /// Zadaný rok formátovaný pro školní rok
        /// </summary>
        public string ŠkolníRok() {
            return string.Format("{0} / {1}", rok, rok + 1);
        }

        /// <summary>
        /// První nebo druhé pololetí
        /// </summary>
        public int Číslo {
            get { return číslo; }
            // Anything other than 2, including 0 or negatives, is normalised to 1.
            set {
                if (value == 2) {
                    číslo = 2;
                } else {
                    číslo = 1;
                }
            }
        }

        /// <summary>
        /// Název třídy
        /// </summary>
        public string Třída {
            get { return třída; }
            set { třída = value; }
        }

        /// <summary>
        /// Předměty v tomto pololetí
        /// </summary>
        public Dictionary<Předmět, List<Známka>> Předměty {
            get { return předměty; }
        }

        /// <summary>
        /// Přidat předmět, který je ve aktuálním pololetí udělován
        /// </summary>
        /// <param name="předmět">Předmět</param>
        /// <param name="uložit">Rovnou uložit pololetí do souboru?</param>
        public void PřidatPředmět(Předmět předmět, bool uložit = true) {
            // Throws if the same Předmět instance is already present; subjects compare by
            // reference, not name.
            předměty.Add(předmět, new List<Známka>());
            if (uložit && Změna != null) {
                Změna();
            }
        }

        /// <summary>
        /// Odebrat předmět
        /// </summary>
        /// <param name="předmět">Předmět</param>
        /// <param name="uložit">Rovnou uložit pololetí do souboru?</param>
        public void OdebratPředmět(Předmět předmět, bool uložit = true) {
            předměty.Remove(předmět);
            if (uložit && Změna != null) {
                Změna();
            }
        }

        /// <summary>
        /// Přidat známku do některého z předmětů v pololetí
        /// </summary>
        /// <param name="předmět">Předmět</param>
        /// <param name="známka">Známka</param>
        /// <param name="uložit">Rovnou uložit pololetí do souboru?</param>
        public void PřidatZnámku(Předmět předmět, Známka známka, bool uložit = true) {
            // Grades for a subject not in this term are silently dropped.
            if (předměty.ContainsKey(předmět)) {
                předměty[předmět].Add(známka);
                if (uložit && Změna != null) {
                    Změna();
                }
            }
        }

        /// <summary>
        /// Vrátit předmět z názvu
        /// </summary>
        /// <param name="název">Název předmětu</param>
        /// <returns>Objekt předmětu</returns>
        public Předmět PředmětPodleNázvu(string název) {
            // Returns the first match; duplicate names give whichever the dictionary enumerates
            // first, and no match gives null.
            foreach (Předmět p in předměty.Keys) {
                if (p.Název == název) {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Porovnání pololetí v LINK
        /// </summary>
        int IComparable.CompareTo(object obj) {
            // Orders by year, then term number, then class; the class comparison is reversed, so
            // classes sort descending.
            if (obj is Pololetí) {
                Pololetí p2 = (Pololetí)obj;
                if (p2.Rok > Rok) {
                    return -1;
                } else if (p2.Rok < Rok) {
                    return 1;
                } else if (p2.Číslo > Číslo) {
                    return -1;
                } else if (p2.Číslo < Číslo) {
                    return 1;
                } else {
                    return p2.Třída.CompareTo(Třída);
                }
            }
            // Non-term objects always sort before this one.
            return -1;
        }

        /// <summary>
        /// Vrátit datum začátku za zadané pololetí
        /// </summary>
        public DateTime Začátek() {
            // Term 1 runs 1 September to 31 January, term 2 starts 1 February of the following
            // calendar year.
            if (číslo == 1) {
                return new DateTime(rok, 9, 1);
            } else {
                return new DateTime(rok + 1, 2, 1);
            }
        }

        /// <summary>
        /// Vráti datum konce pololetí
        /// </summary>
        /// <param name="letníPrázdniny">Dát pololetí konec o měsíc později kvůli letním prázdninám</param>
        /// <returns>Datum konce dle toho, v kerém pololetí se právě nacházíme</returns>
        public DateTime Konec(bool letníPrázdniny = true) {
            if (číslo == 1) {
                // Term 1 ends 31 January regardless of letníPrázdniny.
                return new DateTime(rok + 1, 1, 31);
            } else if (letníPrázdniny) {
                return new DateTime(rok + 1, 8, 31);
            } else {
                return new DateTime(rok + 1, 6, 30);
            }
        }

        /// <summary>
        /// Vrátit vytvoření kopie tohoto pololetí
        /// </summary>
        public Pololetí Klon() {
            // Copies only number, year and class; subjects and grades are not carried over.
            return new Pololetí(Číslo, Rok, Třída);
        }

        /// <summary>
        /// Vypočítat průměr z jednoho předmětu
        /// </summary>
        /// <param name="předmět">Předmět</param>
        /// <param name="desMísta">Desetinná místa průměru</param>
        public double Průměr(Předmět předmět, int desMísta = 15) {
            // Weighted mean with Důležitost as a percentage, e.g. a grade worth 1 at 100 and a
            // grade worth 3 at 50 give (1 + 1.5) / 1.5 ≈ 1.67.
            if (předměty.ContainsKey(předmět) && předměty[předmět].Count != 0) {
                double hodnota = 0;
                double důležitost = 0;
                foreach (Známka z in předměty[předmět]) {
                    hodnota += Data.HodnotyZnámek[z.HodnotaZnámky] * ((double)z.Důležitost / 100);
                    důležitost += ((double)z.Důležitost / 100);
                }
                return Math.Round(hodnota / důležitost, desMísta);
            }
            // 6 means "no grades yet"; callers such as the overall average rely on this value.
            return 6D;
        }

        /// <summary>
        /// Vypočítat průměr z jednoho předmětu k nějakému datu
        /// </summary>
        /// <param name="předmět">Předmět</param>
        /// <param name="doData">Datum, do kterého se průměr propočítá</param>
        /// <param name="desMísta">Desetinná místa průměru</param>
        /// <param name="ztráta">Za kolik procent bude ztrácet průměr za kolik dní od posledního udělení známky</param>
        public double Průměr(Předmět předmět, DateTime doData, int desMísta = 15, double ztráta = 0) {
            if (předměty.ContainsKey(předmět)) {
                double hodnota = 0;
                double důležitost = 0;
                bool kolemNuly = false;
                // Each grade's weight drops by ztráta percent per day of its age; with ztráta 2, a
                // grade 10 days old keeps 80 % of its weight.
                foreach (Známka z in předměty[předmět]) {
                    if (z.Datum <= doData) {
                        // Grades at least 100 / ztráta days old keep no weight.
                        double hmota = Math.Max(0, (100 - ztráta * (doData - z.Datum).Days) / 100);
                        hodnota += Data.HodnotyZnámek[z.HodnotaZnámky] * ((double)z.Důležitost / 100) * hmota;
                        důležitost += ((double)z.Důležitost / 100) * hmota;
                        // Zero weight, e.g. from day 50 on with ztráta 2.
                        if (hmota == 0) {
                            kolemNuly = true;
                        }
                    }
                }
                if (důležitost != 0) {
                    return Math.Round(hodnota / důležitost, desMísta);
                } else if (kolemNuly) {
                    // When every counted weight is zero, the earliest grade's value is used
                    // instead of dividing by zero.
                    return Data.HodnotyZnámek[PrvníZnámka(předmět).HodnotaZnámky];
                }
            }
            return 6D;
        }

        /// <summary>
        /// Vypočítat průměrný prospěch
        /// </summary>
        /// <param name="desMísta">Desetinná místa průměru</param>
        public double Průměr(int desMísta = 15) {
            double celkovéProspěchy = 0;
            int počet = 0;
            double prospěch;
            foreach (Předmět p in předměty.Keys) {
                // Uses the undated average, so the overall figure ignores doData-style decay.
                prospěch = Průměr(p);
                // Pokud je 6, znamená to, že tento předmět není ještě hodnocen
                if (prospěch != 6) {
                    celkovéProspěchy += prospěch;
                    počet++;
                }
            }
            if (počet == 0) {
                return 6;
            }
            return Math.Round(celkovéProspěchy / počet, desMísta);
        }

        /// <summary>
        /// Vypočítat průměrný prospěch
        /// </summary>
        /// <param name="doData">Datum, do kterého se průměr propočítá</param>
        /// <param name="desMísta">Desetinná místa průměru</param>
        /// <param name="ztráta">Za kolik procent bude ztrácet průměr za kolik dní od posledního udělení známky</param>
        public double Průměr(DateTime doData, int desMísta = 15, double ztráta = 0) {
            double hodnota = 0;
            double důležitost = 0;
            bool kolemNuly = false;
            foreach (Předmět p in předměty.Keys) {
                foreach (Známka z in předměty[p]) {
                    if (z.Datum <= doData) {
                        double hmota = Math.Max(0, (100 - ztráta * (doData - z.Datum).Days) / 100);
                        hodnota += Data.HodnotyZnámek[z.HodnotaZnámky] * ((double)z.Důležitost / 100) * hmota;
                        důležitost += ((double)z.Důležitost / 100) * hmota;
                        if (hmota == 0) {
                            kolemNuly = true;
                        }
                    }
                }
            }
            if (důležitost != 0) {
                return Math.Round(hodnota / důležitost, desMísta);
            } else if (kolemNuly) {
                // Falls back to the earliest grade of the whole term when the weights sum to zero.
                return Data.HodnotyZnámek[PrvníZnámka().HodnotaZnámky];
            }
            return 6;
        }

        /// <summary>
        /// Smazat známku
        /// </summary>
        /// <param name="předmět">Předmět</param>
        /// <param name="známka">Objekt známky</param>
        /// <param name="uložení">Rovnou uložit pololetí do souboru?</param>
        public void SmazatZnámku(Předmět předmět, Známka známka, bool uložení = true) {
            // Throws if the subject is not in this term.
            předměty[předmět].Remove(známka);
            if (uložení && Změna != null) {
                Změna();
            }
        }

        /// <summary>
        /// Vrátit první známku z předmětu
        /// </summary>
        /// <param name="předmět">Předmět</param>
        public Známka PrvníZnámka(Předmět předmět) {
            // Returns null for a subject without grades; throws if the subject is not in this
            // term.
            if (předměty[předmět].Count != 0) {
                return předměty[předmět].OrderBy(rDatum).First();
            }
            return null;
        }

        /// <summary>
        /// Vrátit první známku z pololetí
        /// </summary>
        public Známka PrvníZnámka() {
            Známka první = null;
            foreach (Předmět p in předměty.Keys) {
                Známka z = PrvníZnámka(p);
                // Skips subjects without grades; if the first subject enumerated has none, první
                // stays null until a later subject supplies a grade.
                if (první == null || z != null && z.Datum < první.Datum) {
                    první = z;
                }
            }
            return první;
        }

        /// <summary>
        /// Vrátit první známku zadaného předmětu od čaosu
        /// </summary>
        public Známka PrvníZnámka(Předmět předmět, DateTime od) {
            // Throws if no grade falls on or after od.
            return předměty[předmět].Where(z => z.Datum >= od).OrderBy(rDatum).First();
        }

        /// <summary>
        /// Příslušné známky pro předměty
        /// </summary>
        /// <param name="filtr">Jeden předmět pro který se mají známky vrátit</param>
        /// <returns>List<KeyValuePair<Předmět, Známka>></returns>
        public List<KeyValuePair<Předmět, Známka>> Známky(Předmět filtr = null) {
            List<KeyValuePair<Předmět, Známka>> známky = new();
            foreach (var p in předměty) {
                // A null filter returns grades of all subjects as subject–grade pairs.
                if (filtr == null || (filtr != null && filtr == p.Key)) {
                    foreach (Známka z in p.Value) {
                        známky.Add(new KeyValuePair<Předmět, Známka>(p.Key, z));
                    }
                }
            }
            return známky;
        }

        /// <summary>
        /// Známky udělené v daný den
        /// </summary>
        /// <param name="předmět">Předmět</param>
        /// <param name="den">Den</param>
        /// <returns>List<Známka></returns>
        public List<Známka> DenníZnámky(Předmět předmět, DateTime den) {
            List<Známka> známky = new();
            foreach (Známka z in předměty[předmět]) {
                // Exact DateTime equality, so grades match only if stored with the same time of
                // day as den.
                if (z.Datum == den) {
                    známky.Add(z);
                }
            }
            return známky;
        }

        /// <summary>
        /// Známky udělené v daný den
        /// </summary>
        /// <param name="den">Den</param>
        /// <returns>Dictionary<Předmět, List<Známka>></returns>
        public Dictionary<Předmět, List<Známka>> DenníZnámky(DateTime den) {
            Dictionary<Předmět, List<Známka>> známky = new();
            foreach (Předmět p in předměty.Keys) {
                // Every subject appears, with an empty list when nothing was graded that day.
                známky.Add(p, DenníZnámky(p, den));
            }
            return známky;
        }
    }
}
