/*
 * Delete icon drawn on a Canvas; its content comes from XAML loaded by InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Známky.Ikonky.Obrázky
{
    public partial class Smazat : Canvas
    {
        public Smazat()
        {
            InitializeComponent();
        }
    }
}
