/*
 * Shows or hides its GameObject as the ActionTokenKeeper created in Awake reports through
 * on_DisableHud; true hides and false shows.
 */
using MHUtils;

namespace SELTAVEL
{
    public class GameButtons : Singleton<GameButtons>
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
            // Unity objects compare equal to null once destroyed, so callbacks arriving after
            // destruction are ignored.
            if(base.gameObject.Equals(null))
            {
                return;
            }

            base.gameObject.SetActive(!disable);
        }
    }
}
