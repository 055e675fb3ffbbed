/*
 * Shows or hides its GameObject using the token keeper's callback value and hides it at Awake when
 * no tokens are held. It registers as the singleton only if isSingleton is set.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class InputBlocker : Singleton<InputBlocker>
    {
        public ActionTokenKeeper BlockTokens { get; private set; }

        [SerializeField]
        private bool isSingleton;

        protected override void Awake()
        {
            if (isSingleton)
            {
                base.Awake();
            }

            BlockTokens = new ActionTokenKeeper(b => gameObject.SetActive(b));

            if (!BlockTokens.Get_HasTokens())
            {
                gameObject.SetActive(false);
            }
        }
    }
}
