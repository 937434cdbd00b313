namespace engine.pools {
	/// <summary>
	/// An object that a GameObjectPool made; Pool is the pool that Pools.Free returns it to.
	/// </summary>
	public class PoolGameObject : SingleBaseMonoBehaviour<PoolGameObject> {
		public GameObjectPool Pool;
	}
}
