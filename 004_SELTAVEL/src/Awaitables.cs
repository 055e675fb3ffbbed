/*
 * Static async helpers that fetch text, bytes, textures or JSON objects with UnityWebRequest, or
 * read files from StreamingAssets. The three request methods follow the same steps: send the
 * request, poll it once per frame, abort it after maxWaitTime seconds of unscaled time, and
 * dispose it on every exit path. A failure returns null, or an empty string for text. The generic
 * wrappers return default(T) for an empty or null string instead of parsing it.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace SELTAVEL
{
    public static class Awaitables
	{
        /// <summary>
        /// Reads the text through the string overload below and parses it with JsonUtility. An
        /// empty read yields default(T), which is null for reference types.
        /// </summary>
        public static async Awaitable<T> Do_DownloadFromStreamingAssets<T>(string fileName)
        {
            string file = await Do_DownloadFromStreamingAssets(fileName);

            if (string.IsNullOrEmpty(file))
                return default;

            return JsonUtility.FromJson<T>(file);
        }

        public static async Awaitable<string> Do_DownloadFromStreamingAssets(string fileName)
		{
			// On WebGL, StreamingAssets is reached as a URL, so the file is fetched with a fixed
			// five-second timeout. Other platforms read the file synchronously, so a missing file
			// throws instead of returning empty.
			if (Application.platform == RuntimePlatform.WebGLPlayer)
			{
				string url = Application.streamingAssetsPath + "/" + fileName;
				return await Do_Download(url, 5);
			}
			else
			{
				string path = Application.streamingAssetsPath + "/" + fileName;
				return System.IO.File.ReadAllText(path);
			}
		}

		public static async Awaitable<byte[]> Do_DownloadBytes(string url, float maxWaitTime = 5)
		{
			// Unscaled time keeps the timeout independent of Time.timeScale. For example, with
			// maxWaitTime 5 and a start at 10.0 s, the request is aborted on the first frame where
			// unscaledTime is past 15.0.
			float threshold = Time.unscaledTime;
			UnityWebRequest www = UnityWebRequest.Get(url);
			www.SendWebRequest();

            while (www.isDone == false)
            {
                await Awaitable.NextFrameAsync();

                float currentTime = Time.unscaledTime;

                // The check runs only after each frame wait, so the abort happens at frame
                // granularity, not exactly at the limit.
                if (currentTime - threshold > maxWaitTime)
                {
                    www.Abort();
                    www.Dispose();
                    return null;
                }
            }

            // A finished request can still have failed, so the result is checked before the
            // handler data is read.
            if (www.result != UnityWebRequest.Result.Success)
            {
                www.Dispose();
                return null;
            }

            byte[] bytes = www.downloadHandler.data;
            www.Dispose();
            return bytes;
		}

        public static async Awaitable<string> Do_Download(string url, float maxWaitTime = 5)
        {
            float threshold = Time.unscaledTime;
            UnityWebRequest www = UnityWebRequest.Get(url);
            www.SendWebRequest();

            while (www.isDone == false)
            {
                await Awaitable.NextFrameAsync();

                float currentTime = Time.unscaledTime;

                if (currentTime - threshold > maxWaitTime)
                {
                    www.Abort();
                    www.Dispose();
                    // Timeout and failure both return an empty string, and Do_Download<T> and
                    // Do_DownloadFromStreamingAssets<T> treat that as no data.
                    return string.Empty;
                }
            }

            if (www.result != UnityWebRequest.Result.Success)
            {
                www.Dispose();
                return string.Empty;
            }

            string text = www.downloadHandler.text;
            www.Dispose();
            return text;
        }

        public static async Awaitable<T> Do_Download<T>(string url, float maxWaitTime = 5)
        {
            string json = await Do_Download(url, maxWaitTime);

            if (string.IsNullOrEmpty(json))
                return default;

            return JsonUtility.FromJson<T>(json);
        }

        public static async Awaitable<Texture2D> Do_DownloadTexture(string url, float maxWaitTime = 5)
        {
            float threshold = Time.unscaledTime;
            UnityWebRequest www = UnityWebRequestTexture.GetTexture(url);
            www.SendWebRequest();

            while (www.isDone == false)
            {
                await Awaitable.NextFrameAsync();

                float currentTime = Time.unscaledTime;

                if (currentTime - threshold > maxWaitTime)
                {
                    www.Abort();
                    www.Dispose();
                    return null;
                }
            }

            if (www.result != UnityWebRequest.Result.Success)
            {
                www.Dispose();
                return null;
            }

            // The texture is taken from the handler before Dispose, because the handler is
            // released together with the request.
            Texture2D texture = DownloadHandlerTexture.GetContent(www);
            www.Dispose();
            return texture;
        }
    }
}
