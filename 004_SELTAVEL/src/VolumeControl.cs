/*
 * Links a 0–100 slider to the master volume and shows a muted icon on the toggle button when the
 * volume is zero. The button itself only shows or hides the slider.
 */
using MHUtils;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using NaughtyAttributes;

namespace SELTAVEL
{
	public class VolumeControl : MonoBehaviour
	{
		[SerializeField]
		private MH_Button	toggleSliderButton;
		[SerializeField]
		private Image		toggleSliderImage;
		[SerializeField]
		private Sprite		isMutedSprite;
		[SerializeField]
		private Sprite		isUnmutedSprite;
		[SerializeField]
		private Slider		volumeSlider;

		private void	Awake()
		{
			volumeSlider.onValueChanged.AddListener(on_SliderValueChanged);

			toggleSliderButton.onButtonPressed.AddListener(on_ToggleSlider);
		}
		private void	Start()
		{
			volumeSlider.minValue = 0;
			volumeSlider.maxValue = 100;
			volumeSlider.wholeNumbers = true;

			// SetValueWithoutNotify keeps this first sync from writing the volume back; a stored
			// volume of 0.75 shows as 75.
			volumeSlider.SetValueWithoutNotify(AudioManager.Get_Volume(AudioManager.Channel.Master, true) * 100f);

			do_SetIcon();
		}

		private void		on_ToggleSlider()
		{
			volumeSlider.gameObject.SetActive(!volumeSlider.gameObject.activeSelf);
		}
		private void		on_SliderValueChanged(float f)
		{ 
			// normalizedValue maps the slider range to 0–1, so a slider value of 40 sets the
			// volume to 0.4.
			AudioManager.Do_SetVolume(AudioManager.Channel.Master, volumeSlider.normalizedValue);

			do_SetIcon();
		}
		private void		do_SetIcon()
		{
			toggleSliderImage.sprite = Mathf.Approximately(AudioManager.Get_Volume(AudioManager.Channel.Master, true), 0) ? isMutedSprite : isUnmutedSprite;
		}
	}
}
