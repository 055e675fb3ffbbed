/*
 * Shows or hides its GameObject through an ActionTokenKeeper created in Awake; the callback hides
 * it when its flag is true, with no destroyed-object check.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class GameHud : Singleton<GameHud>
    {
        public ActionTokenKeeper disableTokenKeeper { get; private set; }

        //------------------------------------------------------------------
        // Monobehaviour
        //------------------------------------------------------------------
        protected override void Awake()
        {
            base.Awake();
            disableTokenKeeper = new ActionTokenKeeper(on_DisableHud);
        }

        void on_DisableHud(bool disable)
        {
            base.gameObject.SetActive(!disable);
        }
    }
}
