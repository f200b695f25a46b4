/// <summary>
/// Sets the keys that EncryptedPlayerPrefs mixes into each stored value's check.
/// </summary>
public class GameSettings 
{
	public static void SetKeys()
	{
		EncryptedPlayerPrefs.keys = new string[] { "q7Hd2LxW", "Rm4tY9cB", "Zp1Kf6sN", "Gv8Ju3eA", "Xw5Qn0oT" };
	}
}
