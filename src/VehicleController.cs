/*
 * Stores steer, throttle and brake exactly as passed in, with no clamping or physics.
 */
using UnityEngine;

public class VehicleController : MonoBehaviour {
	public float steer;
	public float throttle;
	public float brake;
	
	public void updateSteerWheel (float value) {
		steer = value;
	}
	
	public void updateVert (float value) {
		throttle = value;
	}
	
	public void updateBrake (float value) {
		brake = value;
	}
}
