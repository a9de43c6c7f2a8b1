/*
 * Turns touch drags on a steering-wheel widget into a steering value between -1 and 1 for the
 * VehicleController. OnPress records the finger's angle around the wheel's screen centre, and
 * OnDrag adds up angle changes, rotates the widget and sends the scaled value. Once the finger is
 * released, Update springs the wheel back to centre.
 */
using UnityEngine;

public class rotateSteer : MonoBehaviour {
	
	//Input param
	public float wheelAngleMax = 500;
	public float speedRotateBack = 1000;
	public Camera camera;
	public VehicleController vhCont;
	
	//Output param
	public float wheelAngleScaledToOne;
	
	//Life Cycle Object
	private Vector3 wheelCenter; // Wheel world center
	private float wheelAngle;	// Current input angle
	private float wheelOldAngle;	// The Angle before input
	private bool isReset;
	private bool isPressed;
	
	
	// Use this for initialization
	void Start () {
		
		// Screen position of the wheel, computed once; all touch angles are measured around it.
		wheelCenter = camera.WorldToScreenPoint(gameObject.transform.position);
		Debug.Log (wheelCenter);
	}
	
	// Update is called once per frame
	void Update () {
		
		if (!isPressed && !isReset) {
			
			resetWheel();
		}
	}
	
	void OnPress(bool isPressed)
	{
		this.isPressed = isPressed;
		Debug.Log (wheelCenter+"**********"+UICamera.lastTouchPosition);
		// Angle from straight up, between 0 and 180 degrees, used as the baseline for the first
		// drag.
		wheelOldAngle = Vector2.Angle(Vector2.up, new Vector3(UICamera.lastTouchPosition.x - wheelCenter.x,
				                                   UICamera.lastTouchPosition.y - wheelCenter.y, 0));
		isReset = false;
	}
	
	void OnDrag(Vector2 delta)
	{	
		if(isPressed)
		{	
			doSteeringCalculations();
			doSteeringWidgetRotation();
			
			vhCont.updateSteerWheel(wheelAngleScaledToOne);
		}
	} 
	
	private void doSteeringCalculations()
	{	
		float currentFingerAngle = Vector2.Angle(Vector2.up, new Vector3(UICamera.lastTouchPosition.x - wheelCenter.x,
                                                        UICamera.lastTouchPosition.y - wheelCenter.y, 0));
		
		if (Vector2.Distance(new Vector2(UICamera.lastTouchPosition.x,
		                                 UICamera.lastTouchPosition.y),
		                     new Vector2(wheelCenter.x,
		                                 wheelCenter.y)) > 5) {
			
			// Vector2.Angle is unsigned, so the side of the centre sets the sign: a finger right
			// of centre moving from 30 to 60 degrees lowers wheelAngle by 30. Touches within 5
			// pixels of the centre are skipped.
			if(UICamera.lastTouchPosition.x > wheelCenter.x)
			{
				wheelAngle -= (currentFingerAngle - wheelOldAngle);
			}
			else
			{
				wheelAngle += (currentFingerAngle - wheelOldAngle);
			}
		}
		
	 	if(wheelAngle > wheelAngleMax)
		{
			wheelAngle = wheelAngleMax;
		}
		else if(wheelAngle < -wheelAngleMax)
		{
			wheelAngle = -wheelAngleMax;
		}
		wheelOldAngle = currentFingerAngle;
		
		log("Wheel Angle: " + wheelAngle);
	}
	
	private void doSteeringWidgetRotation()
	{
		transform.rotation = Quaternion.Euler(0, 0, wheelAngle);
		if(wheelAngle != 0)
		{
			// wheelAngle is clamped to ±wheelAngleMax, so -250 with the default 500 gives 0.5.
			wheelAngleScaledToOne = -wheelAngle / wheelAngleMax;
		}else {
			wheelAngleScaledToOne =  0;
		}
		log("Wheel Angle Scale To One: " + wheelAngleScaledToOne);
	}
	
	private void resetWheel()
	{
		if(!Mathf.Approximately(0, wheelAngle))
		{
			log("Resetting wheel angle: " + wheelAngle);
			doSteeringWidgetRotation();
			// At the default 1000 degrees per second and 60 frames per second, the step is about
			// 16.7 degrees per frame, so a full 500 returns in half a second; the rotation and the
			// value sent use the angle from before this step.
			float tmpRevertAngle = speedRotateBack * Time.deltaTime;
			if(Mathf.Abs(tmpRevertAngle) > Mathf.Abs(wheelAngle))
			{
				wheelAngle = 0;
				return;
			}
			
			if(wheelAngle > 0)
			{
				wheelAngle -= tmpRevertAngle;
			}
			else
			{
				wheelAngle += tmpRevertAngle;
			}
			
			vhCont.updateSteerWheel(wheelAngleScaledToOne);
		}
		else {
			wheelAngle = 0;
			wheelAngleScaledToOne = 0;
			doSteeringWidgetRotation();
			vhCont.updateSteerWheel(wheelAngleScaledToOne);
			isReset = true;
		}
	}
	
	/// <summary>
	/// Clears all state with isReset false, so the next Update runs resetWheel and sends 0 to the
	/// controller.
	/// </summary>
	public void reset () {
		
		wheelAngleScaledToOne = 0f;
		wheelAngle = 0;
		wheelOldAngle = 0;
		isReset = false;
		isPressed = false;
	}
	private void log(string info)
	{
	}
}
