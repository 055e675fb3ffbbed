/*
 * Fills the board window with one listing per horse that can be bought, or shows a no-listings
 * notice when none are available or horse buying is not unlocked. Pressing a listing opens a
 * confirmation popup, and confirming closes this window and buys the horse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MHUtils;

namespace SELTAVEL
{
	public class Window_Board : Window_Building
	{
		[Header("Board")]
		[SerializeField]
		private Window_Board_Listing		listingPrefab;
		[SerializeField]
		private SimpleLayout				layout;

		[SerializeField]
		private GameObject					noListings;

		private float						horseCostMultiplier = 1;

		private List<Window_Board_Listing>	horseListings = new List<Window_Board_Listing>();


		public void		Do_SetWindow(Instance_Board board)
		{
			base.Do_SetWindow(board);

			do_WhenShow_Horse();
			
			// HORSE
			void		do_WhenShow_Horse()
			{
				// The multiplier is stored so the price shown on listings and the price charged
				// use the same value; a price of 200 with multiplier 1.5 gives 300.
				horseCostMultiplier = Singleton<EventManager>.Instance.Get_ActiveEventMultiplier(EventType.PriceChange_Horses);

				var data_avail_horses = Singleton<HorseManager>.Instance.Get_AvailableHorseData();

				// check if unlocked, if not, show nothing
				if (!Singleton<QuestManager>.Instance.Get_HasUnlock(UnlockType.Horses_Buy))
				{
					// An empty array leaves no listings and turns on the no-listings notice.
					data_avail_horses = new HorseData_Available[0];
				}

				// kill all listings
				FrankUtility.Do_KillObjects(horseListings);

				// add new listings
				foreach (var item in data_avail_horses)
				{
					var listing = Instantiate(listingPrefab, layout.RectTransform);
					horseListings.Add(listing);

					listing.Do_SetHorseListing(item, horseCostMultiplier, on_HorsePressed);
				}

				layout.BuildLayout();

				noListings.SetActive(data_avail_horses.Get_IsEmptyCollection());
			}
		}

		private void	on_HorsePressed(ID id)
		{
			Singleton<HorseManager>.Instance.Get_AvailableHorse(id, out var horse);

			var cost = Mathf.RoundToInt(horse.Price * horseCostMultiplier);

			// The board is hidden but kept in the window stack beneath the popup.
			Singleton<WindowManager>.Instance.Do_AddWindow<Window_Popup>()
			.Do_SetWindow(new LocString("Localization_Windows", "[WIN_BOARD_BUY]", horse.Name, MoneyUI.Do_FormatMoney(cost)), () =>
			{
				on_BuyHorse(horse, cost);
			});
		}
		private void	on_BuyHorse(HorseData_Available horse, int cost)
		{
			if (horse == null)
			{
				return;
			}

			do_Close();

			Singleton<HorseManager>.Instance.Do_BuyHorse(horse);
		}
	}
}
