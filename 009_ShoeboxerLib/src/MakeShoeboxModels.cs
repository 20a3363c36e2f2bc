/*
 * Builds a two-zone shoebox thermal model around one reference sensor: a perimeter zone facing
 * along the sensor normal and a core zone directly behind it. shoeboxes_RoofAdjAreaRatios4 derives
 * a local frame from the sensor and calls makeZoneWithRoofAndGround for each zone. That method
 * draws six rectangles with outward normals through the three rectangle helpers and splits the
 * floor and ceiling into interior and exposed parts. The entry method then links the zones, sets
 * zone multipliers, adds a window to the perimeter facade and assigns zone settings. It wraps
 * everything with the shading mesh in a ThermalModel whose display meshes come from
 * getThermalZoneGeometry.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using ArchsimLib;
using ArchsimLib.Objects;
using System.Linq;

namespace ShoeboxerLib
{
    public class MakeShoeboxModels
    {
        /// <summary>
        /// Display meshes only: each zone face and each of its windows is meshed separately, with
        /// SimplePlanes set so flat faces get simple meshes.
        /// </summary>
        public static List<Mesh> getThermalZoneGeometry(Zone zone)
        {
            List<Mesh> meshList = new List<Mesh>();
            var p = new MeshingParameters();
            p.SimplePlanes = true;
            p.MaximumEdgeLength = 0;
            p.MinimumEdgeLength = 0;
            for(int f=0;f<zone.faces.Count;f++)
            {
                foreach(Mesh m in Mesh.CreateFromBrep(zone.faces[f].Face, p))
                {
                    meshList.Add(m);
                }
                // A face's Windows list can be null, so such faces contribute only their own mesh.
                if (zone.faces[f].Windows != null)
                {
                    for (int w = 0; w < zone.faces[f].Windows.Count; w++)
                    {
                        foreach (Mesh m in Mesh.CreateFromBrep(zone.faces[f].Windows[w].Face, p))
                        {
                            meshList.Add(m);
                        }
                    }
                }
            }

            return meshList;
        }
        static Brep makeDownwardRectangle(Point3d pt1, Vector3d forw, Vector3d right, double width, double depth)
        {
            var pt = new Point3d(pt1);
            pt.Transform(Transform.Translation(forw * -depth));
            var p3 = new Point3d(pt);
            p3.Transform(Transform.Translation(right * width));
            var p2 = new Point3d(p3);
            p2.Transform(Transform.Translation(forw * depth));
            Brep geo_brep = Brep.CreateFromCornerPoints(p2, p3,pt,pt1, 0.01);
            return geo_brep;
        }
        
        static Brep makeLeftfacingRectangle(Point3d pt1, Vector3d forw, Vector3d up, double h, double depth)
        {
            var pt = new Point3d(pt1);
            pt.Transform(Transform.Translation(up * h));
            var p3 = new Point3d(pt);
            p3.Transform(Transform.Translation(forw * -depth));
            var p2 = new Point3d(p3);
            p2.Transform(Transform.Translation(-up * h));
            Brep geo_brep = Brep.CreateFromCornerPoints(p2, p3, pt, pt1, 0.01);
            return geo_brep;
        }
        
        static Brep makeFrontfacingRectangle(Point3d pt1, Vector3d right, Vector3d up, double h, double width)
        {
            var pt2 = new Point3d(pt1);
            pt2.Transform(Transform.Translation(right * width));
            var p3 = new Point3d(pt2);
            p3.Transform(Transform.Translation(up * h));
            var p4 = new Point3d(p3);
            p4.Transform(Transform.Translation(-right * width));
            Brep geo_brep = Brep.CreateFromCornerPoints(p4, p3, pt2, pt1, 0.01);
            return geo_brep;
        }
        
        static void insertWindow(double WWR, Point3d pt1, Point3d pt2front, BuilderSettingsContainer Settings, GeometricProperties geoProperties, ref Zone zone)
        {
            try
            {
                int winCount = 0;
                // The window is generated from the wall's two bottom front corners and the real
                // floor-to-floor height, with the same 0.85 by which pt1 sits below the sensor
                // node.
                Brep geoWindow = Zoneomat0.genWin(WWR, pt1, pt2front, geoProperties.Floor2FloorDistanceReal, 0.85);
                for (int f = 0; f < zone.faces.Count; f++)
                {
                    var a = geoWindow.Faces[0].PointAt(0.5, 0.5);
                    var b = geoWindow.Faces[0].NormalAt(0.5, 0.5);
                    var c = b * zone.faces[f].Normal;
                    var d = new Plane(a, b);
                    var e = d.DistanceTo(zone.faces[f].Pts[0]);
                    e *= e;
                    // A face hosts the window only if it is parallel to the window, with the
                    // normals' dot product beyond ±0.99. Its first point must also lie near the
                    // window plane: e is the squared distance, so the test means a distance below
                    // about 0.316.
                    if (c < -0.99 || c > 0.99)
                    {
                        if (e < 0.1)
                        {
                            var winSettingsObj = Settings.WindowSettings;
                            // winCount advances for every candidate, so ids can skip numbers when
                            // a candidate fails the containment check below.
                            var win = new Window(geoWindow, zone.faces[f], zone.faces[f].Id + ":w" + winCount.ToString(), winSettingsObj); winCount++;
                            int cpcount = 0;
                            foreach (Point3d cp in win.Pts)
                            {
                                if (Math.Abs((cp - zone.faces[f].Face.ClosestPoint(cp)).Length) < 0.01)
                                {
                                    cpcount++;
                                }
                            }
                            // The window is added only when every window point lies within 0.01 of
                            // the face, so a window overhanging the wall is dropped. Any error is
                            // logged, and the zone then has no window.
                            if (cpcount == win.Pts.Count)
                            {
                                zone.faces[f].Windows.Add(win);
                            }
                        }
                    }
                }
            }
            catch { RhinoApp.WriteLine("window error"); }
        }


        static void handOverMaterials(ref Zone zone, ref Zone core, ZoneDefinition zSet, ZoneDefinition cSet)
        {
            try
            {
                zone.Settings = zSet;
                core.Settings = cSet;
            }
            catch { RhinoApp.WriteLine("setting thermal parameter dictionaries failed"); }
        }

        static List<Face> makeZoneWithRoofAndGround(Point3d pt1, Vector3d forw, Vector3d right, Vector3d up, double width, double depth, double h, double depthOfRoof, double depthOfGround, ZoneConstruction materials, bool isCore,  bool throwOnException = false)
        {

            Brep geo_ground_brep = null;
            Brep geo_interior_brep = null;
            Brep geo_roof_brep = null;
            Brep geo_exterior_brep = null;
            Brep geo_left_side_brep;
            Brep geo_right_side_brep;
            Brep geo_front_side_brep;
            Brep geo_back_side_brep;

            // The floor depth splits into an interior slab at the front (depthG) and a
            // ground-contact strip at the back (depthOfGround); the ceiling splits the same way
            // with depthOfRoof. Example: depth 6 and depthOfGround 2 give a 4-deep interior floor
            // from pt1 and a 2-deep ground strip behind it.
            var depthG = depth - depthOfGround;
            var depthI = depth - depthOfRoof;

            try
            {
                // Parts thinner than 0.001 are skipped, so a floor that is entirely ground contact
                // has no interior slab, and a floor with no ground contact has no ground strip.
                if (!(depthG < 0.001))
                    geo_interior_brep = makeDownwardRectangle(pt1, forw, right, width, depthG);

                if (!(depthOfGround < 0.001))
                    geo_ground_brep = makeDownwardRectangle(new Point3d(pt1) - forw * (depth - depthOfGround), forw, right, width, depthOfGround);

                var offset = new Point3d(pt1);
                offset += up * h;

                if (!(depthI < 0.001))
                {
                    geo_roof_brep = makeDownwardRectangle(offset, forw, right, width, depthI);
                    // makeDownwardRectangle faces down, so the ceiling and roof pieces are flipped
                    // to face up, out of the zone.
                    geo_roof_brep?.Flip();
                }

                if (!(depthOfRoof < 0.001))
                {
                    geo_exterior_brep = makeDownwardRectangle(new Point3d(offset) - forw * (depth - depthOfRoof), forw, right, width, depthOfRoof);
                    geo_exterior_brep?.Flip();
                }

                geo_left_side_brep = makeLeftfacingRectangle(pt1, forw, up, h, depth);

                // The right wall sits width along right from pt1 and is flipped to face +right.
                // The back wall sits depth behind pt1 and is flipped to face -forw. Together with
                // the unflipped left and front walls, every face points out of the box.
                geo_right_side_brep = makeLeftfacingRectangle(new Point3d(pt1) + (right * width), forw, up, h, depth);
                geo_right_side_brep?.Flip();

                geo_front_side_brep = makeFrontfacingRectangle(pt1, right, up, h, width);

                geo_back_side_brep = makeFrontfacingRectangle(new Point3d(pt1) - forw * depth, right, up, h, width);
                geo_back_side_brep?.Flip();
            }
            catch (Exception e) when (!throwOnException)
            {
                RhinoApp.WriteLine("makeZoneWithRoofAndGround " + e.Message);
                return null;
            }

            try
            {
                //make face constructions from the breps
                List<Face> faces = new List<Face>();

                if (geo_front_side_brep != null)
                {
                    // Only the perimeter zone's front wall is an outdoor facade. The core's front
                    // wall touches the perimeter zone, so it is an adiabatic partition.
                    if (!isCore)
                    {
                        Face frontSideFace = new Face(geo_front_side_brep);
                        frontSideFace.SetOrientationAndMaterial_IDF
                            (FaceType.Wall, materials.FacadeConstruction, "Outdoors", true, true, "0.5");
                        faces.Add(frontSideFace);
                    }
                    else
                    {
                        Face frontSideFace = new Face(geo_front_side_brep);
                        frontSideFace.SetOrientationAndMaterial_IDF
                            (FaceType.InteriorWall, materials.PartitionConstruction, "Adiabatic", true, true, "0");
                        faces.Add(frontSideFace);
                    }
                }

                // Back, left and right walls are always adiabatic partitions, as are the interior
                // floor and ceiling. Only the ground and roof pieces get the Ground and Outdoors
                // conditions.
                if (geo_back_side_brep != null)
                {
                    Face backSideFace = new Face(geo_back_side_brep);
                    backSideFace.SetOrientationAndMaterial_IDF
                        (FaceType.InteriorWall, materials.PartitionConstruction, "Adiabatic", false, false, "0");
                    faces.Add(backSideFace);
                }

                if(geo_left_side_brep != null)
                {
                    Face leftSideFace = new Face(geo_left_side_brep);
                    leftSideFace.SetOrientationAndMaterial_IDF
                        (FaceType.InteriorWall, materials.PartitionConstruction, "Adiabatic", false, false, "0");
                    faces.Add(leftSideFace);
                }

                if (geo_right_side_brep != null)
                {
                    Face rightSideFace = new Face(geo_right_side_brep);
                    rightSideFace.SetOrientationAndMaterial_IDF
                        (FaceType.InteriorWall, materials.PartitionConstruction, "Adiabatic", false, false, "0");
                    faces.Add(rightSideFace);
                }

                if (geo_interior_brep != null)
                {
                    Face intFloorFace = new Face(geo_interior_brep);
                    intFloorFace.SetOrientationAndMaterial_IDF
                        (FaceType.Floor, materials.SlabConstruction, "Adiabatic", false, false, "0");
                    faces.Add(intFloorFace);
                }

                if (geo_ground_brep != null)
                {
                    Face groundFace = new Face(geo_ground_brep);
                    groundFace.SetOrientationAndMaterial_IDF
                        (FaceType.Base, materials.GroundConstruction, "Ground", false, false, "1");
                    faces.Add(groundFace);
                }

                if (geo_roof_brep != null)
                {
                    Face intCeilFace = new Face(geo_roof_brep);
                    intCeilFace.SetOrientationAndMaterial_IDF
                        (FaceType.Ceiling, materials.SlabConstruction, "Adiabatic", false, false, "0");
                    faces.Add(intCeilFace);
                }

                if (geo_exterior_brep != null)
                {
                    Face roofFace = new Face(geo_exterior_brep);
                    roofFace.SetOrientationAndMaterial_IDF
                        (FaceType.Roof, materials.RoofConstruction, "Outdoors", true, true, "0");
                    faces.Add(roofFace);
                }

                return faces;
            }
            catch (Exception e) when (!throwOnException)
            {
                RhinoApp.WriteLine("makeZoneWithRoofAndGround2 " + e.Message);
                return null;
            }
        }

        public static ThermalModel shoeboxes_RoofAdjAreaRatios4(Sensor refSensor, double WWR, BuilderSettingsContainer _Settings, GeometricProperties geoProperties, Mesh shading, bool throwOnException = false)
        {
            // Working on a clone keeps the zone multipliers set below from changing the caller's
            // settings.
            var settings = _Settings.Clone();

            var h = geoProperties.Floor2FloorDistanceReal;
            // Small dimensions are only logged, and construction continues.
            if (h < 1.0 || settings.CoreDepth < 1.0 || settings.RoomWidth < 1.0)
            RhinoApp.WriteLine("h " + h.ToString() +" depth_c " + settings.CoreDepth.ToString() +" width " + settings.RoomWidth.ToString() +"");
           
            var up = Vector3d.ZAxis;
            // Local frame: forw is the unit sensor normal, right is forw × up, and up is world Z.
            var forw = refSensor.normal;
            forw.Unitize();
            var right = Vector3d.CrossProduct(forw, up);
            right.Unitize();
            var pl = new Plane(refSensor.node, refSensor.normal);
            
            var pt1 = new Point3d(refSensor.node);
            // pt1 is the perimeter zone's bottom-left front corner: half a room width left of the
            // sensor, 0.1 back along -forw and 0.85 below it. The sensor therefore sits centered
            // across the facade width, 0.1 in front of the facade plane.
            pt1.Transform(Transform.Translation(right * -settings.RoomWidth * .5));
            pt1.Transform(Transform.Translation(forw * -0.1));
            pt1.Transform(Transform.Translation(up * -0.85));
            List<Face> Efcs = makeZoneWithRoofAndGround(pt1, forw, right, up, settings.RoomWidth, geoProperties.adjustedDepth, h, geoProperties.depthOfRoof, geoProperties.depthOfGround, settings.PerimeterSettings.Materials, false, throwOnException);

            var pt2 = new Point3d(refSensor.node);
            pt2.Transform(Transform.Translation(forw * -0.1));
            pt2.Transform(Transform.Translation(forw * -geoProperties.adjustedDepth));
            pt2.Transform(Transform.Translation(up * h));
            pt2.Transform(Transform.Translation(up * -0.85));
            pt2.Transform(Transform.Translation(right * settings.RoomWidth * .5));

            var pt1Front = new Point3d(pt1);
            pt1Front.Transform(Transform.Translation(right * settings.RoomWidth));

            // The core starts where the perimeter floor ends, adjustedDepth behind pt1, with the
            // same width and height.
            var core_pt_front = new Point3d(pt1 - forw * geoProperties.adjustedDepth);
            var core_pt_back = new Point3d(pt2 - forw * geoProperties.adjustedDepthCore);

            List<Face> Cfcs = makeZoneWithRoofAndGround(core_pt_front, forw, right, up, settings.RoomWidth, geoProperties.adjustedDepthCore, h, geoProperties.depthOfRoofCore, geoProperties.depthOfGroundCore,settings.CoreSettings.Materials, true, throwOnException);

            Zone zR = null;
            Zone zC = null;
            try
            {
                zR = new Zone(Efcs, "Perim");
                zC = new Zone(Cfcs, "Core");
                zR.SetAreaVolume();
                zC.SetAreaVolume();
            }
            catch when (!throwOnException)
            {
                RhinoApp.WriteLine("create zones failed");
            }

            // If either zone failed to build, the call ends with an exception, even when
            // throwOnException is false.
            if(zR ==null) throw new NullReferenceException("UMI internal error: Perimeter zone construction failed.");
            if (zC == null) throw new NullReferenceException("UMI internal error: Core zone construction failed.");

            try
            {

                // The local frame uses -right, -forw and up, with its origin 0.85 below the sensor
                // node; any error here is ignored.
                zR.setLocCordSys(-right, -forw, up, new Point3d(refSensor.node) - up * 0.85);
            }
            catch { };
            var zArr = new List<Zone>() { zR, zC };

            // Connections are found once both zones exist and before windows are inserted.
            FindConnections.findConnections(zArr);

            // Each multiplier is the inverse of the zone's floor area; a floor area of 24 gives
            // about 0.0417.
            settings.PerimeterSettings.ZoneMultiplier = 1.0 / zR.floorarea;

            settings.CoreSettings.ZoneMultiplier = 1.0 / zC.floorarea;

            //try to insert windows
            if (WWR > 0)
                insertWindow(WWR, pt1, pt1Front, settings, geoProperties, ref zR);

            // The settings handed over are the cloned objects that already carry the multipliers
            // set above.
            handOverMaterials(ref zR, ref zC, settings.PerimeterSettings, settings.CoreSettings);

            var shadObj = new ShadingObject(shading, "");
            var thermalModel = new ThermalModel(zArr, shadObj, new ThermalModelSettingsContainer());
            thermalModel.DisplayZones = new List<Mesh>();
            thermalModel.DisplayZones.AddRange(getThermalZoneGeometry(zR));
            thermalModel.DisplayZones.AddRange(getThermalZoneGeometry(zC));

            return thermalModel;
        }

    }
}
