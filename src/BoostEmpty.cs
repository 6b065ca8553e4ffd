using UnityEngine;
using UnityEngine.UI;

public class BoostEmpty : MonoBehaviour
{ 

} // end class
