/*
 * Counts hours and days per analysis point from hourly result arrays and weather files. The
 * outdoor methods read a temperature per hour from a .t file and a daylight flag per hour from a
 * .wea file. Both files are found under setCon.PROJDIR/setCon.PROJNAME and named after the EPW
 * file. Those schedules are matched row by row against the result arrays, whose rows index hours
 * and whose columns index points. min3hoursunrule instead treats each row as one point's hourly
 * series and counts qualifying days.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UrbanDaylightLib
    {
    public class UD_HourCounting
        {
        /// <summary>
        /// For each row, splits the hours into whole 24-hour days and counts the days with more
        /// than minWantedHours hours whose value exceeds 1. Hours that do not fill a last day are
        /// ignored, and with minWantedHours 2 a day needs at least 3 such hours. totaldays comes
        /// from the first row, so every row needs at least that many hours.
        /// </summary>
        public static int[] min3hoursunrule(int[][] _xyIllArr, int minWantedHours)
            {
            int totaldays = _xyIllArr[0].Length / 24;

            int[] positive3hr = new int[_xyIllArr.Length];

            for (int i = 0; i < _xyIllArr.Length; i++)
                {
                //Check for3 hrs
                for (int day = 0; day < totaldays; day++)
                    {
                    int totalsunhours = 0;
                    for (int hour = (day * 24); hour < ((day * 24) + 24); hour++)
                        {
                        if (_xyIllArr[i][hour] > 1)
                            {
                            totalsunhours++;
                            }
                        }

                    if (totalsunhours > minWantedHours)
                        {
                        positive3hr[i] += 1;
                        }

                    }

                }

            return positive3hr;
            }

        /// <summary>
        /// Counts, for each column j, how many rows hold a positive value there; rows {1,0} and
        /// {2,3} give {2,1}. The result length comes from the first row, so no row may be longer.
        /// </summary>
        public static int[] countsunnyhoursILL(double[][] _xyIllArr)
            {
            int[] hourlyPointsSUN = new int[_xyIllArr[0].Length];

            for (int i = 0; i < _xyIllArr.Length; i++)
                {
                for (int j = 0; j < _xyIllArr[i].Length; j++)
                    {
                    if (_xyIllArr[i][j] > 0)
                        {
                        hourlyPointsSUN[j] += 1;
                        }
                    }
                }
            return hourlyPointsSUN;
            }

        /// <summary>
        /// Reads one number per line, skipping lines that begin with '#'. Parsing uses the
        /// invariant culture, so a decimal point is expected. Every line must be non-empty, because
        /// its first character is read.
        /// </summary>
        public static List<double> outdoor_genTEMPERATURESCHEDULE(string _weatherfile)
            {
            List<double> TMP_SCHEDULE = new List<double>();
            StreamReader W_t = new StreamReader(_weatherfile);
            string stringCurrentLine = W_t.ReadLine();



            while (stringCurrentLine != null)
                {
                if (stringCurrentLine != null)
                    {
                    if (stringCurrentLine[0] != '#')
                        {
                        TMP_SCHEDULE.Add(Convert.ToDouble(stringCurrentLine, System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                stringCurrentLine = W_t.ReadLine();
                }
            W_t.Close();

            return TMP_SCHEDULE;
            }

        /// <summary>
        /// Writes 1 for each data line whose fourth and fifth space-separated fields, parsed as
        /// integers, sum to more than 0, and 0 otherwise. Lines starting with '#' and the header
        /// lines named by their first word are skipped, so the list holds one flag per data line in
        /// file order.
        /// </summary>
        public static List<int> outdoor_genDLSCHEDULE(string _weatherfile)
            {
            List<int> SOLAR_SCHEDULE = new List<int>();
            StreamReader W_wea = new StreamReader(_weatherfile);
            string stringCurrentLine = W_wea.ReadLine();

            while (stringCurrentLine != null)
                {
                if (stringCurrentLine != null)
                    {
                    if (stringCurrentLine[0] != '#')
                        {
                        // Fields are split on single spaces, so data lines must separate fields
                        // with exactly one space.
                        string[] spWea = stringCurrentLine.Split(' ');

                        if (spWea[0] != "place" &&
                        spWea[0] != "latitude" &&
                         spWea[0] != "longitude" &&
                          spWea[0] != "time_zone" &&
                           spWea[0] != "site_elevation" &&
                            spWea[0] != "weather_data_file_units")
                            {
                            if ((int.Parse(spWea[3]) + int.Parse(spWea[4])) > 0)
                                { SOLAR_SCHEDULE.Add(1); }
                            else
                                { SOLAR_SCHEDULE.Add(0); }
                            }
                        }
                    }
                stringCurrentLine = W_wea.ReadLine();
                }
            W_wea.Close();


            return SOLAR_SCHEDULE;
            }

        /// <summary>
        /// For each column j, counts the rows i where the value is positive, temperature i is above
        /// _tmax and row i is flagged as daylight. Rows index both schedules directly, so each
        /// schedule needs at least as many entries as there are rows.
        /// </summary>
        public static int[] outdoorSummerDisComfort(double[][] _xyIllArr,int START, int STOP, double _tmax, OutdoorSolverSettings setCon)
            {

            List<double> temp_sch = new List<double>();
            temp_sch = outdoor_genTEMPERATURESCHEDULE(setCon.PROJDIR + "/" + setCon.PROJNAME + "/" + Path.GetFileNameWithoutExtension(setCon.EPWPATH) + ".t");

            List<int> dl_sch = new List<int>();
            dl_sch = outdoor_genDLSCHEDULE(setCon.PROJDIR + "/" + setCon.PROJNAME + "/" + Path.GetFileNameWithoutExtension(setCon.EPWPATH) + ".wea");


            int hrs = 0;
            for (int i = 0; i < STOP; i++)
                {
                if (i >= START)
                    {
                    if (dl_sch[i] == 1)
                        {
                        hrs++;
                        }
                    }
                }

            int[] summerD = new int[_xyIllArr[0].Length];
            int[] winterD = new int[_xyIllArr[0].Length];
            for (int i = 0; i < _xyIllArr.Length; i++)
                {
                for (int j = 0; j < _xyIllArr[i].Length; j++)
                    {
                    if (_xyIllArr[i][j] > 0 && temp_sch[i] > _tmax && dl_sch[i] == 1)
                        {
                        summerD[j] += 1;
                        }

                    }

                }

            return summerD;
            }

        /// <summary>
        /// Counts, for each column j, the daylight rows with a positive value whose temperature is
        /// below _tmin.
        /// </summary>
        public static int[] outdoorWinterDisComfort(double[][] _xyIllArr, int START, int STOP, double _tmin, OutdoorSolverSettings setCon)
            {

            List<double> temp_sch = new List<double>();
            temp_sch = outdoor_genTEMPERATURESCHEDULE(setCon.PROJDIR + "/" + setCon.PROJNAME + "/" + Path.GetFileNameWithoutExtension(setCon.EPWPATH) + ".t");

            List<int> dl_sch = new List<int>();
            dl_sch = outdoor_genDLSCHEDULE(setCon.PROJDIR + "/" + setCon.PROJNAME + "/" + Path.GetFileNameWithoutExtension(setCon.EPWPATH) + ".wea");

            int hrs = 0;
            for (int i = 0; i < STOP; i++)
                {
                if (i >= START)
                    {
                    if (dl_sch[i] == 1)
                        {
                        hrs++;
                        }
                    }
                }

            int[] summerD = new int[_xyIllArr[0].Length];
            int[] winterD = new int[_xyIllArr[0].Length];
            for (int i = 0; i < _xyIllArr.Length; i++)
                {
                for (int j = 0; j < _xyIllArr[i].Length; j++)
                    {
                    if (_xyIllArr[i][j] > 0 && temp_sch[i] < _tmin && dl_sch[i] == 1)
                        {
                        winterD[j] += 1;
                        }

                    }

                }

            return winterD;
            }

        /// <summary>
        /// Scores each column over rows START to STOP - 1, clipped to the list. Winter hours are
        /// daylight rows with value 0 below _tmin, and summer hours are daylight rows with a
        /// positive value above _tmax. Their sum is divided by hrs, the daylight rows in the same
        /// range. The result is positive when the summer share, rounded to two places, exceeds
        /// _accepted_ratio, and negative otherwise.
        /// </summary>
        public static List<double> outdoorSolarComfort(List<double[]> _xyIllArr,int START, int STOP, double _accepted_ratio, double _tmin, double _tmax, OutdoorSolverSettings setCon)
            {
            List<double> relativeD = new List<double>();
            List<double> temp_sch = new List<double>();
            temp_sch = outdoor_genTEMPERATURESCHEDULE(setCon.PROJDIR + "/" + setCon.PROJNAME + "/" + Path.GetFileNameWithoutExtension(setCon.EPWPATH) + ".t");

            List<int> dl_sch = new List<int>();
            dl_sch = outdoor_genDLSCHEDULE(setCon.PROJDIR + "/" + setCon.PROJNAME + "/" + Path.GetFileNameWithoutExtension(setCon.EPWPATH) + ".wea");

            // hrs reads daylight flags up to index STOP - 1, so dl_sch must have at least STOP
            // entries.
            int hrs = 0;
            for (int i = 0; i < STOP; i++)
                {
                if (i >= START)
                    {
                    if (dl_sch[i] == 1)
                        {
                        hrs++;
                        }
                    }
                }

            int[] summerD = new int[_xyIllArr[0].Length];
            int[] winterD = new int[_xyIllArr[0].Length];
            int[] relativeD1 = new int[_xyIllArr[0].Length];
            for (int i = Math.Max(START, 0); i < Math.Min(STOP, _xyIllArr.Count); i++)
                {
                for (int j = 0; j < _xyIllArr[i].Length; j++)
                    {
                    if (_xyIllArr[i][j] == 0 && temp_sch[i] < _tmin && dl_sch[i] == 1)
                        {
                        winterD[j] += 1;
                        }
                    if (_xyIllArr[i][j] > 0 && temp_sch[i] > _tmax && dl_sch[i] == 1)
                        {
                        summerD[j] += 1;
                        }
                    }
                }


         

            // With hrs 200, summer 30, winter 10 and _accepted_ratio 0.1, the share 0.15 exceeds
            // 0.1 and the result is 0.2. With summer 10 the share 0.05 does not, giving -0.1.
            for (int k = 0; k < summerD.Length; k++)
                {
                if (Math.Round(((double)summerD[k]/ (double)hrs),2) > _accepted_ratio)
                    {
                    relativeD.Add((Math.Round(((double)summerD[k] + (double)winterD[k]) / (double)hrs,2)));
                    }
                else
                    {
                    relativeD.Add(-(Math.Round(((double)summerD[k] + (double)winterD[k]) / (double)hrs, 2)));
                    }
                }
            return relativeD;
            }

        }
    }
