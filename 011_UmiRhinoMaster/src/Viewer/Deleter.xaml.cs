/*
 * Gets a view model only when UmiContext.Current exists, passing Close so the window closes once a
 * deletion finishes.
 */
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.Viewer
{
	public partial class Deleter 
	{
		public Deleter()
		{
			InitializeComponent();

			if (UmiContext.Current != null)
			{
				this.DataContext = new DeleterViewModel(UmiContext.Current, this.Close);
			}
		}
	}
}
