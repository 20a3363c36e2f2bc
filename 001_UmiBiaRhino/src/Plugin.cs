/*
 * Registers the Harvest module with the host: it supplies the tab's control, tooltip and icon, two
 * farm energy simulators, and a per-building false color taken from the color of that building's
 * vegetable. On load it sets the default foodprint, creates the shared panel view model and then
 * connects that view model to the results cache. Each of these two steps writes its own exception
 * to the Rhino command line, and loading continues. Opening a project later replaces the foodprint
 * with the one stored in the project and rebuilds the results cache from that project's context.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

using Rhino;

using Umi.RhinoServices.Energy;
using Umi.Bia.Extensions;
using Umi.Bia.Rhino.Extensions;
using Umi.Bia.Rhino.Panel;
using Umi.Bia.Results;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.UmiEvents;

namespace Umi.Bia.Rhino
{
    public class Plugin : UmiModule
    {
        public Plugin()
        {
            // The constructor publishes the object as the static Instance, so other code can reach
            // the loaded plugin.
            Instance = this;
        }

        public static Plugin Instance { get; private set; }

        protected override System.Windows.Controls.UserControl ModuleControl => new Panel.BiaControl();

        protected override string TabHeaderToolTip => "Harvest";

        public override IEnumerable<EnergySimulator> EnergySimulators
        {
            get
            {
                // Each enumeration yields the shared singleton simulator first, then a newly
                // created greenhouse simulator.
                FarmSimulator simulator = FarmSimulator.Instance;
                FarmSimulator greenhouse = new FarmSimulator("HARVEST Greenhouse Simulator");
                yield return simulator;
                yield return greenhouse;
            }
        }

        protected override Tuple<Bitmap, ImageFormat> TabHeaderIcon =>
            Tuple.Create(Properties.Resources.Tomato, ImageFormat.Png);

        protected override Color? Falsecolor(Umi.RhinoServices.Buildings.IUmiBuilding building)
        {
            var vegetableName = building.VegetableName();
            return VegetableManager.Instance.VegetableColor(vegetableName);
        }

        protected override global::Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
        {
            try
            {
                VegetableManager.Instance.Foodprint = Foodprint.Default;
                PanelViewModel.Instance = new PanelViewModel(VegetableManager.Instance);
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine(ex.Message);
            }

            try
            {
                PanelViewModel.Instance.ConnectResultsCache(ResultsCache.Instance);
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine(ex.Message);
            }

            UmiEventSource.Instance.ProjectOpened += (s, context) =>
            {
                VegetableManager.Instance.Foodprint = context.LoadFoodprint();
                ResultsCache.Instance.RebuildFrom(context);
            };

            return base.OnLoad(ref errorMessage);
        }
    }
}
