using UnityEngine.SceneManagement;

namespace SELTAVEL
{
	/// <summary>
	/// The names of the two scenes, and loading one of them in place of the current scene.
	/// </summary>
	public static class SceneLoader
	{
		public const string menuScene = "MainMenu";
		public const string gameScene = "Game";

		public static void Do_LoadScene(string sceneName)
		{
			SceneManager.LoadScene(sceneName);
		}
	}
}
