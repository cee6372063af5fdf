/*
 * Keeps this object over its target each frame, following x and z while keeping its own height.
 */
using UnityEngine;

public class ArielViewCam : MonoBehaviour
{
	public Transform target;

	private void Start()
	{
		if (Network.isClient)
		{
			return;
		}
	}

	private void Update()
	{
		if (this.target != null)
		{
			base.transform.position = new Vector3(this.target.position.x, base.transform.position.y, this.target.position.z);
		}
	}
}
