/*
 * WPF window loaded from XAML that gives same-assembly code access to its text box.
 */
using Rhino;
using System.Windows;
using System.Windows.Controls;

namespace Umi.Mobility
{
    public partial class MobilityReportWindow : Window
    {
        public MobilityReportWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by InitializeComponent in the constructor.
        /// </summary>
        internal TextBox ReportBox => textBox;
    }
}
