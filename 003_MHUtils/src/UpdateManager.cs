using System.Collections.Generic;

namespace MHUtils
{
/// <summary>
/// Calls On_ManagedUpdate on every registered object once per frame, the High list before the Low
/// one, each in the order it was added. Objects may add or remove themselves while it runs.
/// </summary>
public class UpdateManager : Singleton<UpdateManager>
{
	public enum Priority { High, Low }

	private List<IManagedUpdate>[] updates = { new List<IManagedUpdate>(), new List<IManagedUpdate>() };

	public void Do_AddUpdate(IManagedUpdate managedUpdate, Priority priority)
	{
		List<IManagedUpdate> list = updates[(int)priority];
		if (!list.Contains(managedUpdate))
		{
			list.Add(managedUpdate);
		}
	}

	public void Do_RemoveUpdate(IManagedUpdate managedUpdate, Priority priority)
	{
		updates[(int)priority].Remove(managedUpdate);
	}

	private void Update()
	{
		for (int p = 0; p < updates.Length; p++)
		{
			IManagedUpdate[] current = updates[p].ToArray();
			for (int i = 0; i < current.Length; i++)
			{
				if (updates[p].Contains(current[i]))
				{
					current[i].On_ManagedUpdate();
				}
			}
		}
	}
}
}
