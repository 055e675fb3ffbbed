/*
 * Turns a button into an on/off switch. Each press flips the stored state, recolours the button,
 * swaps which child objects are active, and reports the new state to one subscribed callback.
 * Setting the state from code restyles the button the same way but does not call the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using MHUtils;

namespace SELTAVEL
{
	public class ToggleButton : MonoBehaviour
	{
		[SerializeField]
		private MH_Button	button;
		[SerializeField]
		private Color		selectedColor;
		[SerializeField]
		private Color		unselectedColor;
		[SerializeField]
		private GameObject[]	selectedObjects;
		[SerializeField]
		private GameObject[]	unselectedObjects;
		[SerializeField]
		private TextMeshProUGUI[] text;
		private bool			isSelected = false;
		private Action<bool>	onToggled;

		private void		Awake()
		{
			button.onButtonPressed.AddListener(on_ButtonPressed);
		}

		public bool		Get_IsSelected()
        {
			return isSelected;
        }

		public void		Do_Subscribe(Action<bool> onToggled)
		{
			// The callback is assigned rather than added, so a second subscriber replaces the
			// first.
			this.onToggled = onToggled;
		}

		public void		Do_SetSelected(bool isSelected)
		{
			this.isSelected = isSelected;

			button.Do_SetDefaultColor(isSelected ? selectedColor : unselectedColor);

			for (int i = 0; i < selectedObjects.Length; i++)
			{
				selectedObjects[i].SetActive(isSelected);
			}
			for (int i = 0; i < unselectedObjects.Length; i++)
			{
				unselectedObjects[i].SetActive(!isSelected);
			}
		}
		public void		Do_SetText(string text)
		{
			for (int i = 0; i < this.text.Length; i++)
			{
				this.text[i].text = text;
			}
		}
		public void		Do_SetInputEnabled(bool isEnabled)
		{
			button.Do_SetInputEnabled(isEnabled, true);
		}

		private void	on_ButtonPressed()
		{
			// The state flips before the callback runs, so the callback gets the new value:
			// pressing while false passes true.
			Do_SetSelected(!isSelected);
			this.onToggled?.Invoke(isSelected);
		}
	}
}
