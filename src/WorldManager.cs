/*
 * Spawns this client's Player at the spawn point and tracks which room players are alive. It calls
 * this client's player's Win when only that player remains.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldManager : MonoBehaviour 
{
	public Transform spawnPoint;
	public List<PhotonPlayer> alivePlayers;

	[Header("Game Over")]
	public GameObject gameOverScreen;
	public GameObject[] gameOverClosingObjs;
	public UILabel lbl_Result;
	public UILabel lbl_Rank;
	public UILabel lbl_Kills;
	public UILabel lbl_HighestDamage;
	public UILabel lbl_TotalDamage;
	public UILabel lbl_Rewards;
	public UILabel lbl_ExittingText;

	void Start()
	{
		alivePlayers = new List<PhotonPlayer>(PhotonNetwork.playerList);
		PhotonNetwork.Instantiate("Player", spawnPoint.position, spawnPoint.rotation, 0);
	}

	[PunRPC]
	public void SetMeDeath(int viewID)
	{
		alivePlayers.Remove(PhotonView.Find(viewID).owner);

		// With Player1 and Player2, Player2's death leaves only Player1, so only Player1's client
		// calls Win.
		if(alivePlayers.Count == 1 && alivePlayers[0] == PhotonNetwork.player)
		{
			GetComponent<EquipmentManager>().myPlayer.Win();
		}
	}
}
