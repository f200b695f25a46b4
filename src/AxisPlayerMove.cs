/*
 * Moves the player from the horizontal and vertical input axes each frame, turning the rotation
 * object toward the input and playing Run, unless the player is stunned, casting or attacking.
 */
using UnityEngine;

public class AxisPlayerMove : MonoBehaviour 
{
	public float moveSpeed = 5;
	public Transform myRotationObject;

	public bool isStunned;
	public bool isSlowed;
	public bool isSpellCasting;
	public bool isMeleeAttack;

	private CharacterController controller;
	private Animator anim;

	void Start()
	{
		// Needs PlayerManager.anim to be set before Start runs.
		controller = GetComponent<CharacterController>();
		anim = GetComponent<PlayerManager>().anim;
	}

	void Update()
	{
		Vector3 direction = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
		bool canMove = direction != Vector3.zero && !isStunned && !isSpellCasting && !isMeleeAttack;

		anim.SetBool("Run", canMove);

		if(canMove)
		{
			// Being slowed halves the speed, so 5 becomes 2.5.
			float speed = isSlowed ? moveSpeed / 2 : moveSpeed;
			myRotationObject.rotation = Quaternion.LookRotation(direction);
			controller.Move(direction * speed * Time.deltaTime);
		}
	}
}
