/*
 * Keeps a GameObject inactive while its ActionTokenKeeper holds any token. Timed disables
 * therefore win over calls that enable it by hand.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class ColliderObject : MonoBehaviour
    {
        public ActionTokenKeeper disableTokenKeeper { get; private set; } = new ActionTokenKeeper();
        
        private void Awake()
        {
            disableTokenKeeper.Do_Subscribe(do_SetDisabled);
            // Applies the keeper's current state at once, because the subscription alone would
            // only react to later changes.
            do_SetDisabled(disableTokenKeeper.Get_HasTokens());
        }

        public void Do_DisableForSeconds(float timeInSeconds)
        {
            ActionToken token = null;
            
            disableTokenKeeper.Do_RefreshToken(ref token);
            
            // The lambda captures the local token, so the delayed return gives back the token this
            // call took.
            Coroutines.PlayCoroutine(Coroutines.InvokeAction(timeInSeconds, () => { ActionToken.Do_Return(ref token); }));
        }

        
        public void Do_SetEnabled(bool enabled)
        {
            // Manual enabling or disabling is ignored while any token is held.
            if (disableTokenKeeper.Get_HasTokens())
            {
                return; 
            }
            do_SetDisabled(!enabled);
        }
        
        private void do_SetDisabled(bool disabled)
        {
            // Uses Unity's destroyed-object check, since a keeper callback or delayed return can
            // arrive after this object is destroyed.
            if (this == null) return;
            if (gameObject == null) return;
            
            gameObject.SetActive(!disabled);
        }
    }
}
