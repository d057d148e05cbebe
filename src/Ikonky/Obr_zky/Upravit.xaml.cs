using System.Windows.Controls;

namespace Známky.Ikonky.Obrázky {
    /// <summary>
    /// Vykreslí ikonu upravení
    /// </summary>
    public partial class Upravit : Canvas {
        /// <summary>
        /// Drawing content comes entirely from the XAML.
        /// </summary>
        public Upravit() {
            InitializeComponent();
        }
    }
}
