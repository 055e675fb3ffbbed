using System.Collections.Generic;
using System.Linq;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// The day's special events (price changes and the like). At the start of a day without an active
	/// event one may start, picked by weight among the events the player has the experience for; it
	/// lasts its duration in days and changes prices of its type by its percentage.
	/// </summary>
	public class EventManager : Singleton<EventManager>, IStartOfDay, IEndOfDay
	{
		private const string dataKey = "eventmanager";
		private const string activeEventKey = "event_active";

		[SerializeField, Range(0f, 1f)] private float dailyEventChance = 0.1f;

		private SavableInt daysLeft = new SavableInt("days_left");

		private List<SaveEvent> events = new List<SaveEvent>();
		private SaveEvent activeEvent;

		public void On_StartOfDay(int day)
		{
			if (activeEvent != null || Random.value >= dailyEventChance)
			{
				return;
			}

			int experience = LevelManager.Instance.Get_TotalExperience();
			List<SaveEvent> possible = events.Where(e => e.RequiredExperience <= experience && e.Weight > 0).ToList();
			int roll = Random.Range(0, possible.Sum(e => e.Weight));
			foreach (SaveEvent saveEvent in possible)
			{
				roll -= saveEvent.Weight;
				if (roll < 0)
				{
					do_StartEvent(saveEvent);
					return;
				}
			}
		}

		public void On_EndOfDay(int day)
		{
			if (activeEvent == null)
			{
				return;
			}

			daysLeft.value--;
			if (daysLeft.value <= 0)
			{
				activeEvent = null;
			}
		}

		/// <summary>
		/// 1 + percentage / 100 while an event of the type runs (15% gives 1.15), otherwise 1.
		/// </summary>
		public float Get_ActiveEventMultiplier(EventType type)
		{
			if (activeEvent == null || (EventType)activeEvent.Type != type)
			{
				return 1f;
			}

			return 1f + activeEvent.Percentage / 100f;
		}

		/// <summary>
		/// The multiplier of the price change event for that feed (hay or straw), otherwise 1.
		/// </summary>
		public float Get_ActiveEventMultiplier(StorageType type)
		{
			switch (type)
			{
				case StorageType.Hay: return Get_ActiveEventMultiplier(EventType.PriceChange_Hay);
				case StorageType.Straw: return Get_ActiveEventMultiplier(EventType.PriceChange_Straw);
				default: return 1f;
			}
		}

		/// <summary>
		/// Starts the event at once, replacing a running one.
		/// </summary>
		public void Test_PlayEvent(SaveEvent saveEvent)
		{
			do_StartEvent(saveEvent);
		}

		public void Do_ReadData(SaveFile saveFile)
		{
			ReadWriteUtility.Do_ReadData(dataKey, this, saveFile);
			events = ReadWriteUtility.Do_ReadData<SaveEvent>(SaveEvent.dataKey, saveFile).ToList();
			activeEvent = ReadWriteUtility.Do_ReadData<SaveEvent>(activeEventKey, saveFile).FirstOrDefault();
		}

		public void Do_WriteData(SaveFile saveFile)
		{
			ReadWriteUtility.Do_WriteData(dataKey, this, saveFile);
			ReadWriteUtility.Do_WriteData(events, SaveEvent.dataKey, saveFile);
			if (activeEvent != null)
			{
				ReadWriteUtility.Do_WriteData(new[] { activeEvent }, activeEventKey, saveFile);
			}
		}

		private void do_StartEvent(SaveEvent saveEvent)
		{
			activeEvent = saveEvent;
			daysLeft.value = Mathf.Max(1, saveEvent.Duration);
		}
	}
}
