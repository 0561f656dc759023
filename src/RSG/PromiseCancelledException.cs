namespace RSG
{
	using System;

	/// <summary>
	/// An exception used to reject a promise because it has been cancelled.
	/// </summary>
	public class PromiseCancelledException : Exception
	{
		public PromiseCancelledException () : base ()
		{
		}
		
		/// <summary>
		/// Rejection handlers can read the message through Exception.Message.
		/// </summary>
		public PromiseCancelledException (string message) : base (message)
		{
		}
	}
}
