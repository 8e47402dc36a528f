using System;
using System.Collections.Generic;

/// <summary>
/// String-keyed event bus. Untyped listeners hear every dispatch of their event; typed listeners
/// hear the dispatches whose value fits their parameter type. Listeners may be added or removed
/// while an event is being dispatched: removed ones are skipped, added ones wait for the next
/// dispatch.
/// </summary>
public class GlobalEventManager : Singleton<GlobalEventManager>
{
	private class Listener
	{
		public Delegate Callback;
		public Type ValueType;
		public Action<object> Invoke;
		public bool Once;
		public bool Removed;
	}

	private readonly Dictionary<string, List<Listener>> _listeners = new Dictionary<string, List<Listener>>();

	public void AddEventListener(string eventName, Action callback)
	{
		addListener(eventName, callback, null, value => callback(), false);
	}

	public void AddEventListener<T>(string eventName, Action<T> callback)
	{
		addListener(eventName, callback, typeof(T), value => callback((T)value), false);
	}

	public void AddEventListenerOnce(string eventName, Action callback)
	{
		addListener(eventName, callback, null, value => callback(), true);
	}

	public void RemoveEventListener(string eventName, Action callback)
	{
		removeListener(eventName, callback);
	}

	public void RemoveEventListener<T>(string eventName, Action<T> callback)
	{
		removeListener(eventName, callback);
	}

	public void Dispatch(string eventName)
	{
		dispatch(eventName, null, false, null);
	}

	public void Dispatch<T>(string eventName, T value)
	{
		dispatch(eventName, typeof(T), true, value);
	}

	private void addListener(string eventName, Delegate callback, Type valueType, Action<object> invoke, bool once)
	{
		List<Listener> listeners;
		if (!_listeners.TryGetValue(eventName, out listeners))
		{
			listeners = new List<Listener>();
			_listeners[eventName] = listeners;
		}
		listeners.Add(new Listener { Callback = callback, ValueType = valueType, Invoke = invoke, Once = once });
	}

	private void removeListener(string eventName, Delegate callback)
	{
		List<Listener> listeners;
		if (!_listeners.TryGetValue(eventName, out listeners))
		{
			return;
		}
		for (int i = 0; i < listeners.Count; i++)
		{
			if (listeners[i].Callback.Equals(callback))
			{
				listeners[i].Removed = true;
				listeners.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// A typed listener is called when its parameter type can hold the dispatched value, judged by
	/// the declared type or by the value's own type. An untyped dispatch reaches untyped listeners
	/// only.
	/// </summary>
	private void dispatch(string eventName, Type declaredType, bool hasValue, object value)
	{
		List<Listener> listeners;
		if (!_listeners.TryGetValue(eventName, out listeners) || listeners.Count == 0)
		{
			return;
		}
		Listener[] snapshot = listeners.ToArray();
		for (int i = 0; i < snapshot.Length; i++)
		{
			Listener listener = snapshot[i];
			if (listener.Removed || !acceptsValue(listener, declaredType, hasValue, value))
			{
				continue;
			}
			if (listener.Once)
			{
				listener.Removed = true;
				listeners.Remove(listener);
			}
			listener.Invoke(value);
		}
	}

	private static bool acceptsValue(Listener listener, Type declaredType, bool hasValue, object value)
	{
		if (listener.ValueType == null)
		{
			return true;
		}
		if (!hasValue)
		{
			return false;
		}
		return listener.ValueType.IsAssignableFrom(declaredType)
			|| (value != null && listener.ValueType.IsAssignableFrom(value.GetType()));
	}
}
