/*
 * Recycles plain objects made with new T() through a FIFO queue of free instances.
 */
namespace engine.pools {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

    public sealed class ReflectionPool<T> where T : class, new() {

        /// <summary>
        /// Runs once for each newly constructed object. Set it before Init or Obtain, because
        /// objects created earlier never receive it.
        /// </summary>
        private System.Action<T> _initCallback;

        private readonly Queue<T> _freeObjects;
        /// <summary>
        /// Caps how many free objects are kept; the queue itself starts with initialCapacity only
        /// as a size hint.
        /// </summary>
        private readonly int _max;

        private readonly string _poolName;

        public ReflectionPool(string poolName, int initialCapacity, int max) {
            _poolName = poolName;
            _max = max;
            _freeObjects = new Queue<T>(initialCapacity);
        }

        public void Clear() {
            _freeObjects.Clear();
        }

        public void SetInitCallback(Action<T> initCallback) {
            _initCallback = initCallback;
        }

        public int Count {
            get { return _freeObjects.Count; }
        }

        public ReflectionPool<T> Init(int initialSize = 20) {
            // Prefill runs as a coroutine on GameEngine.inst and adds one object per frame. For
            // example, 20 objects take 20 frames, and Obtain calls made meanwhile fall back to
            // NewObject.
            GameEngine.inst.StartCoroutine(InitGameObject(initialSize));
            return this;
        }

        IEnumerator InitGameObject(int initialSize) {
            for (int i = 0; i < initialSize; i++) {
                _freeObjects.Enqueue(NewObject());
                yield return null;
            }
        }

        private T NewObject() {
            T obj = new T();
			if (!ReferenceEquals(obj, null) && !ReferenceEquals(_initCallback, null)) {
                _initCallback(obj);
            }
            return obj;
        }

        public T Obtain() {
            if (_freeObjects.Count > 0) {
                return _freeObjects.Dequeue();
            }
            
            // An empty pool never blocks or fails; it constructs a fresh object.
            return NewObject();
        }

        public void Free(T obj) {
            if (ReferenceEquals(obj, null)) {
                if (LG.Debug) {
                    Debug.LogError("Free obj is null");
                }
                return;
            }

            // Once the queue holds _max objects, a freed object is not kept. For example, with max
            // 3 and 3 queued, the fourth is discarded.
            if (_freeObjects.Count < _max) {
                _freeObjects.Enqueue(obj);
            }
        }
    }
}
