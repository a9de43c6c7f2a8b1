using UnityEngine;

public class ArrowDirection : MonoBehaviour {
	public GameObject target;
	
	public void currentPark (GameObject park) {
		target = park;
	}
	
	// Turns about the vertical axis toward the marker.
	void Update () {
		if (target != null) {
			Vector3 way = target.transform.position - transform.position;
			transform.rotation = Quaternion.Euler (0, Mathf.Atan2 (way.x, way.z) * Mathf.Rad2Deg, 0);
		}
	}
}
