/*
 * Window for one dog. Do_SetWindow stores the dog and shows its name. Each button then closes the
 * window and acts on that dog: follow makes the camera track the dog's model with the value 1f,
 * and beg plays its beg action. Both handlers need Do_SetWindow to have run first.
 */
namespace SELTAVEL
{
    using MHUtils;
    using TMPro;
    using UnityEngine;

    public class Window_Dog : Window
    {
        [Header("Dog window")]
        [SerializeField]
        private TextMeshProUGUI nameText;
        [SerializeField]
        private MH_Button followButton;
        [SerializeField]
        private MH_Button begButton;

        /// <summary>
        /// Set only by Do_SetWindow; the button handlers use it without a null check.
        /// </summary>
        private CharacterInstance_Dog dog;

        protected override void Awake()
        {
            base.Awake();

            this.followButton.onButtonPressed.AddListener(this.on_FollowButton);
            this.begButton.onButtonPressed.AddListener(this.on_PlayBeg);
        }

        public void Do_SetWindow(CharacterInstance_Dog dog)
        {
            this.dog = dog;

            this.nameText.text = dog.CharacterIdentity.CharacterName;
        }

        private void on_FollowButton()
        {
            this.do_Close();

            // Start tracking dog
            Singleton<CameraControls>.Instance.Do_TrackTransform(this.dog.CharacterModel.transform, 1f);
        }

        private void on_PlayBeg()
        {
            this.do_Close();

            this.dog.Do_PlayBeg();
        }
    }
}
