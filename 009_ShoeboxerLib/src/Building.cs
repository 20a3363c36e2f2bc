/*
 * Models one building from a closed Rhino Brep. The constructor wraps each Brep face in a Facade,
 * slices the solid into FloorPlans at a floor-to-floor height and splits each floor into core and
 * perimeter areas, summing them into geoProperties. Envelope radiation then moves through a fixed
 * order: BuildFaceMeshes meshes the exposed walls, generateEnvelopeFaceSensors puts one SBVertex
 * on each mesh vertex, loadGenCumSkyRes2Mesh fills their values, and translateEnv2AFRad
 * interpolates those values onto each floor's sensors. calculateAreas and calcShoeboxAreaWeights
 * read the Facade types and floor sensors to derive area totals and per-cluster weights.
 */
using System;
using System.Collections.Generic;
using static System.Console;
using System.Linq;
using Rhino;
using Rhino.Geometry;

using ArchsimLib;
using ArchsimLib.Objects;
using ArchsimLib.SimModel;

namespace ShoeboxerLib
{
    public class Building
    {
        public BuilderSettingsContainer Settings { get; }
        public BoundingBox BoundingBox { get; }
        internal bool IsNetworked { get; set; } = false;

        public string Name = "unnamed";
        public string RhinoDocID = "notReferenced";
        public int Index = -1;
        public string groupID = "";

        public Brep EnvBrep;
        public Mesh EnvMeshSimple = new Mesh();//simplified envelope
        public Mesh EnvMeshFaces;//as surfaced
        /// <summary>
        /// One entry per vertex of EnvMeshFaces, in vertex order. It stays null until
        /// generateEnvelopeFaceSensors runs, and both loadGenCumSkyRes2Mesh and translateEnv2AFRad
        /// throw while it is null.
        /// </summary>
        public List<SBVertex> EnvelopeFaceSensors;

        public List<FloorPlan> Floors = new List<FloorPlan>();
        public Sensor[] refSensors = new Sensor[0];

        public List<Facade> faces = new List<Facade>();//temp storage for analysis

        /// <summary>
        /// Shared accumulator: the constructor sets Height and the core/perimeter areas,
        /// buildFloors sets the real floor-to-floor distance, and calculateAreas fills the envelope
        /// areas and ratios.
        /// </summary>
        public GeometricProperties geoProperties = new GeometricProperties();
        /// <summary>
        /// In case of fancy floor plans, area weighting should be used to scale total building
        /// loads by the sizes of the rooms being represented by different shoeboxes
        /// Map from modified k-means cluster id to modified cluster area (valid only if
        /// core/perimeter algorithm broke out rotations with cluster ids).
        /// </summary>
        public Dictionary<int, double> shoeboxAreaWeights = new Dictionary<int, double>();

        
        public Building(Brep GEO, string name, string groupIdGuidStr, int bldgIndex, string bldgRhinoDocId, BuilderSettingsContainer setCont, System.Threading.CancellationToken ct = default)
        {
            this.groupID = groupIdGuidStr;
            this.Settings = setCont;
            this.Name = name;
            this.Index = bldgIndex;
            this.EnvBrep = GEO;
            this.BoundingBox = EnvBrep.GetBoundingBox(true);
            // Height spans the bounding box's full Z range and must be set before buildFloors,
            // which divides it into floors.
            geoProperties.Height = Math.Abs(BoundingBox.Min.Z - BoundingBox.Max.Z);
            for (int i = 0; i < GEO.Faces.Count; i++)
            {
                // Each facade id is "building:<Index>:face:<i>", so Index must already be assigned
                // when this loop runs.
                faces.Add(new Facade(GEO.Faces[i].DuplicateFace(false), this, "building:" + this.Index.ToString() + ":face:" + i.ToString()));
                ct.ThrowIfCancellationRequested();
            }

            this.RhinoDocID = bldgRhinoDocId;

            // buildCorePerimeter iterates Floors, so buildFloors must run first.
            buildFloors(ct);
            buildCorePerimeter(ct);

            ct.ThrowIfCancellationRequested();
        }

        public void BuildFaceMeshes (System.Threading.CancellationToken ct)
        {
            EnvMeshFaces = new Mesh();
            foreach (var fc in faces)
            {
                ct.ThrowIfCancellationRequested();
                // Only non-adiabatic walls are meshed, so roofs, bases and adiabatic faces get no
                // envelope sensors.
                if (fc.Ftype == FaceType.Wall && fc.Bcond != BoundaryCondition.adiabatic)
                {
                    MeshingParameters meshingParams = new MeshingParameters();
                    meshingParams.SimplePlanes = false;
                    // Equal minimum and maximum edge lengths aim for edges near
                    // EnvelopeResolution, which sets how densely generateEnvelopeFaceSensors later
                    // places sensors.
                    meshingParams.MaximumEdgeLength = Settings.EnvelopeResolution;
                    meshingParams.MinimumEdgeLength = Settings.EnvelopeResolution;
                    Mesh resMesh = new Mesh();
                    foreach (Mesh msh in Mesh.CreateFromBrep(fc.Face, meshingParams))
                    {
                        resMesh.Append(msh);
                    }
                    resMesh.Normals.ComputeNormals();
                    EnvMeshFaces.Append(resMesh);
                }
            }
        }


        public void buildFloors(System.Threading.CancellationToken ct)
        {
            // getRealLen turns the height and the target floor-to-floor distance into the distance
            // actually used, with F2FSTRICT passed through. The result drives both the horizontal
            // cut and each FloorPlan.
            geoProperties.Floor2FloorDistanceReal = UD_GeoProcessing.getRealLen(geoProperties.Height, Settings.FloorToFloorDistance, Settings.F2FSTRICT);
            var floors = UD_GeoProcessing.HorizontalCut_Brep(EnvBrep, (double)geoProperties.Floor2FloorDistanceReal, 0.85);
            //break up the building into different floors
            Floors = new List<FloorPlan>();

            for (int i = 0; i < floors.Count; i++)
            {
                ct.ThrowIfCancellationRequested();
                // When the first face's normal at its parameter middle points down, the slice is
                // flipped, so every floor slice faces up before it becomes a FloorPlan.
                if (floors[i].Faces[0].NormalAt(.5, .5).Z < 0)
                    floors[i].Flip();

                Floors.Add(new FloorPlan(this, floors[i], geoProperties.Floor2FloorDistanceReal));
            }
        }

        public void buildCorePerimeter(System.Threading.CancellationToken ct)
        {
            // The totals are reset so that repeated calls recompute them instead of adding to the
            // old values.
            geoProperties.PerimeterArea = 0;
            geoProperties.CoreArea = 0;

            for (int i = 0; i < Floors.Count; i++)
            {
                ct.ThrowIfCancellationRequested();
                // Every floor must split itself first, because the loop below reads the BREP_PERIM
                // and BREP_CORES it produces.
                Floors[i].buildCorePerimeter((double)Settings.PerimeterOffset);
            }

            for (int i = 0; i < Floors.Count; i++)
            {
                foreach (var sb in Floors[i].BREP_PERIM)
                {
                    ct.ThrowIfCancellationRequested();
                    geoProperties.PerimeterArea += Rhino.Geometry.AreaMassProperties.Compute(sb).Area;
                }

                foreach (var sb in Floors[i].BREP_CORES)
                {
                    ct.ThrowIfCancellationRequested();
                    geoProperties.CoreArea += sb.GetArea();

                    double coreSideLength = 0;
                    foreach (var edge in sb.Edges)
                    {
                        coreSideLength += edge.GetLength();
                    }
                }
            }
        }

        public void calcShoeboxAreaWeights()
        {
            // Perimeter area is the total floor area less the core area, shared evenly across all
            // floor sensors; each cluster weighs its sensor count times that share. Example: floor
            // areas summing to 1000 with a core of 400 leave 600. With 300 sensors each one stands
            // for 2, so a cluster of 50 sensors weighs 100. With no sensors the dictionary is
            // empty.
            var perimArea = Floors.Sum(f => f.floorarea) - geoProperties.CoreArea;
            var totSensors = Floors.Sum(f => f.Sensors.Count);
            var areaPerSensor = perimArea / totSensors;

            var clusterWeights = Floors
              .SelectMany(f => f.Sensors.Select(s => s.CLUSTERID))
              .GroupBy(clusterId => clusterId, clusterId => clusterId)
              .ToDictionary(group => group.Key, group => group.Count() * areaPerSensor);

            shoeboxAreaWeights = clusterWeights;
        }

        public void calculateAreas()
        {
            geoProperties.RoofArea = 0;
            geoProperties.BaseArea = 0;
            geoProperties.AdiabaticArea = 0;
            geoProperties.FacadeArea = 0;

            foreach (var f in faces)
            {
                // Adiabatic is tested first, so an adiabatic roof or wall counts only as adiabatic
                // area. Faces of any type other than Roof, Base or Wall add to no total.
                if (f.Bcond == BoundaryCondition.adiabatic)
                {
                    geoProperties.AdiabaticArea += f.Face.GetArea();
                    continue;
                }

                if (f.Ftype == FaceType.Roof)
                {
                    geoProperties.RoofArea += f.Face.GetArea();
                    continue;
                }

                if (f.Ftype == FaceType.Base)
                {
                    geoProperties.BaseArea += f.Face.GetArea();
                    continue;
                }

                if (f.Ftype == FaceType.Wall)
                {
                    geoProperties.FacadeArea += f.Face.GetArea();
                    continue;
                }
            }

            // Ratios are computed only after all four area totals are final.
            geoProperties.CalculateRatios();
        }

        public void loadGenCumSkyRes2Mesh(double[] res)
        {
            if (EnvelopeFaceSensors == null)
            {
                throw new InvalidOperationException("Cannot load envelope face sensor values because the sensor set is null");
            }

            try
            {
                // res holds values only for unculled sensors, in order, so cnt advances separately
                // from i and culled sensors get 0. Example: culled flags [no, yes, no] take
                // res[0], 0 and res[1].
                int cnt = 0;
                for (int i = 0; i < EnvelopeFaceSensors.Count; i++)
                {
                    if (!EnvelopeFaceSensors[i].isCulled)
                    {
                        EnvelopeFaceSensors[i].radValue = res[cnt];
                        cnt++;
                    }
                    else
                    {
                        EnvelopeFaceSensors[i].radValue = 0;
                    }
                }
            }
            catch { WriteLine("load dat file failed"); }
        }

        public void BuildFacadeSensors(System.Threading.CancellationToken ct, bool throwIfNotNetworked=false) 
        {
            // Cancellation is checked between floors. The catches below rethrow cancellation, even
            // when it is wrapped in an AggregateException. Any other error is logged when
            // throwIfNotNetworked is false and propagates when it is true.
            try
            {
                foreach (var floor in Floors)
                {
                    ct.ThrowIfCancellationRequested();
                    floor.BuildFacadeSensors(Settings.FacadeSegmentLength, throwIfNotNetworked);
                }
            }
            catch (OperationCanceledException) { throw; }
            catch (AggregateException ex) when (ex.InnerException is OperationCanceledException) { throw; }
            catch (Exception e) when (!throwIfNotNetworked) { Rhino.RhinoApp.WriteLine("buildFacadeSensors" + e.Message); };
        }

        public void translateEnv2AFRad(int h_start, int h_stop)
        {
            if (EnvMeshFaces == null) throw new InvalidOperationException("UMI internal error: Building '" + Name + "' has no envelope faces set");
            if (EnvelopeFaceSensors == null) throw new InvalidOperationException("UMI internal error: Building '" + Name + "' has no envelope face sensors set");

            try
            {
                for (int k = 0; k < Floors.Count; k++)
                {
                    for (int l = 0; l < Floors[k].Sensors.Count; l++)
                        Floors[k].Sensors[l].SetSensorRadArr(h_start, h_stop);

                    for (int l = 0; l < Floors[k].Sensors.Count; l++)
                    {
                        double[] radarr2 = Floors[k].Sensors[l].rad;
                        if (radarr2 == null) throw new InvalidOperationException("Building " + Name + " was missing results for a sensor.");
                        for (int j = h_start; j < h_stop; j++)
                        {
                            int m = j - h_start;
                            // m rebases hour j to the start of the array, so hours
                            // h_start..h_stop-1 fill rad[0..]. The interpolated value does not
                            // depend on j, so each slot gets the same value, taken from the sensor
                            // node, the envelope mesh and the envelope sensors.
                            radarr2[m] = UD_GeoProcessing.BarycentricInterpolation(Floors[k].Sensors[l].node, EnvMeshFaces, EnvelopeFaceSensors);
                        }
                    }
                }
            }
            catch { RhinoApp.WriteLine("translateEnv2AFRad"); throw; }
        }

        /// <summary>
        /// Fills each floor sensor with the one cumulative-sky value interpolated from the envelope
        /// sensors. normalize first turns the envelope values from the year's total into an hourly
        /// mean; values loaded back from a saved mesh file already are.
        /// </summary>
        public void translateEnv2AFRad(bool normalize = true)
        {
            if (normalize && EnvelopeFaceSensors != null)
                foreach (var s in EnvelopeFaceSensors) s.radValue /= 8760;
            // The range 0 to 1 fills just rad[0].
            translateEnv2AFRad(0, 1);
        }

        public void generateEnvelopeFaceSensors(System.Threading.CancellationToken ct)
        {
            if (EnvMeshFaces == null)
            {
                // With no face meshes from BuildFaceMeshes there is nothing to place, and
                // EnvelopeFaceSensors is left as it was.
                return;
            }
            EnvelopeFaceSensors = new List<SBVertex>();
            // Per-vertex normals are read by index below, so they are computed first.
            EnvMeshFaces.Normals.ComputeNormals();
            for (int i = 0; i < EnvMeshFaces.Vertices.Count; i++)
            {
                ct.ThrowIfCancellationRequested();
                var nrml = (Vector3d)EnvMeshFaces.Normals[i];
                nrml.Unitize();
                var nod = (Point3d)EnvMeshFaces.Vertices[i];
                // The offset is 0.05 along the unit normal plus 0.01 up; for a wall facing +X it
                // is (0.05, 0, 0.01).
                var normal1 = nrml * 0.05 + Vector3d.ZAxis * .01;
                EnvelopeFaceSensors.Add(new SBVertex(nod, nrml, normal1));
            }
        }
    }
}
