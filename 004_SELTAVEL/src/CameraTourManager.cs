using System.Linq;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// A tour starts at this object's transform and glides toward end.
	/// </summary>
	public class CameraTour : MonoBehaviour
	{
		public Transform end;
		public float zoomPercentage;
		public int rotation;
	}
	public class CameraTourManager : MonoBehaviour
	{
		// Serialized
		[SerializeField] private CameraTour[] tours;
		[SerializeField] private int testIndex;

		// Private data
		private int currentIndex;
		private Coroutine tourRoutine;

		// Testing
		[NaughtyAttributes.Button("Test")]
		private void test_Play()
		{
			do_PlayTour(testIndex, false);
		}

		/// <summary>
		/// Shuffles the tours in place before playing the first.
		/// </summary>
		public void Do_StartTour()
		{
			if (tours == null || tours.Length == 0)
				return;

			// Shuffle up
			FrankRandom.Do_ShuffleArray(ref tours);

			// Play first
			do_PlayTour(0, true);
		}

		// Playing tour
		private void do_PlayTour(int index, bool autoPlayNext)
		{
			// Stop
			if (tourRoutine != null)
				StopCoroutine(tourRoutine);

			// Set index
			currentIndex = index;

			// Get tour
			CameraTour tour = tours[index];

			// Snap camera to start and end
			Singleton<CameraControls>.Instance.Do_SnapFocus(tour.transform, tour.zoomPercentage);
			Singleton<CameraControls>.Instance.Do_SnapRotation(tour.rotation);

			// Play tour
			Singleton<CameraControls>.Instance.Do_LookAtTransform(tour.end, tour.zoomPercentage, Random.Range(20f, 40f), EaseType.None, CalculateType.Delayed, () => on_TourFinished(autoPlayNext));
		}
		private void on_TourFinished(bool autoPlayNext)
		{
			// Return if we don't autoplay
			if (autoPlayNext == false)
				return;

			// Return null if we don't have tours
			if (tours == null || tours.Length == 0)
				return;

			// Returns the same run if there are less than 2 tours
			if (tours.Length == 1)
			{
				do_PlayTour(0, true);
				return;
			}


			// Increment index
			currentIndex++;
			if (currentIndex >= tours.Length)
			{
				// Reset to zero
				CameraTour lastTour = tours.Last();
				currentIndex = 0;

				// Shuffle until the last tour does not equal the first of the new array
				do
				{
					FrankRandom.Do_ShuffleArray(ref tours);
				} while (tours.First() == lastTour);
			}

			// Play tour at index
			do_PlayTour(currentIndex, true);
		}
	}
}
