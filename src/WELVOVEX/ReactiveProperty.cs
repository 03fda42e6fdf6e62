/*
 * Holds a value and notifies subscribed handlers when it changes. A subscription is undone by
 * disposing the object that Subscribe returns.
 */
using System;
using System.Collections.Generic;

namespace WELVOVEX
{
	public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
	{
		/// <summary>
		/// Starts from EmptyAction&lt;T&gt;.Instance rather than null, so the setter and
		/// SetValueAndForceNotify invoke it without a null check.
		/// </summary>
		private event Action<T> OnValueChanged = EmptyAction<T>.Instance;

		private T m_value;
		public T Value
		{
			get
			{
				return m_value;
			}
			set
			{
				// The default equality comparer decides whether to notify: setting 5 over 5
				// notifies nobody, while SetValueAndForceNotify notifies every time.
				var isValueEquals = EqualityComparer<T>.Default.Equals(value, m_value);
				if (false == isValueEquals)
				{
					m_value = value;
					OnValueChanged(value);
				}
			}
		}

		public ReactiveProperty()
		{
			
		}

		public ReactiveProperty(T value)
		{
			m_value = value;
		}

		public void SetValueAndForceNotify(T value)
		{
			m_value = value;
			OnValueChanged(value);
		}


		public IDisposable Subscribe(Action<T> onValueChanged, bool subscribeInitialValue)
		{
			// The current value goes to the new handler before it joins the event.
			if (true == subscribeInitialValue)
			{
				onValueChanged(m_value);
			}

			OnValueChanged += onValueChanged;
			return new Subscription { property = this, handler = onValueChanged };
		}

		private class Subscription : IDisposable
		{
			public ReactiveProperty<T> property;
			public Action<T> handler;

			public void Dispose()
			{
				property.OnValueChanged -= handler;
			}
		}

		public void Dispose()
		{
			EventActionUtility.Dispose(ref OnValueChanged);
		}
	}
}
