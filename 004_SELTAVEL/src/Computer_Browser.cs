/*
 * Shows the address of the page picked in the view toggler by putting a grey fixed prefix in front
 * of the entry at the same index in urls.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

namespace SELTAVEL
{
	public class Computer_Browser : Computer_Screen
	{
		[Header("Browser")]
		[SerializeField] private Window_ViewToggler viewToggler;
		[SerializeField] private TextMeshProUGUI urlText;

		private readonly string[] urls = new string[]
		{
			"stablesuccess.nl",
			"fribble.nl",
			"pinchirp.com",
			"snaplo.op",
			"swipester.com",
			"marketingbureau.nl",
		};

		protected override void Awake()
		{
			base.Awake();

			viewToggler.onViewSelected.AddListener(on_ViewSelected);
		}

		private void on_ViewSelected(int index)
		{
			// The index is used as is, so the toggler's views must follow the order of urls, and
			// an index above 5 throws.
			urlText.text = "<color=grey>https://www.</color>" + urls[index];
		}
	}
}
