using System.Diagnostics;
using System.Globalization;
using System.Text;
using Rhino;
using Rhino.Geometry;

namespace ShoeboxerLib;

/// <summary>Writes the Radiance input files and reads back rtrace results.</summary>
public static class RadianceFileProcessing
{
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>
    /// One value per line of an rtrace -I result ("r g b"), weighted as Radiance weights the
    /// channels; null when the file holds no values.
    /// </summary>
    public static double[] readDatFileR(string path)
    {
        var res = File.ReadAllLines(path)
            .Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            .Where(v => v.Length >= 3)
            .Select(v => 0.265 * double.Parse(v[0], Inv) + 0.670 * double.Parse(v[1], Inv) + 0.065 * double.Parse(v[2], Inv))
            .ToArray();
        return res.Length == 0 ? null : res;
    }

    /// <summary>Writes every mesh face as a Radiance polygon of the given material.</summary>
    public static void MeshProc(Mesh m, string path, string material, CancellationToken ct)
    {
        using var w = new StreamWriter(path);
        for (int i = 0; i < m.Faces.Count; i++)
        {
            ct.ThrowIfCancellationRequested();
            var f = m.Faces[i];
            var corners = f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };
            w.WriteLine(material + " polygon " + material + "." + (i + 1) + "\n0\n0\n" + corners.Length * 3);
            foreach (var k in corners)
            {
                var p = m.Vertices[k];
                w.WriteLine(string.Format(Inv, "{0} {1} {2}", p.X, p.Y, p.Z));
            }
        }
    }

    /// <summary>
    /// Writes &lt;epw name&gt;.wea into targetDir with Daysim's epw2wea (in daysimPath\bin_windows); a
    /// failure is only logged.
    /// </summary>
    public static void SetWeather(string epw, string targetDir, string daysimPath)
    {
        try
        {
            var bin = Path.Combine(daysimPath, "bin_windows");
            var wea = Path.Combine(targetDir, Path.GetFileNameWithoutExtension(epw) + ".wea");
            using var p = Process.Start(new ProcessStartInfo(Path.Combine(bin, "epw2wea.exe"), "\"" + epw + "\" \"" + wea + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = bin
            });
            p.WaitForExit();
        }
        catch (Exception e)
        {
            RhinoApp.WriteLine("SetWeather failed " + e.Message);
        }
    }

    /// <summary>
    /// Appends one rtrace input line ("x y z dx dy dz") per sensor that is not culled: its point
    /// moved by its offset, looking along its normal.
    /// </summary>
    public static StringBuilder genPTS(StringBuilder sb, List<SBVertex> sensors)
    {
        foreach (var s in sensors.Where(s => !s.isCulled))
        {
            var p = s.pt + s.offset;
            sb.AppendLine(string.Format(Inv, "{0} {1} {2} {3} {4} {5}", p.X, p.Y, p.Z, s.n.X, s.n.Y, s.n.Z));
        }
        return sb;
    }
}
