/*
 * Window listing summary entries in a tree; selecting an item zooms the active Rhino document to
 * that entry and selects it.
 */
namespace Umi.RhinoMaster;

using System.Windows;
using System.Windows.Controls;

using Umi.RhinoMaster.ViewModels;
using Umi.RhinoServices.Buildings;

public partial class ObjectsSummaryWindow : Window
{
  public ObjectsSummaryWindow()
  {
    InitializeComponent();
  }

  private void TreeView_Selected(object sender, RoutedEventArgs e)
  {
    var buildingNode = (ObjectsSummaryEntryViewModel)(((TreeViewItem)e.OriginalSource).DataContext);
    buildingNode.ZoomToAndSelect(Rhino.RhinoDoc.ActiveDoc);
  }
}
