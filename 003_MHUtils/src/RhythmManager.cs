using UnityEngine;

/// <summary>
/// The shared beat that bobbing icons and pulsing highlights follow, counted from game time at a
/// fixed tempo. In the global namespace: some callers do not import MHUtils.
/// </summary>
public static class RhythmManager
{
	public const float beatsPerMinute = 120f;

	private static float beats => Time.time * beatsPerMinute / 60f;

	/// <summary>
	/// 1 on each beat, falling to 0 half way to the next and back up: a 0..1 bounce factor.
	/// </summary>
	public static float BounceCount => 1f - Mathf.PingPong(beats * 2f, 1f);

	/// <summary>
	/// Beats into the current bar of four, from 0 up to (not including) 4.
	/// </summary>
	public static float FourCount => Mathf.Repeat(beats, 4f);
}
