using ArchsimLib.Objects;
using Rhino.Geometry;

namespace ShoeboxerLib;

public class Facade : FaceBase
{
    public Building parentZone;

    public Facade twin;

    public Facade(Brep face, Building _z, string _id)
    {
        areaMassProp = AreaMassProperties.Compute(face);
        parentZone = _z;
        Id = _id;
        Face = face;
        // The normal is taken at the middle of the first face's parameter space. A Z component
        // above 0.8 means roof, below -0.8 means the base on the ground, and anything else is a wall.
        Normal = ((Surface)Face.Faces[0]).NormalAt(0.5, 0.5);
        Normal.Unitize();
        double num = Normal * Vector3d.ZAxis;
        if (num > 0.8)
        {
            Ftype = FaceType.Roof;
        }
        else if (num < -0.8)
        {
            Ftype = FaceType.Base;
        }
        else
        {
            Ftype = FaceType.Wall;
        }
        MakePoints();
    }
}
