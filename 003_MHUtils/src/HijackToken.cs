using System.Collections.Generic;

namespace MHUtils
{
/// <summary>
/// One taker's hold on any number of HijackTokenKeepers; returning the group frees them all.
/// </summary>
public class HijackTokenGroup<T>
{
	public T hijack { get; private set; }
	private List<HijackTokenKeeper<T>> keepers = new List<HijackTokenKeeper<T>>();

	public HijackTokenGroup(T hijack)
	{
		this.hijack = hijack;
	}

	internal void do_Add(HijackTokenKeeper<T> keeper)
	{
		keepers.Add(keeper);
	}

	public void Do_Return()
	{
		for (int i = 0; i < keepers.Count; i++)
		{
			keepers[i].do_Remove(this);
		}
		keepers.Clear();
	}
}

/// <summary>
/// Hijacked while any group holds it; the group that took it last is the one that gets the events.
/// </summary>
public class HijackTokenKeeper<T>
{
	private List<HijackTokenGroup<T>> groups = new List<HijackTokenGroup<T>>();

	public void Do_AddToken(HijackTokenGroup<T> tokenGroup)
	{
		if (tokenGroup == null || groups.Contains(tokenGroup)) return;

		groups.Add(tokenGroup);
		tokenGroup.do_Add(this);
	}

	public bool Get_IsHijacked()
	{
		return groups.Count > 0;
	}

	public T Get_Hijack()
	{
		if (groups.Count == 0) return default;
		return groups[groups.Count - 1].hijack;
	}

	internal void do_Remove(HijackTokenGroup<T> tokenGroup)
	{
		groups.Remove(tokenGroup);
	}
}
}
