/*
 * Keeps the last-awoken instance in a static inst. Subclasses put their setup in OnAWake, which
 * runs after the cached references are set.
 */
namespace engine {
	using UnityEngine;

	public class SingleBaseMonoBehaviour <T> : MonoBehaviour where T : MonoBehaviour {
		public static T inst;
		
		[HideInInspector]
		public Transform _transform;

		[HideInInspector]
		public GameObject _gameObject;

		void Awake() {
            inst = this as T;
			_transform = base.transform;
			_gameObject = base.gameObject;
			OnAWake();
		}

		protected virtual void OnAWake(){}
	}
}
