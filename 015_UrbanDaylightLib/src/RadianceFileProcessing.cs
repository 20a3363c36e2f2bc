/*
 * Writes and reads the plain-text files exchanged with Radiance and DAYSIM tools. Geometry goes
 * out as Radiance polygon files and sensor points as .pts lines. Illuminance and data files come
 * back as double arrays, and an occupancy schedule comes back as 8760 hourly integers. Other
 * methods clear groups of result files from a working folder by wildcard, and run epw2wea.exe to
 * turn an EPW weather file into a .wea file. All methods are static and share only the fixed
 * culture field, so numbers are written and parsed the same way on any machine; callers supply the
 * paths and choose the order of calls.
 */
using System;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Globalization;

namespace UrbanDaylightLib
{
    public class RadianceFileProcessing
    {
        /// <summary>
        /// A fixed en-US culture keeps '.' as the decimal separator, so 1.5 is written as "1.500"
        /// and not "1,500" on a machine whose locale uses commas; readers parse with the same
        /// culture.
        /// </summary>
        private static readonly CultureInfo radianceCulture = new CultureInfo("en-US");

        /// <summary>
        /// Builds one .pts line of six space-separated values with three decimals: point (1,2,3)
        /// with normal (0,0,1) gives "1.000 2.000 3.000 0.000 0.000 1.000". Every writePTS overload
        /// writes its lines through this helper.
        /// </summary>
        private static string FormatPointAndNormal(Point3d p, Vector3d n)
            => string.Format(radianceCulture, "{0:0.000} {1:0.000} {2:0.000} {3:0.000} {4:0.000} {5:0.000}",
                p.X, p.Y, p.Z, n.X, n.Y, n.Z);

        /// <summary>
        /// Gives the three-coordinate vertex lines used inside polygon definitions, rounded to
        /// three decimals like the .pts lines.
        /// </summary>
        private static string FormatPoint(Point3d p)
            => string.Format(radianceCulture, "{0:0.000} {1:0.000} {2:0.000}", p.X, p.Y, p.Z);

        /// <summary>
        /// Removes point files from the folder. Any exception, such as a missing folder or a locked
        /// file, is logged to the Rhino command line and not rethrown, so the caller cannot tell
        /// whether the deletions happened.
        /// </summary>
        public static void deletePts(string targetPath)
        {
            try
            {
                if (Directory.GetFiles(targetPath, "Env*.pts").Length != 0)
                    Array.ForEach(Directory.GetFiles(targetPath, "*.pts"), delegate (string path) { File.Delete(path); });

                if (Directory.GetFiles(targetPath, "Building*.pts").Length != 0)
                    Array.ForEach(Directory.GetFiles(targetPath, "Building*.pts"), delegate (string path) { File.Delete(path); });
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine("cleanUp failed " + e.Message);
            }
        }

        /// <summary>
        /// Each flag switches on one group of wildcard deletions in targetPath. The folder is
        /// created first, because Directory.GetFiles throws on a missing directory. All groups
        /// share one try block, so the first delete that fails stops every later group, and the
        /// failure is only logged.
        /// </summary>
        public static void cleanUp(
            string targetPath,
            bool daysim,
            bool envpts,
            bool pts,
            bool Imp_ill,
            bool bin_E,
            bool bin_B)
        {
            try
            {
                if (!Directory.Exists(targetPath))
                    Directory.CreateDirectory(targetPath);

                // DAYSIM intermediates: .tmp, .dc, .dir files and any Radiance file whose name
                // ends in "tmp.rad".
                if (daysim)
                {
                    if (Directory.GetFiles(targetPath, "*.tmp").Length != 0)
                        Array.ForEach(Directory.GetFiles(targetPath, "*.tmp"), delegate (string path) { File.Delete(path); });

                    if (Directory.GetFiles(targetPath, "*.dc").Length != 0)
                        Array.ForEach(Directory.GetFiles(targetPath, "*.dc"), delegate (string path) { File.Delete(path); });

                    if (Directory.GetFiles(targetPath, "*.dir").Length != 0)
                        Array.ForEach(Directory.GetFiles(targetPath, "*.dir"), delegate (string path) { File.Delete(path); });

                    if (Directory.GetFiles(targetPath, "*tmp.rad").Length != 0)
                        Array.ForEach(Directory.GetFiles(targetPath, "*tmp.rad"), delegate (string path) { File.Delete(path); });
                }

                if (envpts)
                {
                    if (Directory.GetFiles(targetPath, "Env*.pts").Length != 0)
                        Array.ForEach(Directory.GetFiles(targetPath, "*.pts"), delegate (string path) { File.Delete(path); });
                }

                if (pts)
                {
                    if (Directory.GetFiles(targetPath, "Building*.pts").Length != 0)
                        Array.ForEach(Directory.GetFiles(targetPath, "Building*.pts"), delegate (string path) { File.Delete(path); });
                }

                // Illuminance result files whose names contain "Floor" or "RES", plus the .dlah,
                // .dlaa, .cdah and .cdaa files derived from them.
                if (Imp_ill)
                {
                    if (Directory.GetFiles(targetPath, "*Floor*.ill").Length != 0)
                        Array.ForEach(Directory.GetFiles(targetPath, "*Floor*.ill"), delegate (string path) { File.Delete(path); });

                    if (Directory.GetFiles(targetPath, "*RES*.ill").Length != 0)
                        Array.ForEach(Directory.GetFiles(targetPath, "*RES*.ill"), delegate (string path) { File.Delete(path); });

                    if (Directory.GetFiles(targetPath, "*.dlah").Length != 0)
                        Array.ForEach(Directory.GetFiles(targetPath, "*.dlah"), delegate (string path) { File.Delete(path); });

                    if (Directory.GetFiles(targetPath, "*.dlaa").Length != 0)
                        Array.ForEach(Directory.GetFiles(targetPath, "*.dlaa"), delegate (string path) { File.Delete(path); });

                    if (Directory.GetFiles(targetPath, "*.cdah").Length != 0)
                        Array.ForEach(Directory.GetFiles(targetPath, "*.cdah"), delegate (string path) { File.Delete(path); });

                    if (Directory.GetFiles(targetPath, "*.cdaa").Length != 0)
                        Array.ForEach(Directory.GetFiles(targetPath, "*.cdaa"), delegate (string path) { File.Delete(path); });
                }

                if (bin_E)
                {
                    if (Directory.GetFiles(targetPath, "E*.bin").Length != 0)
                        Array.ForEach(Directory.GetFiles(targetPath, "*.bin"), delegate (string path) { File.Delete(path); });
                }

                if (bin_B)
                {
                    if (Directory.GetFiles(targetPath, "B*.bin").Length != 0)
                        Array.ForEach(Directory.GetFiles(targetPath, "*.bin"), delegate (string path) { File.Delete(path); });
                }
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine("cleanUp failed " + e.Message);
            }
        }

        #region write RAD files

        /// <summary>
        /// Merges the buildings' simple envelope meshes, the block breps and the ambient breps into
        /// one mesh, then writes it as scene.rad in workDir under a single material name. Any
        /// exception is swallowed and only a short message is logged.
        /// </summary>
        [Obsolete]
        public static void writeRAD2(
            string workDir,
            List<Building> BLDG,
            List<Brep> BLK,
            List<Brep> AMB)
        {
            try
            {
                Mesh scene = new Mesh();

                // Planar faces are meshed simply, and zero edge lengths leave the size limits
                // unset, so flat walls and roofs become few large faces and the scene file stays
                // small.
                MeshingParameters mp = new MeshingParameters();
                mp.SimplePlanes = true;
                mp.MaximumEdgeLength = 0;
                mp.MinimumEdgeLength = 0;

                for (int i = 0; i < BLDG.Count; i++)
                {
                    scene.Append(BLDG[i].EnvMeshSimple);
                }

                for (int i = 0; i < BLK.Count; i++)
                {
                    // A brep can yield several meshes, and each one is appended to the combined
                    // scene.
                    Mesh[] mBlk = Mesh.CreateFromBrep(BLK[i], mp);
                    for (int j = 0; j < mBlk.Length; j++)
                    {
                        scene.Append(mBlk[j]);
                    }
                }

                for (int i = 0; i < AMB.Count; i++)
                {
                    Mesh[] mAmb = Mesh.CreateFromBrep(AMB[i], mp);
                    for (int j = 0; j < mAmb.Length; j++)
                    {
                        scene.Append(mAmb[j]);
                    }
                }

                // The output path is joined with a backslash, so it follows Windows path syntax.
                MeshProc(scene, workDir + @"\scene.rad", "GenericFloor_20PercentReflectance");
            }
            catch
            {
                RhinoApp.WriteLine("writeRAD2 failed");
            }
        }

        /// <summary>
        /// Writes every mesh face as a Radiance polygon: a header line "mat polygon mat.N", then
        /// the counts of string and integer arguments (both 0), then the count of reals, which is
        /// three per vertex. For example, face index 0 with material "M" gives "M polygon M.1",
        /// "0", "0", "9" and three coordinate lines. Using the face index plus one keeps the
        /// polygon names unique within the file. Nothing here is caught, so an I/O error reaches
        /// the caller, and the file is overwritten.
        /// </summary>
        public static void MeshProc(Mesh _m, string _fname, string _mat)
        {
            StreamWriter rName = new StreamWriter(_fname);

            rName.WriteLine("#Grasshopper UrbanDaylight 2011 - Alex Sample");
            rName.WriteLine("");

            for (int i = 0; i < _m.Faces.Count; i++)
            {
                // Rhino marks a face as a triangle when its third and fourth vertex indices match,
                // so it needs 9 reals; any other face is a quad with four vertices and 12 reals.
                if (_m.Faces[i].IsTriangle)
                {
                    rName.WriteLine(_mat + " polygon " + _mat + "." + (i + 1).ToString());

                    rName.WriteLine("0");
                    rName.WriteLine("0");
                    rName.WriteLine("9");

                    int a = _m.Faces[i].A;
                    int b = _m.Faces[i].B;
                    int c = _m.Faces[i].C;

                    rName.WriteLine(FormatPoint((Point3d)_m.Vertices[a]));
                    rName.WriteLine(FormatPoint((Point3d)_m.Vertices[b]));
                    rName.WriteLine(FormatPoint((Point3d)_m.Vertices[c]));
                }
                else
                {
                    rName.WriteLine(_mat + " polygon " + _mat + "." + (i + 1).ToString());

                    rName.WriteLine("0");
                    rName.WriteLine("0");
                    rName.WriteLine("12");

                    int a = _m.Faces[i].A;
                    int b = _m.Faces[i].B;
                    int c = _m.Faces[i].C;
                    int d = _m.Faces[i].D;

                    rName.WriteLine(FormatPoint((Point3d)_m.Vertices[a]));
                    rName.WriteLine(FormatPoint((Point3d)_m.Vertices[b]));
                    rName.WriteLine(FormatPoint((Point3d)_m.Vertices[c]));
                    rName.WriteLine(FormatPoint((Point3d)_m.Vertices[d]));
                }
            }

            rName.Close();
        }

        /// <summary>
        /// Does the same as MeshProc but first splits quads, so every polygon written has exactly
        /// three vertices. The split changes the caller's mesh in place. Failures are caught and
        /// logged under the name "MeshProc".
        /// </summary>
        public static void MeshProcTriangulate(Mesh _m, string _fname, string _mat)
        {
            try
            {
                StreamWriter rName = new StreamWriter(_fname);

                rName.WriteLine("#Grasshopper UrbanDaylight 2011 - Alex Sample");
                rName.WriteLine("");

                // After the split, each quad becomes two triangles, so the face count grows, and
                // the ".N" numbering counts triangles rather than the original faces.
                _m.Faces.ConvertQuadsToTriangles();

                for (int i = 0; i < _m.Faces.Count; i++)
                {
                    rName.WriteLine(_mat + " polygon " + _mat + "." + (i + 1).ToString());

                    rName.WriteLine("0");
                    rName.WriteLine("0");
                    rName.WriteLine("9");

                    int a = _m.Faces[i].A;
                    int b = _m.Faces[i].B;
                    int c = _m.Faces[i].C;

                    rName.WriteLine(FormatPoint((Point3d)_m.Vertices[a]));
                    rName.WriteLine(FormatPoint((Point3d)_m.Vertices[b]));
                    rName.WriteLine(FormatPoint((Point3d)_m.Vertices[c]));
                }

                rName.Close();
            }
            catch
            {
                RhinoApp.WriteLine("MeshProc failed");
            }
        }

        #endregion

        #region write pts files

        /// <summary>
        /// Pairs points with normals by index, one line per point. pts_norm needs at least as many
        /// entries as pts, or the indexer throws. The using block closes the file even when an
        /// exception escapes, and an existing file is overwritten.
        /// </summary>
        public static void writePTS(
            string pts_path,
            List<Point3d> pts,
            List<Vector3d> pts_norm)
        {
            using (StreamWriter rPtsFile = new StreamWriter(pts_path))
            {
                for (int i = 0; i < pts.Count; i++)
                {
                    string line = FormatPointAndNormal(pts[i], pts_norm[i]);
                    rPtsFile.WriteLine(line);
                }
            }
        }

        /// <summary>
        /// Takes the position and direction of each sensor from its node and normal fields, in list
        /// order.
        /// </summary>
        public static void writePTS(
            string pts_path,
            List<Sensor> sensor)
        {
            using (StreamWriter rPtsFile = new StreamWriter(pts_path))
            {
                foreach (Sensor item in sensor)
                {
                    string line = FormatPointAndNormal(item.node, item.normal);
                    rPtsFile.WriteLine(line);
                }
            }
        }

        public static void writePTS(
            string pts_path,
            Sensor[] sensor)
        {
            using (StreamWriter rPtsFile = new StreamWriter(pts_path))
            {
                foreach (Sensor item in sensor)
                {
                    string line = FormatPointAndNormal(item.node, item.normal);
                    rPtsFile.WriteLine(line);
                }
            }
        }

        /// <summary>
        /// Gives every point the same normal, for example an upward vector for a flat grid.
        /// </summary>
        public static void writePTS(
            string pts_path,
            Point3d[] pts,
            Vector3d pt_norm)
        {
            using (StreamWriter rPtsFile = new StreamWriter(pts_path))
            {
                foreach (Point3d p in pts)
                {
                    string line = FormatPointAndNormal(p, pt_norm);
                    rPtsFile.WriteLine(line);
                }
            }
        }

        public static void writePTS(
            string pts_path,
            Point3d[] pts,
            Vector3d[] pts_norm)
        {
            using (StreamWriter rPtsFile = new StreamWriter(pts_path))
            {
                for (int i = 0; i < pts.Length; i++)
                {
                    string line = FormatPointAndNormal(pts[i], pts_norm[i]);
                    rPtsFile.WriteLine(line);
                }
            }
        }

        /// <summary>
        /// Writes only points whose cullList entry is exactly 1, and skips any other value.
        /// cullList must be at least as long as pts, so the line positions in the output no longer
        /// match the input indices.
        /// </summary>
        public static void writePTS(
            string pts_path,
            Point3d[] pts,
            Vector3d[] pts_norm,
            int[] cullList)
        {
            using (StreamWriter rPtsFile = new StreamWriter(pts_path))
            {
                for (int i = 0; i < pts.Length; i++)
                {
                    if (cullList[i] == 1)
                    {
                        string line = FormatPointAndNormal(pts[i], pts_norm[i]);
                        rPtsFile.WriteLine(line);
                    }
                }
            }
        }



        /// <summary>
        /// Fixes every normal to +Z, so each sensor faces straight up, as in a horizontal grid.
        /// </summary>
        public static void writePTS(
            string pts_path,
            List<Point3d> pts)
        {
            using (StreamWriter rPtsFile = new StreamWriter(pts_path))
            {
                foreach (Point3d item in pts)
                {
                    string line = FormatPointAndNormal(item, Vector3d.ZAxis);
                    rPtsFile.WriteLine(line);
                }
            }
        }

        #endregion

        #region ill

        /// <summary>
        /// Each line must hold at least three tab-separated numbers. A blank or short line throws.
        /// Numbers are read in radianceCulture, as they are written.
        /// </summary>
        public static double[,] readDatFile(string path)
        {
            // Makes one row for each line of the file; any fields after the third are ignored.
            string[] txtLines = File.ReadAllLines(path);
            double[,] values = new double[txtLines.Length, 3];

            for (int i = 0; i < txtLines.Length; i++)
            {
                string[] split = txtLines[i].Split('\t');
                values[i, 0] = double.Parse(split[0], radianceCulture);
                values[i, 1] = double.Parse(split[1], radianceCulture);
                values[i, 2] = double.Parse(split[2], radianceCulture);
            }

            return values;
        }

        public static double[][] loadILL(string fileName, int start, int stop)
        {
            double[][] meshILL = new double[stop - start][];
            string[] hlrFile = File.ReadAllLines(fileName);

            // The loop runs from zero but only copies once i reaches start, so the result is
            // indexed from the start line, at i minus start.
            for (int i = 0; i < stop; i++)
            {
                if (i >= start)
                {
                    double[] mesh_i_n = Array.ConvertAll(hlrFile[i].Split(' ').Skip(4).ToArray(), v => double.Parse(v, radianceCulture));
                    meshILL[i - start] = mesh_i_n;
                }
            }

            return meshILL;
        }

        /// <summary>
        /// Parses the whole file the same way as the ranged overload: one row per line, with the
        /// first four space-separated fields skipped.
        /// </summary>
        public static double[][] loadILL(string fileName)
        {
            return File
                .ReadAllLines(fileName)
                .Select(l =>
                    Array.ConvertAll(
                        l.Split(' ').Skip(4).ToArray(),
                        v => double.Parse(v, radianceCulture)))
                .ToArray();
        }

        /// <summary>
        /// Adds up each inner integer array into one double per row: [[1,2],[3]] gives [3,3]. An
        /// empty inner array gives 0, and a null inner array throws.
        /// </summary>
        public static double[] accumulateILL(int[][] _xyIllArr)
        {
            double[] fill_sum = new double[_xyIllArr.Length];

            for (int i = 0; i < _xyIllArr.Length; i++)
            {
                for (int j = 0; j < _xyIllArr[i].Length; j++)
                {
                    fill_sum[i] += _xyIllArr[i][j];
                }
            }

            return fill_sum;
        }

        [Obsolete]
        public static double[] str2double_arr(int index, string[] str_arr)
        {
            double[] d_arr = new double[str_arr.Length - index];

            for (int i = index; i < str_arr.Length; i++)
            {
                if (str_arr[i] != "")
                {
                    d_arr[i - index] = Convert.ToDouble(str_arr[i]);
                }
            }

            return d_arr;
        }

        /// <summary>
        /// Does the same as str2double_arr, except that any element that fails to convert,
        /// including an empty string, is stored as -9999.9999 instead of throwing.
        /// </summary>
        [Obsolete]
        public static double[] try_str2double_arr(int index, string[] str_arr)
        {
            double[] d_arr = new double[str_arr.Length - index];

            for (int i = index; i < str_arr.Length; i++)
            {
                try
                {
                    d_arr[i - index] = Convert.ToDouble(str_arr[i]);
                }
                catch
                {
                    d_arr[i - index] = -9999.9999;
                }
            }

            return d_arr;
        }
        #endregion

        #region LightSchedule
        /// <summary>
        /// Reads at most 8760 data lines, one per hour of a non-leap year. Lines starting with '#'
        /// are skipped, and the fourth comma-separated field is taken as an integer. If the file
        /// has fewer data lines, the remaining hours stay 0. Any failure is logged and the method
        /// returns null, so callers must check for null.
        /// </summary>
        public static int[] loadDAYSIMOCC(string _file)
        {
            try
            {
                int[] o_icc = new int[8760];

                StreamReader hlrFile = new StreamReader(_file);
                string l = hlrFile.ReadLine();
                int i = 0;
                while (l != null && i < 8760)
                {
                    if (l != null && l[0] != '#')
                    {
                        string[] s = l.Split(',');
                        o_icc[i] = Convert.ToInt32(s[3]);
                        i++;
                    }
                    l = hlrFile.ReadLine();
                }

                hlrFile.Close();

                return o_icc;
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine("loadDAYSIMOCC failed " + e.Message);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Converts the EPW file by running epw2wea.exe from daysimBinDir and writes
        /// targetPath\&lt;weather file name&gt;.wea; for example, Boston.epw becomes Boston.wea.
        /// Existing .wea files are deleted first, so the new file is the only one left. With
        /// throwOnError false, the catch filter turns any exception into a log line; with it true,
        /// exceptions reach the caller.
        /// </summary>
        public static void SetWeather(string weatherFilePath, string targetPath, string daysimBinDir, bool throwOnError = false)
        {
            try
            {
                if (!System.IO.Directory.Exists(targetPath))
                    System.IO.Directory.CreateDirectory(targetPath);

                if (System.IO.Directory.GetFiles(targetPath, "*.wea").Length != 0)
                    Array.ForEach(System.IO.Directory.GetFiles(targetPath, "*.wea"), path => System.IO.File.Delete(path));

                var weatherFileName = System.IO.Path.GetFileNameWithoutExtension(weatherFilePath);
                // Both paths are made absolute and wrapped in quotes, so spaces survive and the
                // tool is not confused by its working directory being the bin folder.
                var epw2WeaArgs =
                    "\"" + System.IO.Path.GetFullPath(weatherFilePath) + "\" \"" +
                    System.IO.Path.GetFullPath(System.IO.Path.Combine(targetPath, weatherFileName + ".wea")) + "\"";

                var epw2WeaPInf = new System.Diagnostics.ProcessStartInfo();
                epw2WeaPInf.Arguments = epw2WeaArgs;
                epw2WeaPInf.FileName = System.IO.Path.Combine(daysimBinDir, "epw2wea.exe");
                epw2WeaPInf.WorkingDirectory = daysimBinDir;
                // UseShellExecute must be false for standard output and standard error to be
                // redirected to the DebugLog handlers.
                epw2WeaPInf.UseShellExecute = false;
                epw2WeaPInf.RedirectStandardOutput = true;
                epw2WeaPInf.RedirectStandardError = true;
                epw2WeaPInf.CreateNoWindow = true;

                var daysimProcess = new System.Diagnostics.Process { StartInfo = epw2WeaPInf };
                daysimProcess.OutputDataReceived += DebugLog.CaptureOutput;
                daysimProcess.ErrorDataReceived += DebugLog.CaptureError;

                // When throwOnError is true, a missing executable throws here, before any process
                // is started.
                if (!System.IO.File.Exists(epw2WeaPInf.FileName))
                {
                    var noDaysimError = "One of the required DAYSIM binaries (epw2wea.exe) does not exist. Please re-install UMI, and contact support if the problem persists.";
                    if (throwOnError) throw new Exception(noDaysimError);
                    else RhinoApp.WriteLine("UMI daylight error: " + noDaysimError);
                }

                daysimProcess.Start();
                // The asynchronous reads must begin after Start for the output and error events to
                // fire. WaitForExit blocks until the conversion finishes, so the .wea file exists
                // once the method returns.
                daysimProcess.BeginOutputReadLine();
                daysimProcess.BeginErrorReadLine();
                daysimProcess.WaitForExit();
            }
            catch when (!throwOnError)
            {
                RhinoApp.WriteLine("SetWeather failed");
            }
        }
    }
}
