using System;
using System.Collections.Generic;

namespace MHUtils
{
/// <summary>
/// On while any token it handed out is unreturned (input disabled, time paused, HUD hidden...).
/// The listeners hear only the switches: true when the first token goes out, false when the last
/// one comes back. Subscribing does not call the listener with the current state.
/// </summary>
public class ActionTokenKeeper
{
	private List<ActionToken> tokens = new List<ActionToken>();
	private Action<bool> onStateChange;

	public ActionTokenKeeper()
	{
	}

	public ActionTokenKeeper(Action<bool> onStateChange)
	{
		this.onStateChange = onStateChange;
	}

	public void Do_Subscribe(Action<bool> listener)
	{
		onStateChange += listener;
	}

	public bool Get_HasTokens()
	{
		return tokens.Count > 0;
	}

	/// <summary>
	/// Leaves a token this keeper still holds as it is; otherwise hands out a new one. A token held
	/// by another keeper is returned there first, so the field tracks one hold only.
	/// </summary>
	public void Do_RefreshToken(ref ActionToken token)
	{
		if (token != null && token.keeper == this) return;

		ActionToken.Do_Return(ref token);
		token = do_AddToken();
	}

	/// <summary>
	/// Adds a new token of this keeper to the group, creating the group when it is null.
	/// </summary>
	public void Do_AddToken(ref ActionTokenGroup tokenGroup)
	{
		if (tokenGroup == null)
		{
			tokenGroup = new ActionTokenGroup();
		}
		tokenGroup.do_Add(do_AddToken());
	}

	private ActionToken do_AddToken()
	{
		ActionToken token = new ActionToken(this);
		tokens.Add(token);

		if (tokens.Count == 1)
		{
			onStateChange?.Invoke(true);
		}
		return token;
	}

	internal void do_Return(ActionToken token)
	{
		if (!tokens.Remove(token)) return;

		if (tokens.Count == 0)
		{
			onStateChange?.Invoke(false);
		}
	}
}
}
