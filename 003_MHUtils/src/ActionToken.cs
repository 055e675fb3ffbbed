using System.Collections.Generic;

namespace MHUtils
{
/// <summary>
/// One hold on an ActionTokenKeeper: the keeper stays on while any token it handed out is not
/// returned. A token is returned once; returning it again does nothing.
/// </summary>
public class ActionToken
{
	internal ActionTokenKeeper keeper;

	internal ActionToken(ActionTokenKeeper keeper)
	{
		this.keeper = keeper;
	}

	public void Do_Return()
	{
		if (keeper == null) return;

		ActionTokenKeeper returnTo = keeper;
		keeper = null;
		returnTo.do_Return(this);
	}

	/// <summary>
	/// Returns the token after the given seconds of game time.
	/// </summary>
	public void Do_Return(float delayInSeconds)
	{
		Coroutines.PlayCoroutine(Coroutines.InvokeAction(delayInSeconds, Do_Return));
	}

	/// <summary>
	/// Returns the token (if any) and clears the caller's field, so the next refresh takes a new one.
	/// </summary>
	public static void Do_Return(ref ActionToken token)
	{
		token?.Do_Return();
		token = null;
	}
}

/// <summary>
/// Collects tokens from many keepers (one per collider, for example) so they are returned together.
/// The group can be filled again after a return.
/// </summary>
public class ActionTokenGroup
{
	private List<ActionToken> tokens = new List<ActionToken>();

	internal void do_Add(ActionToken token)
	{
		tokens.Add(token);
	}

	public void Do_Return()
	{
		ActionToken[] returning = tokens.ToArray();
		tokens.Clear();

		for (int i = 0; i < returning.Length; i++)
		{
			returning[i].Do_Return();
		}
	}

	public static void Do_Return(ref ActionTokenGroup tokenGroup)
	{
		tokenGroup?.Do_Return();
		tokenGroup = null;
	}
}
}
