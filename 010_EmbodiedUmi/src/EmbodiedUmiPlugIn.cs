using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Controls;
using Rhino;
using Rhino.PlugIns;
using Umi.Core;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;

namespace EmbodiedUmi
{
    /// <summary>
    /// The "Lifecycle" module: a tab hosting EmbodiedCalWFC, the embodied energy and carbon
    /// results keyed by building id, and the project events that load and clear them.
    /// </summary>
    public class EmbodiedUmiPlugIn : UmiModule
    {
        private readonly UserControl wpfControl;
        private readonly EmbodiedCalWFC winFormsControl = new EmbodiedCalWFC();

        public EmbodiedUmiPlugIn()
        {
            wpfControl = new WinFormsWrapper(winFormsControl);
            Instance = this;
        }

        public static EmbodiedUmiPlugIn Instance { get; private set; }

        internal IDictionary<string, UmiObject> Results { get => Simulation.Results; private set => Simulation.Results = value; }

        protected override UserControl ModuleControl => wpfControl;

        protected override string TabHeaderToolTip => "Lifecycle";

        protected override Color? Falsecolor(IUmiBuilding building) => EVisualizationManager.Falsecolor(building);

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            RhinoDoc.SelectObjects += OnSelectionChanged;
            RhinoDoc.DeselectObjects += OnSelectionChanged;
            RhinoDoc.DeselectAllObjects += OnSelectionChanged;

            return base.OnLoad(ref errorMessage);
        }

        protected override void OnProjectOpened(UmiContext context)
        {
            foreach (var obj in context.GetObjects().Where(o => o.Data?.ContainsKey(Simulation.BuildingEnergy) == true))
            {
                Results[obj.Id] = obj;
            }
            winFormsControl.UpdateQuickResults();
        }

        protected override void OnProjectClosed()
        {
            Results = new Dictionary<string, UmiObject>();
            new EVisualizationManager().ClearResults();
        }

        /// <summary>
        /// The button captions choose between all and selected buildings, so they follow the
        /// selection together with the quick result.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            winFormsControl.UpdateButtonSim();
            winFormsControl.UpdateButtonCol();
            winFormsControl.UpdateButtonExp();
            winFormsControl.UpdateQuickResults();
        }
    }
}
