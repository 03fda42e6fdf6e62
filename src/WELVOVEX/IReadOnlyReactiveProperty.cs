using System;

namespace WELVOVEX
{
	/// <summary>
	/// Read side of ReactiveProperty. Subscribing with the handler alone also hands it the current
	/// value first.
	/// </summary>
	public interface IReadOnlyReactiveProperty<T>
	{
		T Value { get; }

		void Subscribe(Action<T> onValueChanged, bool subscribeInitialValue = true);
	}
}
