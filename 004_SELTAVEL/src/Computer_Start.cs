using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// The computer's start menu: the start button opens and closes the menu, and each program
	/// button opens the program at the same index of programs in the computer window.
	/// </summary>
	public class Computer_Start : MonoBehaviour
	{
		[SerializeField] private MH_Button startButton;
		[SerializeField] private GameObject menu;
		[SerializeField] private MH_Button[] programButtons;
		[SerializeField] private ComputerProgram[] programs;

		private void Awake()
		{
			startButton.onButtonPressed.AddListener(on_StartButton);
			for (int i = 0; i < programButtons.Length; i++)
			{
				// The index is copied so each closure keeps its own program.
				int ii = i;
				programButtons[i].onButtonPressed.AddListener(() => on_ProgramButton(ii));
			}
		}

		private void do_Show()
		{
			menu.SetActive(true);
		}

		/// <summary>
		/// The menu has no animation, so instant and animated hides look the same.
		/// </summary>
		public void Do_Hide(bool instant)
		{
			menu.SetActive(false);
		}

		private void on_StartButton()
		{
			if (menu.activeSelf) Do_Hide(false);
			else do_Show();
		}

		private void on_ProgramButton(int index)
		{
			Do_Hide(false);
			GetComponentInParent<Window_Computer>().Do_OpenProgram(programs[index], false);
		}
	}
}
