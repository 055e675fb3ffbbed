using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MHUtils
{
/// <summary>
/// Tweens as coroutines: each Lerp takes its start value when it is made and moves to the end
/// value as Animate runs it from 0 to 1 over the duration.
/// </summary>
public static class AnimationUtility
{
	public static IEnumerator Animate(float duration, Action<float>[] lerps)
	{
		float time = 0f;
		while (time < duration)
		{
			float t = time / duration;
			for (int i = 0; i < lerps.Length; i++) lerps[i](t);
			yield return null;
			time += Time.deltaTime;
		}
		for (int i = 0; i < lerps.Length; i++) lerps[i](1f);
	}

	public static Action<float> LerpScale(RectTransform rectTransform, Vector3 endScale)
	{
		Vector3 startScale = rectTransform.localScale;
		return t => rectTransform.localScale = Vector3.Lerp(startScale, endScale, t);
	}

	public static Action<float> LerpColor(Graphic graphic, Color endColor)
	{
		Color startColor = graphic.color;
		return t => graphic.color = Color.Lerp(startColor, endColor, t);
	}

	public static Action<float> LerpTextColor(TMP_Text text, Color endColor)
	{
		Color startColor = text.color;
		return t => text.color = Color.Lerp(startColor, endColor, t);
	}
}
}
