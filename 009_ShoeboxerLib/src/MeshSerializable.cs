/*
 * Stores a mesh in serializable form. Each vertex record holds a point, normal, offset, cull flag
 * and radiation value, and each face is an index array of length 4 for quads or 3 for triangles.
 * The constructor takes face indices from the Rhino mesh but vertices from the supplied list, so
 * that list must follow the mesh's vertex order. toMesh rebuilds geometry from the points and
 * faces only, dropping the other vertex data.
 */
using System;
using System.Collections.Generic;
using ArchsimLib;
using Rhino.Geometry;

namespace ShoeboxerLib;

[Serializable]
public class SBVertex
{
    public Point3d pt;

    public Vector3d n;

    public Vector3d offset;

    public bool isCulled;

    public double radValue;

    public SBVertex()
    {
    }

    public SBVertex(Point3d _pt, Vector3d _n, Vector3d _offset)
    {
        pt = _pt;
        n = _n;
        offset = _offset;
    }
}

[Serializable]
public class MeshSerializable
{
    public List<SBVertex> Vertices = new List<SBVertex>();

    public List<int[]> Faces = new List<int[]>();

    public MeshSerializable()
    {
    }

    public MeshSerializable(Mesh m, List<SBVertex> _vertices)
    {
        Vertices = _vertices;
        for (int i = 0; i < m.Faces.Count; i++)
        {
            if (m.Faces[i].IsQuad)
            {
                Faces.Add(new int[4]
                {
                    m.Faces[i].A,
                    m.Faces[i].B,
                    m.Faces[i].C,
                    m.Faces[i].D
                });
            }
            else
            {
                Faces.Add(new int[3]
                {
                    m.Faces[i].A,
                    m.Faces[i].B,
                    m.Faces[i].C
                });
            }
        }
    }

    public Mesh toMesh()
    {
        Mesh mesh = new Mesh();
        foreach (SBVertex vertex in Vertices)
        {
            mesh.Vertices.Add(vertex.pt);
        }
        foreach (int[] face in Faces)
        {
            // Any array whose length is not 4 is read as a triangle from its first three indices.
            if (face.Length == 4)
            {
                mesh.Faces.AddFace(face[0], face[1], face[2], face[3]);
            }
            else
            {
                mesh.Faces.AddFace(face[0], face[1], face[2]);
            }
        }
        return mesh;
    }

    /// <summary>
    /// Returns whatever the deserializer gives, which the nullable return type allows to be null.
    /// </summary>
    public static MeshSerializable? fromJSON(string json)
    {
        return Serialization.Deserialize<MeshSerializable>(json);
    }

    public string toJSON()
    {
        return Serialization.Serialize(this);
    }
}
