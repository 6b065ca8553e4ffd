using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of every bus's Traits. A Traits class re-declares the policies it sets and the most-derived
/// declaration is the one read; a policy left unset is Single.
/// </summary>
public class EBusTraits
{
	public static EBusHandlerPolicy HandlerPolicy;
	public static EBusAddressPolicy AddressPolicy;
}

/// <summary>
/// Static event bus. Handlers connect at an address (busId, ignored when the address policy is Single)
/// and receive events by name: each Events member names the IHandler method it calls. The call goes
/// through the interface, so explicitly implemented handlers are reached too.
/// </summary>
public class EBus<Interface, Traits> where Traits : EBusTraits
{
	private static readonly EBusHandlerPolicy s_HandlerPolicy = ReadPolicy<EBusHandlerPolicy>("HandlerPolicy");
	private static readonly EBusAddressPolicy s_AddressPolicy = ReadPolicy<EBusAddressPolicy>("AddressPolicy");
	private static readonly EBusContainer<Interface> s_Container = new AddressContainer();

	public static void Connect(Interface handler, object busId = null)
	{
		busId = Address(busId);
		EBusNode<Interface> node = s_Container.Find(busId) ?? s_Container.Insert(busId, new HandlerNode());
		node.Insert(handler);
	}

	public static void Disconnect(Interface handler, object busId = null)
	{
		EBusNode<Interface> node = s_Container.Find(Address(busId));
		if (node == null)
			return;

		node.Erase(handler);
		// An address left without handlers is dropped, so per-object ids do not pile up.
		if (node.GetSize() == 0)
			s_Container.Erase(node);
	}

	/// <summary>
	/// Every handler at every address.
	/// </summary>
	public static void Broadcast(Enum eventId, params object[] args)
	{
		Dispatch(s_Container, eventId, args);
	}

	/// <summary>
	/// Only the handlers at busId.
	/// </summary>
	public static void Event(object busId, Enum eventId, params object[] args)
	{
		EBusNode<Interface> node = s_Container.Find(Address(busId));
		if (node != null)
			Dispatch(new EBusNode<Interface>[] { node }, eventId, args);
	}

	/// <summary>
	/// Broadcast that hands back the return value of the last handler called, default(T) when none is.
	/// </summary>
	public static void BroadcastResult<T>(out T result, Enum eventId, params object[] args)
	{
		object value = Dispatch(s_Container, eventId, args);
		result = value is T ? (T)value : default(T);
	}

	private static object Dispatch(IEnumerable<EBusNode<Interface>> nodes, Enum eventId, object[] args)
	{
		MethodInfo method = typeof(Interface).GetMethod(eventId.ToString());
		if (method == null)
		{
			Debug.LogError("[EBus] " + typeof(Interface) + " has no method for event " + eventId);
			return null;
		}

		// The handlers are collected first, so one that connects or disconnects handlers while the
		// event is dispatched changes the bus, not this loop. A handler disconnected meanwhile is skipped.
		List<KeyValuePair<EBusNode<Interface>, Interface>> calls = new List<KeyValuePair<EBusNode<Interface>, Interface>>();
		foreach (EBusNode<Interface> node in nodes)
			foreach (Interface handler in node)
				calls.Add(new KeyValuePair<EBusNode<Interface>, Interface>(node, handler));

		object result = null;
		foreach (KeyValuePair<EBusNode<Interface>, Interface> call in calls)
		{
			if (call.Key.Contains(call.Value))
				result = method.Invoke(call.Value, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
		return result;
	}

	private static object Address(object busId)
	{
		return s_AddressPolicy == EBusAddressPolicy.Single ? null : busId;
	}

	private static T ReadPolicy<T>(string name)
	{
		for (Type type = typeof(Traits); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
			if (field != null)
				return (T)field.GetValue(null);
		}
		return default(T);
	}

	/// <summary>
	/// The handlers of one address. A handler is held once however often it connects. With the Single
	/// handler policy the first handler keeps the address and a second one is refused with an error,
	/// the way the game's singletons keep their first instance.
	/// </summary>
	private class HandlerNode : EBusNode<Interface>
	{
		private readonly List<Interface> m_Handlers = new List<Interface>();

		public void Insert(Interface handler)
		{
			if (m_Handlers.Contains(handler))
				return;

			if (s_HandlerPolicy == EBusHandlerPolicy.Single && m_Handlers.Count > 0)
			{
				Debug.LogError("[EBus] " + typeof(Interface) + " takes a single handler: " + handler + " refused, " + m_Handlers[0] + " stays connected");
				return;
			}
			m_Handlers.Add(handler);
		}

		public void Erase(Interface handler) { m_Handlers.Remove(handler); }
		public int GetSize() { return m_Handlers.Count; }
		public IEnumerator<Interface> GetEnumerator() { return m_Handlers.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>
	/// Addresses in connection order. Ids compare by value, so a boxed instance id finds its node.
	/// </summary>
	private class AddressContainer : EBusContainer<Interface>
	{
		private readonly List<KeyValuePair<object, EBusNode<Interface>>> m_Nodes = new List<KeyValuePair<object, EBusNode<Interface>>>();

		public EBusNode<Interface> Insert(object busId, EBusNode<Interface> newNode)
		{
			EBusNode<Interface> node = Find(busId);
			if (node != null)
				return node;

			m_Nodes.Add(new KeyValuePair<object, EBusNode<Interface>>(busId, newNode));
			return newNode;
		}

		public EBusNode<Interface> Find(object busId)
		{
			return m_Nodes.FirstOrDefault(entry => object.Equals(entry.Key, busId)).Value;
		}

		public void Erase(EBusNode<Interface> node) { m_Nodes.RemoveAll(entry => entry.Value == node); }
		public int GetSize() { return m_Nodes.Count; }
		public IEnumerator<EBusNode<Interface>> GetEnumerator() { return m_Nodes.Select(entry => entry.Value).GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
