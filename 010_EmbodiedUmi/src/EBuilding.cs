/*
 * Splits one closed building Brep into classified surfaces and sums their Eenergy and Ecarbon for
 * a given year. Build takes the massing, a target storey height, the wwr and ptr ratios and one
 * assembly per element type. It sorts each face by the angle between its normal and +Z, slices
 * interior floor plates at each storey, lays a grid of windows on each vertical face, and wraps
 * every piece in a facade, ground, roof, extfloor, intfloor or window object that registers itself
 * on the building. The yearly totals multiply each element's stored area by its assembly's
 * per-area value and add structure and partition terms based on FloorArea and PartArea. The totals
 * read Fasm, Sasm, Pasm, FloorArea and PartArea, which Build assigns, so Build runs first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace EmbodiedUmi

{
    /// <summary>
    /// Holds one building's element lists, its inputs and its derived areas. The element lists are
    /// filled by the element constructors, not by Build directly.
    /// </summary>
    public class EBuilding 
    {
        /// <summary>
        /// Each element constructor appends itself to the list matching its type, so these lists
        /// grow on every Build call and are never cleared.
        /// </summary>
        public List<facade> f = new List<facade>();
        public List<ground> g = new List<ground>();
        public List<roof> r = new List<roof>();
        public List<extfloor> e = new List<extfloor>();
        public List<intfloor> i = new List<intfloor>();
        public List<window> w = new List<window>();

        public double Volume;
        /// <summary>
        /// The storey height actually used is the building height divided by the rounded floor
        /// count, so it can differ from the hfloor passed to Build.
        /// </summary>
        public double FloorH;
        public double WWR;
        public double PTR;

        /// <summary>
        /// Fasm also drives the window deduction in the totals; Sasm and Pasm are applied to
        /// FloorArea and PartArea rather than to surfaces.
        /// </summary>
        public EMaterialAssembly Fasm;
        public EMaterialAssembly Gasm;
        public EMaterialAssembly Rasm;
        public EMaterialAssembly Easm;
        public EMaterialAssembly Iasm;
        public EMaterialAssembly Wasm;
        public EMaterialAssembly Pasm;

        public EStructureAssembly Sasm;

        /// <summary>
        /// Set at the end of Build as the sum of the interior slab areas, the ground faces and the
        /// raised undersides; roof faces are not included.
        /// </summary>
        public double FloorArea;
        /// <summary>
        /// This is FloorArea times ptr times the storey height. For example, 100 × 0.1 × 3 gives
        /// 30.
        /// </summary>
        public double PartArea;

        public Brep Brep;

        /// <summary>
        /// These keep the slab and window geometry for output; the intfloor and window objects hold
        /// the same Breps.
        /// </summary>
        public List<Brep> IntFloorBrep = new List<Brep>();
        public List<Brep> WindowBrep = new List<Brep>();

        /// <summary>
        /// Adds every element list, then for each window subtracts its area priced at the facade
        /// assembly, because facade faces are kept whole and already counted the opening as wall.
        /// For example, a 2 m² window with a facade value of 50 per unit area removes 100. The
        /// structure term uses Sasm's low value per unit of FloorArea.
        /// </summary>
        public double GetEenergyAtYearLST(double year)
        {
            double output = 0;
            foreach (facade item in this.f)
            {
                output += item.GetEenergyAtYear(year);
            }
            foreach (ground item in this.g)
            {
                output += item.GetEenergyAtYear(year);
            }
            foreach (roof item in this.r)
            {
                output += item.GetEenergyAtYear(year);
            }
            foreach (extfloor item in this.e)
            {
                output += item.GetEenergyAtYear(year);
            }
            foreach (intfloor item in this.i)
            {
                output += item.GetEenergyAtYear(year);
            }
            foreach (window item in this.w)
            {
                output += item.GetEenergyAtYear(year);
                output -= item.Area * Fasm.GetEenergyAtYear(year); // remove pane energy as added in facade
            }
            output += this.FloorArea * this.Sasm.GetLowEenergyAtYear(year);
            output += this.PartArea * this.Pasm.GetEenergyAtYear(year);

            return output;
        }

        /// <summary>
        /// This is the Ecarbon counterpart of GetEenergyAtYearLST, with the same window deduction
        /// and the low structure value.
        /// </summary>
        public double GetEcarbonAtYearLST(double year)
        {
            double output = 0;
            foreach (facade item in this.f)
            {
                output += item.GetEcarbonAtYear(year);
            }
            foreach (ground item in this.g)
            {
                output += item.GetEcarbonAtYear(year);
            }
            foreach (roof item in this.r)
            {
                output += item.GetEcarbonAtYear(year);
            }
            foreach (extfloor item in this.e)
            {
                output += item.GetEcarbonAtYear(year);
            }
            foreach (intfloor item in this.i)
            {
                output += item.GetEcarbonAtYear(year);
            }
            foreach (window item in this.w)
            {
                output += item.GetEcarbonAtYear(year);
                output -= item.Area * Fasm.GetEcarbonAtYear(year); // remove pane carbon as added in facade
            }
            output += this.FloorArea * this.Sasm.GetLowEcarbonAtYear(year);
            output += this.PartArea * this.Pasm.GetEcarbonAtYear(year);

            return output;
        }

        /// <summary>
        /// This is identical to GetEenergyAtYearLST except that the structure term uses Sasm's high
        /// value.
        /// </summary>
        public double GetEenergyAtYearHST(double year)
        {
            double output = 0;
            foreach (facade item in this.f)
            {
                output += item.GetEenergyAtYear(year);
            }
            foreach (ground item in this.g)
            {
                output += item.GetEenergyAtYear(year);
            }
            foreach (roof item in this.r)
            {
                output += item.GetEenergyAtYear(year);
            }
            foreach (extfloor item in this.e)
            {
                output += item.GetEenergyAtYear(year);
            }
            foreach (intfloor item in this.i)
            {
                output += item.GetEenergyAtYear(year);
            }
            foreach (window item in this.w)
            {
                output += item.GetEenergyAtYear(year);
                output -= item.Area * Fasm.GetEenergyAtYear(year); // remove pane energy as added in facade
            }
            output += this.FloorArea * this.Sasm.GetHighEenergyAtYear(year);
            output += this.PartArea * this.Pasm.GetEenergyAtYear(year);

            return output;
        }

        /// <summary>
        /// This is the Ecarbon version of the HST total, with the high structure value and the same
        /// facade deduction for windows.
        /// </summary>
        public double GetEcarbonAtYearHST(double year)
        {
            double output = 0;
            foreach (facade item in this.f)
            {
                output += item.GetEcarbonAtYear(year);
            }
            foreach (ground item in this.g)
            {
                output += item.GetEcarbonAtYear(year);
            }
            foreach (roof item in this.r)
            {
                output += item.GetEcarbonAtYear(year);
            }
            foreach (extfloor item in this.e)
            {
                output += item.GetEcarbonAtYear(year);
            }
            foreach (intfloor item in this.i)
            {
                output += item.GetEcarbonAtYear(year);
            }
            foreach (window item in this.w)
            {
                output += item.GetEcarbonAtYear(year);
                output -= item.Area * Fasm.GetEcarbonAtYear(year); // remove pane carbon as added in facade
            }
            output += this.FloorArea * this.Sasm.GetHighEcarbonAtYear(year);
            output += this.PartArea * this.Pasm.GetEcarbonAtYear(year);

            return output;
        }

        /// <summary>
        /// Returns the net facade value: the whole facade faces minus the openings priced at the
        /// facade assembly. Adding WinEenergyAtYear to it gives the facade-and-window share of the
        /// totals.
        /// </summary>
        public double FacEenergyAtYear(double year)
        {
            double output = 0;
            foreach (facade item in this.f)
            {
                output += item.GetEenergyAtYear(year);
            }
            foreach (window item in this.w)
            {
                output -= item.Area * Fasm.GetEenergyAtYear(year);
            }
            return output;
        }

        /// <summary>
        /// This is the Ecarbon version of the net facade value, with the same per-window deduction
        /// at Fasm.
        /// </summary>
        public double FacEcarbonAtYear(double year)
        {
            double output = 0;
            foreach (facade item in this.f)
            {
                output += item.GetEcarbonAtYear(year);
            }
            foreach (window item in this.w)
            {
                output -= item.Area * Fasm.GetEcarbonAtYear(year);
            }
            return output;
        }

        /// <summary>
        /// Each per-group breakdown sums one list and returns 0 when that list is empty.
        /// </summary>
        public double GroEenergyAtYear(double year)
        {
            double output = 0;
            foreach (ground item in this.g)
            {
                output += item.GetEenergyAtYear(year);
            }
            return output;
        }

        public double GroEcarbonAtYear(double year)
        {
            double output = 0;
            foreach (ground item in this.g)
            {
                output += item.GetEcarbonAtYear(year);
            }
            return output;
        }

        /// <summary>
        /// This covers both flat and sloped top faces, since Build sends both to roof.
        /// </summary>
        public double RofEenergyAtYear(double year)
        {
            double output = 0;
            foreach (roof item in this.r)
            {
                output += item.GetEenergyAtYear(year);
            }
            return output;
        }

        public double RofEcarbonAtYear(double year)
        {
            double output = 0;
            foreach (roof item in this.r)
            {
                output += item.GetEcarbonAtYear(year);
            }
            return output;
        }

        /// <summary>
        /// These are the raised undersides that Build found above the lowest vertex.
        /// </summary>
        public double ExfEenergyAtYear(double year)
        {
            double output = 0;
            foreach (extfloor item in this.e)
            {
                output += item.GetEenergyAtYear(year);
            }
            return output;
        }

        public double ExfEcarbonAtYear(double year)
        {
            double output = 0;
            foreach (extfloor item in this.e)
            {
                output += item.GetEcarbonAtYear(year);
            }
            return output;
        }

        /// <summary>
        /// These are the interior slabs produced by the storey slicing.
        /// </summary>
        public double InfEenergyAtYear(double year)
        {
            double output = 0;
            foreach (intfloor item in this.i)
            {
                output += item.GetEenergyAtYear(year);
            }
            return output;
        }

        public double InfEcarbonAtYear(double year)
        {
            double output = 0;
            foreach (intfloor item in this.i)
            {
                output += item.GetEcarbonAtYear(year);
            }
            return output;
        }

        /// <summary>
        /// This is the window value at the window assembly only, with no facade deduction;
        /// FacEenergyAtYear carries that deduction.
        /// </summary>
        public double WinEenergyAtYear(double year)
        {
            double output = 0;
            foreach (window item in this.w)
            {
                output += item.GetEenergyAtYear(year);
            }
            return output;
        }

        public double WinEcarbonAtYear(double year)
        {
            double output = 0;
            foreach (window item in this.w)
            {
                output += item.GetEcarbonAtYear(year);
            }
            return output;
        }

        /// <summary>
        /// Structure is priced per unit of FloorArea; the Low and High variants match the structure
        /// term in the LST and HST totals.
        /// </summary>
        public double StrucLowEenergyAtYear(double year)
        {
            double output = 0;
            return output += this.FloorArea * this.Sasm.GetLowEenergyAtYear(year);
        }

        public double StrucHighEenergyAtYear(double year)
        {
            double output = 0;
            return output += this.FloorArea * this.Sasm.GetHighEenergyAtYear(year);
        }

        public double StrucLowEcarbonAtYear(double year)
        {
            double output = 0;
            return output += this.FloorArea * this.Sasm.GetLowEcarbonAtYear(year);
        }

        public double StrucHighEcarbonAtYear(double year)
        {
            double output = 0;
            return output += this.FloorArea * this.Sasm.GetHighEcarbonAtYear(year);
        }

        /// <summary>
        /// This is the partition term used in every total: PartArea times the partition assembly's
        /// per-unit value.
        /// </summary>
        public double PartEenergyAtYear(double year)
        {
            double output = 0;
            return output += this.PartArea * this.Pasm.GetEenergyAtYear(year);
        }

        public double PartEcarbonAtYear(double year)
        {
            double output = 0;
            return output += this.PartArea * this.Pasm.GetEcarbonAtYear(year);
        }

        /// <summary>
        /// Stores the inputs, classifies faces of a copy of b, slices interior floors from b
        /// itself, places windows, creates the element objects and finally computes FloorArea and
        /// PartArea.
        /// </summary>
        public void Build(Brep b, double hfloor, double wwr, double ptr, 
            EMaterialAssembly fs, EMaterialAssembly gs, EMaterialAssembly rs, 
            EMaterialAssembly es, EMaterialAssembly ist, EMaterialAssembly ws, 
            EStructureAssembly ss, EMaterialAssembly ps) 
        {
            this.Brep = b;
            this.Volume = b.GetVolume();
            this.WWR = wwr;
            this.PTR = ptr;
            this.Fasm = fs;
            this.Gasm = gs;
            this.Rasm = rs;
            this.Easm = es;
            this.Iasm = ist;
            this.Wasm = ws;
            this.Pasm = ps;
            this.Sasm = ss;

            // Enables the filter that drops slices crossed by sloped top faces, in the branch
            // where no reference level matches.
            bool slabfix = true;

            // facbrep holds the vertical faces, groundbrep the downward faces at the lowest Z,
            // flatbrep all top faces, and floorbrep only the sloped tops. extwalls holds raised
            // undersides, levelbrep the flat tops plus raised undersides used as reference levels,
            // fixbrep the interior slabs and fac the window panels.
            List<Brep> facbrep = new List<Brep>();
            List<Brep> groundbrep = new List<Brep>();
            List<Brep> flatbrep = new List<Brep>();
            List<Brep> fixbrep = new List<Brep>();
            List<Brep> floorbrep = new List<Brep>();
            List<Brep> extwalls = new List<Brep>();
            List<Brep> fac = new List<Brep>();
            List<Brep> levelbrep = new List<Brep>();

            Point3d bpt = new Point3d();
            Point3d tpt = new Point3d();
            Brep bldng = b.DuplicateBrep();
            Point3d[] vertices = bldng.DuplicateVertices();
            double tempz = 0;

            //find top most vertices of the buildinbg
            for (int i = 0; i < vertices.Length; i++)
            {
                Point3d v = vertices[i];

                // Because the comparison is >=, the last of several equally high vertices becomes
                // tpt.
                if (v.Z >= tempz)
                {
                    tempz = v.Z;
                    tpt = v;
                }
            }

            //find bottom most vertices of the building
            double tempz1 = double.MaxValue;

            for (int i = 0; i < vertices.Length; i++)
            {
                Point3d v = vertices[i];

                // With <=, the last of several equally low vertices becomes bpt; its Z is the
                // ground reference used below.
                if (v.Z <= tempz1)
                {
                    tempz1 = v.Z;
                    bpt = v;
                }
            }

            //calculate number of floors
            double f = (tpt.Z - bpt.Z) / hfloor;
            // Height over hfloor is rounded to the nearest whole number, with .5 rounding up.
            // Height 10 with hfloor 3 gives 3.33, so nf is 3; height 11 gives 3.67, so nf is 4.
            int nf = 0;

            if (f - (int)f < 0.5)
            {
                nf = (int)f;
            }
            else
            {
                nf = (int)f + 1;
            }

            //calculate floor height from building height for accurate number of floors
            double fh = (tpt.Z - bpt.Z) / nf;
            // Continuing the example, 10 / 3 ≈ 3.33, so the storeys fill the full height exactly.
            this.FloorH = fh;

            // Each face is meshed and its normal is sampled on the first mesh face. An angle of
            // exactly 0 is a flat top, an angle between 0 and 45 degrees is a sloped top, and
            // exactly pi is an underside. Every other angle, including steep or downward slopes,
            // is treated as facade.
            for (int i = 0; i < bldng.Faces.Count; i++)
            {
                Brep breppart = bldng.Faces[i].DuplicateFace(false);
                Mesh bm = Mesh.CreateFromBrep(breppart, MeshingParameters.Default)[0];
                Point3d mm = bm.PointAt(0, 0.5, 0.5, 0.5, 0.5);

                double angl = Vector3d.VectorAngle(bm.NormalAt(0, 0.5, 0.5, 0.5, 0.5), Vector3d.ZAxis);

                if (angl == 0) //top surfaces
                {
                    flatbrep.Add(breppart);
                    levelbrep.Add(breppart);
                }
                else if (angl > 0 && angl < Math.PI / 4) //top surfaces
                {
                    flatbrep.Add(breppart);
                    floorbrep.Add(breppart); 
                }
                else if (angl == Math.PI) //bottom surfaces
                {
                    // An underside counts as ground only when its sampled point lies exactly at
                    // the lowest vertex Z; any raised underside becomes extfloor and a reference
                    // level.
                    if (mm.Z == bpt.Z)
                        groundbrep.Add(breppart);
                    else
                    {
                        extwalls.Add(breppart);
                        levelbrep.Add(breppart);
                        // these are exterior walls or floors
                    }
                }
                else //vertical surfaces
                {
                    facbrep.Add(breppart);

                }
            }

            // generate internal floors

            for (int i = 1; i < nf; i++) //for each top of floor
            {
                Point3d centerpt = new Point3d(bpt.X, bpt.Y, (fh*i) + bpt.Z);

                Plane floorplane = new Plane(centerpt, Vector3d.ZAxis); //define floor plane

                //check if the present slice is at the same level as exterior walls

                double levelz = 0;
                bool flag = false;
                    //check all external walls for the elevation of the slice
                for (int k = 0; k < levelbrep.Count; k++)
                {
                    var element = levelbrep[k];
                    Point3d element1 = element.DuplicateVertices()[1];
                    double tolerance = 0.3;
                    double upper = element1.Z + tolerance;
                    double lower = element1.Z - tolerance; //check tolerance of the geometry
                    if (centerpt.Z >= lower && centerpt.Z <= upper) //check if the cetnerpt falls inside this range
                    {
                        //store teh trim reference level
                        levelz = element1.Z;
                        flag = true;
                    }
                }

                if (flag == true)//match if slice is running at same level as that of the exterior wall
                {
                    
                    List<Brep> fa3c = new List<Brep>();
                    // Collects the raised undersides at this level so they can be subtracted from
                    // the slab and the two do not overlap.
                    for (int l = 0; l < extwalls.Count; l++)
                    {
                        var element = extwalls[l];
                        Point3d element1 = element.DuplicateVertices()[1];
                        double tolerance = 0.3;
                        double upper = element1.Z + tolerance; 
                        double lower = element1.Z - tolerance; //check tolerance of the geometry
                        if (centerpt.Z >= lower && centerpt.Z <= upper) //check if the cetnerpt falls inside this range
                        {
                            //store teh trim reference level
                            levelz = element1.Z;
                            fa3c.Add(element);
                        }
                    }


                    // The section is cut 0.3 above the storey height, then moved down to levelz
                    // below.
                    Point3d centerpt2 = new Point3d(bpt.X, bpt.Y, ((fh * i) + bpt.Z+0.3));
                    Plane floorplane2 = new Plane(centerpt2, Vector3d.ZAxis);

                    Intersection.BrepPlane(b, floorplane2, 0.1, out Curve[] iCurves, out Point3d[] iPoints);
                    // The empty-array fallback keeps the following loops working when no planar
                    // Brep forms.
                    var iBreps2 = Brep.CreatePlanarBreps(iCurves, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * 2.1) ?? new Brep[0];

                    /* If intersections find out which plane and shift it on the z axis */
                    for (int j = 0; j < iCurves.Length; j++)
                    {
                        iCurves[j].Translate(new Vector3d(0, 0, levelz - centerpt2.Z));
                    }

                    for (int j = 0; j < iBreps2.Length; j++)
                    {
                        // Each slab moves by levelz − centerpt2.Z; with levelz 6.2 and a cut at
                        // 6.3, the shift is −0.1.
                        iBreps2[j].Translate(new Vector3d(0, 0, levelz - centerpt2.Z));
                    }
                    List<Brep> fafaf = new List<Brep>();
                    foreach (Brep item in iBreps2)
                    {
                        fafaf.Add(item);
                    }
                    // Any Brep with a face whose normal at (0,0) points down is flipped, so both
                    // operands of the boolean difference face upward.
                    foreach (Brep fa33c in fa3c)
                    {
                        int count = 0;
                        foreach (BrepFace face in fa33c.Faces) 
                        {
                            if (face.NormalAt(0,0).Z < 0)
                            {
                                count++;
                            }

                        }  
                        if (count > 0)
                        {
                            fa33c.Flip();
                        }
                    }

                    foreach (Brep fafa in fafaf)
                    {
                        int count = 0;
                        foreach (BrepFace face in fafa.Faces)
                        {
                            if (face.NormalAt(0, 0).Z < 0)
                            {
                                count++;
                            }

                        }
                        if (count > 0)
                        {
                            fafa.Flip();
                        }
                    }

                    Brep[] fnb;
                    // With no undersides at this level the slabs stay whole; a null boolean result
                    // falls back to the unsubtracted slabs.
                    if (fa3c != null && fa3c.Count > 0)
                    {
                        fnb = Brep.CreateBooleanDifference(fafaf,fa3c, 0.1);
                    }
                    else
                    {
                        fnb = fafaf.ToArray();
                    }
                    if (fnb != null)
                    {
                        foreach (Brep fa12c2 in fnb)
                        {
                            fixbrep.Add(fa12c2);
                        }
                    }
                    else
                    {
                        foreach (Brep fafac in fafaf)
                        {
                            fixbrep.Add(fafac);
                        }
                    }
                    
                }
                else
                {
                    // No reference level matched, so the section is taken exactly at the storey
                    // height.
                    Intersection.BrepPlane(b, floorplane, 0.1, out Curve[] iCurves, out Point3d[] iPoints);
                    var iBreps = Brep.CreatePlanarBreps(iCurves, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * 2.1);
                    if (iBreps != null) //if slabs are detected in the section
                    {
                        if (slabfix == true)
                        {
                            List<Brep> mfix = new List<Brep>();

                            foreach (var item in iBreps)
                            {

                                // A slab is dropped when it meets any sloped top face whose lowest
                                // vertex is not exactly at the slice height, so floors under a
                                // sloping roof are discarded rather than clipped.
                                int count1 = 0;

                                for (int k = 0; k < floorbrep.Count; k++)
                                {
                                    var element = floorbrep[k];

                                    Intersection.BrepBrep(item, element, 0.1, out Curve[] cd, out Point3d[] cp);

                                    if (cd.Length != 0) //if a sloped top surface cuts slab
                                    {
                                        //get level of element and check if its at the same level
                                        double lowestZ = double.MaxValue;

                                        foreach (Point3d vv in element.DuplicateVertices())
                                        {
                                            if (vv.Z <= lowestZ)
                                                lowestZ = vv.Z;
                                        }

                                        // This is an exact floating-point comparison, so only a
                                        // slope starting precisely at this level keeps the slab.
                                        if (lowestZ != floorplane.Origin.Z)
                                        {
                                            count1++;
                                        }
                                    }
                                }
                                if (count1 == 0)
                                {
                                    mfix.Add(item);
                                }
                            }

                            for (int j = 0; j < mfix.Count; j++)
                            {
                                fixbrep.Add(mfix[j]);
                            }
                        }
                        else
                        {
                            for (int j = 0; j < iBreps.Length; j++)
                            {
                                fixbrep.Add(iBreps[j]);
                            }
                        }
                    }
                }
                
            }

            //window placement
            double grid = 3;
            // The grid value 3 is the target bay width and ht is the window height as a share of
            // one storey row.
            double ht = 0.6;
            foreach (Brep c in facbrep)
            {
                // A window is kept only when all four of its corners lie within 0.1 of one of this
                // facade's faces, which drops windows that fall outside trimmed or irregular
                // outlines.
                var faces = c.Faces.Select(f => f.DuplicateFace(false)).ToArray();
                Func<Point3d, bool> isWindow = windowCorner => faces.Min(f => f.ClosestPoint(windowCorner).DistanceTo(windowCorner)) <= 0.1;

                // The layout uses the untrimmed surface of the first face and divides its u and v
                // domain spans by grid and fh as though they were lengths.
                var c1 = c.Faces[0].DuplicateSurface();

                double u_min = c1.Domain(0).Min;
                double u_max = c1.Domain(0).Max;
                double v_min = c1.Domain(1).Min;
                double v_max = c1.Domain(1).Max;

                int win_count_x = 0;
                double win_div_x = (u_max - u_min)/grid;
                if (win_div_x - (int)win_div_x <0.5)
                {
                    win_count_x = (int)win_div_x;
                }
                else
                {
                    win_count_x = (int)win_div_x + 1;
                }
                // A u span of 10 gives 10/3 = 3.33, which rounds to 3 bays each 3.33 wide.
                double win_x = (u_max - u_min)/win_count_x;

                int win_count_y = 0;
                double win_div_y = (v_max - v_min) / fh;
                if (win_div_y - (int)win_div_y < 0.5)
                {
                    win_count_y = (int)win_div_y;
                }
                else
                {
                    win_count_y = (int)win_div_y + 1;
                }
                // A v span of 10 with fh 3.33 gives 3 rows each 3.33 high.
                double win_y = (v_max - v_min) / win_count_y;

                // This reduces to win_x·win_y·wwr, the window area per bay; for example, 3.33 ×
                // 3.33 × 0.4 ≈ 4.44.
                double max_win_divx = (win_count_x*win_x)*(win_count_y*win_y) / (win_count_x * win_count_y) * wwr;
                double max_win_y = win_y * ht;
                // max_win_y is 0.6 × 3.33 ≈ 2.0, so max_win_x ≈ 2.22; the (bay − window)/2 offsets
                // below centre each window in its bay.
                double max_win_x = max_win_divx / max_win_y;
                

                for (int win_y_i = 0; win_y_i < win_count_y; win_y_i++)
                {
                    for (int win_x_i = 0; win_x_i < win_count_x; win_x_i++)
                    {
                        // In (u, v) the corners are lower-left, lower-right, upper-left and
                        // upper-right; CreateFromCornerPoints receives them in the order 1, 2, 4,
                        // 3 so they trace the outline.
                        Point3d wpt1 = c1.PointAt(u_min + win_x_i * win_x + (win_x - max_win_x) / 2, v_min + win_y_i * win_y + (win_y - max_win_y) / 2);
                        Point3d wpt2 = c1.PointAt(u_min + win_x_i * win_x + max_win_x + (win_x - max_win_x) / 2, v_min + win_y_i * win_y + (win_y - max_win_y) / 2);
                        Point3d wpt3 = c1.PointAt(u_min + win_x_i * win_x + (win_x - max_win_x) / 2, v_min + win_y_i * win_y + max_win_y + (win_y - max_win_y) / 2);
                        Point3d wpt4 = c1.PointAt(u_min + win_x_i * win_x + max_win_x + (win_x - max_win_x) / 2, v_min + win_y_i * win_y + max_win_y + (win_y - max_win_y) / 2);
                        if (new Point3d[] { wpt1, wpt2, wpt3, wpt4 }.All(isWindow))
                        { 
                            fac.Add(Brep.CreateFromCornerPoints(wpt1, wpt2, wpt4, wpt3, 0.001));
                        }
                    }
                }
            }
            
            //create facades
            foreach (Brep item in facbrep)
            {
                // Each constructor registers itself on this building, so the new objects need no
                // variable.
                new facade(this, item, fs);
            }

            foreach (Brep item in groundbrep)
            {
                new ground(this, item, gs);
            }

            foreach (Brep item in flatbrep)
            {
                // Sloped tops are in flatbrep too, so every top face is priced with the roof
                // assembly.
                new roof(this, item, rs);
            }

            foreach(Brep item in extwalls)
            {
                // Raised undersides are priced with the es assembly as extfloor elements.
                new extfloor(this, item, es);

            }
            foreach (Brep item in fixbrep)
            {
                // Each slab both becomes an intfloor and is kept in IntFloorBrep for output.
                new intfloor(this, item, ist);
                this.IntFloorBrep.Add(item);
            }

            foreach (Brep item in fac)
            {
                // A corner-point Brep can come back null, so only non-null panels become windows.
                if (item != null)
                {
                    new window(this, item, ws);
                    this.WindowBrep.Add(item);
                }
            }

            // Reset before summing so the result covers only this call's slabs, ground faces and
            // raised undersides.
            this.FloorArea = 0;
            foreach(Brep item in fixbrep)
            {
                this.FloorArea += item.GetArea();
            }
            foreach(Brep item in groundbrep)
            {
                this.FloorArea += item.GetArea();
            }
            foreach(Brep item in extwalls)
            {
                this.FloorArea += item.GetArea();
            }

            //this layer, which is a simiplification of the partitions, is a rough approximation
            //i decided to add this information since it's used sometimes, but in general needs to be modelled separetely
            //I take floor area and calculate a percentage
            //this depends on the level of development of the model. Questionable still
            this.PartArea = (this.FloorArea * ptr) * fh;
        }
    }

    /// <summary>
    /// A facade stores its surface area once at construction and scales the assembly's per-area
    /// value by it.
    /// </summary>
    public class facade
    {
        public Brep Surf;
        public double Area;
        public EBuilding Bld;
        public EMaterialAssembly Fasm;

        public facade(EBuilding bldng, Brep surface, EMaterialAssembly asm)
        {
            this.Bld = bldng;
            this.Surf = surface;
            this.Area = surface.GetArea();
            this.Fasm = asm;
            this.Bld.f.Add(this);
        }

        /// <summary>
        /// Because Area is fixed at construction, later changes to Surf do not affect the result.
        /// </summary>
        public double GetEenergyAtYear(double year)
        {
            return this.Area * this.Fasm.GetEenergyAtYear(year);
        }
        public double GetEcarbonAtYear(double year)
        {
            return this.Area * this.Fasm.GetEcarbonAtYear(year);
        }
    }

    /// <summary>
    /// A ground element follows the same pattern as facade, registering in Bld.g and pricing with
    /// its own assembly.
    /// </summary>
    public class ground
    {
        public Brep Surf;
        public double Area;
        public EBuilding Bld;
        public EMaterialAssembly Gasm;

        public ground(EBuilding bldng, Brep surface, EMaterialAssembly asm)
        {
            this.Bld = bldng;
            this.Surf = surface;
            this.Area = surface.GetArea();
            this.Gasm = asm;
            this.Bld.g.Add(this);
        }

        public double GetEenergyAtYear(double year)
        {
            return this.Area * this.Gasm.GetEenergyAtYear(year);
        }
        public double GetEcarbonAtYear(double year)
        {
            return this.Area * this.Gasm.GetEcarbonAtYear(year);
        }
    }

    /// <summary>
    /// A roof element registers in Bld.r and covers both flat and sloped top faces.
    /// </summary>
    public class roof
    {
        public Brep Surf;
        public double Area;
        public EBuilding Bld;
        public EMaterialAssembly Rasm;

        public roof(EBuilding bldng, Brep surface, EMaterialAssembly asm)
        {
            this.Bld = bldng;
            this.Surf = surface;
            this.Area = surface.GetArea();
            this.Rasm = asm;
            this.Bld.r.Add(this);
        }
        public double GetEenergyAtYear(double year)
        {
            return this.Area * this.Rasm.GetEenergyAtYear(year);
        }
        public double GetEcarbonAtYear(double year)
        {
            return this.Area * this.Rasm.GetEcarbonAtYear(year);
        }
    }

    /// <summary>
    /// An extfloor element registers in Bld.e and holds one raised underside.
    /// </summary>
    public class extfloor
    {
        public Brep Surf;
        public double Area;
        public EBuilding Bld;
        public EMaterialAssembly Easm;

        public extfloor(EBuilding bldng, Brep surface, EMaterialAssembly asm)
        {
            this.Bld = bldng;
            this.Surf = surface;
            this.Area = surface.GetArea();
            this.Easm = asm;
            this.Bld.e.Add(this);
        }
        public double GetEenergyAtYear(double year)
        {
            return this.Area * this.Easm.GetEenergyAtYear(year);
        }
        public double GetEcarbonAtYear(double year)
        {
            return this.Area * this.Easm.GetEcarbonAtYear(year);
        }
    }

    /// <summary>
    /// An intfloor element registers in Bld.i and holds one interior slab.
    /// </summary>
    public class intfloor
    {
        public Brep Surf;
        public double Area;
        public EBuilding Bld;
        public EMaterialAssembly Iasm;

        public intfloor(EBuilding bldng, Brep surface, EMaterialAssembly asm)
        {
            this.Bld = bldng;
            this.Surf = surface;
            this.Area = surface.GetArea();
            this.Iasm = asm;
            this.Bld.i.Add(this);
        }
        public double GetEenergyAtYear(double year)
        {
            return this.Area * this.Iasm.GetEenergyAtYear(year);
        }
        public double GetEcarbonAtYear(double year)
        {
            return this.Area * this.Iasm.GetEcarbonAtYear(year);
        }
    }

    /// <summary>
    /// A window element registers in Bld.w; the building totals also use its Area to subtract the
    /// facade value for the opening.
    /// </summary>
    public class window
    {
        public Brep Surf;
        public double Area;
        public EBuilding Bld;
        public EMaterialAssembly Wasm;

        public window(EBuilding bldng, Brep surface, EMaterialAssembly asm)
        {
            this.Bld = bldng;
            this.Surf = surface;
            this.Area = surface.GetArea();
            this.Wasm = asm;
            this.Bld.w.Add(this);
        }
        public double GetEenergyAtYear(double year)
        {
            return this.Area * this.Wasm.GetEenergyAtYear(year);
        }
        public double GetEcarbonAtYear(double year)
        {
            return this.Area * this.Wasm.GetEcarbonAtYear(year);
        }

    }
}
