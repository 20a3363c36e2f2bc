/*
 * Holds a rectangular grid of doubles with the physical lengths it spans, and offers in-place
 * arithmetic, neighbour smoothing, bilinear sampling at physical coordinates, image and text
 * dumps, and a binary record format. The grid is filled by Build, which places the values of the
 * line in sdat at each point's grid indices, or by ReadFromGroupFile. SetDimensions must follow
 * either one, because it reads the grid size to derive the spacing and inverse spacing that the
 * sampling methods use. The sampling methods leave their intermediate indices and row values in
 * public instance fields, so an instance keeps the state of its last lookup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace UrbanDaylightLib
{
    public class LuxData
    {
        /// <summary>
        /// Integer tag for the grid; Lux.ParseFiles seeds it with -1 to mean no hour assigned yet
        /// and later drops grids that are still negative.
        /// </summary>
        public int facadevalue;
        /// <summary>
        /// Indexed [i, j] with i along x and j along y; null after the int constructor until Build
        /// or ReadFromGroupFile fills it, and most members use it without a null check.
        /// </summary>
        public double[,] val;
        /// <summary>
        /// Line of values read by Build, which skips its first four space-separated tokens.
        /// </summary>
        public string sdat;
        /// <summary>
        /// Cell spacing, recomputed by SetDimensions as length over the number of gaps, resx - 1.
        /// </summary>
        public double dxx = 1.0;
        public double dyy = 1.0;

        public double xlen = 10;
        public double ylen = 10;

        public LuxData(int afval)
        {
            this.facadevalue = afval;
        }

        /// <summary>
        /// Deep-copies the cells so later Add or Scale calls on the copy leave the source
        /// untouched; other.val must not be null, and sdat is not carried over.
        /// </summary>
        public LuxData(LuxData other)
        {
            this.facadevalue = other.facadevalue;
            int resx = other.val.GetLength(0);
            int resy = other.val.GetLength(1);
            this.val = new double[resx, resy];
            for (int j = 0; j < resy; j++)
            {
                for (int i = 0; i < resx; i++)
                {
                    this.val[i, j] = other.val[i, j];
                }
            }
            this.SetDimensions(other.xlen, other.ylen);
        }

        public LuxData Clone()
        {
            return new LuxData(this);
        }

        /// <summary>
        /// Replaces each interior cell by the mean of its eight neighbours, excluding the cell
        /// itself, so a 9 surrounded by 1s becomes 1; border rows and columns keep their values.
        /// Results go into a fresh array, so cells smoothed earlier in a pass never feed their
        /// neighbours in that pass.
        /// </summary>
        public void AverageData()
        {
            double[,] newVal = new double[this.resx, this.resy];
            for (int j = 0; j < this.resy; j++)
            {
                for (int i = 0; i < this.resx; i++)
                {
                    if (i == 0 || i == (this.resx - 1) || j == 0 || j == (this.resy - 1))
                    {
                        newVal[i, j] = this.val[i, j];
                    }
                    else
                    {
                        newVal[i, j] = 0.125 *
                                       (this.val[i + 1, j]
                                        + this.val[i - 1, j]
                                        + this.val[i, j + 1]
                                        + this.val[i, j - 1]
                                        + this.val[i - 1, j - 1]
                                        + this.val[i + 1, j - 1]
                                        + this.val[i + 1, j + 1]
                                        + this.val[i - 1, j + 1]);
                    }
                }
            }
            this.val = newVal;
        }

        /// <summary>
        /// Returns Double.MinValue when the grid has no cells.
        /// </summary>
        public double Maxv()
        {
            double maxv = Double.MinValue;
            int resx = this.val.GetLength(0);
            int resy = this.val.GetLength(1);
            for (int j = 0; j < resy; j++)
            {
                for (int i = 0; i < resx; i++)
                {
                    if (maxv < this.val[i, j])
                    {
                        maxv = this.val[i, j];
                    }
                }
            }
            return maxv;
        }

        /// <summary>
        /// Adds rh cell by cell in place; the loops use this grid's size, so rh must be at least as
        /// large in both directions or indexing throws.
        /// </summary>
        public void Add(LuxData rh)
        {
            int resx = this.val.GetLength(0);
            int resy = this.val.GetLength(1);
            for (int j = 0; j < resy; j++)
            {
                for (int i = 0; i < resx; i++)
                {
                    this.val[i, j] += rh.val[i, j];
                }
            }
        }

        public void Scale(double s)
        {
            int resx = this.val.GetLength(0);
            int resy = this.val.GetLength(1);
            for (int j = 0; j < resy; j++)
            {
                for (int i = 0; i < resx; i++)
                {
                    this.val[i, j] *= s;
                }
            }
        }

        /// <summary>
        /// Divides every cell by the Euclidean norm, so cells 3 and 4 (norm 5) become 0.6 and 0.8;
        /// an all-zero grid is left as it is rather than divided by zero.
        /// </summary>
        public void Normalize()
        {
            var norm = this.Norm();
            if (norm == 0.0)
            {
                return;
            }

            this.Scale(1.0 / norm);
        }

        public double Norm()
        {
            int resx = this.val.GetLength(0);
            int resy = this.val.GetLength(1);
            double norm = 0;
            for (int j = 0; j < resy; j++)
            {
                for (int i = 0; i < resx; i++)
                {
                    norm += this.val[i, j] * this.val[i, j];
                }
            }

            return Math.Sqrt(norm);
        }
        /// <summary>
        /// The loop bounds come from lh, so rh must be at least as large; the instance overload
        /// below does the same with this as the left side.
        /// </summary>
        public static double DotProduct(LuxData lh, LuxData rh)
        {
            int resx = lh.val.GetLength(0);
            int resy = lh.val.GetLength(1);
            double v = 0;
            for (int j = 0; j < resy; j++)
            {
                for (int i = 0; i < resx; i++)
                {
                    v += lh.val[i, j] * rh.val[i, j];
                }
            }

            return v;
        }
        public double DotProduct(LuxData rh)
        {
            int resx = this.val.GetLength(0);
            int resy = this.val.GetLength(1);
            double v = 0;
            for (int j = 0; j < resy; j++)
            {
                for (int i = 0; i < resx; i++)
                {
                    v += this.val[i, j] * rh.val[i, j];
                }
            }

            return v;
        }

        /// <summary>
        /// Both properties read val directly and throw while it is null.
        /// </summary>
        public int resx { get { return this.val.GetLength(0); } }

        public int resy { get { return this.val.GetLength(1); } }

        /// <summary>
        /// Scratch state of the sampling methods, overwritten on every call; after an out-of-range
        /// point it still holds that point's indices.
        /// </summary>
        public double ix_double;
        public double iy_double;

        public int ix_v0;
        public int iy_v0;
        public double v01L, v23L;
        /// <summary>
        /// Inverse spacing, set only by SetDimensions and 0 until then.
        /// </summary>
        double iddx, iddy;

        /// <summary>
        /// Converts physical coordinates to fractional grid indices, with x measured from the
        /// middle column and y from row 0. It returns 0 outside the grid; otherwise it blends the
        /// four surrounding cells bilinearly and scales the result by 0.07 * actual_af * 1.397.
        /// Example: with resx = 11 and xlen = 10, iddx = 1, so x = -2.3 becomes 2.7 and columns 2
        /// and 3 are weighted 0.3 and 0.7.
        /// </summary>
        public double xyz_inter_ideal_AFinLUX(double actual_af, double x_point_location, double y_point_location)
        {
            //calc the location of the point in the array
            ix_double = x_point_location * this.iddx;
            iy_double = y_point_location * this.iddy;

            // Centring shift, e.g. resx = 11 gives 5.
            ix_double += 0.5 * ((double)(this.resx - 1));

            // Truncation picks the lower corner of the cell. The range check below stops at resx -
            // 1 and resy - 1 so the +1 neighbours exist, so a point exactly on the last column or
            // row returns 0.
            ix_v0 = (int)ix_double;//index
            iy_v0 = (int)iy_double;

            //checking index while range
            if ((ix_v0 < 0) || (ix_v0 >= (this.resx - 1)) || (iy_v0 < 0) || (iy_v0 >= (this.resy - 1)))
                return 0.0;

            // normalizing to the index
            ix_double -= ((double)(ix_v0));

            //lin. interpolation in x-direction
            v01L = this.val[ix_v0, iy_v0] * (1.0 - ix_double) + this.val[ix_v0 + 1, iy_v0] * ix_double;
            // Value on the next row; it is blended with v01L in y only after iy_double is reduced
            // to its fraction.
            v23L = this.val[ix_v0, iy_v0 + 1] * (1.0 - ix_double) + this.val[ix_v0 + 1, iy_v0 + 1] * ix_double;

            //normalizing to the index for the y-direction
            iy_double -= ((double)(iy_v0));

            double m = 0.07;
            double c = 0;
            double afMLViD = m * actual_af + c;

            // Blends in y with weight 1 - fraction on the lower row; a fraction of 0.25 gives 0.75
            // * v01L + 0.25 * v23L.
            double result = (v01L * (1.0 - iy_double) + v23L * iy_double) * afMLViD * 1.397;

            return result;
        }

        /// <summary>
        /// Maps the point and interpolates exactly as xyz_inter_ideal_AFinLUX does; only the final
        /// factor differs, which is proportional to actual_af with the constants 1.56532676 and
        /// 7.044.
        /// </summary>
        public double xyz_inter_ideal(double actual_af, double x_point_location, double y_point_location)
        {
            //calc the location of the point in the array
            ix_double = x_point_location * this.iddx;
            iy_double = y_point_location * this.iddy;

            ix_double += 0.5 * ((double)(this.resx - 1));

            ix_v0 = (int)ix_double;//index
            iy_v0 = (int)iy_double;

            //checking index while range
            if ((ix_v0 < 0) || (ix_v0 >= (this.resx - 1)) || (iy_v0 < 0) || (iy_v0 >= (this.resy - 1)))
                return 0.0;

            double eff = 7.044;

            // normalizing to the index
            ix_double -= ((double)(ix_v0));

            //lin. interpolation in x-direction
            v01L = this.val[ix_v0, iy_v0] * (1.0 - ix_double) + this.val[ix_v0 + 1, iy_v0] * ix_double;
            v23L = this.val[ix_v0, iy_v0 + 1] * (1.0 - ix_double) + this.val[ix_v0 + 1, iy_v0 + 1] * ix_double;

            //normalizing to the index for the y-direction
            iy_double -= ((double)(iy_v0));

            double result = 1.56532676 * ((v01L * (1.0 - iy_double) + v23L * iy_double) * eff * actual_af);

            return result;
        }

        /// <summary>
        /// Weight 1 - dx goes on wert1, so dx = 0.25 between 10 and 20 gives 12.5; the sampling
        /// methods inline the same formula.
        /// </summary>
        public double lin_inter(double wert1, double wert2, double dx)
        {
            return wert1 * (1.0 - dx) + wert2 * dx;
        }

        /// <summary>
        /// Writes a greyscale image with one pixel per cell, i as the column and j as the row, so
        /// row 0 is at the top. Brightness is relative to the grid mean: a cell at the mean gives
        /// 255, half the mean gives 127, and anything above the mean is capped at 255. A null grid
        /// writes no file.
        /// </summary>
        public void Bitmapme(string bmpfile)
        {
            if (this.val == null)
            {
                return;
            }

            double maxv = Double.MinValue;
            double saum = 0;
            foreach (double p in this.val)
            {
                maxv = Math.Max(p, maxv);
                saum += p;
            }

            if (maxv != 0)
                maxv = 255.0 / maxv;

            int resx = this.val.GetLength(0);
            int resy = this.val.GetLength(1);

            // Mean of all cells; if it is 0 the factor stays 0 and every pixel comes out black.
            saum /= (resx * resy);
            if (saum != 0)
                saum = 255.0 / saum;

            Bitmap b = new Bitmap(resx, resy, PixelFormat.Format24bppRgb);
            for (int j = 0; j < resy; j++)
            {
                for (int i = 0; i < resx; i++)
                {
                    // Truncates toward zero; a negative cell gives a negative channel, which
                    // Color.FromArgb rejects by throwing.
                    int vcol = (int)(this.val[i, j] * saum);
                    if (vcol > 255)
                        vcol = 255;
                    b.SetPixel(i, j, Color.FromArgb(vcol, vcol, vcol));
                }
            }

            b.Save(bmpfile);
        }

        /// <summary>
        /// Writes one line per j, with the values in i order separated by ", " and formatted in the
        /// current culture.
        /// </summary>
        public void Textme(string file)
        {
            if (this.val == null)
            {
                return;
            }

            int resx = this.val.GetLength(0);
            int resy = this.val.GetLength(1);
            var swf = new System.IO.StreamWriter(file);
            for (int j = 0; j < resy; j++)
            {
                for (int i = 0; i < resx; i++)
                {
                    swf.Write(this.val[i, j]);
                    if (i != resx - 1)
                    {
                        swf.Write(", ");
                    }
                }

                swf.WriteLine();
            }

            swf.Close();
        }

        /// <summary>
        /// Sizes the grid as the floor of the square root of the value count, so 100 values give 10
        /// x 10, then stores value k at point k's (i, j). The points must come in the same order as
        /// the values, with indices below n; cells that no point maps to stay 0. Spacing is left to
        /// a later SetDimensions call.
        /// </summary>
        public void Build(List<LuxPoint> pt)
        {
            double[] tdat = str2double_arr(4, this.sdat.Split(' '));
            int n = (int)Math.Sqrt(tdat.Length);
            this.val = new double[n, n];
            for (int i = 0; i < pt.Count; ++i)
            {
                this.val[pt[i].i, pt[i].j] = tdat[i];
            }
        }

        /// <summary>
        /// OpenOrCreate writes from the start of an existing file without truncating it.
        /// </summary>
        public void WriteToFile(string _filepath)
        {
            var fileStream = new System.IO.FileStream(_filepath, System.IO.FileMode.OpenOrCreate);
            var bw = new System.IO.BinaryWriter(fileStream);
            this.WriteToGroupFile(bw);
            fileStream.Close();
        }

        public void ReadFromFile(string _filepath)
        {
            var fileStream = new System.IO.FileStream(_filepath, System.IO.FileMode.Open);
            var br = new System.IO.BinaryReader(fileStream);
            this.ReadFromGroupFile(br);
            fileStream.Close();
        }

        /// <summary>
        /// Writes, in the order ReadFromGroupFile reads them: int facadevalue, double xlen, double
        /// ylen, int resx. A null grid is written as resx 0 and the record ends there; otherwise
        /// int resy follows, then resx * resy doubles with i running fastest.
        /// </summary>
        public void WriteToGroupFile(System.IO.BinaryWriter bw)
        {
            bw.Write(this.facadevalue);

            bw.Write(this.xlen);
            bw.Write(this.ylen);

            if (this.val == null)
            {
                bw.Write(0);
            }
            else
            {
                int resx = this.val.GetLength(0);
                int resy = this.val.GetLength(1);
                bw.Write(resx);
                bw.Write(resy);
                for (int j = 0; j < resy; j++)
                {
                    for (int i = 0; i < resx; i++)
                    {
                        bw.Write(this.val[i, j]);
                    }
                }
            }
        }

        /// <summary>
        /// Length over gaps: xlen = 10 with resx = 11 gives dxx = 1 and iddx = 1. val must already
        /// be set; a single column makes the spacing infinite and the inverse 0.
        /// </summary>
        public void SetDimensions(double _xl, double _yl)
        {
            this.xlen = _xl;
            this.ylen = _yl;

            this.dxx = this.xlen / ((double)this.resx - 1.0);
            this.dyy = this.ylen / ((double)this.resy - 1.0);

            this.iddx = 1.0 / this.dxx;
            this.iddy = 1.0 / this.dyy;
        }

        /// <summary>
        /// On a zero resx it stops before reading resy, which keeps the current grid and lengths
        /// and discards the two lengths just read.
        /// </summary>
        public void ReadFromGroupFile(System.IO.BinaryReader bw)
        {
            this.facadevalue = bw.ReadInt32();

            double localxl = bw.ReadDouble();
            double localyl = bw.ReadDouble();

            int resx = bw.ReadInt32();
            if (resx == 0)
            {
                return;
            }

            int resy = bw.ReadInt32();
            this.val = new double[resx, resy];
            for (int j = 0; j < resy; j++)
            {
                for (int i = 0; i < resx; i++)
                {
                    this.val[i, j] = bw.ReadDouble();
                }
            }

            // Runs last because it reads the size of the new grid.
            this.SetDimensions(localxl, localyl);
        }

        /// <summary>
        /// Converts the tokens from position index onward using the invariant culture, so '.' is
        /// the decimal separator; fewer tokens than index gives a negative array size and throws.
        /// </summary>
        private static double[] str2double_arr(int index, string[] str_arr)
        {
            var double_arr = new double[str_arr.Length - index];
            for (int i = index; i < str_arr.Length; i++)
            {
                double_arr[i - index] = System.Convert.ToDouble(str_arr[i], System.Globalization.CultureInfo.InvariantCulture);
            }

            return double_arr;
        }
    }
}
