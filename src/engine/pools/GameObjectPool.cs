namespace engine.pools {
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Idle copies of one prefab. Free keeps up to max of them, hidden or moved off screen, and
	/// destroys the rest.
	/// </summary>
	public class GameObjectPool {
		private static readonly Vector3 _screenOutPosition = new Vector3(100000f, 100000f, 0f);

		private readonly string _poolName;
		private readonly GameObject _prefab;
		private readonly int _max;
		private readonly Queue<PoolGameObject> _freeObjects;

		public GameObjectPool(string poolName, GameObject prefab, int initialCapacity, int max) {
			_poolName = poolName;
			_prefab = prefab;
			_max = max;
			_freeObjects = new Queue<PoolGameObject>(initialCapacity);
		}

		/// <summary>
		/// An idle object, or a new copy of the prefab, active and with its Pool set.
		/// </summary>
		public PoolGameObject Obtain() {
			PoolGameObject obj = _freeObjects.Count > 0 ? _freeObjects.Dequeue() : Object.Instantiate(_prefab).GetComponent<PoolGameObject>();
			obj.Pool = this;
			obj.gameObject.SetActive(true);
			return obj;
		}

		public void Free(PoolGameObject obj, bool isScreenOut) {
			if (_freeObjects.Count >= _max) {
				if (LG.Debug) {
					LG.i(_poolName + " pool is full, destroy " + obj.name);
				}
				Object.Destroy(obj.gameObject);
				return;
			}

			if (isScreenOut) {
				obj.transform.position = _screenOutPosition;
			}
			else {
				obj.gameObject.SetActive(false);
			}
			_freeObjects.Enqueue(obj);
		}

		public void Free(PoolGameObject obj, float time, bool isScreenOut) {
			GameEngine.inst.StartCoroutine(FreeLater(obj, time, isScreenOut));
		}

		IEnumerator FreeLater(PoolGameObject obj, float time, bool isScreenOut) {
			yield return new WaitForSeconds(time);
			Free(obj, isScreenOut);
		}
	}
}
