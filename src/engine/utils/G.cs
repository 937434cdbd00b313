namespace engine.utils {
	using UnityEngine;

	public static class G {
		/// <summary>
		/// An analytics event; there is no analytics service here, so it is logged.
		/// </summary>
		public static void SendEvent(string name, int value) {
			LG.i("Event " + name + ":" + value);
		}

		/// <summary>
		/// The default for text that is not a whole number, such as null or "abc".
		/// </summary>
		public static int Str2Int(string text, int defaultValue) {
			int value;
			return int.TryParse(text, out value) ? value : defaultValue;
		}

		public static Texture2D CreateTexture(int width, int height, Color color) {
			Texture2D texture = new Texture2D(width, height);
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					texture.SetPixel(x, y, color);
				}
			}
			texture.Apply();
			return texture;
		}
	}
}
