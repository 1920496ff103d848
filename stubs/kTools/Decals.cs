// Stand-in for the kTools decal renderer feature (not available here; nothing is drawn).
// A decal is a GameObject in its DecalData's pool: placed at a point, facing the projection
// direction, scaled to its size.
using System.Collections.Generic;
using UnityEngine;

namespace kTools.Decals
{
    public class DecalData : ScriptableObject
    {
        // The most decals of this data at once; placing another reuses the oldest.
        public int poolSize = 20;
    }

    public static class DecalSystem
    {
        class Pool
        {
            public GameObject root;
            public readonly List<GameObject> decals = new List<GameObject>();
        }

        static readonly Dictionary<DecalData, Pool> pools = new Dictionary<DecalData, Pool>(ReferenceEqualityComparer.Instance);

        public static GameObject GetDecal(DecalData decalData, Vector3 position, Vector3 direction, Vector2 size)
        {
            if (!pools.TryGetValue(decalData, out var pool) || pool.root == null)
            {
                pool = new Pool { root = new GameObject(decalData.name + " Pool") };
                pools[decalData] = pool;
            }
            pool.decals.RemoveAll(d => d == null);

            GameObject decal;
            if (pool.decals.Count >= Mathf.Max(1, decalData.poolSize))
            {
                decal = pool.decals[0];
                pool.decals.RemoveAt(0);
            }
            else
            {
                decal = new GameObject(decalData.name);
                decal.transform.SetParent(pool.root.transform, false);
            }
            pool.decals.Add(decal);

            decal.transform.position = position;
            decal.transform.rotation = Quaternion.LookRotation(direction);
            decal.transform.localScale = new Vector3(size.x, size.y, 1);
            return decal;
        }

        public static bool HasDecalPool(DecalData decalData)
        {
            return pools.TryGetValue(decalData, out var pool) && pool.root != null;
        }

        public static void DestroyDecalPool(DecalData decalData)
        {
            if (pools.TryGetValue(decalData, out var pool))
            {
                pools.Remove(decalData);
                if (pool.root != null)
                {
                    Object.Destroy(pool.root);
                }
            }
        }
    }
}
