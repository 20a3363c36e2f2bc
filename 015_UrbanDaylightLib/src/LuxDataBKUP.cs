/*
 * Stores a grid of doubles with the physical lengths it covers, and provides in-place arithmetic
 * against LuxData operands, neighbour smoothing, bilinear sampling at physical coordinates, image
 * and text output, and a binary record. Values arrive through Build, which parses sdat and places
 * each value at a point's indices, or through ReadFromGroupFile. SetDimensions must run
 * afterwards, because the spacing and the inverse spacing used by sampling are derived from the
 * grid size. The sampling scratch fields are static, so all instances and threads write to the
 * same ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace UrbanDaylightLib
{
    public class LuxDataBKUP
    {
        /// <summary>
        /// Tag written first in each binary record and restored on read.
        /// </summary>
        public int facadevalue;
        /// <summary>
        /// Null until Build, ReadFromGroupFile or the copy constructor fills it; resx, resy and
        /// most methods throw while it is null.
        /// </summary>
        public double[,] val;
        /// <summary>
        /// Space-separated line consumed by Build.
        /// </summary>
        public string sdat;
        public double dxx = 1.0;
        public double dyy = 1.0;

        /// <summary>
        /// Physical extent, 10 by default; SetDimensions overwrites both lengths.
        /// </summary>
        public double xlen = 10;
        public double ylen = 10;

        public LuxDataBKUP(int afval)
        {
            this.facadevalue = afval;
        }

        /// <summary>
        /// Makes an independent copy of the cells and lengths; other.val must not be null, and sdat
        /// stays null in the copy.
        /// </summary>
        public LuxDataBKUP(LuxDataBKUP other)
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

        public LuxDataBKUP Clone()
        {
            return new LuxDataBKUP(this);
        }

        /// <summary>
        /// Each interior cell becomes one eighth of the sum of its eight neighbours, without its
        /// own value; edge cells are copied unchanged. A 3 x 3 grid of zeros with 8 in the centre
        /// therefore ends all zero. Writing into newVal keeps a pass from reading its own output.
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
        /// Largest cell, or Double.MinValue for an empty grid.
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
        /// Sums in place with a LuxData operand; this grid's size drives the loops, so rh must not
        /// be smaller.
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

        /// <summary>
        /// Multiplies every cell in place; Normalize calls it with 1 / norm.
        /// </summary>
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
        /// Scales to unit Euclidean norm, so cells 6 and 8 become 0.6 and 0.8; an all-zero grid
        /// returns early.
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
        /// Both overloads take LuxData operands and take the loop bounds from the left-hand grid.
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

        public int resx { get { return this.val.GetLength(0); } }

        public int resy { get { return this.val.GetLength(1); } }


        /// <summary>
        /// Static scratch for the sampling methods, shared by every instance; each call overwrites
        /// it, including calls that end out of range.
        /// </summary>
        static double ix_double;
        static double iy_double;

        static int ix_v0;
        static int iy_v0;
        static double v01L, v23L;
        /// <summary>
        /// Per-instance inverse spacing, written only by SetDimensions and 0 before that.
        /// </summary>
        double iddx, iddy;

        /// <summary>
        /// Turns x and y into fractional indices through the inverse spacing, with x measured from
        /// the centre. It returns 0 when the lower cell corner is outside the last full cell;
        /// otherwise it blends four cells bilinearly and scales by 0.07 * actual_af * 1.397.
        /// Example with iddx = 1 and resx = 11: x = 1.4 becomes 6.4, so columns 6 and 7 get weights
        /// 0.6 and 0.4.
        /// </summary>
        public double xyz_inter_ideal_AFinLUX(double actual_af, double x_point_location, double y_point_location)
        {
            //calc the location of the point in the array
            ix_double = x_point_location * this.iddx;
            iy_double = y_point_location * this.iddy;

            // Shifts x by half the last column index, e.g. resx = 11 gives 5, so x = 0 lands on
            // column 5.
            ix_double += 0.5 * ((double)(this.resx - 1));

            // The range check below needs ix_v0 + 1 and iy_v0 + 1 to be valid indices, so points
            // on the last column or row return 0.
            ix_v0 = (int)ix_double;//index
            iy_v0 = (int)iy_double;

            //checking index while range
            if ((ix_v0 < 0) || (ix_v0 >= (this.resx - 1)) || (iy_v0 < 0) || (iy_v0 >= (this.resy - 1)))
                return 0.0;

            // normalizing to the index
            ix_double -= ((double)(ix_v0));

            //lin. interpolation in x-direction
            v01L = this.val[ix_v0, iy_v0] * (1.0 - ix_double) + this.val[ix_v0 + 1, iy_v0] * ix_double;
            // Value on the next row, combined with v01L in y further down.
            v23L = this.val[ix_v0, iy_v0 + 1] * (1.0 - ix_double) + this.val[ix_v0 + 1, iy_v0 + 1] * ix_double;

            //normalizing to the index for the y-direction
            iy_double -= ((double)(iy_v0));

            double m = 0.07;
            double c = 0;
            // With c = 0 this is 0.07 times actual_af, so 200 gives 14.
            double afMLViD = m * actual_af + c;

            double result = (v01L * (1.0 - iy_double) + v23L * iy_double) * afMLViD * 1.397;

            return result;
        }

        public double xyz_inter_ideal(double actual_af, double x_point_location, double y_point_location)
        {
            //calc the location of the point in the array
            ix_double = x_point_location * this.iddx;
            iy_double = y_point_location * this.iddy;

            // Shifts by half of resx: resx = 11 gives 5.5, so x = 0 lands midway between columns 5
            // and 6, each weighted 0.5.
            ix_double += 0.5 * ((double)(this.resx));

            ix_v0 = (int)ix_double;//index
            iy_v0 = (int)iy_double;

            //checking index while range
            if ((ix_v0 < 0) || (ix_v0 >= (this.resx - 1)) || (iy_v0 < 0) || (iy_v0 >= (this.resy - 1)))
                return 0.0;

            // One of the two fixed factors applied with actual_af in the result.
            double eff = 7.044;

            // normalizing to the index
            ix_double -= ((double)(ix_v0));

            //lin. interpolation in x-direction
            v01L = this.val[ix_v0, iy_v0] * (1.0 - ix_double) + this.val[ix_v0 + 1, iy_v0] * ix_double;
            v23L = this.val[ix_v0, iy_v0 + 1] * (1.0 - ix_double) + this.val[ix_v0 + 1, iy_v0 + 1] * ix_double;

            //normalizing to the index for the y-direction
            iy_double -= ((double)(iy_v0));

            // Bilinear value times 1.56532676 * 7.044 * actual_af; actual_af = 0 gives 0 at every
            // point.
            double result = 1.56532676 * ((v01L * (1.0 - iy_double) + v23L * iy_double) * eff * actual_af);

            return result;
        }

        /// <summary>
        /// Weight 1 - dx goes on wert1, so dx = 0.5 between 4 and 8 gives 6.
        /// </summary>
        public double lin_inter(double wert1, double wert2, double dx)
        {
            return wert1 * (1.0 - dx) + wert2 * dx;
        }

        /// <summary>
        /// Greyscale dump scaled by the mean: pixel = value * 255 / mean, truncated and capped at
        /// 255, so cells at or above the mean are white. A null grid writes nothing.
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

            // If the mean is 0 the factor stays 0 and the whole image is black.
            saum /= (resx * resy);
            if (saum != 0)
                saum = 255.0 / saum;

            Bitmap b = new Bitmap(resx, resy, PixelFormat.Format24bppRgb);
            for (int j = 0; j < resy; j++)
            {
                for (int i = 0; i < resx; i++)
                {
                    // A negative value produces a negative channel, and Color.FromArgb throws.
                    int vcol = (int)(this.val[i, j] * saum);
                    if (vcol > 255)
                        vcol = 255;
                    b.SetPixel(i, j, Color.FromArgb(vcol, vcol, vcol));
                }
            }

            b.Save(bmpfile);
        }

        /// <summary>
        /// Comma-separated text with one line per j; the numbers use the current culture's format.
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
        /// Parses sdat from its fifth token and makes an n x n grid, with n the floor of the square
        /// root of the count, so 50 values give 7 x 7. Value k goes to point k's cell. More points
        /// than values throws, and cells that no point maps to stay 0.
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
        /// OpenOrCreate does not truncate an existing file that is longer than the new record.
        /// </summary>
        public void WriteToFile(string _filepath)
        {
            var fileStream = new System.IO.FileStream(_filepath, System.IO.FileMode.OpenOrCreate);
            var bw = new System.IO.BinaryWriter(fileStream);
            this.WriteToGroupFile(bw);
            fileStream.Close();
        }

        /// <summary>
        /// The file must exist; one record is read from it.
        /// </summary>
        public void ReadFromFile(string _filepath)
        {
            var fileStream = new System.IO.FileStream(_filepath, System.IO.FileMode.Open);
            var br = new System.IO.BinaryReader(fileStream);
            this.ReadFromGroupFile(br);
            fileStream.Close();
        }

        /// <summary>
        /// Record: int facadevalue, double xlen, double ylen, then int resx, which is 0 with
        /// nothing after it for a null grid. Otherwise int resy follows, then the cells with i
        /// running fastest. Lux.SaveProcData writes several of these back to back.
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
        /// Call after val is set: dxx = xlen / (resx - 1), so 20 over 5 columns gives 5 and iddx
        /// 0.2.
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
        /// Reads the layout written by WriteToGroupFile; a zero resx ends the record early and
        /// keeps the existing grid and lengths.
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

            // Needs the newly sized val, so it comes after the cell loop.
            this.SetDimensions(localxl, localyl);
        }
        
        //Helpers
        private static double[] str2double_arr(int index, string[] str_arr)
        {
            var double_arr = new double[str_arr.Length - index];
            for (int i = index; i < str_arr.Length; i++)
            {
                double_arr[i - index] = System.Convert.ToDouble(str_arr[i]);
            }

            return double_arr;
        }
    }
}
