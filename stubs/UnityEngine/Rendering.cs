// Stand-in for UnityEngine's rendering side: particles, renderers, camera, canvas, meshes, gizmos and
// text assets (Unity's engine is not available here). Nothing is drawn; each keeps what it is told.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float simulationSpeed
            {
                get => system.simulationSpeed;
                set => system.simulationSpeed = value;
            }
        }

        bool playing;
        float simulationSpeed = 1f;

        public MainModule main => new MainModule(this);
        public bool isPlaying => playing;

        // As Unity's, Play and Stop reach the child systems too.
        public void Play()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.playing = true;
            }
        }

        public void Stop()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.playing = false;
            }
        }
    }

    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        /// <summary>
        /// Unity's Renderer.material makes a copy of the shared material on first access and
        /// returns that copy, but here this is a plain field with no copying.
        /// </summary>
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>
        /// Unity's pixelWidth and pixelHeight are read-only and follow the screen or target
        /// texture, but here they are settable fields that start at 1920 by 1080.
        /// </summary>
        public int pixelWidth = 1920;
        public int pixelHeight = 1080;

        public float aspect => (float)pixelWidth / pixelHeight;

        // Perspective projection: x and y in pixels from the bottom-left corner, z the depth along the view.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = v.x * f / (aspect * v.z);
            float y = v.y * f / v.z;
            return new Vector3((x + 1f) * 0.5f * pixelWidth, (y + 1f) * 0.5f * pixelHeight, v.z);
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }

    public class Mesh : Object
    {
        /// <summary>
        /// Unity's vertices getter returns a copy, so edits to it need a reassignment. Here the
        /// array itself is shared.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        int[] tris = new int[0];
        public Bounds bounds;

        // Setting the triangles recalculates the bounds, as Unity does.
        public int[] triangles
        {
            get => tris;
            set
            {
                // There is no check here that indices stay below vertices.Length. Unity rejects
                // triangles that reference out-of-range vertices and logs an error.
                tris = value ?? new int[0];
                RecalculateBounds();
            }
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (var v in vertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Every instance goes into one submesh: its vertices through its matrix, its triangles offset.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            // This stub ignores mergeSubMeshes and each instance's subMeshIndex. Unity makes one
            // submesh per instance when mergeSubMeshes is false, and takes only the chosen submesh
            // from each instance.
            var verts = new List<Vector3>();
            var indices = new List<int>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null)
                {
                    Debug.LogError("CombineMeshes: a combine instance has no mesh");
                    continue;
                }
                int offset = verts.Count;
                foreach (var v in ci.mesh.vertices)
                {
                    verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
                }
                foreach (int i in ci.mesh.triangles)
                {
                    indices.Add(i + offset);
                }
            }
            vertices = verts.ToArray();
            triangles = indices.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>
        /// Unity's mesh getter duplicates the shared mesh on first access and assigns the copy.
        /// Here mesh and sharedMesh are the same reference.
        /// </summary>
        public Mesh mesh
        {
            get => sharedMesh;
            set => sharedMesh = value;
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static readonly List<(Vector3 from, Vector3 to, Color color)> lines = new List<(Vector3, Vector3, Color)>();

        public static void DrawLine(Vector3 from, Vector3 to) => lines.Add((from, to, color));
    }

    public class TextAsset : Object
    {
    }
}
