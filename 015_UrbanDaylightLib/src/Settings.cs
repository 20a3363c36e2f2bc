using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace UrbanDaylightLib
{
    /// <summary>
    /// Per-building inputs: storey height, meshing resolutions, window-to-wall ratios by
    /// orientation, blinds, the illuminance target and the occupancy schedule ("SUN" or a csv path).
    /// </summary>
    public class BuildingSettings
    {
        public double F2F { get; set; } = 3;
        public bool F2FSTRICT { get; set; }
        public double EnvelopeMeshing { get; set; } = 2;
        public double MeshingRadianceFile { get; set; }
        public double FLRR { get; set; } = 2;
        public double BlindThreshold { get; set; } = 20000;
        public double BlindShadingCoefficient { get; set; } = 0.7;
        public double WWRN { get; set; } = 0.4;
        public double WWRS { get; set; } = 0.4;
        public double WWRE { get; set; } = 0.4;
        public double WWRW { get; set; } = 0.4;
        public double LUXTARGET { get; set; } = 500;
        public double LUXMAX { get; set; } = 10000;
        public string SchedulePath { get; set; } = "SUN";

        public string XMLify() => XmlText.Write(this);
        public static BuildingSettings FromXml(string xml) => XmlText.Read<BuildingSettings>(xml);
    }

    /// <summary>
    /// Run inputs: hour range, Radiance ambient parameters, the steps to run, and the project
    /// folder PROJDIR\PROJNAME with the files derived from it.
    /// </summary>
    public class SolverSettings
    {
        public int START { get; set; }
        public int STOP { get; set; } = 8760;
        public int AB { get; set; } = 3;
        public int AD { get; set; } = 1024;
        public int AS { get; set; } = 512;
        public int AR { get; set; } = 256;
        public double AA { get; set; } = 0.2;
        public bool CB_Files { get; set; } = true;
        public bool CB_Rtrace { get; set; } = true;
        public bool CB_Impulse { get; set; } = true;
        public bool CB_LockSolver { get; set; }
        public string PROJDIR { get; set; } = @"C:\UD\temp";
        public string EPWPATH { get; set; } = "";
        public string PROJNAME { get; set; } = "default";
        public string ImpulseDir { get; set; } = @"C:\UD\lib\Impulse";
        public string MaterialLibPath { get; set; } = @"C:\UD\lib\material_lib.rad";

        public string ProjectPath => PROJDIR + @"\" + PROJNAME;
        public string ScenePath => ProjectPath + @"\scene.rad";
        // Where SetWeather writes the converted weather file.
        public string WeaPath => Path.Combine(ProjectPath, Path.GetFileNameWithoutExtension(EPWPATH) + ".wea");
        public string GradientPath => ProjectPath + @"\gradient.png";
        public string SettingsPath => ProjectPath + @"\settings.xml";
        // Made absolute so the tools start whatever the working directory is.
        public string DaysimBinDir => Path.GetFullPath(@"C:\UD\bin\DAYSIM\bin_windows");

        public string XMLify() => XmlText.Write(this);
        public static SolverSettings FromXml(string xml) => XmlText.Read<SolverSettings>(xml);
    }

    /// <summary>
    /// Inputs of an outdoor run: sensor mesh resolution and offset, hour range, Radiance
    /// parameters and the hot/cold comfort temperatures.
    /// </summary>
    public class OutdoorSolverSettings
    {
        public double MESHRES { get; set; } = 2;
        public double RADRES { get; set; }
        public double SENOFF { get; set; } = 1;
        public int START { get; set; }
        public int STOP { get; set; } = 8760;
        public int AB { get; set; } = 8;
        public int AD { get; set; } = 1024;
        public int AS { get; set; } = 512;
        public int AR { get; set; } = 256;
        public double AA { get; set; } = 0.2;
        public double THOT { get; set; } = 26;
        public double TCOLD { get; set; } = 10;
        public string PROJDIR { get; set; } = @"C:\UD\temp";
        public string PROJNAME { get; set; } = "default";
        public string EPWPATH { get; set; } = "";
    }

    internal static class XmlText
    {
        public static string Write<T>(T value)
        {
            using (var w = new StringWriter(CultureInfo.InvariantCulture))
            {
                new XmlSerializer(typeof(T)).Serialize(w, value);
                return w.ToString();
            }
        }

        public static T Read<T>(string xml)
        {
            using (var r = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(r);
        }
    }
}
