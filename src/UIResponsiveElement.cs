/*
 * Plays a "Show" or "Hide" animator trigger when the UI behaviours bus broadcasts, unless this
 * object's instance ID is in the exceptions. It connects to the bus on enable and disconnects on
 * disable, so hidden objects get no broadcasts.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class UIResponsiveElement : MonoBehaviour, UIBehavioursBus.IHandler
{

	Animator m_Animator;

	// Framework

	void OnEnable()
	{
		// The animator is fetched before connecting, so it is set before any broadcast arrives.
		m_Animator = GetComponent<Animator>();
		UIBehavioursBus.Connect(this);
	}

	void OnDisable()
	{
		UIBehavioursBus.Disconnect(this);
	}

	// UIBehavioursBus framework

	public void OnShowElements(int[] exceptions)
	{
		// Linq Contains throws on a null array, so senders must pass an array, even an empty one.
		if (!exceptions.Contains(gameObject.GetInstanceID()))
		{
			Debug.Log("ShowElemtns: " + gameObject.name);
			m_Animator.SetTrigger("Show");
		}
		else
		{
			Debug.Log("ShowEElements failed");
		}
		
	}

	public void OnHideElements(int[] exceptions)
	{
		if (!exceptions.Contains(gameObject.GetInstanceID()))
		{
			m_Animator.SetTrigger("Hide");
		}
	}	
}
