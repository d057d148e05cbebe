/*
 * Builds an overview page of six tables from a shared Data object, all inside the constructor.
 * Four tables draw on the selected semester (VybranéPololetí): its five newest marks, the four
 * subjects with the lowest and with the highest average, and the three subjects whose average
 * moved most in each direction over the last thirty days. The statistics table counts across every
 * semester. Each Tabulka gets its headers and an empty row list first; rows are then built as
 * dictionaries keyed by header text, assigned to Řádky, and the table is added to a named panel
 * from the XAML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Známky.Data;
using Známky.Prvky;
using Známky.Tabulka;

namespace Známky.Stránky
{
	/// <summary>
	/// Interakční logika pro Přehled.xaml
	/// </summary>
	public partial class Přehled : UserControl
	{
		/// <summary>
		/// Set once from the constructor argument; every table below reads from it.
		/// </summary>
		private Data.Data data;

		/// <summary>
		/// objData must be a Data.Data instance, or the cast below throws InvalidCastException; a
		/// null argument fails later with NullReferenceException at the first data access.
		/// </summary>
		public Přehled(object objData)
		{
			InitializeComponent();
			// Preventace vykreslení za ScrollViewer na okraji stránky
			Thickness okraj = rolování.Margin;
			// The ScrollViewer reaches one scrollbar width further right and the inner content is
			// pulled back by the same width, so the content keeps its place while the scrollbar
			// sits in the widened strip.
			okraj.Right = -SystemParameters.ScrollWidth;
			rolování.Margin = okraj;
			okraj = vykreslení.Margin;
			okraj.Right = SystemParameters.ScrollWidth;
			vykreslení.Margin = okraj;

			data = (Data.Data)objData;

			// Nejnovější známky
			List<KeyValuePair<Předmět, Známka>> známky = new List<KeyValuePair<Předmět, Známka>>();
			foreach (KeyValuePair<Předmět, List<Známka>> p in data.VybranéPololetí.Předměty)
			{
				foreach (Známka z in p.Value)
				{
					známky.Add(new KeyValuePair<Předmět, Známka>(p.Key, z));
				}
			}
			Tabulka.Tabulka nejnovějšíZnámkyTabulka = new Tabulka.Tabulka(
				new List<ZáhlavíTabulky>() { new ZáhlavíTabulky("Datum", new GridLength(84), HorizontalAlignment.Center),
											 new ZáhlavíTabulky("Předmět", new GridLength(1, GridUnitType.Star), HorizontalAlignment.Left),
											 new ZáhlavíTabulky("Známka", new GridLength(70), HorizontalAlignment.Center)},
				new List<ŘádekTabulky>(), "V tomto pololetí nejsou žádné známky.");
			List<ŘádekTabulky> nejnovějšíZnámkyŘádky = new List<ŘádekTabulky>();
			// Sorts every mark of the semester by date, newest first, and keeps five;
			// OrderByDescending is stable, so marks with the same date keep the order Známky()
			// returns.
			foreach (KeyValuePair<Předmět, Známka> t in data.VybranéPololetí.Známky().OrderByDescending(z => z.Value.Datum).Take(5))
			{
				Dictionary<string, BuňkaTabulky> řádek = new Dictionary<string, BuňkaTabulky>();
				ŘádekTabulky t1 = new ŘádekTabulky(řádek);
				// Day, month and year are written without zero padding, so the 5th of March
				// renders as "5.3." followed by the year.
				řádek.Add("Datum", new BuňkaTabulky(string.Format("{0}.{1}.{2}", t.Value.Datum.Day, t.Value.Datum.Month, t.Value.Datum.Year)));
				řádek.Add("Předmět", new BuňkaTabulky(t.Key.Název));
				// The grade text is shown as is; its numeric value from HodnotyZnámek only picks
				// the colour.
				řádek.Add("Známka", new BuňkaTabulky(new BarevnýText(t.Value.HodnotaZnámky, Data.Data.BarvaZnámky(Data.Data.HodnotyZnámek[t.Value.HodnotaZnámky]))));
				nejnovějšíZnámkyŘádky.Add(t1);
			}
			nejnovějšíZnámkyTabulka.Řádky = nejnovějšíZnámkyŘádky;
			nejnovějšíZnámky.Children.Add(nejnovějšíZnámkyTabulka);

			// Statistiky	
			Tabulka.Tabulka statistikyTabulka = new Tabulka.Tabulka(
				new List<ZáhlavíTabulky>() { new ZáhlavíTabulky(string.Empty, new GridLength(1, GridUnitType.Star), HorizontalAlignment.Left),
											 new ZáhlavíTabulky("Počet", new GridLength(55), HorizontalAlignment.Center),
											 new ZáhlavíTabulky("Přepočet", new GridLength(116), HorizontalAlignment.Center)},
				new List<ŘádekTabulky>(), string.Empty);
			List<ŘádekTabulky> statistikyŘádky = new List<ŘádekTabulky>();
			{
				Dictionary<string, BuňkaTabulky> řádek = new Dictionary<string, BuňkaTabulky>();
				// The first header of this table is string.Empty, so the row label cell must use
				// that same key.
				řádek.Add(string.Empty, new BuňkaTabulky("Pololetí"));
				řádek.Add("Počet", new BuňkaTabulky(data.Pololetí.Count));
				// The semester row has no Přepočet cell, only a count.
				statistikyŘádky.Add(new ŘádekTabulky(řádek));
				řádek = new Dictionary<string, BuňkaTabulky>();
				řádek.Add(string.Empty, new BuňkaTabulky("Předměty"));
				řádek.Add("Počet", new BuňkaTabulky(data.Předměty.Count));
				int počet = 0;
				foreach (Data.Pololetí p in data.Pololetí)
				{
					// Sums subject counts per semester, so a subject taken in two semesters counts
					// twice; with semesters of 8, 8 and 9 subjects the ratio is 25 / 3, rounded to
					// 8.3.
					počet += p.Předměty.Count;
				}
				řádek.Add("Přepočet", new BuňkaTabulky(Math.Round((double)počet / data.Pololetí.Count, 1) + " na pololetí"));
				statistikyŘádky.Add(new ŘádekTabulky(řádek));
				řádek = new Dictionary<string, BuňkaTabulky>();
				řádek.Add(string.Empty, new BuňkaTabulky("Známky"));
				počet = 0;
				foreach (Data.Pololetí p in data.Pololetí)
				{
					počet += p.Známky().Count;
				}
				řádek.Add("Počet", new BuňkaTabulky(počet));
				// With no subjects the ratio is written as "0" rather than dividing; otherwise,
				// for example, 23 marks over 7 subjects gives 3.2857…, rounded to 3.3.
				řádek.Add("Přepočet", new BuňkaTabulky((data.Předměty.Count != 0 ? Math.Round((double)počet / data.Předměty.Count, 1).ToString() : "0") + " na předmět"));
				statistikyŘádky.Add(new ŘádekTabulky(řádek));
			}
			statistikyTabulka.Řádky = statistikyŘádky;
			statistiky.Children.Add(statistikyTabulka);

			// Nejlepší průměr
			List<ZáhlavíTabulky> předmětyZáhlaví = new List<ZáhlavíTabulky>() {
				new ZáhlavíTabulky("Předmět", new GridLength(1, GridUnitType.Star), HorizontalAlignment.Left),
				new ZáhlavíTabulky("Známek", new GridLength(70), HorizontalAlignment.Center),
				new ZáhlavíTabulky("Průměr", new GridLength(70), HorizontalAlignment.Center)

			};
			Tabulka.Tabulka nejlepšíPrůměrTabulka = new Tabulka.Tabulka(předmětyZáhlaví, new List<ŘádekTabulky>(), "V tomto pololetí nejsou žádné předměty s průměrem.");
			List<ŘádekTabulky> předmětyŘádky = new List<ŘádekTabulky>();
			// Subjects whose average is exactly 6 are left out, and the rest are ordered from the
			// lowest average up, taking four. The call with 15 is used for filtering and ordering,
			// the call with 2 only for the shown value.
			foreach (Předmět p in data.VybranéPololetí.Předměty.Keys.Where(p => data.VybranéPololetí.Průměr(p, 15) != 6).OrderBy(p => data.VybranéPololetí.Průměr(p, 15)).Take(4))
			{
				Dictionary<string, BuňkaTabulky> řádek = new Dictionary<string, BuňkaTabulky>();
				ŘádekTabulky t = new ŘádekTabulky(řádek);
				řádek.Add("Předmět", new BuňkaTabulky(p.Název));
				řádek.Add("Známek", new BuňkaTabulky(data.VybranéPololetí.Předměty[p].Count));
				double průměr = data.VybranéPololetí.Průměr(p, 2);
				řádek.Add("Průměr", new BuňkaTabulky(new BarevnýText(průměr.ToString(), Data.Data.BarvaZnámky(průměr))));
				předmětyŘádky.Add(t);
			}
			nejlepšíPrůměrTabulka.Řádky = předmětyŘádky;
			nejlepšíPrůměr.Children.Add(nejlepšíPrůměrTabulka);

			// Nejhorší průměr
			Tabulka.Tabulka nejhoršíPrůměrTabulka = new Tabulka.Tabulka(předmětyZáhlaví, new List<ŘádekTabulky>(), "V tomto pololetí nejsou žádné předměty s průměrem.");
			předmětyŘádky = new List<ŘádekTabulky>();
			// Same selection as the best-average table, but ordered from the highest average down.
			foreach (Předmět p in data.VybranéPololetí.Předměty.Keys.Where(p => data.VybranéPololetí.Průměr(p, 15) != 6).OrderByDescending(p => data.VybranéPololetí.Průměr(p, 15)).Take(4))
			{
				Dictionary<string, BuňkaTabulky> řádek = new Dictionary<string, BuňkaTabulky>();
				ŘádekTabulky t = new ŘádekTabulky(řádek);
				řádek.Add("Předmět", new BuňkaTabulky(p.Název));
				řádek.Add("Známek", new BuňkaTabulky(data.VybranéPololetí.Předměty[p].Count));
				double průměr = data.VybranéPololetí.Průměr(p, 2);
				řádek.Add("Průměr", new BuňkaTabulky(new BarevnýText(průměr.ToString(), Data.Data.BarvaZnámky(průměr))));
				předmětyŘádky.Add(t);
			}
			nejhoršíPrůměrTabulka.Řádky = předmětyŘádky;
			nejhoršíPrůměr.Children.Add(nejhoršíPrůměrTabulka);

			// Největší zlepšení
			Tabulka.Tabulka největšíZlepšeníTabulka = new Tabulka.Tabulka(
				new List<ZáhlavíTabulky>() { new ZáhlavíTabulky("Předmět", new GridLength(1, GridUnitType.Star), HorizontalAlignment.Left),
											 new ZáhlavíTabulky("Průměr", new GridLength(70), HorizontalAlignment.Center),
											 new ZáhlavíTabulky("Za měsíc", new GridLength(75), HorizontalAlignment.Center)},
				new List<ŘádekTabulky>(), "V tomto pololetí nejsou žádné předměty se zlepšeným průměrem.");
			// A subject qualifies with at least two marks and an average other than 6. The cutoff
			// is now minus 30 days. If Průměr for the cutoff returns 6, the current average is
			// compared with the value of the mark PrvníZnámka returns for the cutoff; otherwise it
			// is compared with that cutoff average. Only a negative difference counts as an
			// improvement.
			předmětyŘádky = new List<ŘádekTabulky>();
			// The ordering key picks its branch differently from the filter: if the subject's
			// first mark is older than the cutoff it uses the cutoff average, otherwise the value
			// of the first mark. The most negative differences come first and three are kept.
			foreach (Předmět p in data.VybranéPololetí.Předměty.Where(p => p.Value.Count >= 2).Select(p => p.Key).Where(p => data.VybranéPololetí.Průměr(p, 15) != 6)
				.Where(p => ((data.VybranéPololetí.Průměr(p, DateTime.Now - TimeSpan.FromDays(30), 15, 0) == 6 && data.VybranéPololetí.Průměr(p, 15) - Data.Data.HodnotyZnámek[data.VybranéPololetí.PrvníZnámka(p, DateTime.Now - TimeSpan.FromDays(30)).HodnotaZnámky] < 0) ||
																	(data.VybranéPololetí.Průměr(p, DateTime.Now - TimeSpan.FromDays(30), 15, 0) != 6 && data.VybranéPololetí.Průměr(p, 15) - data.VybranéPololetí.Průměr(p, DateTime.Now - TimeSpan.FromDays(30), 15, 0) < 0)))
				.OrderBy(p => data.VybranéPololetí.PrvníZnámka(p).Datum < (DateTime.Now - TimeSpan.FromDays(30)) ? data.VybranéPololetí.Průměr(p, 15) - data.VybranéPololetí.Průměr(p, DateTime.Now - TimeSpan.FromDays(30), 15, 0) : (data.VybranéPololetí.Průměr(p, 15) - Data.Data.HodnotyZnámek[data.VybranéPololetí.PrvníZnámka(p).HodnotaZnámky])).Take(3))
			{
				Dictionary<string, BuňkaTabulky> řádek = new Dictionary<string, BuňkaTabulky>();
				ŘádekTabulky t = new ŘádekTabulky(řádek);
				řádek.Add("Předmět", new BuňkaTabulky(p.Název));
				double průměr = data.VybranéPololetí.Průměr(p, 2);
				řádek.Add("Průměr", new BuňkaTabulky(new BarevnýText(průměr.ToString(), Data.Data.BarvaZnámky(průměr))));
				double zlepšení = 0;
				// Recomputes the difference with the same branch as the filter, so the shown
				// number matches the selection test.
				if (data.VybranéPololetí.Průměr(p, DateTime.Now - TimeSpan.FromDays(30), 15, 0) == 6)
				{
					zlepšení = Math.Round(data.VybranéPololetí.Průměr(p, 15) - Data.Data.HodnotyZnámek[data.VybranéPololetí.PrvníZnámka(p, DateTime.Now - TimeSpan.FromDays(30)).HodnotaZnámky], 2);
				}
				else
				{
					// For example, a current average of 1.8 against a cutoff average of 2.3 gives
					// -0.5.
					zlepšení = Math.Round(data.VybranéPololetí.Průměr(p, 15) - data.VybranéPololetí.Průměr(p, DateTime.Now - TimeSpan.FromDays(30), 15, 0), 2);
				}
				// The colour is fixed to the grade-1 colour whatever the size of the change.
				řádek.Add("Za měsíc", new BuňkaTabulky(new BarevnýText(zlepšení.ToString(), Data.Data.BarvaZnámky(1))));
				předmětyŘádky.Add(t);
			}
			největšíZlepšeníTabulka.Řádky = předmětyŘádky;
			největšíZlepšení.Children.Add(největšíZlepšeníTabulka);

			// Největší zhoršení
			Tabulka.Tabulka největšíZhoršeníTabulka = new Tabulka.Tabulka(
				new List<ZáhlavíTabulky>() { new ZáhlavíTabulky("Předmět", new GridLength(1, GridUnitType.Star), HorizontalAlignment.Left),
											 new ZáhlavíTabulky("Průměr", new GridLength(70), HorizontalAlignment.Center),
											 new ZáhlavíTabulky("Za měsíc", new GridLength(75), HorizontalAlignment.Center)},
				new List<ŘádekTabulky>(), "V tomto pololetí nejsou žádné předměty se zhoršeným průměrem.");
			předmětyŘádky = new List<ŘádekTabulky>();
			// Mirrors the improvement query with the sign reversed: only a positive difference
			// qualifies, and the largest increases come first.
			foreach (Předmět p in data.VybranéPololetí.Předměty.Where(p => p.Value.Count >= 2).Select(p => p.Key).Where(p => data.VybranéPololetí.Průměr(p, 15) != 6)
				.Where(p => ((data.VybranéPololetí.Průměr(p, DateTime.Now - TimeSpan.FromDays(30), 15, 0) == 6 && data.VybranéPololetí.Průměr(p, 15) - Data.Data.HodnotyZnámek[data.VybranéPololetí.PrvníZnámka(p, DateTime.Now - TimeSpan.FromDays(30)).HodnotaZnámky] > 0) ||
																	(data.VybranéPololetí.Průměr(p, DateTime.Now - TimeSpan.FromDays(30), 15, 0) != 6 && data.VybranéPololetí.Průměr(p, 15) - data.VybranéPololetí.Průměr(p, DateTime.Now - TimeSpan.FromDays(30), 15, 0) > 0)))
				.OrderByDescending(p => data.VybranéPololetí.PrvníZnámka(p).Datum < (DateTime.Now - TimeSpan.FromDays(30)) ? data.VybranéPololetí.Průměr(p, 15) - data.VybranéPololetí.Průměr(p, DateTime.Now - TimeSpan.FromDays(30), 15, 0) : (data.VybranéPololetí.Průměr(p, 15) - Data.Data.HodnotyZnámek[data.VybranéPololetí.PrvníZnámka(p).HodnotaZnámky])).Take(3))
			{
				Dictionary<string, BuňkaTabulky> řádek = new Dictionary<string, BuňkaTabulky>();
				ŘádekTabulky t = new ŘádekTabulky(řádek);
				řádek.Add("Předmět", new BuňkaTabulky(p.Název));
				double průměr = data.VybranéPololetí.Průměr(p, 2);
				řádek.Add("Průměr", new BuňkaTabulky(new BarevnýText(průměr.ToString(), Data.Data.BarvaZnámky(průměr))));
				double zhoršení = 0;
				// Same two branches as the filter above, so the shown value is the difference that
				// qualified the subject.
				if (data.VybranéPololetí.Průměr(p, DateTime.Now - TimeSpan.FromDays(30), 15, 0) == 6)
				{
					zhoršení = Math.Round(data.VybranéPololetí.Průměr(p, 15) - Data.Data.HodnotyZnámek[data.VybranéPololetí.PrvníZnámka(p, DateTime.Now - TimeSpan.FromDays(30)).HodnotaZnámky], 2);
				}
				else
				{
					zhoršení = Math.Round(data.VybranéPololetí.Průměr(p, 15) - data.VybranéPololetí.Průměr(p, DateTime.Now - TimeSpan.FromDays(30), 15, 0), 2);
				}
				// The difference is always positive here, so a "+" is added by hand, and the
				// colour is fixed to the grade-5 colour.
				řádek.Add("Za měsíc", new BuňkaTabulky(new BarevnýText("+" + zhoršení.ToString(), Data.Data.BarvaZnámky(5))));
				předmětyŘádky.Add(t);
			}
			největšíZhoršeníTabulka.Řádky = předmětyŘádky;
			největšíZhoršení.Children.Add(největšíZhoršeníTabulka);
		}
	}
}
