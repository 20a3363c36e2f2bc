// Stand-in for ArchsimLib (outside energy-modelling library): the zone and window settings editors, in plain WinForms.
using System.Windows.Forms;

namespace ArchsimLib
{
    public class userControlLoads : UserControl
    {
        readonly TableLayoutPanel g;
        TextBox people, lights, equipment, dhw, dhwSupply, dhwInlet;
        ComboBox occupancy, lightsSchedule, equipmentSchedule, dhwSchedule;

        public userControlLoads() { g = Ui.Grid(this, "Loads"); }

        public void setSettings(ZoneDefinition zone, Library library)
        {
            var l = zone.Loads;
            var schedules = library.YearSchedules.Select(s => s.Name).ToList();
            g.Controls.Clear();
            people = Ui.Text(g, "People [p/m2]", l.PeopleDensity);
            occupancy = Ui.Combo(g, "Occupancy schedule", schedules, l.OccupancySchedule);
            lights = Ui.Text(g, "Lighting [W/m2]", l.LightingPowerDensity);
            lightsSchedule = Ui.Combo(g, "Lighting schedule", schedules, l.LightsSchedule);
            equipment = Ui.Text(g, "Equipment [W/m2]", l.EquipmentPowerDensity);
            equipmentSchedule = Ui.Combo(g, "Equipment schedule", schedules, l.EquipmentSchedule);
            dhw = Ui.Text(g, "Hot water [m3/h/m2]", l.DhwFlowRatePerFloorArea);
            dhwSchedule = Ui.Combo(g, "Hot water schedule", schedules, l.DhwSchedule);
            dhwSupply = Ui.Text(g, "Hot water supply [C]", l.DhwSupplyTemperature);
            dhwInlet = Ui.Text(g, "Cold water inlet [C]", l.DhwInletTemperature);
        }

        public void getSettings(ref ZoneDefinition zone)
        {
            var l = zone.Loads;
            l.PeopleDensity = Ui.Num(people);
            l.OccupancySchedule = occupancy.Text;
            l.LightingPowerDensity = Ui.Num(lights);
            l.LightsSchedule = lightsSchedule.Text;
            l.EquipmentPowerDensity = Ui.Num(equipment);
            l.EquipmentSchedule = equipmentSchedule.Text;
            l.DhwFlowRatePerFloorArea = Ui.Num(dhw);
            l.DhwSchedule = dhwSchedule.Text;
            l.DhwSupplyTemperature = Ui.Num(dhwSupply);
            l.DhwInletTemperature = Ui.Num(dhwInlet);
        }
    }

    public class userControlConditioning : UserControl
    {
        readonly TableLayoutPanel g;
        TextBox heatingSetpoint, coolingSetpoint;

        public userControlConditioning() { g = Ui.Grid(this, "Conditioning"); }

        public void setSettings(ZoneDefinition zone, Library library)
        {
            var c = zone.Conditioning;
            g.Controls.Clear();
            heatingSetpoint = Ui.Text(g, "Heating setpoint [C]", c.HeatingSetpoint);
            coolingSetpoint = Ui.Text(g, "Cooling setpoint [C]", c.CoolingSetpoint);
        }

        public void getSettings(ref ZoneDefinition zone)
        {
            var c = zone.Conditioning;
            c.HeatingSetpoint = Ui.Num(heatingSetpoint);
            c.CoolingSetpoint = Ui.Num(coolingSetpoint);
        }
    }

    public class userControlVentilationSettings : UserControl
    {
        readonly TableLayoutPanel g;
        TextBox infiltration, ach;
        CheckBox scheduled;
        ComboBox schedule;

        public userControlVentilationSettings() { g = Ui.Grid(this, "Ventilation"); }

        public void setSettings(ZoneDefinition zone, Library library)
        {
            var v = zone.Ventilation;
            g.Controls.Clear();
            infiltration = Ui.Text(g, "Infiltration [ach]", v.Infiltration);
            scheduled = Ui.Check(g, "Scheduled ventilation", v.IsScheduledVentilationOn);
            ach = Ui.Text(g, "Ventilation [ach]", v.ScheduledVentilationAch);
            schedule = Ui.Combo(g, "Ventilation schedule", library.YearSchedules.Select(s => s.Name), v.ScheduledVentilationSchedule);
        }

        public void getSettings(ref ZoneDefinition zone)
        {
            var v = zone.Ventilation;
            v.Infiltration = Ui.Num(infiltration);
            v.IsScheduledVentilationOn = scheduled.Checked;
            v.ScheduledVentilationAch = Ui.Num(ach);
            v.ScheduledVentilationSchedule = schedule.Text;
        }
    }

    /// <summary>The facade, roof, slab, ground and partition constructions.</summary>
    public class userControlMaterials2 : UserControl
    {
        readonly TableLayoutPanel g;
        ComboBox facade, roof, slab, ground, partition;

        public userControlMaterials2() { g = Ui.Grid(this, "Constructions"); }

        public void setSettings(ZoneDefinition zone, Library library)
        {
            var m = zone.Materials;
            var names = library.Constructions.Select(c => c.Name).ToList();
            g.Controls.Clear();
            facade = Ui.Combo(g, "Facade", names, m.FacadeConstruction);
            roof = Ui.Combo(g, "Roof", names, m.RoofConstruction);
            slab = Ui.Combo(g, "Slab", names, m.SlabConstruction);
            ground = Ui.Combo(g, "Ground", names, m.GroundConstruction);
            partition = Ui.Combo(g, "Partition", names, m.PartitionConstruction);
        }

        public void getSettings(ref ZoneDefinition zone)
        {
            var m = zone.Materials;
            m.FacadeConstruction = facade.Text;
            m.RoofConstruction = roof.Text;
            m.SlabConstruction = slab.Text;
            m.GroundConstruction = ground.Text;
            m.PartitionConstruction = partition.Text;
        }
    }

    /// <summary>Internal mass: construction and exposed area per floor area.</summary>
    public class userControlMass : UserControl
    {
        readonly TableLayoutPanel g;
        ComboBox construction;
        TextBox area;

        public userControlMass() { g = Ui.Grid(this, "Mass"); }

        public string _groupName { get => g.Parent.Text; set => g.Parent.Text = value; }

        public void setSettings(ZoneDefinition zone, Library library)
        {
            var m = zone.Materials;
            g.Controls.Clear();
            construction = Ui.Combo(g, "Construction", library.Constructions.Select(c => c.Name), m.InternalMassConstruction);
            area = Ui.Text(g, "Exposed area [m2/m2]", m.InternalMassExposedPerFloorArea);
        }

        public void getSettings(ref ZoneDefinition zone)
        {
            zone.Materials.InternalMassConstruction = construction.Text;
            zone.Materials.InternalMassExposedPerFloorArea = Ui.Num(area);
        }
    }

    public class userControlWindows : UserControl
    {
        readonly TableLayoutPanel g;
        ComboBox construction;

        public userControlWindows() { g = Ui.Grid(this, "Windows"); }

        public void setSettings(WindowSettings window, Library library)
        {
            g.Controls.Clear();
            construction = Ui.Combo(g, "Glazing", library.GlazingConstructions.Select(c => c.Name), window.Construction);
        }

        public void getSettings(ref WindowSettings window) => window.Construction = construction.Text;
    }
}
