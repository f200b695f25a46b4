/*
 * Syncs a player between clients. The owner turns on its camera, input, controller and HUD. Each
 * network send streams rotation, position, run state and health, and remote copies store these
 * values and ease toward them every frame. Every copy then scales its overhead health bar from the
 * synced health.
 */
using UnityEngine;

public class PlayerNetworking : Photon.MonoBehaviour 
{
	private Vector3 realPos;
	private Quaternion realRot;
	private GameObject playerCam;
	private AxisPlayerMove playerMove;
	private CharacterController characterController;
	private bool initialLoad;

	public GameObject character;
	[SerializeField] private GameObject itemDetector;
	[SerializeField] private Animator anim;
	[SerializeField] private PlayerStats playerStats;

	[SerializeField] private GameObject playerUI;
	[SerializeField] private UILabel playerName;
	[SerializeField] private Transform tpHealthBar;

	[SerializeField] private GameObject buttons;
	[SerializeField] private GameObject minimap;
	[SerializeField] private GameObject joystick;

	#region Starter
	void Start()
	{
		playerName.text = GetComponent<PhotonView>().owner.NickName;
		realPos = transform.position;
		realRot = character.transform.rotation;

		if(photonView.isMine)
		{
			minimap.SetActive(true);
			buttons.SetActive(true);
			// The owner hides the player UI object, and remote copies keep it.
			playerUI.SetActive(false);
			playerCam = transform.Find("Main Camera").gameObject;
			playerCam.SetActive(true);
			playerMove = GetComponent<AxisPlayerMove>();
			characterController = GetComponent<CharacterController>();
			
			playerMove.enabled = true;
			characterController.enabled = true;

			itemDetector.SetActive(true);

			joystick.SetActive(true);
		}
	}
	#endregion

	#region Network
	void Update()
	{
		if(!photonView.isMine)
		{
			if(initialLoad == true)
			{
				initialLoad = false;
				transform.position = realPos;
				transform.rotation = realRot;
			}

			// Easing at 10 x deltaTime smooths the gaps between network updates. Position moves
			// the root, while rotation turns only the character model.
			transform.position = Vector3.Lerp(transform.position, realPos, Time.deltaTime * 10);
			character.transform.rotation = Quaternion.Lerp(character.transform.rotation, realRot, Time.deltaTime * 10);
		}

        Vector3 healthScale = tpHealthBar.localScale;	
		// This runs on every copy, so remote bars follow the streamed health values.
		healthScale.x = playerStats.health / playerStats.maxHealth;
        
        tpHealthBar.localScale = healthScale;
	}

	
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo streamInfo)
	{
		// The read order must match the write order exactly, because values come off the stream in
		// sequence.
		if(stream.isWriting)
		{
			stream.SendNext(character.transform.rotation);
			stream.SendNext(transform.position);
			stream.SendNext(anim.GetBool("Run"));
			stream.SendNext(playerStats.health);
			stream.SendNext(playerStats.maxHealth);
		}

		else
		{
			realRot = (Quaternion) stream.ReceiveNext();
			realPos = (Vector3) stream.ReceiveNext();
			anim.SetBool("Run", (bool) stream.ReceiveNext());
			playerStats.health = (float) stream.ReceiveNext();
			playerStats.maxHealth = (float) stream.ReceiveNext();
		}
	}

	#endregion
}
