/*
 * Keeps the game camera over the own tank (target2); TankClient3 calls CameraUpdate each LateUpdate in a match.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
	public TankPlayer2 target2;
	public float followSpeed = 5f;

	private Transform thisTransform;

	void Awake()
	{
		thisTransform = transform;
	}

	public void CameraUpdate()
	{
		if (target2 == null)
			return;

		Vector3 pos = target2.thisTransform.position;
		pos.z = thisTransform.position.z;
		thisTransform.position = Vector3.Lerp(thisTransform.position, pos, Mathf.Clamp01(followSpeed * Time.deltaTime));
	}
}
