/*
 * Keeps named GameObject pools in one static registry and forwards frees to the pool that owns
 * each object.
 */
namespace engine.pools {
	using System.Collections.Generic;
	using UnityEngine;

	public static class Pools {
		
		private static readonly Dictionary<string, GameObjectPool> _gameObjectPools = new Dictionary<string, GameObjectPool> ();

		public static GameObjectPool Create(string pname, GameObject prefab, int initialCapacity=50, int max=200) {
            GameObjectPool pool = null;
			// A name already registered returns the existing pool, and the prefab, capacity and
			// max given here are ignored.
			if(!_gameObjectPools.TryGetValue(pname, out pool)) {
                pool = new GameObjectPool(pname, prefab, initialCapacity, max);
				_gameObjectPools[pname] = pool;
			}

			return pool;
		}

        public static GameObjectPool Create(string pname, string prefabPath, int initialCapacity = 50, int max = 200) {
            // Resources.Load returns null when no prefab exists at prefabPath, and that null is
            // passed on.
            GameObject prefab = Resources.Load<GameObject>(prefabPath);
            return Create(pname, prefab, initialCapacity, max);
        }

        public static void Free(PoolGameObject obj, bool isScreenOut = false) {
			// Freeing goes through the object's own Pool reference, so the registry is not
			// consulted.
			obj.Pool.Free(obj, isScreenOut);
		}

        public static void Free(PoolGameObject obj, float time, bool isScreenOut = false) {
            obj.Pool.Free(obj, time, isScreenOut);
        }
	}
}
