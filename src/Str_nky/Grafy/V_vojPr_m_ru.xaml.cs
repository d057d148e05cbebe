/*
 * Draws a day-by-day chart of the grade average for the selected semester into the grid graf,
 * either for all subjects or for one subject picked in a combo box. VykreslitGraf builds every
 * shape and day column and records each one in two lists, so the next redraw removes exactly those
 * and leaves the rest of the grid alone. Each plotted day keeps its average, a tooltip and its
 * grade dots. The mouse handlers map the pointer's column back to that day's tooltip, and
 * ZměnaVelikosti shifts the dots for fractional grade values once row heights are known.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Známky.Data;
using Známky.Prvky;

namespace Známky.Stránky.Grafy {
	/// <summary>
	///     Interakční logika pro VývojPrůměru.xaml
	/// </summary>
	public partial class VývojPrůměru : UserControl {
		/// <summary>
		/// Semester data passed to the constructor; every average and grade list is read from its
		/// VybranéPololetí.
		/// </summary>
		private readonly Data.Data data;
		/// <summary>
		/// Every element a redraw adds to graf, together with vykreslenéSloupce for columns, so the
		/// next VykreslitGraf can remove just these.
		/// </summary>
		private List<UIElement> vykreslenéPrvky;
		private List<ColumnDefinition> vykreslenéSloupce;
		/// <summary>
		/// Subject the chart is limited to; null means all subjects.
		/// </summary>
		private Předmět filtr;
		/// <summary>
		/// Average for each day from the first grade to the end date, added in ascending date
		/// order.
		/// </summary>
		private Dictionary<DateTime, double> průměry;
		private Dictionary<DateTime, MůjToolTip> toolTipy;
		/// <summary>
		/// Each grade dot paired with its numeric grade value, kept so ZměnaVelikosti can
		/// reposition dots for fractional values.
		/// </summary>
		private List<KeyValuePair<double, Ellipse>> známky;
		/// <summary>
		/// Tooltip currently shown in vykreslení, or null.
		/// </summary>
		private MůjToolTip vykreslenýToolTip;

		public VývojPrůměru(object objData) {
			InitializeComponent();
			data = (Data.Data) objData;
			vykreslenéPrvky = new List<UIElement>();
			vykreslenéSloupce = new List<ColumnDefinition>();
			foreach (Předmět p in data.VybranéPololetí.Předměty.Keys.OrderBy(p => p.Název)) {
				ComboBoxItem položka = new ComboBoxItem();
				položka.Content = p.Název;
				// Each handler captures its own subject, so selecting an item redraws the chart
				// for that subject only.
				Předmět odkazNaPředmět = p;
				položka.Selected += delegate {
					VykreslitGraf(odkazNaPředmět);
				};
				podle.Items.Add(položka);
			}
			// The overall chart is drawn once here, before the handler for the overall item is
			// attached.
			VykreslitGraf(null);
			celkovýPrůměr.Selected += delegate {
				VykreslitGraf(null);
			};
		}

		/// <summary>
		/// filtr must be null for the overall chart or a Předmět for one subject.
		/// </summary>
		public void VykreslitGraf(object filtr) {
			// Only the shapes and columns added by the previous call are removed.
			foreach (UIElement e in vykreslenéPrvky) {
				graf.Children.Remove(e);
			}
			foreach (ColumnDefinition cd in vykreslenéSloupce) {
				graf.ColumnDefinitions.Remove(cd);
			}
			vykreslenéPrvky = new List<UIElement>();
			vykreslenéSloupce = new List<ColumnDefinition>();
			toolTipy = new Dictionary<DateTime, MůjToolTip>();
			známky = new List<KeyValuePair<double, Ellipse>>();

			this.filtr = (Předmět) filtr;
			průměry = new Dictionary<DateTime, double>();
			Známka prvníZnámka = this.filtr == null ? data.VybranéPololetí.PrvníZnámka() : data.VybranéPololetí.PrvníZnámka(this.filtr);
			if (prvníZnámka != null) {
				// The chart ends today, or at the semester end if that date has already passed.
				DateTime konec = DateTime.Today;
				if (DateTime.Today > data.VybranéPololetí.Konec(false)) {
					konec = data.VybranéPololetí.Konec(false);
				}
				for (DateTime datum = prvníZnámka.Datum; datum <= konec; datum = datum.AddDays(1)) {
					if (this.filtr != null) {
						// The last argument is the rounded slider percentage spread over the span
						// of days: with the slider at 30 and 60 days between the first grade and
						// the end, 0.5 is passed.
						průměry.Add(datum, data.VybranéPololetí.Průměr(this.filtr, datum, 15, Math.Round(sliderZtráty.Value)/(konec - prvníZnámka.Datum).Days));
					} else {
						průměry.Add(datum, data.VybranéPololetí.Průměr(datum, 15, Math.Round(sliderZtráty.Value)/(konec - prvníZnámka.Datum).Days));
					}
				}
				if (průměry.Count > 1) {
					// Background in row 5, spanning one column for each day except the last.
					Rectangle rectPozadí = new Rectangle();
					rectPozadí.Fill = new SolidColorBrush(Data.Data.BarvaZnámky(1));
					Grid.SetRow(rectPozadí, 5);
					Grid.SetColumn(rectPozadí, 1);
					Grid.SetColumnSpan(rectPozadí, průměry.Count - 1);
					graf.Children.Add(rectPozadí);
					vykreslenéPrvky.Add(rectPozadí);

					// Vertical gradient from the grade-5 colour at the top to the grade-1 colour
					// at the bottom, shared by every day's polygon.
					LinearGradientBrush gradient = new LinearGradientBrush();
					gradient.StartPoint = new Point(0, 0);
					gradient.EndPoint = new Point(0, 1);
					gradient.GradientStops.Add(new GradientStop(Data.Data.BarvaZnámky(5), 0));
					gradient.GradientStops.Add(new GradientStop(Data.Data.BarvaZnámky(4), 0.25));
					gradient.GradientStops.Add(new GradientStop(Data.Data.BarvaZnámky(3), 0.50));
					gradient.GradientStops.Add(new GradientStop(Data.Data.BarvaZnámky(2), 0.75));
					gradient.GradientStops.Add(new GradientStop(Data.Data.BarvaZnámky(1), 1));

					int pořadíDne = 0;
					foreach (KeyValuePair<DateTime, double> kvp in průměry) {
						pořadíDne++;
						// The last day has no following day in průměry, so it gets no polygon.
						if (kvp.Key != konec) {
							Polygon polygon = new Polygon();
							// Stretch.Fill scales the points' bounds onto rows 1–4. The corners
							// (0,0) and (1,4) give every day the same bounds, so y = 5 − average
							// puts 5 at the top and 1 at the bottom, and the shape runs from this
							// day's average on the left to the next day's on the right.
							polygon.Points.Add(new Point(1, 4));
							polygon.Points.Add(new Point(0, 4));
							polygon.Points.Add(new Point(0, 0));
							polygon.Points.Add(new Point(0, 5 - kvp.Value));
							polygon.Points.Add(new Point(1, 5 - průměry[kvp.Key + TimeSpan.FromDays(1)]));
							polygon.Fill = gradient;
							polygon.Stretch = Stretch.Fill;
							Grid.SetRow(polygon, 1);
							Grid.SetRowSpan(polygon, 4);
							Grid.SetColumn(polygon, pořadíDne);
							graf.Children.Add(polygon);
							vykreslenéPrvky.Add(polygon);
						}

						// Every day except the last gets a star column and a transparent hit area
						// above the shapes (z-index 50) that drives the hover marker and the
						// tooltip.
						if (pořadíDne != průměry.Count) {
							ColumnDefinition cd = new ColumnDefinition();
							cd.Width = new GridLength(1, GridUnitType.Star);
							cd.MinWidth = 3;
							graf.ColumnDefinitions.Add(cd);
							vykreslenéSloupce.Add(cd);

							Rectangle r = new Rectangle();
							r.Fill = Brushes.Transparent;
							r.MouseMove += PohybMyši;
							r.MouseLeave += OdjetíMyši;
							Panel.SetZIndex(r, 50);
							Grid.SetColumn(r, pořadíDne);
							Grid.SetRow(r, 1);
							Grid.SetRowSpan(r, 5);
							graf.Children.Add(r);
							vykreslenéPrvky.Add(r);
						}

						// Adds a line "Subject: 1, 2" for each subject graded that day; subjects
						// with no grades that day add nothing.
						string dolníÚdaj = string.Empty;
						Dictionary<Předmět, List<Známka>> denníZnámky;
						if (this.filtr == null) {
							denníZnámky = data.VybranéPololetí.DenníZnámky(kvp.Key);
						} else {
							denníZnámky = new Dictionary<Předmět, List<Známka>>();
							denníZnámky.Add(this.filtr, data.VybranéPololetí.DenníZnámky(this.filtr, kvp.Key));
						}
						foreach (KeyValuePair<Předmět, List<Známka>> kvp2 in denníZnámky) {
							if (kvp2.Value.Count != 0) {
								string známky = String.Empty;
								foreach (Známka z in kvp2.Value) {
									if (známky != String.Empty) {
										známky += ", ";
									}
									známky += z.HodnotaZnámky;
								}
								dolníÚdaj += string.Format("\n{0}: {1}", kvp2.Key.Název, známky);
							}
						}

						
						var toolTipInlines = new List<Inline>();
						toolTipInlines.Add(new Bold(new Run(string.Format("{0}. {1}. {2}", kvp.Key.Day, kvp.Key.Month, kvp.Key.Year))));
						toolTipInlines.Add(new LineBreak());
						toolTipInlines.Add(new Italic(new Run("Průměr: " + Math.Round(kvp.Value, 2))));
						toolTipInlines.Add(new Run(dolníÚdaj));
						// Tooltips are added in date order, which is the order PohybMyši uses to
						// find a column's tooltip.
						toolTipy.Add(kvp.Key, new MůjToolTip(toolTipInlines));

						// One dot per grade value given that day, sized 6 plus the count of such
						// grades and capped at 13: one grade gives 7, seven or more give 13.
						foreach (var hodnotaZnámky in Data.Data.HodnotyZnámek) {
							int počet = 0;
							foreach (List<Známka> seznam in denníZnámky.Values) {
								počet += seznam.Count(z => z.HodnotaZnámky == hodnotaZnámky.Key);
							}
							if (počet != 0) {
								Ellipse e = new Ellipse();
								int velikost = 6 + počet;
								if (velikost > 13) {
									velikost = 13;
								}
								e.Width = e.Height = velikost;
								// The negative half-size margins centre the dot on the top-left
								// corner of its cell, which is the day's left edge; for size 7 the
								// left margin is −4 and the top −3.
								e.Margin = new Thickness(Math.Floor(velikost/-2.0), Math.Ceiling(velikost/-2.0), Math.Floor(velikost/-2.0), Math.Ceiling(velikost/-2.0));
								e.VerticalAlignment = VerticalAlignment.Top;
								e.HorizontalAlignment = HorizontalAlignment.Left;
								e.Fill = new SolidColorBrush(Data.Data.BarvaZnámky(hodnotaZnámky.Value));
								e.Stroke = Brushes.White;
								e.StrokeThickness = 1;
								Grid.SetColumn(e, pořadíDne);
								// Row 6 − value puts grade 5 in row 1 and grade 1 in row 5; a
								// value such as 1.5 lands in row 4 and is moved down by
								// ZměnaVelikosti.
								Grid.SetRow(e, (int) Math.Floor(6 - hodnotaZnámky.Value));
								Panel.SetZIndex(e, 40);
								graf.Children.Add(e);
								vykreslenéPrvky.Add(e);

								známky.Add(new KeyValuePair<double, Ellipse>(hodnotaZnámky.Value, e));
							}
						}
						// On the first of a month, unless it is the first plotted day, a dark tick
						// in row 6 and a light line over rows 1–5 go on the right edge of the
						// previous column, which is this day's left edge.
						if (kvp.Key.Day == 1 && pořadíDne != 1) {
							Line l = new Line();
							l.Width = 1;
							l.Stretch = Stretch.Fill;
							l.Stroke = new SolidColorBrush(Color.FromRgb(80, 80, 80));
							l.Y2 = 1;
							l.HorizontalAlignment = HorizontalAlignment.Right;
							l.VerticalAlignment = VerticalAlignment.Top;
							Grid.SetRow(l,6);
							Grid.SetColumn(l, pořadíDne - 1);
							graf.Children.Add(l);
							vykreslenéPrvky.Add(l);

							Line l2 = new Line();
							l2.Width = 1;
							l2.Stretch = Stretch.Fill;
							l2.Stroke = new SolidColorBrush(Color.FromRgb(190, 190, 190));
							l2.Y2 = 1;
							l2.HorizontalAlignment = HorizontalAlignment.Right;
							Grid.SetColumn(l2, pořadíDne - 1);
							Grid.SetRow(l2, 1);
							Grid.SetRowSpan(l2, 5);
							Panel.SetZIndex(l2, 2);
							graf.Children.Add(l2);
							vykreslenéPrvky.Add(l2);
						}

						// A month label is placed when a month closes on a 1st, or on the final
						// day, and names the month that posledníDen belongs to.
						if (kvp.Key.Day == 1 || pořadíDne == průměry.Count) {
							if (pořadíDne != 1) {
								DateTime posledníDen = pořadíDne == průměry.Count && kvp.Key.Day != 1 ? kvp.Key : kvp.Key - TimeSpan.FromDays(1);
								int dnůVMěsíci = posledníDen.Day;
								// In the month of the first grade only the days from that grade
								// onward are plotted: a first grade on 10 March, closed on 1
								// April, gives 31 − 9 = 22 columns.
								if ((kvp.Key - TimeSpan.FromDays(1)).Month == prvníZnámka.Datum.Month) {
									dnůVMěsíci -= prvníZnámka.Datum.Day - 1;
								}
								if (dnůVMěsíci >= 1) {
									TextNaStřed měsíc = new TextNaStřed(JménoMěsíce(posledníDen.Month));
									měsíc.Margin = new Thickness(2, -5, 1, 0);
									Grid.SetColumnSpan(měsíc, dnůVMěsíci);
									// The label starts at that month's day-1 column, clamped to 1
									// for the first month. On the last day it shifts by one,
									// because posledníDen is then the current day.
									int sloupec = pořadíDne - posledníDen.Day;
									// Continuing the example, 1 April is day 23, so 23 − 31 is
									// clamped to 1. If today, 15 May, is day 67, then 67 − 15 + 1
									// gives 53, the column of 1 May.
									if (sloupec < 1) {
										sloupec = 1;
									} else if (pořadíDne == průměry.Count) {
										sloupec++;
									}
									if (sloupec != graf.ColumnDefinitions.Count) {
										Grid.SetColumn(měsíc, sloupec);
										Grid.SetRow(měsíc, 7);
										graf.Children.Add(měsíc);
										vykreslenéPrvky.Add(měsíc);
									}
								}
							}
						}
					}
				}
			}
			// With at most one day there is nothing to plot, so one plain column and a message
			// stand in place of the chart.
			if (průměry.Count <= 1) {
				ColumnDefinition cd = new ColumnDefinition();
				graf.ColumnDefinitions.Add(cd);
				vykreslenéSloupce.Add(cd);

				TextBlock neníNic = new TextBlock();
				neníNic.Text = "Nedostatek dat pro vykreslení grafu.";
				neníNic.TextAlignment = TextAlignment.Center;
				neníNic.VerticalAlignment = VerticalAlignment.Center;
				neníNic.FontStyle = FontStyles.Italic;
				Grid.SetColumn(neníNic, 1);
				Grid.SetRow(neníNic, 2);
				graf.Children.Add(neníNic);
				vykreslenéPrvky.Add(neníNic);
			} else {
				// A fixed 5-pixel column closes the chart after the day columns.
				ColumnDefinition cd = new ColumnDefinition();
				cd.Width = new GridLength(5);
				graf.ColumnDefinitions.Add(cd);
				vykreslenéSloupce.Add(cd);
			}
			// Five horizontal gridlines at the tops of rows 1–5, starting at column 1 and spanning
			// all columns but two, or at least one column.
			for (int i = 1; i <= 5; i++) {
				Line l = new Line();
				l.Stretch = Stretch.Fill;
				l.Stroke = new SolidColorBrush(Color.FromRgb(190, 190, 190));
				l.X2 = 1;
				l.Height = 1;
				l.VerticalAlignment = VerticalAlignment.Top;
				Grid.SetColumn(l, 1);
				Grid.SetRow(l, i);
				int šířka = graf.ColumnDefinitions.Count - 2;
				if (šířka == 0) {
					šířka = 1;
				}
				Grid.SetColumnSpan(l, šířka);
				graf.Children.Add(l);
				vykreslenéPrvky.Add(l);
			}
		}

		/// <summary>
		/// Only updates the percentage label; the chart itself is redrawn by VykreslitZtrátu.
		/// </summary>
		private void ZměnaZtráty(object sender, EventArgs e) {
			ztráta.Content = Math.Round(sliderZtráty.Value) + "%";
		}

		/// <summary>
		/// Redraws using the stored filter, so the selected subject stays in place when the slider
		/// changes.
		/// </summary>
		private void VykreslitZtrátu(object sender, EventArgs e) {
			VykreslitGraf(filtr);
		}

		/// <summary>
		/// Czech month name for 1–12, and Chyba for any other number.
		/// </summary>
		private string JménoMěsíce(int měsíc) {
			switch (měsíc) {
				case 1: return "Leden";
				case 2: return "Únor";
				case 3: return "Březen";
				case 4: return "Duben";
				case 5: return "Květen";
				case 6: return "Červen";
				case 7: return "Červenec";
				case 8: return "Srpen";
				case 9: return "Září";
				case 10: return "Říjen";
				case 11: return "Listopad";
				case 12: return "Prosinec";
			}
			return "Chyba";
		}

		private void PohybMyši(object sender, MouseEventArgs e) {
			označeno.Visibility = Visibility.Visible;
			Rectangle prázdnýObdélník = (Rectangle) sender;
			int sloupec = Grid.GetColumn(prázdnýObdélník);
			Point pozice = e.GetPosition(prázdnýObdélník);
			// Each day's point sits on its column's left edge, so a pointer in the right half of a
			// column selects the next day. Column n shows the nth tooltip, so the right half of
			// the last day column reaches the final day.
			if (pozice.X > prázdnýObdélník.ActualWidth/2) {
				sloupec += 1;
			}
			Grid.SetColumn(označeno, sloupec);

			MůjToolTip nový = toolTipy.ElementAt(sloupec - 1).Value;

			// The tooltip is swapped only when the selected day changes, so small moves near the
			// same day do not re-add it.
			if (vykreslenýToolTip != nový) {
				vykreslení.Children.Remove(vykreslenýToolTip);
				vykreslení.Children.Add(nový);
				vykreslenýToolTip = nový;
				PoziceToolTipu();
			}
		}

		/// <summary>
		/// Hides the marker and removes the tooltip when the pointer leaves a day's hit area.
		/// </summary>
		private void OdjetíMyši(object sender, MouseEventArgs e) {
			označeno.Visibility = Visibility.Hidden;
			vykreslení.Children.Remove(vykreslenýToolTip);
			vykreslenýToolTip = null;
		}

		private void PoziceToolTipu() {
			if (vykreslenýToolTip != null) {
				var odsazení = new Thickness(5, 0, 16, 10);
				Point pozice = Mouse.GetPosition(vykreslení);

				Thickness pos;
				// The margin is cleared first so the measured size is not affected by the old
				// offset.
				vykreslenýToolTip.Margin = pos = new Thickness();
				UpdateLayout(); //Stále nechápu proč, ale bez tohoto neběží kontrola "pos.Top + vykreslenýToolTip.ActualHeight > vykreslení.ActualHeight", která ToolTipy okrajuje do hlavní oblasti
				// The tooltip goes 16 to the right of and 10 below the pointer. If it would pass
				// the right edge it flips to the pointer's left: with the pointer at 300, a width
				// of 200 and an area of 450, 516 > 450, so the left margin becomes 95.
				pos.Left = pozice.X + odsazení.Right;
				if (pos.Left + vykreslenýToolTip.ActualWidth > vykreslení.ActualWidth) {
					pos.Left = pozice.X - vykreslenýToolTip.ActualWidth - odsazení.Left;
				}
				pos.Top = pozice.Y + odsazení.Bottom;
				// Past the bottom it is pinned to the bottom edge, but never above the top.
				if (pos.Top + vykreslenýToolTip.ActualHeight > vykreslení.ActualHeight) {
					pos.Top = vykreslení.ActualHeight - vykreslenýToolTip.ActualHeight;
					if (pos.Top < 0) {
						pos.Top = 0;
					}
				}
				vykreslenýToolTip.Margin = pos;
			}
		}

		/// <summary>
		/// Re-runs placement so the shown tooltip follows the pointer.
		/// </summary>
		private void ZměnaPoziceToolTipu(object sender, MouseEventArgs e) {
			PoziceToolTipu();
		}

		/// <summary>
		/// Dots for whole grades stay on a row edge. Fractional ones are moved down by their
		/// fraction of the row height: 1.5 sits in row 4, whose top edge is grade 2, and moves half
		/// a row down. Because it reads ActualHeight, it only has an effect after layout.
		/// </summary>
		private void ZměnaVelikosti(object sender, EventArgs e) {
			foreach (KeyValuePair<double, Ellipse> kvp in známky) {
				if (kvp.Key%1 != 0) {
					Thickness t = kvp.Value.Margin;
					t.Top = graf.RowDefinitions[Grid.GetRow(kvp.Value)].ActualHeight*(1 - kvp.Key%1) - Math.Ceiling(kvp.Value.Height/2) + 1;
					kvp.Value.Margin = t;
				}
			}
		}
	}
}
