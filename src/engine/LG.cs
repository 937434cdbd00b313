namespace engine {
	/// <summary>
	/// The log switch; i writes a line while it is on.
	/// </summary>
	public static class LG {
		public static bool Debug = true;

		public static void i(string msg) {
			if (Debug) {
				UnityEngine.Debug.Log(msg);
			}
		}
	}
}
