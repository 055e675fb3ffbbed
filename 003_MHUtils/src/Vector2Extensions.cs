using UnityEngine;

namespace MHUtils
{
public static class Vector2Extensions
{
	/// <summary>
	/// A copy with x replaced.
	/// </summary>
	public static Vector2 SetX(this Vector2 vector, float x)
	{
		return new Vector2(x, vector.y);
	}
}
}
