/*
 * Drives a CharacterController from a stored local direction: SetMoveDirection saves it, and
 * CustomUpdate (which runs only when called, after Start) turns it to world space, scales by
 * speed, zeroes tiny input, subtracts gravity and moves.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(CharacterController))]
public class FPSWalkeriPhone : MonoBehaviour
{
	public float speed = 6f;

	public float jumpSpeed = 8f;

	public float gravity = 20f;

	private Vector3 moveDirection = Vector3.zero;

	private Vector3 baseDirection = Vector3.zero;

	private CharacterController controller;

	private Transform trans;

	public virtual void Start()
	{
		controller = (CharacterController)GetComponent(typeof(CharacterController));
		this.trans = this.transform;
	}

	public virtual void CustomUpdate()
	{
		float deltaTime = Time.deltaTime;
		moveDirection = baseDirection;
		moveDirection = trans.TransformDirection(moveDirection);
		moveDirection *= speed;
		// Squared length under 0.1 means speed under about 0.32; at speed 6, input shorter than
		// about 0.053 is ignored, and gravity still applies.
		if (moveDirection.sqrMagnitude < 0.1f)
		{
			moveDirection = Vector3.zero;
		}
		// Gravity is not accumulated, since y is rebuilt each call; at deltaTime 0.02 the fall
		// velocity is 20*0.02=0.4.
		moveDirection.y -= gravity * deltaTime;
		controller.Move(moveDirection * deltaTime);
	}

	public virtual void SetMoveDirection(Vector3 moveDir)
	{
		baseDirection = moveDir;
	}

	public virtual void Main()
	{
	}
}
