using System;

namespace WELVOVEX
{
	public static class EventActionUtility
	{
		/// <summary>
		/// Drops every handler of the event, leaving the empty handler so that raising it stays safe.
		/// </summary>
		public static void Dispose<T>(ref Action<T> action)
		{
			action = EmptyAction<T>.Instance;
		}
	}
}
