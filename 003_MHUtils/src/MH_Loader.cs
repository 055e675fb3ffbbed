/*
 * Plays a looping loader animation: enabling the component restarts a coroutine that shows the
 * serialized frames one by one, reshuffled each pass. Each frame lasts fullRoundTime divided by
 * speedMultiplier seconds while a radial bar, a sprite and its shadow animate. Do_InteruptRoutine
 * only sets a flag, which is checked when a frame finishes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MHUtils
{
public class MH_Loader : MonoBehaviour
{
	private const float fullRoundTime = 1f;

	[SerializeField]
	private float speedMultiplier = 1f;
	[SerializeField]
	private Image bigBar;
	[SerializeField]
	private Image spriteImage;
	[SerializeField]
	private Image spriteShadowImage;
	[SerializeField]
	private RectTransform spriteImageRectT;
	[SerializeField]
	private RectTransform spriteShadowImageRectT;
	[SerializeField]
	private Frame[] frames;

	/// <summary>
	/// Cleared when Routine starts, so a request made before re-enabling is dropped.
	/// </summary>
	private bool interuptRoutineFlag;
	private Action onInterupted;
	private Coroutine routine;



	#region Monobehaviour callbacks

	private void OnEnable()
	{
		if(routine != null)
			StopCoroutine(routine);
		routine = StartCoroutine(Routine());
	}

	#endregion



	#region public

	public void Do_InteruptRoutine(Action onInterupted)
	{
		interuptRoutineFlag = true;
		this.onInterupted = onInterupted;
	}

	#endregion



	#region Routine

	private IEnumerator Routine()
	{
		interuptRoutineFlag = false;

		spriteImageRectT.localScale = new Vector3(0f, 1f, 1f);
		spriteImageRectT.anchoredPosition = Vector2.zero;

		int roundCount = frames.Length;
		int[] order = new int[roundCount];
		for(int i = 0; i < roundCount; i++)
			order[i] = i;
		int previousLastRound = -1;
		Vector2 position = new Vector2();
		while(true)
		{
			if(frames == null || frames.Length == 0)
				break;

			if(frames.Length > 1)
			{
				Array.Sort(order, (a, b) => UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1);
				// If the shuffled order starts with the frame that ended the previous pass, first
				// and last swap so no frame repeats across the seam: previous end 2 and order
				// [2,0,1] become [1,0,2]. previousLastRound serves as the swap temporary.
				if(order[0] == previousLastRound)
				{
					previousLastRound = order[0];
					order[0] = order[order.Length - 1];
					order[order.Length - 1] = previousLastRound;
				}
				previousLastRound = order[order.Length - 1];
			}

			for(int o = 0; o < roundCount; o++)
			{
				int frameIndex = order[o];
				float timer = 0f;

				bigBar.color = frames[frameIndex].color;
				spriteImage.sprite = frames[frameIndex].sprite;
				spriteShadowImage.sprite = frames[frameIndex].shadow;
				spriteShadowImage.gameObject.SetActive(frames[frameIndex].shadow != null);
				spriteImageRectT.pivot = frames[frameIndex].pivot;
				spriteShadowImageRectT.pivot = frames[frameIndex].pivot;

				float baseScale = frames[frameIndex].scale;

				while(timer < fullRoundTime)
				{
					float progress = timer / fullRoundTime;

					// circle fill
					float clockProgress = progress < 0.5f ? progress * 2f : 1f - (progress - 0.5f) * 2f;
					// Fills clockwise from 0 to 1 over the first half, then empties
					// counterclockwise; at progress 0.75 fillAmount is 1 - 0.25*2 = 0.5.
					bigBar.fillClockwise = progress < 0.5f;
					bigBar.fillAmount = clockProgress;

					// sprite scale
					float scaleA = progress < 0.25f ? Mathf.Lerp(0f, 1f, FrankMath.easeOutCubic(progress / 0.25f)) :
									progress > 0.75f ? Mathf.Lerp(1f, 0f, FrankMath.easeInCubic((progress - 0.75f) / 0.25f)) :
									1f;
					float scaleB = progress < 0.15f ? Mathf.Lerp(0.8f, 1f, FrankMath.easeInOutCubic(progress / 0.15f)) :
									progress > 0.7f ? Mathf.Lerp(1f, 0.8f, FrankMath.easeInOutCubic((progress - 0.7f) / 0.3f)) :
									1f;
					// scaleA narrows only the width, growing from 0 in the first quarter and
					// shrinking in the last; scaleB pulses both axes between 0.8 and 1.
					spriteImageRectT.localScale = new Vector3(scaleB * scaleA * baseScale, scaleB * baseScale, 1f);
					spriteShadowImageRectT.localScale = spriteImageRectT.localScale;

					// sprite vertical position
					position.y = progress < 0.3f ? Mathf.Lerp(-10f, 15f, FrankMath.easeOutCubic(progress / 0.3f)) :
								Mathf.Lerp(15f, -10f, FrankMath.easeInCubic((progress - 0.3f) / 0.7f));
					// Rises from -10 to 15 over the first 30% and falls back over the rest; the
					// shadow moves half as far.
					spriteImageRectT.anchoredPosition = position;
					spriteShadowImageRectT.anchoredPosition = position * 0.5f;

					timer += Time.deltaTime * speedMultiplier;

					yield return null;
				}

				if(interuptRoutineFlag)
				{
					// Deactivating stops this coroutine at its next yield, so the callback still
					// runs now.
					gameObject.SetActive(false);
					onInterupted?.Invoke();
				}
			}
		}
	}

	#endregion



	#region helpers

	[Serializable]
	private struct Frame
	{
		public Color color;
		public Sprite sprite;
		public Sprite shadow;
		public Vector2 pivot;
		public float scale;
	}
	#endregion
}
}
