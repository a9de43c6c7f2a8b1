// Plain stand-in for the AdmobMIRETRA ad plug-in: it shows no ad and only logs what was asked for.
using UnityEngine;

public class AdmobMIRETRA : MonoBehaviour
{
	public void showBanner ()
	{
		Debug.Log ("AdmobMIRETRA: banner asked for");
	}
}
