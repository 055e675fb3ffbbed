using System;
using MHUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    /// <summary>
    /// Shows a character's portrait, name and lines, one dialogue at a time. A line with answers
    /// waits for the player to pick one (reported through onOptionSelected) and goes on with that
    /// answer's dialogue; a line without answers waits for Continue. When the conversation ends,
    /// onFinished is called. World input is off while it shows.
    /// </summary>
    public class AvatarSpeech : Singleton<AvatarSpeech>
    {
        [SerializeField] private RawImage portraitImage;
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private LocalizationText speechText;
        [SerializeField] private MH_Button continueButton;

        [Space]
        [SerializeField] private MH_Button optionButton0;
        [SerializeField] private LocalizationText optionText0;
        [SerializeField] private MH_Button optionButton1;
        [SerializeField] private LocalizationText optionText1;
        [SerializeField] private MH_Button optionButton2;
        [SerializeField] private LocalizationText optionText2;

        private MH_Button[] optionButtons;
        private LocalizationText[] optionTexts;

        private Dialogue currentDialogue;
        private Action onFinished;
        private Action<DialogueOption> onOptionSelected;
        private bool isCameraTracking;
        private ActionToken disableInputToken;

        public bool IsPlaying => currentDialogue != null;

        protected override void Awake()
        {
            base.Awake();

            optionButtons = new MH_Button[] { optionButton0, optionButton1, optionButton2 };
            optionTexts = new LocalizationText[] { optionText0, optionText1, optionText2 };

            continueButton.onButtonPressed.AddListener(on_Continue);
            for (int i = 0; i < optionButtons.Length; i++)
            {
                int index = i;
                optionButtons[i].onButtonPressed.AddListener(() => on_Option(index));
            }

            do_SetVisible(false);
        }

        /// <summary>
        /// Starts a conversation with speaker. A conversation still showing is closed first
        /// without its callbacks. With focusCamera the camera follows the speaker until the end.
        /// </summary>
        public void Do_PlayDialogue(CharacterInstance speaker, Dialogue dialogue, Action onFinished, bool focusCamera = true, Action<DialogueOption> onOptionSelected = null)
        {
            do_Close();
            if (dialogue == null)
            {
                onFinished?.Invoke();
                return;
            }

            this.onFinished = onFinished;
            this.onOptionSelected = onOptionSelected;

            nameText.text = speaker?.CharacterIdentity?.CharacterName ?? string.Empty;
            portraitImage.texture = speaker?.CharacterModel != null ? speaker.CharacterModel.CharacterPortrait : null;

            if (focusCamera && speaker?.CharacterModel != null)
            {
                Singleton<CameraControls>.Instance.Do_TrackTransform(speaker.CharacterModel.transform, null);
                isCameraTracking = true;
            }

            Singleton<InputManager>.Instance.disableTokenKeeper.Do_RefreshToken(ref disableInputToken);
            do_SetVisible(true);
            do_ShowDialogue(dialogue);
        }

        /// <summary>
        /// A conversation left open when the day ends is closed without its callbacks; the
        /// characters leave with the day.
        /// </summary>
        public void On_EndOfDay(int day)
        {
            do_Close();
        }

        private void do_ShowDialogue(Dialogue dialogue)
        {
            currentDialogue = dialogue;
            speechText.Do_SetText(dialogue.text);

            int optionCount = Mathf.Min(dialogue.playerResponses.Count, optionButtons.Length);
            if (dialogue.playerResponses.Count > optionButtons.Length)
            {
                Debug.LogWarning($"Dialogue has {dialogue.playerResponses.Count} answers, only {optionButtons.Length} are shown");
            }

            for (int i = 0; i < optionButtons.Length; i++)
            {
                bool isUsed = i < optionCount;
                optionButtons[i].gameObject.SetActive(isUsed);
                optionTexts[i].gameObject.SetActive(isUsed);
                if (isUsed)
                {
                    optionTexts[i].Do_SetText(dialogue.playerResponses[i].text);
                }
            }
            continueButton.gameObject.SetActive(optionCount == 0);
        }

        private void do_Finish()
        {
            Action finished = onFinished;
            do_Close();
            finished?.Invoke();
        }

        private void do_Close()
        {
            currentDialogue = null;
            onFinished = null;
            onOptionSelected = null;

            if (isCameraTracking)
            {
                Singleton<CameraControls>.Instance.Do_StopLooking();
                isCameraTracking = false;
            }

            ActionToken.Do_Return(ref disableInputToken);
            do_SetVisible(false);
        }

        private void do_SetVisible(bool isVisible)
        {
            portraitImage.gameObject.SetActive(isVisible);
            nameText.gameObject.SetActive(isVisible);
            speechText.gameObject.SetActive(isVisible);
            continueButton.gameObject.SetActive(isVisible);
            for (int i = 0; i < optionButtons.Length; i++)
            {
                optionButtons[i].gameObject.SetActive(isVisible);
                optionTexts[i].gameObject.SetActive(isVisible);
            }
        }

        private void on_Continue()
        {
            if (currentDialogue == null)
                return;
            do_Finish();
        }

        /// <summary>
        /// The choice is reported before the answer's dialogue shows, so a caller that checks the
        /// choice in onFinished already has it.
        /// </summary>
        private void on_Option(int index)
        {
            if (currentDialogue == null || index >= currentDialogue.playerResponses.Count)
                return;

            DialogueOption option = currentDialogue.playerResponses[index];
            onOptionSelected?.Invoke(option);

            if (option.response == null)
            {
                do_Finish();
                return;
            }
            do_ShowDialogue(option.response);
        }
    }
}
