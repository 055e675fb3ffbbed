using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// Holds each texture only until it is first read; process-wide and not thread-aware.
	/// </summary>
	public static class ImageCache
	{
		// Data
		private static Dictionary<string, Texture2D> images = new Dictionary<string, Texture2D>();

		// Checkin
		public static bool Get_HasCachedImage(string key)
		{
			return images.ContainsKey(key);
		}
		/// <summary>
		/// Reading removes the entry, so a second caller with the same key gets false.
		/// </summary>
		public static bool Get_CachedImage(string key, out Texture2D image)
		{
			if (!images.TryGetValue(key, out image))
				return false;

			// Remove (instances loading the same empty-handed will cause a error)
			images.Remove(key);

			// Image found and removed
			return true;
		}

		// Setting

		public static bool Do_CacheImage(string key, Texture2D image)
		{
			if (image == null)
				return false;

			// Only add
			images.Add(key, image);
			return true;
		}

		// Clearing
		public static void Do_ClearCache()
		{
			images.Clear();
		}
	}
}
