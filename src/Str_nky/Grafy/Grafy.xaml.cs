/*
 * Casts the shared data object to Data.Data and shows an average-trend chart (VývojPrůměru) built
 * from it.
 */
using System.Windows.Controls;

namespace Známky.Stránky.Grafy {
    /// <summary>
    /// Stránka grafů
    /// </summary>
    public partial class Grafy : UserControl {

        Data.Data data;

        public Grafy(object objData) {
            InitializeComponent();
            data = (Data.Data)objData;
            // Vykreslit karty
            vykreslení.Children.Add(new VývojPrůměru(data));
        }
    }
}
