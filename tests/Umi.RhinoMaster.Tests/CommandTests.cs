/*
 * Runs the plug-in's Rhino commands as script strings, the way they would be typed on Rhino's
 * command line, against the fresh document that Host creates for each test. Each test then checks
 * what the command changed: document objects, the open project's settings caches or database, or
 * shared singletons. Most tests first open a project with Open and make buildings with Building,
 * because the building commands read the current UmiContext. Tests that touch process-wide state,
 * such as ParallelismSettings.Current or the weather notifier, restore it in a finally block so
 * later tests start from the same state.
 */
using Basilisk.Core;
using Rhino.Commands;
using Rhino.Geometry;
using Umi.RhinoMaster.ViewModels;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.ObjectSettings;
using Umi.RhinoServices.Parallelism;
using Umi.RhinoServices.Templates;
using Umi.RhinoServices.Weather;
using Xunit;

namespace Umi.RhinoMaster.Tests;

/// <summary>
/// Host's constructor runs _New before each test, and Dispose clears UmiContext.Current and deletes
/// the temp folder, so no test sees another's document or project.
/// </summary>
public class CommandTests : Host
{
    [Fact]
    public void Multiname_numbers_the_selected_objects_after_the_prefix()
    {
        // Two 10 x 10 x 3 boxes, the second shifted 20 along x so they don't touch; no project is
        // opened and the boxes are on no umi layer, as renaming needs only a selection.
        var ids = Enumerable.Range(0, 2).Select(i => Doc.Objects.Add(Brep.CreateFromBox(new BoundingBox(new Point3d(i * 20, 0, 0), new Point3d(i * 20 + 10, 10, 3))))).ToArray();
        Doc.Objects.Select(ids);

        // The leading hyphen runs the command in its scripted form, so the prefix comes from the
        // quoted text instead of a dialog; the quotes keep the space in Block A.
        Assert.Equal(Result.Success, Run("-UmiMultiname \"Block A\""));
        // Numbers start at 1, in the order the ids were added: the first box becomes Block A 1 and
        // the second Block A 2.
        Assert.Equal(new[] { "Block A 1", "Block A 2" }, ids.Select(id => Doc.Objects.FindId(id).Attributes.Name));
    }

    [Fact]
    public void Set_building_setting_applies_the_value_to_every_selected_building()
    {
        var context = Open(Templates());
        // Both buildings start on Office, so finding Shed on each proves the command wrote every
        // selected one.
        var ids = new[] { Building("Office"), Building("Office", x: 20) };
        Doc.Objects.Select(ids);

        // The option SettingName=TemplateName chooses which setting receives the following value,
        // Shed.
        Assert.Equal(Result.Success, Run("-UmiSetBuildingSetting SettingName=TemplateName Shed"));
        // Read from context.Buildings, the resolved buildings, so the new name must have reached
        // them and not only the settings cache.
        Assert.All(ids, id => Assert.Equal("Shed", context.Buildings.TryGet(id).TemplateName));
    }

    [Fact]
    public void Set_building_setting_sets_a_yes_or_no_setting_to_the_answer()
    {
        var context = Open(Templates());
        var id = Building("Office");
        Doc.Objects.Select(id);

        // True answers the yes/no value for a boolean setting; only the stored result is checked.
        Run("-UmiSetBuildingSetting SettingName=FloorToFloorStrict True");

        Assert.True(context.BuildingSettings.TryGet(id).FloorToFloorStrict);
    }

    [Fact]
    public void Select_all_buildings_selects_the_visible_buildings_only()
    {
        Open(Templates());
        var shown = Building("Office");
        var hidden = Building("Office", x: 20);
        // A visible box off the buildings layer, which must not be picked up.
        var other = Doc.Objects.Add(Brep.CreateFromBox(new BoundingBox(new Point3d(40, 0, 0), new Point3d(50, 10, 3))));
        // Hiding the second building is the only thing that should keep it out of the selection.
        Doc.Objects.Hide(hidden, true);

        Run("UmiSelectAllBuildings");

        // GetSelectedObjects(false, false) leaves out lights and grips; only the shown building
        // remains, not the hidden one nor the plain box.
        Assert.Equal(new[] { shown }, Doc.Objects.GetSelectedObjects(false, false).Select(o => o.Id));
    }

    [Fact]
    public void Select_buildings_with_invalid_geometry_selects_those_that_are_not_solids()
    {
        Open(Templates());
        Building("Office");
        // Four corner points give a single flat surface, an open Brep rather than a closed solid;
        // 0.001 is the tolerance passed to CreateFromCornerPoints.
        var open = Building("Office", geometry: Brep.CreateFromCornerPoints(new Point3d(20, 0, 0), new Point3d(30, 0, 0), new Point3d(30, 10, 0), new Point3d(20, 10, 0), 0.001));

        Run("UmiSelectBuildingsWithInvalidGeometry");

        Assert.Equal(new[] { open }, Doc.Objects.GetSelectedObjects(false, false).Select(o => o.Id));
    }

    [Fact]
    public void Purge_clears_only_template_names_missing_from_the_library()
    {
        var context = Open(Templates());
        var kept = Building("Office");
        // Templates() holds only Office and Shed, so Warehouse names no template in the library
        // and is the dangling assignment.
        var dangling = Building("Warehouse", x: 20);
        // Flushing first puts both assignments in the database, so the last assertion shows the
        // purge changed the stored row as well as the cache.
        context.FlushAllSettingsCaches();

        Run("UmiPurgeDanglingTemplateAssignments");

        // Office is kept and the dangling name becomes null.
        Assert.Equal(("Office", null), (context.BuildingSettings.TryGet(kept).TemplateName, context.BuildingSettings.TryGet(dangling).TemplateName));
        // The snapshot is read back from the database the caches were flushed to.
        Assert.Null(context.GetSettingsSnapshot<CommonBuildingSettings>().TryGet(dangling).TemplateName);
    }

    [Fact]
    public void Reserve_cores_stores_the_count()
    {
        try
        {
            // The count goes to the shared ParallelismSettings.Current rather than to a project,
            // which is why no project is opened and the finally block resets it to 0.
            Run("-UmiReserveCores 2");
            Assert.Equal(2, ParallelismSettings.Current.ReservedCoreCount);
        }
        finally { ParallelismSettings.Current.ReservedCoreCount = 0; }
    }

    [Fact]
    public void Ground_temperature_and_batch_size_go_to_the_project_settings()
    {
        var context = Open();

        // Two scripted commands in one script, each reading its own numeric argument.
        Run("-UmiSetGroundTemperature 12.5 -UmiSetCheckpointedBuildingGroupSize 7");

        Assert.Equal((12.5, 7), (context.ProjectSettings.GroundTemperatureInDegreesCelsius, context.ProjectSettings.MaxEnergySimulationBatchSize));
        Assert.True(Doc.Modified);
    }

    [Fact]
    public void Site_info_tab_sets_the_project_settings_and_marks_the_document_modified()
    {
        var context = Open();

        // No command runs here: setting the view model's properties alone must change the open
        // project's settings and mark the document modified.
        ProjectSettingsViewModel.Instance.GenerateHourlyEnergyResults = true;
        ProjectSettingsViewModel.Instance.ThermalComfortTemperatureThreshold = 28;

        // 28d makes the expected element a double, matching ThermalComfortTemperatureThreshold.
        Assert.Equal((true, 28d), (context.ProjectSettings.GenerateHourlyEnergyResults, context.ProjectSettings.ThermalComfortTemperatureThreshold));
        Assert.True(Doc.Modified);
    }

    [Fact]
    public void Template_library_exports_to_the_path_and_imports_from_one()
    {
        // The library is written as JSON and loaded from that file, so the project opens with a
        // library path whose text export can be compared with.
        var first = Write("first.json", Templates().ToJson());
        var context = Open(new TemplateLibraryLoader().Load(first), first);
        var copy = Path.Combine(Dir, "copy.json");
        // A second library whose only template is Barn, so the import's replacement of the open
        // library is visible.
        var other = Write("other.json", new Library { BuildingTemplates = { new BuildingTemplate { Name = "Barn" } } }.ToJson());

        Assert.Equal(Result.Success, Run($"-UmiExportTemplateLibrary \"{copy}\""));
        // The import ends by warning of dangling templates through a method that names MessageBox, which can't run under Mono;
        // the library is switched before it.
        Run($"-UmiImportTemplateLibrary \"{other}\"");

        // Export produced exactly the text of the file the project was opened from.
        Assert.Equal(File.ReadAllText(first), File.ReadAllText(copy));
        // After import the project points at the imported file and its library holds only Barn.
        Assert.Equal((other, "Barn"), (context.TemplateLibraryPath, context.TemplateLibrary.BuildingTemplates.Single().Name));
    }

    [Fact]
    public void Weather_file_import_switches_the_project_to_the_file_and_tells_listeners()
    {
        Open();
        // A minimal EPW of two records; the expected weather name, Boston Logan, is the second
        // field of the LOCATION line.
        var epw = Write("city.epw", "LOCATION,Boston Logan,MA,USA\nDATA PERIODS,1,1,Data,Tuesday, 1/ 1,12/31\n");
        WeatherFileSwitchEventArgs switched = null;
        // The handler keeps the event args so the test can see the switch was announced.
        EventHandler<WeatherFileSwitchEventArgs> listener = (_, e) => switched = e;
        WeatherFileSwitchNotifier.Instance.WeatherFileSwitched += listener;
        // Removed in finally because WeatherFileSwitchNotifier.Instance is shared by every test.
        try { Assert.Equal(Result.Success, Run($"-UmiImportWeatherFile \"{epw}\"")); }
        finally { WeatherFileSwitchNotifier.Instance.WeatherFileSwitched -= listener; }

        Assert.Equal((epw, "Boston Logan"), (UmiContext.Current.WeatherFilePath, UmiContext.Current.WeatherFileName));
        Assert.NotNull(switched);
    }

    [Fact]
    public void Csv_library_commands_stop_in_a_script_as_their_folders_can_only_be_picked_in_a_dialog()
    {
        Open(Templates());

        // Both commands run in one tuple, so a single assert covers export and import.
        Assert.Equal((Result.Failure, Result.Failure), (Run("-UmiExportTemplateLibraryCsvs"), Run("-UmiImportTemplateLibraryCsvs")));
    }
}
