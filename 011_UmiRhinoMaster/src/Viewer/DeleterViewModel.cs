/*
 * Backs the deletion window. It lists every series name from the context database as a checkable
 * entry and, on command, deletes the checked names through the database, then closes through the
 * supplied action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.Viewer
{
	internal class DeleterViewModel
	{
		private readonly UmiContext context;
		private readonly Action onFinished;
		private readonly ICollection<DeletionEntry> root;

		public DeleterViewModel(UmiContext context, Action closeAction)
		{
			this.DeleteSelectionCommand = new RelayCommand(this.DeleteSelectedEntries);
			this.context = context;
			this.onFinished = closeAction;

			// Entries are created with no children; only top-level entries are built here.
			this.root = context.Database
				.GetAllSeriesNames()
				.Select(name => new DeletionEntry(name, children: null))
				.ToArray();
		}

		public ICommand DeleteSelectionCommand { get; private set; }
		public IEnumerable<DeletionEntry> RootDeletionEntries => this.root;

		/// <summary>
		/// A checked entry contributes its own name, an indeterminate (null) entry contributes the
		/// names of its checked children, and an unchecked entry adds nothing.
		/// </summary>
		private void DeleteSelectedEntries()
		{
			try
			{
				var namesToDelete = new List<string>();
				foreach (var entry in this.RootDeletionEntries)
				{
					if (entry.IsChecked.HasValue && entry.IsChecked.Value == true)
					{
						namesToDelete.Add(entry.Content);
					}
					else if (entry.IsChecked == null)
					{
						namesToDelete.AddRange(entry.Children.Where(e => e.IsChecked == true).Select(e => e.Content));
					}
				}
				// The count reported to the Rhino command line is the value DeleteSeries returns.
				var total = context.Database.DeleteSeries(namesToDelete);
				Rhino.RhinoApp.WriteLine($"Removed {total} objects from the database.");
			}
			catch (Exception ex)
			{
				MessageBox.Show(messageBoxText: $"Error pruning the database: {ex.Message}", caption: "Error pruning database", button: MessageBoxButton.OK, icon: MessageBoxImage.Error);
			}
			finally
			{
				// Runs after both success and error, so the window closes either way.
				this.onFinished();
			}
		}
	}
}
