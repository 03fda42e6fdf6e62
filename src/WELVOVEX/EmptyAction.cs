using System;

namespace WELVOVEX
{
	/// <summary>
	/// One shared handler that does nothing, so an event can start non-null and be raised without a
	/// null check.
	/// </summary>
	public static class EmptyAction<T>
	{
		public static readonly Action<T> Instance = _ => { };
	}
}
