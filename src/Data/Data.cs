using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows;
using System.Windows.Media;

namespace Známky.Data
{
    /// <summary>
    /// Třída, která seskupuje veškeré datové části proramu a validuje načítání.
    /// </summary>
    class Data
    {
        private static Dictionary<string, double> hodnotyZnámek;
        private static Dictionary<double, Color> barvyZnámek;
        private static string cesta = "Znamky.xml";
        private List<Pololetí> pololetí;
        private Pololetí vybranéPololetí;
        private List<Předmět> předměty;

        static Data()
        {
            // Plus and minus marks sit a quarter step away from the whole mark, and split marks
            // such as 1/2 sit halfway between. Averages therefore stay on a scale from 1 to 5.
            hodnotyZnámek = new Dictionary<string, double>();
            hodnotyZnámek.Add("1", 1);
            hodnotyZnámek.Add("1-", 1.25);
            hodnotyZnámek.Add("1/2", 1.5);
            hodnotyZnámek.Add("2+", 1.75);
            hodnotyZnámek.Add("2", 2);
            hodnotyZnámek.Add("2-", 2.25);
            hodnotyZnámek.Add("2/3", 2.5);
            hodnotyZnámek.Add("3+", 2.75);
            hodnotyZnámek.Add("3", 3);
            hodnotyZnámek.Add("3-", 3.25);
            hodnotyZnámek.Add("3/4", 3.5);
            hodnotyZnámek.Add("4+", 3.75);
            hodnotyZnámek.Add("4", 4);
            hodnotyZnámek.Add("4-", 4.25);
            hodnotyZnámek.Add("4/5", 4.5);
            hodnotyZnámek.Add("5+", 4.75);
            hodnotyZnámek.Add("5", 5);

            barvyZnámek = new Dictionary<double, Color>();
            // Colour anchors for the whole marks run from green at 1 to red at 5. BarvaZnámky
            // looks them up by whole number only.
            barvyZnámek.Add(1, Color.FromRgb(55, 164, 20));
            barvyZnámek.Add(2, Color.FromRgb(16, 216, 2));
            barvyZnámek.Add(3, Color.FromRgb(232, 194, 16));
            barvyZnámek.Add(4, Color.FromRgb(245, 124, 0));
            barvyZnámek.Add(5, Color.FromRgb(232, 14, 14));
        }

        /// <summary>
        /// Konstruktor třídy Data, který zajišťuje načítání z datového souboru.
        /// </summary>
        public Data()
        {
            if (System.IO.File.Exists(cesta))
            {
                try
                {
                    XmlDocument xDok = new XmlDocument();
                    // A null resolver stops the load from fetching any external DTD or entity the
                    // file refers to.
                    xDok.XmlResolver = null;
                    xDok.Load(cesta);
                    XmlNode xUzel = xDok.DocumentElement;
                    if (xUzel.Name != "ProgramZnamky")
                        throw new FormatException();

                    if (xUzel.Attributes["verze"].Value != "1.0b1")
                    {
                        MessageBox.Show("Datový soubor není kompatibilní s touto verzí programu.", "Chyba", MessageBoxButton.OK, MessageBoxImage.Error);
                        // The version check rejects every file whose version differs from the one
                        // Uložit writes, so a version change here has to be made in both places.
                        throw new FormatException();
                    }

                    předměty = new List<Předmět>();

                    // Načíst předměty
                    foreach (XmlNode xDitě in xUzel.ChildNodes)
                    {
                        // Subjects are read in a pass of their own before any term. The Znamky
                        // elements are matched to subjects by name, so every subject has to exist
                        // first.
                        if (xDitě.Name != "Predmet")
                            continue;

                        // Loading passes false to the Přidat and Změnit calls, so the file is not
                        // rewritten while it is still being read.
                        PřidatPředmět(new Předmět(xDitě.Attributes["nazev"].Value), false);
                    }
                    
                    // Načíst všechna pololetí
                    pololetí = new List<Pololetí>();
                    foreach (XmlNode xPololetí in xUzel.ChildNodes)
                    {
                        if (xPololetí.Name != "Pololeti")
                            continue;

                        // Číslo
                        int číslo = 1;
                        // Any term number other than "2" is read as term 1.
                        if (xPololetí.Attributes["cislo"].Value == "2")
                            číslo = 2;

                        // Rok
                        int rok = Int32.Parse(xPololetí.Attributes["rok"].Value);

                        // Třída
                        string třída = xPololetí.Attributes["trida"].Value;

                        Pololetí matPololetí = new Pololetí(číslo, rok, třída);
                        PřidatPololetí(matPololetí, false);

                        // Several terms can carry the flag. The last one read stays selected,
                        // because ZměnitPololetí only selects a term that is already in the list.
                        if (xPololetí.Attributes["vychozi"] != null)
                        {
                            if (xPololetí.Attributes["vychozi"].Value == "ano")
                                ZměnitPololetí(matPololetí, false);
                        }
                        
                        // Načíst předměty a známky pro toto pololetí
                        foreach (XmlNode xPředmět in xPololetí.ChildNodes)
                        {
                            if (xPředmět.Name != "Znamky")
                                continue;

                            // Načíst daný předmět
                            Předmět předmět = PředmětPodleNázvu(xPředmět.Attributes["predmet"].Value);
                            // Marks under a subject name that was never declared are skipped
                            // silently rather than failing the load.
                            if (předmět == null)
                                continue;
                            matPololetí.PřidatPředmět(předmět, false);

                            foreach (XmlNode xZnámka in xPředmět.ChildNodes)
                            {
                                if (xZnámka.Name != "Znamka")
                                    continue;

                                // Datum
                                string[] datum = xZnámka.Attributes["datum"].Value.Split('.');
                                // The date is stored as day.month.year, matching the format
                                // written in Uložit. A string with fewer than three parts throws
                                // and goes to the overwrite prompt.
                                DateTime dat = new DateTime(Int32.Parse(datum[2]), Int32.Parse(datum[1]), Int32.Parse(datum[0]));

                                // Hodnota známky
                                string hod = xZnámka.Attributes["hodnota"].Value;
                                // Only marks listed in HodnotyZnámek are accepted. An unknown mark
                                // fails the whole file.
                                if (!HodnotyZnámek.Keys.Contains(hod))
                                    throw new Exception();

                                // Poznámka
                                string poz = xZnámka.Attributes["poznamka"].Value;

                                // Důležitost
                                int důl = Int32.Parse(xZnámka.Attributes["dulezitost"].Value);
                                // The weight is clamped to the range 0 to 100 instead of being
                                // rejected.
                                if (důl > 100) důl = 100;
                                else if (důl < 0) důl = 0;

                                matPololetí.PřidatZnámku(předmět, new Známka(dat, hod, poz, důl), false);
                            }
                        }
                    }
                }
                catch
                {
                    // Any failure in the load block ends up here, including a missing attribute, a
                    // bad number or date, or an unknown mark. Answering Yes replaces the file with
                    // an empty one. No or Cancel ends the program at once, as the data were not read.
                    if (MessageBox.Show("Nepodařilo se přečíst datový soubor. Chcete jej přepsat?", "Potvrzení", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        VyprázdnitData();
                    else
                        Environment.Exit(0);
                }
            }
            else
            {
                VyprázdnitData();
            }
        }

        /// <summary>
        /// Slovník všech použitelných známek.
        /// </summary>
        public static Dictionary<string, double> HodnotyZnámek { get { return hodnotyZnámek; } }

        /// <summary>
        /// Vyprázdní veškerá data, včetně všech uložených známek a všech pololetí a předmětů.
        /// </summary>
        public void VyprázdnitData()
        {
            // Both lists are replaced and saved immediately, which truncates the file to an empty
            // document.
            pololetí = new List<Pololetí>();
            předměty = new List<Předmět>();
            Uložit();
        }

        /// <summary>
        /// Vybere vhodné pololetí pro použití v programu při startu.
        /// </summary>
        public void VybratAktuálníPololetí()
        {
            // The sort relies on Pololetí comparing itself, because the key selector returns the
            // term itself.
            var sPololetí = pololetí.OrderBy((Pololetí p) => p);
            foreach (var pol in sPololetí)
            {
                // Terms are walked in ascending sort order, and the first one whose end (from
                // Konec(true)) is still ahead of the present moment wins. If every term has ended,
                // the latest one is taken. Last() throws when the list is empty.
                if (pol.Konec(true) >= DateTime.Now)
                {
                    vybranéPololetí = pol;
                    return;
                }
            }
            vybranéPololetí = sPololetí.Last();
        }

        /// <summary>
        /// Změní vybrané pololetí a aktualizuje hlavní okno.
        /// </summary>
        /// <param name="pololetí">Nové pololetí</param>
        /// <param name="uložit">Chcete uložit?</param>
        public void ZměnitPololetí(Pololetí pololetí, bool uložit = true)
        {
            // A term that is not in the list is ignored, with no change of selection and no save.
            if (this.pololetí.Contains(pololetí))
            {
                vybranéPololetí = pololetí;
                if (Application.Current.MainWindow is Okna.HlavníOkno)
                {
                    Okna.HlavníOkno mOkno = (Okna.HlavníOkno)Application.Current.MainWindow;
                    mOkno.Aktualizace();
                }
                if (uložit)
                    Uložit();
            }
        }

        /// <summary>
        /// Odebere pololetí z aplikace.
        /// </summary>
        /// <param name="pololetí">Pololetí, které se má odebrat.</param>
        public void OdebratPololetí(Pololetí pololetí)
        {
            // The selected term is never removed. The call does nothing in that case.
            if (this.VybranéPololetí != pololetí)
            {
                this.pololetí.Remove(pololetí);
                Uložit();
            }
        }

        /// <summary>
        /// Právě prohlížené pololetí.
        /// </summary>
        public Pololetí VybranéPololetí { get { return this.vybranéPololetí;  } }

        /// <summary>
        /// Vrací seznam všech uživateli známých pololetí.
        /// </summary>
        public List<Pololetí> Pololetí { get { return this.pololetí; } }

        /// <summary>
        /// Zjistí, zda daný seznam obsahuje pololetí, které se časově překrývá s daným argumentem.
        /// </summary>
        /// <param name="pololetí">Pololetí, pro které se hledá shoda.</param>
        public bool ExistujePololetíVeStejnémObdobí(Pololetí pololetí)
        {
            // Terms count as overlapping when they share the year and the term number. The class
            // name is not compared.
            foreach (var item in this.pololetí)
                if (item.Rok == pololetí.Rok && item.Číslo == pololetí.Číslo)
                    return true;
            return false;
        }

        /// <summary>
        /// Přidá dané pololetí do programu.
        /// </summary>
        /// <param name="pololetí">Pololetí k přidání.</param>
        /// <param name="uložit">Uložit?</param>
        public void PřidatPololetí(Pololetí pololetí, bool uložit = true)
        {
            // Every change reported by the term rewrites the whole file.
            pololetí.Změna += Uložit;
            this.pololetí.Add(pololetí);
            if (uložit)
                Uložit();
        }

        /// <summary>
        /// Uloží seznam všech pololetí, předmětů a všech známek
        /// tak, aby bylo možné je kdykoliv obnovit.
        /// </summary>
        public void Uložit()
        {
            try
            {
                // The file is rewritten from scratch, so anything not held in these lists is lost.
                using System.Xml.XmlTextWriter xmlZapis = new System.Xml.XmlTextWriter(cesta, System.Text.Encoding.UTF8);
                xmlZapis.Formatting = System.Xml.Formatting.Indented;
                xmlZapis.WriteStartDocument();
                xmlZapis.WriteStartElement("ProgramZnamky");
                xmlZapis.WriteAttributeString("verze", "1.0b1");

                foreach (var předmět in předměty)
                {
                    xmlZapis.WriteStartElement("Predmet");
                    xmlZapis.WriteAttributeString("nazev", předmět.Název);
                    xmlZapis.WriteEndElement();
                }

                foreach (var pol in pololetí)
                {
                    xmlZapis.WriteStartElement("Pololeti");

                    xmlZapis.WriteAttributeString("rok", pol.Rok.ToString());
                    xmlZapis.WriteAttributeString("cislo", pol.Číslo.ToString());
                    xmlZapis.WriteAttributeString("trida", pol.Třída);
                    // The selected term is compared by reference, so at most one term gets the
                    // flag on save.
                    if (pol == this.VybranéPololetí)
                        xmlZapis.WriteAttributeString("vychozi", "ano");

                    // A subject is written per term only if that term holds it. Subjects are
                    // matched back by name, so renaming a subject must stay consistent with the
                    // Predmet list.
                    foreach (var předmět in pol.Předměty.Keys)
                    {
                        xmlZapis.WriteStartElement("Znamky");

                        xmlZapis.WriteAttributeString("predmet", předmět.Název);
                        foreach (var známka in pol.Předměty[předmět])
                        {
                            xmlZapis.WriteStartElement("Znamka");
                            xmlZapis.WriteAttributeString("hodnota", známka.HodnotaZnámky);
                            // The date is written day first, in the same format the loader splits
                            // on '.'.
                            xmlZapis.WriteAttributeString("datum", string.Format("{2}.{1}.{0}", známka.Datum.Year, známka.Datum.Month, známka.Datum.Day));
                            xmlZapis.WriteAttributeString("dulezitost", známka.Důležitost.ToString());
                            xmlZapis.WriteAttributeString("poznamka", známka.Poznámka);
                            xmlZapis.WriteEndElement();
                        }

                        xmlZapis.WriteEndElement();
                    }

                    xmlZapis.WriteEndElement();
                }

                xmlZapis.WriteEndDocument();
                xmlZapis.Close();
            }
            catch // Nepovedlo se uložit soubor
            {
                MessageBox.Show("Nepodařilo se uloži data.", "Chyba", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Seznam všech předmětů.
        /// </summary>
        public List<Předmět> Předměty { get { return předměty; } }

        /// <summary>
        /// Přidá daný předmět do seznamu.
        /// </summary>
        /// <param name="předmět">Předmět k přidání.</param>
        /// <param name="uložit">Uložit?</param>
        public void PřidatPředmět(Předmět předmět, bool uložit = true)
        {
            předměty.Add(předmět);
            if (uložit)
                Uložit();
        }

        /// <summary>
        /// Odebere daný předmět ze všech pololetí a ze seznamu libovolných předmětů.
        /// </summary>
        /// <param name="předmět">Předmět k odebrání.</param>
        /// <param name="uložit">Uložit?</param>
        public void OdebratPředmět(Předmět předmět, bool uložit = true)
        {
            // The subject is removed from every term without an individual save. One save at the
            // end covers the whole change.
            předměty.Remove(předmět);
            foreach (Pololetí pol in pololetí)
                pol.OdebratPředmět(předmět, false);
            if (uložit)
                Uložit();
        }

        /// <summary>
        /// Vyhledá v seznamu předmět s daným názvem.
        /// </summary>
        /// <param name="název">Název hledaného předmětu.</param>
        public Předmět PředmětPodleNázvu(string název)
        {
            // The first subject with a matching name is returned. Duplicate names are not
            // prevented when a subject is added.
            foreach (var item in předměty)
                if (item.Název == název)
                    return item;
            return null;
        }

        /// <summary>
        /// Vypočítá barvu pro danou známku.
        /// </summary>
        /// <param name="známka">Známka, pro kterou se určuje barva.</param>
        /// <returns>Vrací požadovanou barvu.</returns>
        public static Color BarvaZnámky(double známka)
        {
            // Marks at or beyond the ends are clamped first, so the table lookups below only ever
            // see keys 1 to 5.
            if (známka <= 1)
                return barvyZnámek[1];
            else if (známka >= 5)
                return barvyZnámek[5];

            double částečná = známka % 1;
            int celá = (int)Math.Floor(známka);

            // A whole mark inside the range has no next mark to blend toward and uses its own
            // colour directly.
            if (částečná == 0)
                return barvyZnámek[celá];

            int další = (int)Math.Ceiling(známka);
            Color vysl = new Color();
            vysl.A = 255;

            // Blends each channel linearly between the colours of the two neighbouring whole
            // marks. For example, 2.5 gives R = 16 + (232 - 16) * 0.5 = 124 and G = 216 + (194 -
            // 216) * 0.5 = 205. A falling channel such as G only subtracts a fraction of the gap,
            // so the result stays within 0 to 255.
            vysl.R = (byte)(barvyZnámek[celá].R + (barvyZnámek[další].R - barvyZnámek[celá].R) * částečná);
            vysl.G = (byte)(barvyZnámek[celá].G + (barvyZnámek[další].G - barvyZnámek[celá].G) * částečná);
            vysl.B = (byte)(barvyZnámek[celá].B + (barvyZnámek[další].B - barvyZnámek[celá].B) * částečná);

            return vysl;
        }
    }
}
