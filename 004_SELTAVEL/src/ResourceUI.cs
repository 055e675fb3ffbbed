/*
 * Shows hay and straw stock counts and marks any stock that cannot cover one day for all horses.
 * showResourcesTokens, which calls do_ShowResources, drives whether the display is visible. A
 * shortage holds one token for as long as it lasts, and each start of day holds another for 5
 * seconds. Do_UpdateResources recomputes the counts and restarts the pulsing warning coroutine
 * when needed.
 */
using System.Collections;
using MHUtils;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Display in top left showing resource count
    /// </summary>
    public class ResourceUI : Singleton<ResourceUI>, IStartOfDay
    {
        [SerializeField] TextMeshProUGUI hayText = null;
        [SerializeField] RectTransform hayTextRectT = null;

        [SerializeField] TextMeshProUGUI strawText = null;
        [SerializeField] RectTransform strawTextRectT = null;

        /// <summary>
        /// Held while hay or straw is short and returned once both are sufficient.
        /// </summary>
        ActionToken resourceWarningToken    = null;
        Coroutine   warningRoutine          = null;

        // +-----------------------------------------------------------------+
        // |  Action Tokens                                                  |
        // +-----------------------------------------------------------------+

        /// <summary>
        /// ActionTokenKeeper describing whether the up-left resource UI
        /// should be visible.
        /// </summary>
        public ActionTokenKeeper    showResourcesTokens { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            // Created in Awake with do_ShowResources as the callback that shows or hides this
            // object.
            showResourcesTokens = new ActionTokenKeeper(do_ShowResources);
        }

        // +-----------------------------------------------------------------+
        // |  IStartOfDay - Implementation                                   |
        // +-----------------------------------------------------------------+

        public void On_StartOfDay(int day)
        {
            Do_UpdateResources();
            do_FlashResources();
        }

        // +-----------------------------------------------------------------+
        // |  Functions                                                      |
        // +-----------------------------------------------------------------+

        public void Do_UpdateResources()
        {
            BuildingManager   bm = Singleton<BuildingManager>.Instance;

            bm.Get_StorageNumbers(out int hayAmount, out int hayCap, out int strawAmount, out int strawCap);

            hayText.text                = hayAmount.ToString();
            // The scale is reset here because the warning pulse may have left the text enlarged.
            hayTextRectT.localScale     = Vector3.one;

            strawText.text              = strawAmount.ToString();
            strawTextRectT.localScale   = Vector3.one;

            int horseCount = Singleton<HorseManager>.Instance.Get_HorseCount();

            // A shortage means one day's need for all horses exceeds stock: if 4 horses need 12
            // hay in total, 10 in storage triggers the warning and 12 does not.
            bool hayWarning     = horseCount * Instance_Horse.hayPerDay > hayAmount;
            bool strawWarning   = horseCount * Instance_Horse.strawPerDay > strawAmount;

            //red
            hayText.color       = hayWarning    ? Color.red : Color.white;
            strawText.color     = strawWarning  ? Color.red : Color.white;

            // Any running pulse is stopped before the check is made again, so at most one warning
            // coroutine runs at a time.
            if(warningRoutine != null) StopCoroutine(warningRoutine);
            if (!hayWarning && !strawWarning)
            {
                // With no shortage the warning token is returned and no pulse starts.
                ActionToken.Do_Return(ref resourceWarningToken);
                return;
            }

            showResourcesTokens.Do_RefreshToken(ref resourceWarningToken);
            warningRoutine = StartCoroutine(routine_Warning(hayWarning, strawWarning));
        }

        private void do_ShowResources(bool show)
        {
            gameObject.SetActive(show);
        }

        private void do_FlashResources()
        {
            // A local token, returned after 5 seconds by the delayed action that captured it.
            ActionToken flashToken = null;
            showResourcesTokens.Do_RefreshToken(ref flashToken);
            Coroutines.PlayCoroutine(Coroutines.InvokeAction(5f, () => ActionToken.Do_Return(ref flashToken)));
        }

        private IEnumerator routine_Warning(bool hayWarning, bool strawWarning)
        {
            Vector3 minScale = Vector3.one;
            Vector3 maxScale = new Vector3(1.2f, 1.2f, 1.0f);

            while(true)
            {
                // Vector3.Lerp clamps its factor, so the scale follows RhythmManager.BounceCount
                // between 1 and 1.2 while z stays 1.
                Vector3 scale = Vector3.Lerp(minScale, maxScale, RhythmManager.BounceCount);

                // Only the short resource pulses; the other text keeps the scale of 1 set in
                // Do_UpdateResources.
                if (hayWarning) hayTextRectT.localScale = scale;
                if (strawWarning) strawTextRectT.localScale = scale;

                yield return null;
            }
        }


    }

}
