using System.Windows;

namespace QUOTE2021
{
    /// <summary>
    /// Shown while "Carica fatture" reads the invoice workbook.
    /// </summary>
    public partial class WaitWindow : Window
    {
        public WaitWindow()
        {
            InitializeComponent();
        }
    }
}
