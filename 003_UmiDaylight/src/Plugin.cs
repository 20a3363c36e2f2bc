/*
 * Connects daylight results to the UMI host inside Rhino. OnLoad builds the shared services: a
 * deletion tracker, the simulation control, and a visualization manager whose floor and sensor
 * conduits read ResultSet.Current and the live building IDs on demand. Opening a project loads
 * saved results, trims them to existing buildings, starts selection tracking and hooks document
 * saves. Closing the project undoes each of these steps. DaylitArea is reported as the
 * floor-area-weighted sDA of the given buildings.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Rhino;
using Rhino.PlugIns;
using Umi.Daylight.Properties;
using Umi.Daylight.RadiusFiltering;
using Umi.Daylight.ResultsVisualization;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Summarization;

namespace Umi.Daylight
{
	public class Plugin : UmiModule
	{
		private UserControl simulationControl;

		public static Plugin Instance { get; private set; }

		public Plugin()
		{
			// A second construction throws, so Instance always refers to the first Plugin created.
			if (Instance is not null)
			{
				throw new System.InvalidOperationException("Only one instance of the UMI Daylighting plugin can be instantiated");
			}
			
			Instance = this;
		}

		internal ResultsVisualizationManager ResultsVisualizationManager { get; private set; }
		
		protected override UserControl ModuleControl => simulationControl;

		protected override System.Tuple<Bitmap, ImageFormat> TabHeaderIcon =>
			System.Tuple.Create(Resources.simulation_icon, ImageFormat.Png);

		protected override string TabHeaderToolTip => "Daylighting";

		public static event System.EventHandler Loaded;

		/// <summary>
		/// Only buildings with an sDA entry count, because Join keeps matches alone. Example: 100
		/// m² at 0.5 and 300 m² at 0.9 give (50 + 270) / 400 = 0.8.
		/// </summary>
		public override IEnumerable<FeatureProperty> FeatureProperties(IEnumerable<IUmiBuilding> featureComponents,
			UmiContext context)
		{
			// Get the daylighting area weights for each building
			var weightedBuildings =
				ResultSet.Current.BuildingSdas
				.Join(featureComponents,
					kvp => kvp.Key,
					component => component.Id,
					(kvp, component) => (component.GrossFloorArea, kvp.Value))
				.ToArray();

			// Calculate the daylit area
			double? totalArea = weightedBuildings.Sum(x => x.GrossFloorArea);
			// With no matched buildings the area sum is 0, and no property is yielded instead of
			// dividing by zero.
			if (totalArea != 0)
			{
				yield return new FeatureProperty("DaylitArea",
					weightedBuildings.Sum(x => x.GrossFloorArea * x.Value) / totalArea);
			}
		}

		internal DeletionTracker DeletionTracker { get; private set; }

		protected override Color? Falsecolor(IUmiBuilding building)
		{
			return ResultsVisualizationManager.GetBuildingFalsecolor(building);
		}

		protected override LoadReturnCode OnLoad(ref string errorMessage)
		{
			// GetCurrentBuildingIdStrings reads DeletionTracker, so the tracker must exist before
			// the conduits first call it.
			DeletionTracker = new DeletionTracker();
			simulationControl = new SimulationControl();
			
			// The lambdas read ResultsVisualizationManager only when invoked, after this
			// assignment has finished.
			ResultsVisualizationManager = new ResultsVisualizationManager(
				new BuildingRenderElisionConduit(Umi.RhinoServices.UmiEvents.UmiEventSource.Instance),
				new FloorConduit(() => ResultsVisualizationManager.CurrentMetric,
					() => ResultSet.Current,
					GetCurrentBuildingIdStrings),
				new SensorConduit(() => ResultsVisualizationManager.CurrentMetric,
					() => ResultSet.Current,
					GetCurrentBuildingIdStrings),
				() => ResultSet.Current
			);
			
			// Raised once the managers exist, so handlers can use them.
			Loaded?.Invoke(this, new System.EventArgs());
			RhinoApp.Closing += OnAppClosing;
				
			RadiusFilter.Instance.Radius = 100;
			RadiusPreviewer.Instance.AttachToEventSource(Umi.RhinoServices.UmiEvents.UmiEventSource.Instance);

			return base.OnLoad(ref errorMessage);
		}
		
		/// <summary>
		/// Removes the temporary daylight folder recursively; any failure is swallowed so that
		/// closing carries on.
		/// </summary>
		private void OnAppClosing(object sender, System.EventArgs e)
		{
			if (Directory.Exists(Constants.TempFileDir))
			{
				try
				{
					Directory.Delete(Constants.TempFileDir, true);
				}
				catch { }
			}
		}

		protected override void OnProjectOpened(UmiContext e)
		{
			// Always load up the results if they are present
			var buildings = e.Buildings.All;
			
			try
			{
				// FromUmiContext returns an empty set when no results file exists; pruning drops
				// results for buildings no longer in the project. If loading throws, Current keeps
				// its previous value.
				ResultSet.Current = ResultSet.FromUmiContext(e).PrunedAgainst(buildings);
			}
			catch (System.Exception ex)
			{
				RhinoApp.WriteLine($"UMI daylight error: The detailed results set could not be loaded from the bundle " +
				                   $"({ex.Message}). Results falsecoloring will not be available until a simulation is re-run.");
			}
			
			SelectionManager.Instance.IsListeningToRhinoEvents = true;

			// Paired with the removal in OnProjectClosed, so results are written only while a
			// project is open.
			RhinoDoc.BeginSaveDocument += OnBeginSaveDocument;
				
			DeletionTracker.Reset();
			ResultsVisualizationManager.OnProjectOpened(e);
		}

		protected override void OnProjectClosed()
		{
			// Assigning Current raises CurrentResultsUpdated, so listeners clear their display.
			ResultSet.Current = new ResultSet();

			RhinoDoc.BeginSaveDocument -= OnBeginSaveDocument;
			
			DeletionTracker.Reset();
			ResultsVisualizationManager.OnProjectClosed();
			
			SelectionManager.Instance.IsListeningToRhinoEvents = false;
		}

		protected override void OnModuleTabSelectionChanged(bool isSelected)
		{
			// Results conduits draw only while this module's tab is selected.
			ResultsVisualizationManager.AreDisplayConduitsEnabled = isSelected;
			base.OnModuleTabSelectionChanged(isSelected);
		}

		/// <summary>
		/// Building IDs in the open project minus those recorded as deleted, as strings. Returns an
		/// empty set when no project is open.
		/// </summary>
		private HashSet<string> GetCurrentBuildingIdStrings()
		{
			return new HashSet<string>(UmiContext.Current?.Buildings.All.Select(b => b.Id)
				.Except(DeletionTracker.DeletedObjectIds)
				.Select(id => id.ToString()) ?? Enumerable.Empty<string>());
		}

		private static void OnBeginSaveDocument(object sender, DocumentSaveEventArgs e)
		{
			// Exporting only a selection does not rewrite the results file.
			if (e.ExportSelected)
				return;

			ResultSet.Current.SaveToCurrentContext();
		}
	}
}
