/*
 * Caches a Camera in a static property: Camera.main at first use and after each active scene
 * change, or whichever camera is passed in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MHUtils
{
public static class MainCamera
{
	public static Camera Cam { get; private set; }

	static MainCamera()
	{
		UpdateCam();
		SceneManager.activeSceneChanged += UpdateCam;
	}

	private static void UpdateCam(Scene current, Scene next)
	{
		UpdateCam();
	}

	public static void UpdateCam()
	{
		Cam = Camera.main;
	}

	public static void UpdateCam(Camera cam)
	{
		Cam = cam;
	}
}
}
