// Stand-in for the mesh-cutting script that PlayerController calls: splits the victim's mesh by
// the plane through anchorPoint with that normal. The victim keeps one side; the other side is a
// new object beside it under the same parent. The cut face is not filled.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Splits the victim's triangles by their signed distance to the plane, clipping each triangle into
/// the part at or above zero and the part below, then fan-triangulates each part into an unindexed
/// mesh; capMaterial goes unused.
/// </summary>
public static class MeshCut
{
    public static GameObject[] Cut(GameObject victim, Vector3 anchorPoint, Vector3 normal, Material capMaterial)
    {
        Transform t = victim.transform;
        Mesh mesh = victim.GetComponent<MeshFilter>().mesh;
        List<Vector3>[] sides = { new List<Vector3>(), new List<Vector3>() };
        for (int i = 0; i + 2 < mesh.triangles.Length; i += 3)
        {
            Vector3[] p = new Vector3[3];
            float[] d = new float[3];
            for (int k = 0; k < 3; k++)
            {
                p[k] = mesh.vertices[mesh.triangles[i + k]];
                d[k] = Vector3.Dot(t.position + t.rotation * Vector3.Scale(t.localScale, p[k]) - anchorPoint, normal);
            }
            for (int s = 0; s < 2; s++)
            {
                List<Vector3> polygon = new List<Vector3>();
                for (int k = 0; k < 3; k++)
                {
                    int j = (k + 1) % 3;
                    if (d[k] >= 0 == (s == 0))
                        polygon.Add(p[k]);
                    if (d[k] >= 0 != d[j] >= 0)
                        polygon.Add(Vector3.Lerp(p[k], p[j], d[k] / (d[k] - d[j])));
                }
                for (int k = 1; k + 1 < polygon.Count; k++)
                    sides[s].AddRange(new[] { polygon[0], polygon[k], polygon[k + 1] });
            }
        }
        GameObject other = new GameObject(victim.name);
        other.transform.position = t.position;
        other.transform.rotation = t.rotation;
        other.transform.localScale = t.localScale;
        other.transform.SetParent(t.parent);
        other.AddComponent<MeshRenderer>().material = victim.GetComponent<MeshRenderer>().material;
        other.AddComponent<MeshFilter>().mesh = Build(sides[1]);
        victim.GetComponent<MeshFilter>().mesh = Build(sides[0]);
        return new[] { victim, other };
    }

    static Mesh Build(List<Vector3> vertices)
    {
        int[] triangles = new int[vertices.Count];
        for (int i = 0; i < triangles.Length; i++)
            triangles[i] = i;
        return new Mesh { vertices = vertices.ToArray(), triangles = triangles };
    }
}
