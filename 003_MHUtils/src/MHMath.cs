/*
 * Evaluates a cubic Bezier curve at parameter time with the weights (1-t)^3, 3(1-t)^2t, 3(1-t)t^2
 * and t^3.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace MHUtils
{
public static class MHMath
{
	public static Vector3 CalculateBezierPoint(float time, Vector3 startPoint, Vector3 point1, Vector3 point2, Vector3 endPoint)
	{
		float u = 1 - time;
		float tt = Mathf.Pow(time, 2);
		float uu = Mathf.Pow(u, 2);
		float uuu = Mathf.Pow(u, 3);
		float ttt = Mathf.Pow(time, 3);

		Vector3 p = uuu * startPoint;
		p += 3 * uu * time * point1;
		p += 3 * u * tt * point2;
		p += ttt * endPoint;

		return p;
	}
}
}
