/*
 * Parents game objects: AttachTo puts this actor under another object, and the AttachGameObject
 * overloads put a child under this actor, resetting its local position (default zero) and
 * rotation.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class Actor : MonoBehaviour
{

	public void AttachTo( GameObject parent, bool worldPositionStays = true)
	{
		transform.SetParent( parent.transform, worldPositionStays);
	}

	public void AttachGameObject(GameObject go)
	{		
		this.AttachGameObject(go, Vector3.zero);
	}

	public void AttachGameObject(GameObject go, Vector3 localPosition)
	{
		this.AttachGameObject(go, localPosition, Vector3.one);
	}

	public void AttachGameObject(GameObject go, Vector3 localPosition, Vector3 localScale)
	{
		go.transform.SetParent( this.transform );
		go.transform.localPosition = localPosition;
		go.transform.localRotation = Quaternion.identity;
	}
	
}
