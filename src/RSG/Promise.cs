namespace RSG
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// A value that arrives later, or an exception in its place.
	/// </summary>
	public interface IPromise<PromisedT>
	{
		/// <summary>
		/// Runs on resolve; the returned promise resolves with the same value once the handler has run.
		/// </summary>
		IPromise<PromisedT> Then(Action<PromisedT> onResolved);

		/// <summary>
		/// Runs on resolve; the returned promise resolves with what the transform returns.
		/// </summary>
		IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform);

		/// <summary>
		/// Runs on reject; the returned promise then resolves with the default value, so the chain
		/// goes on. A resolved value passes through untouched.
		/// </summary>
		IPromise<PromisedT> Catch(Action<Exception> onRejected);

		/// <summary>
		/// Ends the chain: runs on resolve, nothing on reject.
		/// </summary>
		void Done(Action<PromisedT> onResolved);
	}

	public class Promise<PromisedT> : IPromise<PromisedT>
	{
		private enum PromiseState
		{
			Pending,
			Rejected,
			Resolved
		}

		private PromiseState state = PromiseState.Pending;
		private PromisedT resolveValue;
		private Exception rejectionException;

		/// <summary>
		/// Handlers attached while pending; each runs once when the promise settles.
		/// </summary>
		private List<Action> settleHandlers = new List<Action>();

		public void Resolve(PromisedT value)
		{
			resolveValue = value;
			Settle(PromiseState.Resolved);
		}

		public void Reject(Exception ex)
		{
			rejectionException = ex;
			Settle(PromiseState.Rejected);
		}

		private void Settle(PromiseState newState)
		{
			if (state != PromiseState.Pending)
			{
				throw new InvalidOperationException("A promise settles once; it is already " + state);
			}
			state = newState;
			List<Action> handlers = settleHandlers;
			settleHandlers = null;
			foreach (Action handler in handlers)
			{
				handler();
			}
		}

		/// <summary>
		/// Runs the handler now if the promise has settled, otherwise when it does.
		/// </summary>
		private void OnSettled(Action handler)
		{
			if (state == PromiseState.Pending)
			{
				settleHandlers.Add(handler);
			}
			else
			{
				handler();
			}
		}

		public IPromise<PromisedT> Then(Action<PromisedT> onResolved)
		{
			return Then<PromisedT>(value =>
			{
				onResolved(value);
				return value;
			});
		}

		public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform)
		{
			Promise<ConvertedT> resultPromise = new Promise<ConvertedT>();
			OnSettled(() =>
			{
				if (state == PromiseState.Rejected)
				{
					resultPromise.Reject(rejectionException);
					return;
				}
				ConvertedT converted;
				try
				{
					converted = transform(resolveValue);
				}
				catch (Exception ex)
				{
					resultPromise.Reject(ex);
					return;
				}
				resultPromise.Resolve(converted);
			});
			return resultPromise;
		}

		public IPromise<PromisedT> Catch(Action<Exception> onRejected)
		{
			Promise<PromisedT> resultPromise = new Promise<PromisedT>();
			OnSettled(() =>
			{
				if (state == PromiseState.Resolved)
				{
					resultPromise.Resolve(resolveValue);
					return;
				}
				try
				{
					onRejected(rejectionException);
				}
				catch (Exception ex)
				{
					resultPromise.Reject(ex);
					return;
				}
				resultPromise.Resolve(default(PromisedT));
			});
			return resultPromise;
		}

		public void Done(Action<PromisedT> onResolved)
		{
			OnSettled(() =>
			{
				if (state == PromiseState.Resolved)
				{
					onResolved(resolveValue);
				}
			});
		}
	}

	/// <summary>
	/// A promise waiting on a PredicateWait.
	/// </summary>
	public interface IPendingPromise
	{
	}

	/// <summary>
	/// The time handed to a PredicateWait's predicate.
	/// </summary>
	public struct TimeData
	{
	}
}
