using System;

namespace WELVOVEX
{
	/// <summary>
	/// Read side of ReactiveProperty. Subscribing with the handler alone also hands it the current
	/// value first. Disposing what Subscribe gives removes the handler.
	/// </summary>
	public interface IReadOnlyReactiveProperty<T>
	{
		T Value { get; }

		IDisposable Subscribe(Action<T> onValueChanged, bool subscribeInitialValue = true);
	}
}
