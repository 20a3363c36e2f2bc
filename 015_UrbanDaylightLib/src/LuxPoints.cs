/*
 * Reads a point file and arranges its scattered x/y positions into a square grid layout. It then
 * reads two line-aligned text files of 8760 hours to choose data lines, builds a LuxData grid for
 * each entry kept in dat, and combines them into ideal, which is smoothed three times and scaled
 * to a peak of 1. Each parse variant first calls ParsePointFile, because Build and SetDimensions
 * need its point indices and bounds. SaveProcData and LoadProcData store and restore the grid
 * size, spacing and dat entries in a single binary file.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using System.IO;
using Rhino;

namespace UrbanDaylightLib
{
    /// <summary>
    /// One row of the point file: position, normal vector and the grid cell that ParsePointFile
    /// assigns.
    /// </summary>
    public class LuxPoint
    {
        public double x;
        public double y;
        public double z;
        public double nx;
        public double ny;
        public double nz;
        /// <summary>
        /// Cell indices, rounded from the position relative to the minimum corner.
        /// </summary>
        public int i;
        public int j;
    }


    public class Lux
    {
        /// <summary>
        /// Bounding box of the parsed points, seeded with the opposite extremes so the first point
        /// sets both ends.
        /// </summary>
        double minx;
        double maxx;
        double miny;
        double maxy;
        /// <summary>
        /// Side of the square grid, set by ParsePointFile or LoadProcData.
        /// </summary>
        public int resx;
        public int resy;
        public double dxx;
        public double dyy;

        /// <summary>
        /// Keyed by bin in ParseFiles, by raw integer value in ParseFiles_IDEAL2, and by the stored
        /// key in LoadProcData.
        /// </summary>
        public Dictionary<int, LuxData> dat = new Dictionary<int, LuxData>();

        /// <summary>
        /// Kept in file order, which must match the order of values in each data line for Build.
        /// </summary>
        private List<LuxPoint> pdata = new List<LuxPoint>();

        /// <summary>
        /// Reads lines with at least six space-separated numbers and skips all other lines; a
        /// six-token line that does not parse throws. It then derives a square grid from the point
        /// count and assigns each point its nearest cell. Example: 121 points spanning 0 to 10 in x
        /// give resx = 11 and dxx = 1, and x = 3.6 gets i = 4.
        /// </summary>
        public void ParsePointFile(string _file)
        {
            System.IO.StreamReader sr = new System.IO.StreamReader(_file);

            this.pdata.Clear();

            string line = sr.ReadLine();
            this.minx = Double.MaxValue;
            this.maxx = Double.MinValue;
            this.miny = Double.MaxValue;
            this.maxy = Double.MinValue;
            while (line != null)
            {
                string[] tokens = line.Split(' ');
                if (tokens != null && tokens.Length >= 6)
                {
                    var p = new LuxPoint();
                    p.x = Double.Parse(tokens[0], System.Globalization.CultureInfo.InvariantCulture);
                    p.y = Double.Parse(tokens[1], System.Globalization.CultureInfo.InvariantCulture);
                    p.z = Double.Parse(tokens[2], System.Globalization.CultureInfo.InvariantCulture);

                    p.nx = Double.Parse(tokens[3], System.Globalization.CultureInfo.InvariantCulture);
                    p.ny = Double.Parse(tokens[4], System.Globalization.CultureInfo.InvariantCulture);
                    p.nz = Double.Parse(tokens[5], System.Globalization.CultureInfo.InvariantCulture);

                    this.minx = Math.Min(this.minx, p.x);
                    this.maxx = Math.Max(this.maxx, p.x);

                    this.miny = Math.Min(this.miny, p.y);
                    this.maxy = Math.Max(this.maxy, p.y);

                    this.pdata.Add(p);
                }

                line = sr.ReadLine();
            }

            sr.Close();

            // automatically generate resolution
            this.resx = (int)Math.Sqrt(this.pdata.Count);
            this.resy = this.resx;

            double padd_x = this.maxx - this.minx;
            double padd_y = this.maxy - this.miny;
            // resx - 1 gaps span the bounding box.
            this.dxx = padd_x / ((double)this.resx - 1);
            this.dyy = padd_y / ((double)this.resy - 1);

            foreach (LuxPoint pt in this.pdata)
            {
                // Adding 0.5 before truncating rounds to the nearest cell, since the offset is
                // never negative.
                pt.i = (int)((pt.x - this.minx) / this.dxx + 0.5);
                pt.j = (int)((pt.y - this.miny) / this.dyy + 0.5);
            }
        }

        /// <summary>
        /// Combined grid built by the parse methods; null until one of them finishes.
        /// </summary>
        public LuxData ideal;
        /// <summary>
        /// Creates bins 0, 10, ..., 700, keeps for each the hour whose facade value is nearest the
        /// bin centre, sums the bins that got one, smooths three times and scales to a peak of 1. Both files are
        /// read in step for 8760 lines; a shorter file yields a null line and throws.
        /// </summary>
        public bool ParseFiles(string _pointfile, string _file0, string _file1)
        {
            this.ParsePointFile(_pointfile);
            this.dat.Clear();

            // 71 bins from 0 to 700; the -1 tag marks a bin that has no hour yet.
            for (int step = 0; step <= 700; step += 10)
            {
                this.dat.Add(step, new LuxData(-1));
            }

            string file_fit_as_string;
            string file_af_as_string;

            file_fit_as_string = _file0;
            file_af_as_string = _file1;

            RhinoApp.WriteLine("fitDATA " + file_fit_as_string);
            RhinoApp.WriteLine(" afDATA " + file_af_as_string);

            System.IO.StreamReader sr_fit_as_string = new System.IO.StreamReader(file_fit_as_string);
            System.IO.StreamReader sr_af_as_string = new System.IO.StreamReader(file_af_as_string);
            // Both readers advance together, so line k of each file belongs to hour k.
            string line0 = sr_fit_as_string.ReadLine();
            string line1 = sr_af_as_string.ReadLine();
            for (int timestep = 0; timestep < 8760; ++timestep)

            {
                // Hours whose line has '0' at character 6 are skipped; a line shorter than seven
                // characters throws.
                if (line1[6] != '0')
                {
                    string[] tokens = line1.Split(' ');

                    // Fifth space-separated token, parsed as an integer.
                    int af = Convert.ToInt32(tokens[4]);
                    // Rounds to the nearest multiple of 10 with halves going up, so 34 gives 30
                    // and 35 gives 40; values that round past 700 find no bin and are ignored.
                    int afindx = ((af + 5) / 10) * 10;

                    LuxData hit;
                    if (this.dat.TryGetValue(afindx, out hit))
                    {
                        // The first hour fills a bin, after which only a strictly closer one
                        // replaces it: for bin 30, 34 is replaced by 31, and a later 29 does not
                        // replace 31.
                        if (hit.facadevalue < 0 || Math.Abs(hit.facadevalue - afindx) > Math.Abs(af - afindx))
                        {
                            hit.facadevalue = af;
                            hit.sdat = line0;
                        }
                    }
                }

                // Read even for skipped hours, so the two files stay aligned.
                line0 = sr_fit_as_string.ReadLine();
                line1 = sr_af_as_string.ReadLine();
            }

            sr_fit_as_string.Close();
            sr_af_as_string.Close();

            // A bin that got no hour has no data to build and is dropped.
            foreach (int key in new List<int>(this.dat.Keys))
                if (this.dat[key].facadevalue < 0) this.dat.Remove(key);
            this.ideal = null;
            foreach (LuxData data in this.dat.Values)
            {
                // Build must come first, because SetDimensions reads the grid size it creates.
                data.Build(this.pdata);
                data.SetDimensions(this.maxx - this.minx, this.maxy - this.miny);

                if (this.ideal == null)
                {
                    // Copied so that the following Add calls change ideal and leave the first
                    // bin's grid alone.
                    this.ideal = new LuxData(data);
                }
                else
                {
                    this.ideal.Add(data);
                }
            }

            // Three passes widen the smoothing; border cells keep their summed values.
            this.ideal.AverageData();
            this.ideal.AverageData();
            this.ideal.AverageData();

            // Scales the peak to 1; if no bin got an hour, ideal is still null and this throws.
            var dotMax = this.ideal.Maxv();
            this.ideal.Scale(1.0 / dotMax);

            // Logs each bin's chosen value with its own peak, which the scaling of ideal does not
            // affect.
            RhinoApp.WriteLine("Input\t maxv");
            foreach (LuxData ld in this.dat.Values)
            {
                var maxv = ld.Maxv();
                RhinoApp.WriteLine(ld.facadevalue + "\t " + maxv);
            }

            return (true);
        }

        /// <summary>
        /// Keeps only the hour with the largest integer at token 40; ties keep the earliest hour
        /// because the test is strict. If no hour exceeds 0, the stored line is the initial string,
        /// which has too few tokens for Build, so Build throws.
        /// </summary>
        public bool ParseFiles_IDEAL2__BKUP(string _pointfile, string _file0, string _file1)
        {
            this.ParsePointFile(_pointfile);
            this.dat.Clear();

            string file_fit_as_string;
            string file_af_as_string;

            file_fit_as_string = _file0;
            file_af_as_string = _file1;

            RhinoApp.WriteLine("fitDATA " + file_fit_as_string);
            RhinoApp.WriteLine(" afDATA " + file_af_as_string);
            System.IO.StreamReader sr_fit_as_string = new System.IO.StreamReader(file_fit_as_string);
            System.IO.StreamReader sr_af_as_string = new System.IO.StreamReader(file_af_as_string);
            string line0 = sr_fit_as_string.ReadLine();
            string line1 = sr_af_as_string.ReadLine();

            var maxafI = 0;
            var maxiVals0 = "bla";
            for (int timestep = 0; timestep < 8760; ++timestep)
            {
                // Every hour counts here; none is skipped.
                int af = Convert.ToInt32(line1.Split(' ')[40]);
                if (af > maxafI) { maxafI = af; maxiVals0 = line0; }
                line0 = sr_fit_as_string.ReadLine();
                line1 = sr_af_as_string.ReadLine();
            }
            sr_fit_as_string.Close();
            sr_af_as_string.Close();

            LuxData ld_maxidataset = new LuxData(-1);
            ld_maxidataset.facadevalue = maxafI;
            ld_maxidataset.sdat = maxiVals0;
            this.dat.Add(maxafI, ld_maxidataset);

            this.ideal = null;
            foreach (LuxData data in this.dat.Values)
            {
                data.Build(this.pdata);
                data.SetDimensions(this.maxx - this.minx, this.maxy - this.miny);

                if (this.ideal == null)
                {
                    this.ideal = new LuxData(data);
                }
                else
                {
                    this.ideal.Add(data);
                }
            }

            this.ideal.AverageData();
            this.ideal.AverageData();
            this.ideal.AverageData();

            var dotMax = this.ideal.Maxv();
            this.ideal.Scale(1.0 / dotMax);

            RhinoApp.WriteLine("Input\t maxv");
            foreach (LuxData ld in this.dat.Values)
            {
                var maxv = ld.Maxv();
                RhinoApp.WriteLine(ld.facadevalue + "\t " + maxv);
            }

            return (true);
        }
        /// <summary>
        /// Keeps one entry per distinct integer at token 40, builds every entry and copies the one
        /// for the largest value into ideal. It writes each entry's value and peak to a text file
        /// instead of the log. If every value is below 0, no entry matches maxafI, which starts at
        /// 0, and the first smoothing call throws.
        /// </summary>
        public bool ParseFiles_IDEAL2(string _pointfile, string _file0, string _file1)
        {
            this.ParsePointFile(_pointfile);
            this.dat.Clear();

            string file_fit_as_string;
            string file_af_as_string;

            file_fit_as_string = _file0;
            file_af_as_string = _file1;

            RhinoApp.WriteLine("fitDATA " + file_fit_as_string);
            RhinoApp.WriteLine(" afDATA " + file_af_as_string);
            System.IO.StreamReader sr_fit_as_string = new System.IO.StreamReader(file_fit_as_string);
            System.IO.StreamReader sr_af_as_string = new System.IO.StreamReader(file_af_as_string);
            string line0 = sr_fit_as_string.ReadLine();
            string line1 = sr_af_as_string.ReadLine();

            var maxafI = 0;

            for (int timestep = 0; timestep < 8760; ++timestep)
            {
                int af = Convert.ToInt32(line1.Split(' ')[40]);
                if (af > maxafI) { maxafI = af; }
                LuxData ld_data = new LuxData(-1);
                ld_data.facadevalue = af;
                ld_data.sdat = line0;
                // A repeated value replaces the stored hour, so the last occurrence wins.
                if (this.dat.ContainsKey(af)) { this.dat[af] = ld_data; }
                else { this.dat.Add(af, ld_data); }

                line0 = sr_fit_as_string.ReadLine();
                line1 = sr_af_as_string.ReadLine();
            }
            sr_fit_as_string.Close();
            sr_af_as_string.Close();

            this.ideal = null;
            foreach (LuxData data in this.dat.Values)
            {
                data.Build(this.pdata);
                data.SetDimensions(this.maxx - this.minx, this.maxy - this.miny);

                // Every entry is built so its peak can be written below, but only the entry with
                // the largest value becomes ideal.
                if (this.ideal == null && data.facadevalue == maxafI)
                {
                    this.ideal = new LuxData(data);

                }
            }

            this.ideal.AverageData();
            this.ideal.AverageData();
            this.ideal.AverageData();

            var dotMax = this.ideal.Maxv();
            this.ideal.Scale(1.0 / dotMax);

            // The path is the first data file's path with "_scalingVals.txt" appended.
            var swf = new System.IO.StreamWriter(file_fit_as_string + "_scalingVals.txt");

            swf.WriteLine("Input\t maxv");
            foreach (LuxData ld in this.dat.Values)
            {
                var maxv = ld.Maxv();
                swf.WriteLine(ld.facadevalue + "\t " + maxv);
            }
            swf.Close();

            return (true);
        }
        /// <summary>
        /// Reads the layout written by SaveProcData: the leading int and string are read and
        /// discarded, then come the grid size, the spacing, an entry count and, for each entry, its
        /// key and one LuxData record. A repeated key throws in Add, and ideal is not restored.
        /// </summary>
        public void LoadProcData(string _file)
        {
            this.dat.Clear();
            var fileStream = new System.IO.FileStream(_file, System.IO.FileMode.Open);
            var br = new System.IO.BinaryReader(fileStream);
            br.ReadInt32();
            br.ReadString();
            this.resx = br.ReadInt32();
            this.resy = br.ReadInt32();
            this.dxx = br.ReadDouble();
            this.dyy = br.ReadDouble();

            int nr = br.ReadInt32();
            for (int i = 0; i < nr; ++i)
            {
                int facadelum = br.ReadInt32();
                var ld = new LuxData(0);
                ld.ReadFromGroupFile(br);
                this.dat.Add(facadelum, ld);
            }

            fileStream.Close();
        }

        /// <summary>
        /// Layout: int 1, a length-prefixed string, resx, resy, dxx, dyy and the entry count, then
        /// for each entry its key followed by the record from WriteToGroupFile. OpenOrCreate leaves
        /// trailing bytes when an existing file is longer.
        /// </summary>
        public void SaveProcData(string _file)
        {
            var fileStream = new System.IO.FileStream(_file, System.IO.FileMode.OpenOrCreate);
            var bw = new System.IO.BinaryWriter(fileStream);

            string wsflag = "100glazed_20reflectivity";
            int vv = 1;
            bw.Write(vv);
            bw.Write(wsflag);
            bw.Write(this.resx);
            bw.Write(this.resy);
            bw.Write(this.dxx);
            bw.Write(this.dyy);
            bw.Write(this.dat.Count);
            foreach (int key in this.dat.Keys)
            {
                bw.Write(key);
                this.dat[key].WriteToGroupFile(bw);
            }

            fileStream.Close();
        }

        public double Query(double facadelum, double x, double y)
        {
            return 0.0;
        }

        public LuxData Query(double facadelum)
        {
            return null;
        }
    }
}
