using UnityEngine;

public class Rotate : MonoBehaviour {
	public float speed;

	// Update is called once per frame
	void Update () {
		// Scaling by deltaTime makes speed mean degrees per second around the local z axis,
		// whatever the frame rate.
		transform.Rotate(Vector3.forward,  speed * Time.deltaTime);
	}
}
