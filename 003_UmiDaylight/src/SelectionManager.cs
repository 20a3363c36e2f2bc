/*
 * Tracks which UMI buildings are selected in Rhino and reports their area-weighted cDA and sDA.
 * While listening, Rhino's select, deselect and clear events keep a map from object ID to name and
 * gross floor area. Objects that are not UMI buildings are ignored. Each change raises
 * SelectionChanged. Results come from the supplied function on every read, so they follow
 * ResultSet.Current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Umi.RhinoServices.Context;

namespace Umi.Daylight
{
	internal class SelectionManager
	{
		private readonly Func<ResultSet> results;
		private bool isListeningToRhinoEvents = false;
		private readonly Dictionary<Guid, ObjectEntry> selectedObjects  = new Dictionary<Guid, ObjectEntry>();
		
		public SelectionManager(Func<ResultSet> results)
		{
			this.results = results;
		}

		public event System.EventHandler SelectionChanged;

		public static SelectionManager Instance { get; } = new SelectionManager(() => ResultSet.Current);

		public bool IsListeningToRhinoEvents
		{
			get => isListeningToRhinoEvents;
			set
			{
				// Repeated values are ignored, so handlers are never attached twice.
				if (isListeningToRhinoEvents == value) return;
				
				if (value)
				{
					SubscribeToRhinoEvents();
				}
				else
				{
					UnsubscribeFromRhinoEvents();
				}
			}
		}

		/// <summary>
		/// Example: 200 m² at 0.5 and 100 m² at 1.0 give (100 + 100) / 300 ≈ 0.667. Null with no
		/// selection or no results. Area of selected buildings without a result still counts in the
		/// divisor.
		/// </summary>
		public double? SelectedCda =>
			SelectedWeightedMetricSum(results()?.BuildingAverageCdas) / TotalSelectedArea;

		public double? SelectedSda => 
			SelectedWeightedMetricSum(results()?.BuildingSdas) / TotalSelectedArea;

		public string SelectedName
		{
			get
			{
				if (selectedObjects.Count == 0)
					return "(no selection)";

				if (selectedObjects.Count == 1)
					return (selectedObjects.Single().Value.Name ?? "(unnamed object)");

				return "(multiple objects selected)";
			}
		}

		public int SelectedObjectCount => selectedObjects.Count;

		private double TotalSelectedArea => selectedObjects.Values.Sum(e => e.Area);

		private double? SelectedWeightedMetricSum(IReadOnlyDictionary<Guid, double> againstResults)
		{
			if (againstResults is null)
				return null;
			
			if (!selectedObjects.Any())
				return null;

			// Inner join on building Guid: each matched entry contributes its area times its
			// metric.
			return selectedObjects.Join(againstResults,
					entryKvp => entryKvp.Key,
					guidMetricKvp => guidMetricKvp.Key,
					(entryKvp, guidMetricKvp) => entryKvp.Value.Area * guidMetricKvp.Value)
				.Sum();
		}

		private void SubscribeToRhinoEvents()
		{
			RhinoDoc.SelectObjects += OnAddToSelection;
			RhinoDoc.DeselectObjects += OnRemoveFromSelection;
			RhinoDoc.DeselectAllObjects += OnClearSelection;

			isListeningToRhinoEvents = true;
		}

		private void UnsubscribeFromRhinoEvents()
		{
			RhinoDoc.SelectObjects -= OnAddToSelection;
			RhinoDoc.DeselectObjects -= OnRemoveFromSelection;
			RhinoDoc.DeselectAllObjects -= OnClearSelection;
			
			isListeningToRhinoEvents = false;
		}
		
		private void OnAddToSelection(object sender, Rhino.DocObjects.RhinoObjectSelectionEventArgs e)
		{
			foreach (var rhinoObject in e.RhinoObjects)
			{
				// Removing first keeps Add from throwing when an object is selected again and
				// refreshes its area. UmiContext.Current is dereferenced here; listening is
				// switched on only while a project is open.
				this.selectedObjects.Remove(rhinoObject.Id);
				var gfa = UmiContext.Current.Buildings.TryGet(rhinoObject.Id)?.GrossFloorArea;

				if (gfa.HasValue)
				{
					selectedObjects.Add(rhinoObject.Id, new ObjectEntry(rhinoObject.Name,
						gfa.Value));
				}
			}

			SelectionChanged?.Invoke(this, new System.EventArgs());
		}

		private void OnRemoveFromSelection(object sender, Rhino.DocObjects.RhinoObjectSelectionEventArgs e)
		{
			foreach (var rhinoObject in e.RhinoObjects)
			{
				this.selectedObjects.Remove(rhinoObject.Id);
			}
			
			SelectionChanged?.Invoke(this, new System.EventArgs());
		}

		private void OnClearSelection(object sender, RhinoDeselectAllObjectsEventArgs e)
		{
			selectedObjects.Clear();
			SelectionChanged?.Invoke(this, new System.EventArgs());
		}
		
		/// <summary>
		/// Name and area are captured at selection time; later changes show only after the object
		/// is selected again.
		/// </summary>
		private struct ObjectEntry
		{
			public ObjectEntry(string name, double area)
			{
				Name = name;
				Area = area;
			}

			public double Area { get; }

			public string Name { get; }
		}
	}
}
