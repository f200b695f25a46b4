/*
 * Links an item to an optional companion object, which is set for chest items.
 */
using UnityEngine;

public class PlayerItem : MonoBehaviour 
{
	public GameObject coupleItem;
}
