using System.Windows.Controls;

namespace Známky.Stránky {
    /// <summary>
    /// Stránka nápovědy
    /// </summary>
    public partial class Nápověda : UserControl {
        public Nápověda() {
            InitializeComponent();

            // Odsadit obsah kvůli scrollbaru
            Margin = new(0, -7, -System.Windows.SystemParameters.ScrollWidth, 0);
        }
    }
}
