/*
 * Lets the user pick buildings, choose one of the building settings marked with
 * UmiSettingAttribute and enter a value that is applied to every picked building. The list of
 * settings is found by reflection when the command is constructed, and the value prompt depends on
 * the property type: string, nullable int, nullable double or bool. After the update the document
 * is marked modified, previews of the picked buildings are reloaded for floor and window settings,
 * and the settings view model refreshes its properties.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Umi.Core;
using Umi.RhinoServices;
using Umi.RhinoServices.ObjectSettings;
using Umi.RhinoServices.Context;
using Umi.RhinoMaster.Services;
using Umi.RhinoMaster.ViewModels;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("012f61a2-0943-4bfc-a852-3ea920ffdb17")]
    public class UmiSetBuildingSetting : UmiCommand
    {
        /// <summary>
        /// Filled once in the constructor; the option list index chosen by the user maps directly
        /// into this array.
        /// </summary>
        private readonly PropertyInfo[] knownSettings;

        public UmiSetBuildingSetting()
        {
            knownSettings = typeof(CommonBuildingSettings).GetProperties()
                .Where(p => p.GetCustomAttribute(typeof(UmiSettingAttribute)) != null)
                .ToArray();
        }

        public override string EnglishName => nameof(UmiSetBuildingSetting);

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            try
            {
                // Only breps and extrusions can be picked as buildings.
                var res = RhinoGet.GetMultipleObjects("Select buildings", false, ObjectType.Brep | ObjectType.Extrusion, out var objRefs);
                if (res != Result.Success)
                    return res;

                var getOption = new GetOption();
                getOption.SetCommandPrompt("Specify setting");
                getOption.AddOptionList("SettingName", knownSettings.Select(p => p.Name), 0);
                // Pressing Enter without choosing returns Nothing, which is treated below as
                // choosing index 0, the first known setting.
                getOption.AcceptNothing(true);
                var optRes = getOption.Get();
                if (optRes != GetResult.Option && optRes != GetResult.Nothing)
                    return Result.Cancel;
                int knownSettingIndex = optRes == GetResult.Option ? getOption.Option().CurrentListOptionIndex : 0;

                var prop = knownSettings[knownSettingIndex];
                // GetOrCreate gives each picked object a settings record even if it had none yet.
                var settings = objRefs.Select(o => context.BuildingSettings.GetOrCreate(o.ObjectId)).ToArray();

                // The distinct values across the selection decide the default: one shared value is
                // offered as the default, while mixed values fall back to null, 0 or false.
                var values = settings.Select(s => prop.GetValue(s)).Distinct().ToArray();

                // If the property type matches none of the branches below, newValue stays null and
                // that null is what gets set.
                object newValue = null;
                if (prop.PropertyType == typeof(string))
                {
                    string value = values.Length == 1 ? (string)values[0] : null;
                    res = RhinoGet.GetString("Enter setting", true, ref value);
                    // Accepting nothing at the string prompt clears the setting to null.
                    if (res == Result.Nothing)
                        value = null;
                    else if (res != Result.Success)
                        return res;
                    newValue = value;
                }
                else if (prop.PropertyType == typeof(int?))
                {
                    int? value = values.Length == 1 ? (int?)values[0] : null;
                    // An unset or mixed value is shown as 0; pressing Enter with nothing stores
                    // null, so the setting can be returned to unset.
                    int val = value ?? 0;
                    res = RhinoGet.GetInteger("Enter setting", true, ref val);
                    if (res == Result.Nothing)
                        value = null;
                    else if (res != Result.Success)
                        return res;
                    else
                        value = val;
                    newValue = value;
                }
                else if (prop.PropertyType == typeof(double?))
                {
                    double? value = values.Length == 1 ? (double?)values[0] : null;
                    // Works like the integer branch: 0 is shown for unset or mixed values, and
                    // Nothing stores null.
                    double val = value ?? 0;
                    res = RhinoGet.GetNumber("Enter setting", true, ref val);
                    if (res == Result.Nothing)
                        value = null;
                    else if (res != Result.Success)
                        return res;
                    else
                        value = val;
                    newValue = value;
                }
                else if (prop.PropertyType == typeof(bool))
                {
                    bool value = values.Length == 1 && (bool)values[0];
                    // Bool has no null path; mixed values default to false, and because nothing is
                    // not accepted, any result other than Success returns.
                    res = RhinoGet.GetBool("Enter setting", false, "False", "True", ref value);
                    if (res != Result.Success)
                        return res;
                    newValue = value;
                }

                // The setter is applied through the context to each selected settings record,
                // identified by its Guid.
                context.ApplySettingsUpdates(settings.Select(s => s.Guid).ToList(), s => prop.SetValue(s, newValue));
                doc.Modified = true;

                // Changes to floor-to-floor height, floor strictness or any window-to-wall ratio
                // reload the picked buildings' previews; other settings skip this step.
                if (prop.Name == nameof(CommonBuildingSettings.FloorToFloorHeight)
                    || prop.Name == nameof(CommonBuildingSettings.FloorToFloorStrict)
                    || prop.Name == nameof(CommonBuildingSettings.WindowToWallRatioE)
                    || prop.Name == nameof(CommonBuildingSettings.WindowToWallRatioN)
                    || prop.Name == nameof(CommonBuildingSettings.WindowToWallRatioS)
                    || prop.Name == nameof(CommonBuildingSettings.WindowToWallRatioW)
                    || prop.Name == nameof(CommonBuildingSettings.WindowToWallRatioRoof))
                {
                    var objRefIds = objRefs.Select(o => o.ObjectId).ToList();
                    ServiceContainer.SafeInstance.BuildingPreviewEventProducer.LoadBuildings(objRefIds);
                }

                // Instance can be null, in which case there is no view model to refresh.
                BuildingSettingsViewModel.Instance?.RefreshAllProperties();
                return Result.Success;
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("Internal UMI error: {0}", ex.Message);
                return Result.Failure;
            }
        }
    }
}
