/*
 * Adds amount to the coin count kept in EncryptedPlayerPrefs; a negative amount subtracts.
 */
using UnityEngine;

public class CrystalManager : MonoBehaviour 
{
	public static void AddCoins(int amount)
	{
		int coins = EncryptedPlayerPrefs.GetInt("coins");
		coins += amount;
		EncryptedPlayerPrefs.SetInt("coins", coins);
	}
}
