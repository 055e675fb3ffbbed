using System;
using MHUtils;
using Telrevia.DataCraft.Lib.Models;
using Telrevia.DataCraft.Unity;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// The social media program: once unlocked, a post is a square screenshot of the stable, stored
	/// as a post node and counted with the customer manager's posts.
	/// </summary>
	public class Computer_SocialMedia : Computer_Screen
	{
		[Header("Social media")]
		[SerializeField] private GameObject socialMediaBlocker;
		[SerializeField] private TextMeshProUGUI postsText;
		[SerializeField] private MH_Button postButton;

		protected override void Awake()
		{
			base.Awake();

			postButton.onButtonPressed.AddListener(on_PostButton);
		}

		protected override void on_BeforeShow()
		{
			base.on_BeforeShow();

			socialMediaBlocker.SetActive(QuestManager.Instance.Get_HasUnlock(UnlockType.SocialMedia) == false);
			postButton.Do_SetInputEnabled(QuestManager.Instance.Get_HasUnlock(UnlockType.SocialMedia));
			postsText.text = CustomerManager.Instance.Get_TotalSocialMediaPosts().ToString();
		}

		private void on_PostButton()
		{
			Singleton<WindowManager>.Instance.Do_CloseWindow(GetComponentInParent<Window_Computer>());
			Singleton<ScreenshotCamera>.Instance.Do_TakeSocialMediaScreenshot(on_Screenshotted);
		}

		/// <summary>
		/// A cancelled shot posts nothing. A post raises the popularity by 6 to 9, the same on one
		/// day.
		/// </summary>
		private static async void on_Screenshotted(Texture2D screenshot)
		{
			if (screenshot != null)
			{
				SocialMediaPostNode post = DataCraft.CreateUserNode<SocialMediaPostNode>();
				post.CompanyName = Singleton<GameManagerBase>.Instance.Get_CompanyName();
				post.Date = DateTime.Now;
				post.Image = DataCraftFile.CreateEmpty(post, nameof(SocialMediaPostNode.Image));
				await post.Image.UploadFileAsync(screenshot.EncodeToPNG(), post.AppIdentifier + ".png", post);

				CustomerManager.Instance.Do_AddNewSocialMediaPost();
				CustomerManager.Instance.Do_ModifyPopularity(new System.Random(TimeManager.Instance.CurrentDay).Next(6, 10));
			}
			Window_Computer.Do_OpenComputer(ComputerProgram.SocialMedia);
		}
	}
}
