/*
 * RPC target that stores a chest's item codes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerChest : MonoBehaviour 
{
	public List<string> itemCodes = new List<string>();

	[PunRPC]
	public void SetChest(string code)
	{
		// Empty entries are dropped, so "a,,b" gives two codes.
		itemCodes = new List<string>(code.Split(new char[] {','}, System.StringSplitOptions.RemoveEmptyEntries));
	}
}
