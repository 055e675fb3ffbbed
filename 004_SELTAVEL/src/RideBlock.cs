using System;
using System.Collections.Generic;
using System.Linq;

namespace SELTAVEL
{
	public class RideBlock
	{
		/// <summary>
		/// Configuration constants for scheduling and capacity of rides.
		/// </summary>
		public const int blocksPerDay = 4;	
		public const int ridersPerBlock = 6;
		/// <summary>
		/// 6 riders per block times 4 blocks gives 24 riders per day.
		/// </summary>
		public const int ridersPerDay = ridersPerBlock * blocksPerDay;


		/// <summary>
		/// Price per rider in this ride block.
		/// </summary>
		public int rideCosts;

		/// <summary>
		/// Scheduled start time for this ride block during the day.
		/// </summary>
		public GameTime time;

		/// <summary>
		/// The hired employee acting as instructor for this block.
		/// </summary>
		public EmployeeData_Hired trainer;

		/// <summary>
		/// Array of customers assigned to ride horses during this block.
		/// </summary>
		public CustomerData[] riders;

		/// <summary>
		/// Array of stabled horses assigned in this block with scheduled rides set.
		/// </summary>
		public HorseData_Stabled[] horses;


		/// <summary>
		/// Parameterless constructor (used by deserialization).
		/// </summary>
		public RideBlock() { }

		/// <summary>
		/// Constructor to create a fully configured ride block.
		/// </summary>
		/// <param name="rideCosts">Price per rider in this ride block.</param>
		/// <param name="blockIndex">Index of the block (0-based) used to calculate its scheduled time. index 0 = morning</param>
		/// <param name="trainer">The hired trainer leading the ride.</param>
		/// <param name="riders">Collection of customers riding in this block.</param>
		/// <param name="horses">Collection of stabled horses scheduled for this ride block.</param>
		public RideBlock(
			int rideCosts,
			int blockIndex,
			EmployeeData_Hired trainer,
			IEnumerable<CustomerData> riders,
			IEnumerable<HorseData_Stabled> horses)
		{
			this.rideCosts = rideCosts;
			this.trainer = trainer;
			// Riders and horses are copied into arrays, so later changes to the source collections
			// do not affect this block.
			this.riders = riders.ToArray();
			this.horses = horses.ToArray();

			// The time must be set before the horses are scheduled, because the loop below passes
			// it to each horse.
			Do_SetTime(blockIndex);

			// Set each horse’s scheduled ride time to match this block.
			foreach (var horse in horses)
				horse.Do_ScheduleRideTime(time);
		}

		/// <summary>
		/// Determines the scheduled time for this ride block based on its block index.
		/// </summary>
		/// <param name="blockIndex">Index of the ride block in the day (0-based).</param>
		public void Do_SetTime(int blockIndex)
		{
			// Blocks start every 3 hours from 8:00, so indices 0 to 3 give 8:00, 11:00, 14:00 and
			// 17:00. The index is not range checked.
			time = new GameTime(8 + (blockIndex * 3), 0);	// Start at 8am, 3 hours per block
		}

		/// <summary>
		/// Calculates the total number of customers riding across multiple ride blocks.
		/// Returns 0 if the collection is empty or null.
		/// </summary>
		public static int Get_RiderCount(IEnumerable<RideBlock> rideBlocks)
		{
			int count = 0;

			if(rideBlocks.Get_IsEmptyCollection())
				return count;

			// Every block is assumed to have a non-null riders array.
			foreach (var block in rideBlocks)
				count += block.riders.Length;

			return count;
		}


		/// <summary>
		/// Counts how many ride blocks for a trainer.
		/// </summary>
		public static int Get_TrainerBlocks(EmployeeData_Hired trainer, IEnumerable<RideBlock> rideBlocks)
		{
			int count = 0;

			if (rideBlocks.Get_IsEmptyCollection())
				return count;

			foreach (var block in rideBlocks)
			{
				// Blocks are matched by trainer ID, not by reference, so a different trainer
				// object with the same ID still counts.
				ID other = block.trainer.Get_ID();
				ID id = trainer.Get_ID();

				if (id.Equals(other))
					count++;
			}

			return count;
		}
	}
}
