using MHUtils;
using Telrevia.DataCraft.Lib.Models;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace SELTAVEL
{
	/// <summary>
	/// Popup for editing one screenshot; Do_SetPopup must run before the buttons are useful, since
	/// the save and delete callbacks start out null.
	/// </summary>
	public class PortfolioPopup_EditScreenshot : MonoBehaviour
	{
		[SerializeField] private RawImage Thumbnail;                 // UI reference to the thumbnail image being edited.
		[SerializeField] private TMP_InputField TitleField;           // UI input field for entering the screenshot title.
		[SerializeField] private MH_Button closeButton;              // UI button to close the popup without saving.
		[SerializeField] private MH_Button saveButton;               // UI button to save changes to the screenshot.
		[SerializeField] private MH_Button removeButton;             // UI button to delete the current screenshot.

		private DataCraftFile file;                                  // Reference to the screenshot file metadata.
		private Action<string> OnSaveFile;                           // Callback invoked with the new title when saving.
		private Action OnDeleteFile;                                 // Callback invoked when the screenshot is deleted.

		/// <summary>
		/// Listeners are added once in Start; re-enabling the popup does not register them again.
		/// </summary>
		void Start()
		{
			// Register button listeners to their respective handler methods.
			saveButton.onButtonPressed.AddListener(do_Save);
			removeButton.onButtonPressed.AddListener(do_Delete);
			closeButton.onButtonPressed.AddListener(Hide);
		}

		/// <summary>
		/// Sets the displayed thumbnail texture and adjusts its size
		/// to fit proportionally within its parent mask area without distortion.
		/// </summary>
		/// <param name="thumbnail">The texture to display as the screenshot thumbnail.</param>
		public void Do_SetThumbnail(Texture2D thumbnail)
		{
			// Assign the given texture directly to the RawImage component.
			Thumbnail.texture = thumbnail;

			// Get references to the RawImage RectTransform and its parent mask RectTransform.
			RectTransform thumbnailRect = Thumbnail.GetComponent<RectTransform>();
			// The parent is treated as the mask area, so the thumbnail must sit directly under it
			// for the fit calculation to mean anything.
			RectTransform maskRect = Thumbnail.transform.parent as RectTransform;

			// If any required reference is missing, log a warning and abort the resize logic.
			if (thumbnail == null || thumbnailRect == null || maskRect == null)
			{
				// The texture is already assigned before this check, so a null texture still
				// clears the image; only the resize is skipped.
				Debug.LogWarning("Thumbnail texture, RawImage RectTransform, or Mask RectTransform is missing.");
				return;
			}

			// Retrieve the original texture dimensions in pixels.
			float originalWidth = thumbnail.width;
			// Dimensions are read as floats so the aspect ratio below is not truncated by integer
			// division.
			float originalHeight = thumbnail.height;

			// Calculate the original aspect ratio (width divided by height).
			float originalAspect = originalWidth / originalHeight;

			// Retrieve the mask's current size delta (width and height in UI units).
			Vector2 maskSize = maskRect.sizeDelta;

			// Calculate the mask's aspect ratio (width divided by height).
			float maskAspect = maskSize.x / maskSize.y;

			// Declare a variable to store the new calculated size for the RawImage.
			Vector2 newSize;

			// Compare the original thumbnail aspect ratio to the mask's aspect ratio.
			if (originalAspect > maskAspect)
			{
				// The thumbnail is wider than the mask, so scale based on the mask's height.
				// This ensures the image fills the vertical space without distortion, possibly cropping horizontally.
				newSize = new Vector2(maskSize.y * originalAspect, maskSize.y);
			}
			else
			{
				// The thumbnail is taller than or equal to the mask, so scale based on the mask's width.
				// This ensures the image fills the horizontal space without distortion, possibly cropping vertically.
				newSize = new Vector2(maskSize.x, maskSize.x / originalAspect);
			}

			// Apply the calculated size to the RawImage RectTransform's sizeDelta property.
			thumbnailRect.sizeDelta = newSize;
		}

		/// <summary>
		/// Sets up the popup with the screenshot's thumbnail, title,
		/// and callback methods for saving or deleting the file.
		/// </summary>
		/// <param name="thumbnail">Thumbnail image to display.</param>
		/// <param name="filename">Initial screenshot title or filename.</param>
		/// <param name="onSave">Action invoked on save, passing new title.</param>
		/// <param name="onDelete">Action invoked on delete.</param>
		public void Do_SetPopup(Texture2D thumbnail, string filename, Action<string> onSave, Action onDelete)
		{
			// Activate this GameObject so the popup is visible.
			this.gameObject.SetActive(true);

			// Apply new thumbnail image and adjust display size.
			Do_SetThumbnail(thumbnail);

			// Set the title input field text, using placeholder if filename is empty.
			this.TitleField.text = string.IsNullOrEmpty(filename) ? "naam van de afbeelding" : filename;

			// Assign the save and delete callback actions.
			this.OnSaveFile = onSave;
			// Each call replaces the previous callbacks, so only the most recent caller is
			// notified on save or delete.
			this.OnDeleteFile = onDelete;
		}


		/// <summary>
		/// Handles the save button press event and invokes the save callback.
		/// </summary>
		void do_Save()
		{
			// The callback runs before hiding, so it still sees the popup active and the typed
			// title; an empty title is passed through unchanged.
			OnSaveFile?.Invoke(TitleField.text);
			Hide();
		}

		/// <summary>
		/// Handles the delete button press event and invokes the delete callback.
		/// </summary>
		void do_Delete()
		{
			OnDeleteFile?.Invoke();
			Hide();
		}

		/// <summary>
		/// Hides this popup GameObject from view.
		/// </summary>
		public void Hide()
		{
			this.gameObject.SetActive(false);
		}
	}
}
