/*
 * Passes collisions on this object to the assigned PinataHandler.
 */
using GarnoNo;
using UnityEngine;

public class PinataCollisionHandler : RGMonoBehaviour
{
	[SerializeField] PinataHandler pinataHandler;
	void OnCollisionEnter2D(Collision2D collision){
		pinataHandler.OnCollision(collision);
	}
}
