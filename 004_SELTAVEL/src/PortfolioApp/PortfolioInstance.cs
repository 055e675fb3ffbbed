using Telrevia.DataCraft.NodeModels;
using Telrevia.Unity.Auth;
using UnityEngine;

namespace SELTAVEL.PortfolioApp
{
    /// <summary>
    /// The signed-in user as the portfolio sees it; set by the main menu after login and read through
    /// SingletonMonoBehaviour&lt;PortfolioInstance&gt;.Instance, also by the game's portfolio, so it
    /// persists across scenes.
    /// </summary>
    public class PortfolioInstance : SingletonMonoBehaviour<PortfolioInstance>
    {
        public LoginInfo LoginInfo { get; private set; }
        public UserNode UserNode { get; private set; }

        public void SetupInstance(LoginInfo loginInfo, UserNode userNode)
        {
            LoginInfo = loginInfo;
            UserNode = userNode;
        }
    }
}
