using Telrevia.DataCraft.Lib;
using Telrevia.Unity.Auth;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// Hands a finished login to the DataCraft client, so node calls run as the logged-in user.
	/// </summary>
	public class MHDataCraftClient : MonoBehaviour
	{
		public void Do_Connect(LoginInfo loginInfo)
		{
			DCLib.Instance.SignIn(loginInfo.AccessToken);
		}
	}
}
