/*
 * Captures the next key pressed into a hotkeys slot, and maps key names to KeyCode values,
 * rejecting joystick buttons and the left mouse button.
 */
using UnityEngine;

public class KeyConfig : MonoBehaviour
{
	public static KeyCode[] values=new KeyCode[0];
	public static KeyCode[] hotkeys=new KeyCode[0];
	public static string awaitMsg="Push button / axis";
	int awaitKey=-1;
	//Ignore certain keys (system)
	public static KeyCode[] forbidden = new KeyCode[] {
		KeyCode.Mouse0,
		KeyCode.JoystickButton0, KeyCode.JoystickButton1, KeyCode.JoystickButton2, KeyCode.JoystickButton3,
		KeyCode.JoystickButton4, KeyCode.JoystickButton5, KeyCode.JoystickButton6, KeyCode.JoystickButton7,
		KeyCode.JoystickButton8, KeyCode.JoystickButton9, KeyCode.JoystickButton10, KeyCode.JoystickButton11,
		KeyCode.JoystickButton12, KeyCode.JoystickButton13, KeyCode.JoystickButton14, KeyCode.JoystickButton15,
		KeyCode.JoystickButton16, KeyCode.JoystickButton17, KeyCode.JoystickButton18, KeyCode.JoystickButton19
	};

	bool[] keys;

	void Awake()
	{
		Init();
		// One flag per KeyCode value holds last frame's held state, so a press counts only on the
		// frame it starts.
		keys=new bool[values.Length];
	}

	public static void Init()
	{
		// Fills values once from every KeyCode value; later calls do nothing.
		if(values.Length > 0) return;
		
		values=(KeyCode[]) System.Enum.GetValues(typeof(KeyCode));
	}

	void CancelAssign()
	{
		awaitKey=-1;
	}

	//Button callback: the next key pressed goes to slot i
	public void StartAssign(int i)
	{
		// The array grows so slot i exists; new slots start as the default KeyCode.
		if(hotkeys.Length <= i) System.Array.Resize(ref hotkeys, i+1);
		awaitKey=i;
	}

	void Update()
	{
		for(int i=0; i<values.Length; i++)
		{
			bool keyisDown=Input.GetKey(values[i]);

			//Only count 'just-pressed'
			if(awaitKey != -1 && keyisDown && !keys[i] && !inForbidden(values[i]))
			{
				// Escape ends waiting but leaves the slot unchanged.
				if(values[i]!=KeyCode.Escape) hotkeys[awaitKey] = values[i];
				//Done
				CancelAssign();
			}

			keys[i]=keyisDown;
		}
	}

	public static bool inForbidden(KeyCode key)
	{
		foreach(KeyCode forbiddenKey in KeyConfig.forbidden) if(forbiddenKey == key) return true;
		return false;
	}

	public static KeyCode validKey(string key)
	{
		Init();
		foreach(KeyCode k in values)
		{
			if(k.ToString().Equals(key))
			{
				// A forbidden name, like an unknown one, yields KeyCode.None.
				if(inForbidden(k)) break;
				return k;
			}
		} 
		return KeyCode.None; //Invalid
	}
}
