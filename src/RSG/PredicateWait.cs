namespace RSG
{
	using System;

	/// <summary>
	/// A pending wait that unblocks when its predicate function returns true.
	/// </summary>
	internal class PredicateWait
	{
		/// <summary>
		/// The predicate that will be called every update to check if its ready.
		/// </summary>
		public Func<TimeData, bool> predicate;

		/// <summary>
		/// The time.time in seconds when the wait started.
		/// </summary>
		public float timeStarted;

		/// <summary>
		/// The promise to resolve when it unblocks.
		/// </summary>
		public IPendingPromise pendingPromise;

		/// <summary>
		/// The cached time data to pass to the predicate.
		/// </summary>
		public TimeData timeData;
	}
}
