/*
 * A WPF window that binds to the view model passed to its constructor, and can move keyboard focus
 * to the prefix text box declared in its XAML.
 */
using System.Windows;
using Umi.RhinoMaster.ViewModels;

namespace Umi.RhinoMaster.Controls
{
    /// <summary>
    /// Interaction logic for MultinamePrompt.xaml
    /// </summary>
    public partial class MultinamePrompt : Window
    {
        public MultinamePrompt(MultinamePromptViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        public void SetPrefixBoxFocus()
        {
            tbPrefix.Focus();
        }
    }
}
