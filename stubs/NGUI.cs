// Plain stand-in for NGUI, the Unity UI plug-in: a label's text, tap listeners and the last touch.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text;
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate (GameObject go);
	public VoidDelegate onClick;

	void OnClick ()
	{
		if (onClick != null) onClick (gameObject);
	}

	public static UIEventListener Get (GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener> ();
		return listener != null ? listener : go.AddComponent<UIEventListener> ();
	}
}

public class UICamera : MonoBehaviour
{
	public static Vector2 lastTouchPosition;

	public static void Notify (GameObject go, string funcName, object obj)
	{
		go.SendMessage (funcName, obj);
	}
}
