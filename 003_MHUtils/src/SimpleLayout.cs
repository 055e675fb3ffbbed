using UnityEngine;

namespace MHUtils
{
/// <summary>
/// Stacks the active children one after another from the top (or left) edge, with spacing and
/// padding, and sizes its own rect along that axis to fit them. Callers run BuildLayout after
/// adding, removing or resizing children.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class SimpleLayout : MonoBehaviour
{
	public enum Direction { Vertical, Horizontal }

	[SerializeField] private Direction direction = Direction.Vertical;
	[SerializeField] private float spacing = 0f;
	[SerializeField] private float padding = 0f;

	public RectTransform RectTransform => transform as RectTransform;

	public void BuildLayout()
	{
		RectTransform rectT = RectTransform;
		bool vertical = direction == Direction.Vertical;
		float position = padding;
		int placed = 0;

		for (int i = 0; i < rectT.childCount; i++)
		{
			RectTransform child = rectT.GetChild(i) as RectTransform;
			if (child == null || !child.gameObject.activeSelf) continue;

			if (placed > 0) position += spacing;
			Vector2 size = child.rect.size;
			Vector2 anchored = child.anchoredPosition;

			if (vertical)
			{
				anchored.y = -(position + size.y * (1f - child.pivot.y));
				position += size.y;
			}
			else
			{
				anchored.x = position + size.x * child.pivot.x;
				position += size.x;
			}
			child.anchoredPosition = anchored;
			placed++;
		}

		position += padding;
		Vector2 sizeDelta = rectT.sizeDelta;
		if (vertical) sizeDelta.y = position;
		else sizeDelta.x = position;
		rectT.sizeDelta = sizeDelta;
	}
}
}
