// Stands in for the on-screen joystick of Unity's standard mobile assets, with the game's joystickType,
// touchedTexture and touchExclusive: a GUITexture that takes the finger that lands on it. As a stick
// its position (-1 to 1 on each axis) is the finger's offset from the texture's centre, as a touch pad
// the finger's offset from where it landed; a button sends its message to the target when touched,
// a swipe when the finger slides off in its direction. It shows touchedTexture while touched (when
// there is one), and a touchExclusive joystick keeps its fingers from the others under them.
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class Joystick : MonoBehaviour
{
	public JoystickType joystickType = JoystickType.Joystick;
	public GameObject target;
	public string message = string.Empty;
	public Texture touchedTexture;
	public bool touchExclusive = false;

	[System.NonSerialized] public GUITexture gui;
	[System.NonSerialized] public Vector2 position = Vector2.zero;

	private int fingerId = -1;
	private Vector2 touchStart;
	private Texture defaultTexture;

	public virtual void Start()
	{
		gui = guiTexture;
		defaultTexture = gui.texture;
	}

	public virtual void OnDisable()
	{
		Release();
	}

	public virtual void Update()
	{
		foreach (Touch touch in Input.touches)
		{
			if (fingerId == -1 && touch.phase == TouchPhase.Began && gui.HitTest(touch.position) && !TakenByAnother(touch.position))
			{
				fingerId = touch.fingerId;
				touchStart = touch.position;
				if (touchedTexture != null) gui.texture = touchedTexture;
				if (joystickType == JoystickType.Button) Send();
			}
			if (touch.fingerId != fingerId) continue;

			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				Vector2 swipe = touch.position - touchStart;
				Rect r = gui.GetScreenRect();
				if (joystickType == JoystickType.SwipeLeft && -swipe.x > r.width || joystickType == JoystickType.SwipeRight && swipe.x > r.width ||
				    joystickType == JoystickType.SwipeUp && swipe.y > r.height || joystickType == JoystickType.SwipeDown && -swipe.y > r.height) Send();
				Release();
			}
			else if (joystickType == JoystickType.Joystick || joystickType == JoystickType.TouchPad)
			{
				Rect r = gui.GetScreenRect();
				Vector2 from = joystickType == JoystickType.Joystick ? new Vector2(r.x + r.width * 0.5f, r.y + r.height * 0.5f) : touchStart;
				position.x = Mathf.Clamp((touch.position.x - from.x) / (r.width * 0.5f), -1, 1);
				position.y = Mathf.Clamp((touch.position.y - from.y) / (r.height * 0.5f), -1, 1);
			}
		}
	}

	// A finger that lands where another joystick is exclusive belongs to that one alone
	public virtual bool TakenByAnother(Vector2 point)
	{
		foreach (Joystick other in FindObjectsOfType(typeof(Joystick)) as Joystick[])
			if (other != this && other.touchExclusive && other.enabled && other.gui != null && other.gui.HitTest(point)) return true;
		return false;
	}

	public virtual void Send()
	{
		if (message != string.Empty) (target != null ? target : gameObject).BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void Release()
	{
		fingerId = -1;
		position = Vector2.zero;
		if (touchedTexture != null && gui != null) gui.texture = defaultTexture;
	}
}
