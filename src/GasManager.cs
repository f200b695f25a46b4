/*
 * Holds the gas's current phase as a public integer, starting at zero.
 */
using UnityEngine;

public class GasManager : MonoBehaviour 
{
	public int phase;
}
