namespace engine {
	/// <summary>
	/// The scene object that runs the coroutines of the engine's pools and common dialogs.
	/// </summary>
	public class GameEngine : SingleBaseMonoBehaviour<GameEngine> {
	}
}
