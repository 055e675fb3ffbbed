using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MHUtils;
using Telrevia.DataCraft.Lib;
using Telrevia.DataCraft.Lib.Models;
using Telrevia.DataCraft.NodeModels;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// The logged-in user's DataCraft node and the save kept in its Save file; lives for the whole
	/// run, so the menu and game scenes share it.
	/// </summary>
	public static class SessionManager
	{
		private const string saveFileProperty = "Save";

		private static SaveFile playerSaveFile;

		public static UserNode user { get; private set; }

		/// <summary>
		/// Fetches the user's node once per login, creating it on the first login, and downloads the
		/// save it holds. No save leaves the player save null, which loads as a new game.
		/// </summary>
		public static async Awaitable Do_FetchData()
		{
			string scopeId = DCLib.Instance.DefaultUserScopeId;
			if (user != null && user.ScopeId == scopeId)
			{
				return;
			}

			List<UserNode> users = await Telrevia.DataCraft.Unity.DataCraft.GetNodesAsync<UserNode>();
			UserNode node = users.FirstOrDefault(u => u.ScopeId == scopeId);
			if (node == null)
			{
				node = Telrevia.DataCraft.Unity.DataCraft.CreateUserNode<UserNode>();
				node.DisplayName = Singleton<LoginStarter>.Instance.loginInfo?.DisplayName;
				node.StartedLessons = new DataCraftList<NodeReference<LesNode>>();
				node.LockedLessons = new DataCraftList<NodeReference<LesNode>>();
				await Telrevia.DataCraft.Unity.DataCraft.ImmediateSaveNewNodeAsync(node);
			}

			playerSaveFile = null;
			if (node.Save != null && node.Save.HasFile)
			{
				byte[] data = await node.Save.DownloadByteArrayAsync();
				if (data != null && data.Length > 0)
				{
					playerSaveFile = SaveFile.Do_DeserializeFromBytes(data);
				}
			}
			user = node;
		}

		public static SaveFile Get_PlayerSaveFile()
		{
			return playerSaveFile;
		}

		/// <summary>
		/// Keeps the save as the player save and uploads it to the user's Save file, stamping the
		/// user's SaveDate.
		/// </summary>
		public static async Awaitable Do_Save(SaveFile saveFile)
		{
			playerSaveFile = saveFile;
			if (user == null)
			{
				Debug.LogError("No logged-in user to save for");
				return;
			}

			user.SaveDate = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
			if (user.Save == null)
			{
				user.Save = DataCraftFile.CreateEmpty(user, saveFileProperty);
			}
			await user.Save.UploadFileAsync(SaveFile.Do_SerializeToBytes(saveFile), GameManager.saveFileName + ".json", user);
		}
	}
}
