using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Available policies.
/// 
/// Bus can ideally be connected to multiple handlers or be limited to single handler connections. Same can be applied to Addresses
/// </summary>
public enum EBusAddressPolicy { Single, Multiple };
public enum EBusHandlerPolicy { Single, Multiple };

/// <summary>
/// A node holds the handlers for one bus id. Insert and Erase change it, and GetSize counts them.
/// </summary>
public interface EBusNode<Interface> : IEnumerable<Interface>
{
	void Insert(Interface handler);
	void Erase(Interface handler);
	
	int GetSize();
}

/// <summary>
/// Maps bus ids to nodes. Find takes the same id object that was given to Insert.
/// </summary>
public interface EBusContainer<Interface> : IEnumerable<EBusNode<Interface>>
{
	EBusNode<Interface> Insert(object busId,  EBusNode<Interface> newNode);
	EBusNode<Interface> Find(object busId);
	void Erase(EBusNode<Interface> node);
	
	int GetSize();
}
