// Stand-in for the Unity engine: the UI components the scripts use; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	/// <summary>Calls kept as a target, a method name and an optional argument, so a clone calls its own copies.</summary>
	public class UnityEvent
	{
		internal List<(Object target, string method, object arg)> calls = new List<(Object, string, object)>();

		/// <summary>Host side: calls target.method(arg) on Invoke.</summary>
		public void AddListener(Object target, string method, object arg = null) => calls.Add((target, method, arg));

		public void Invoke()
		{
			foreach (var (target, method, arg) in calls.ToArray())
			{
				if (!target) continue;
				var m = target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				var args = m.GetParameters().Length == 0 ? null : new[] { arg ?? m.GetParameters()[0].DefaultValue };
				try { m.Invoke(target, args); }
				catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem
	{
		public static EventSystem current = new EventSystem();
		public GameObject currentSelectedGameObject;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		/// <summary>Makes it the selected object of the event system.</summary>
		public void Select() { EventSystem.current.currentSelectedGameObject = gameObject; }
	}

	public class Button : Selectable
	{
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}

	/// <summary>Scales its Canvas: Update calls HandleScaleWithScreenSize, which sets the scale factor.</summary>
	public class CanvasScaler : UIBehaviour
	{
		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
		protected ScreenMatchMode m_ScreenMatchMode;
		protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
		protected float m_MatchWidthOrHeight;
		protected float m_ReferencePixelsPerUnit = 100;
		public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set => m_ScreenMatchMode = value; }
		public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
		public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set => m_MatchWidthOrHeight = value; }

		protected virtual void OnEnable() { HandleScaleWithScreenSize(); }
		protected virtual void Update() { HandleScaleWithScreenSize(); }

		protected virtual void HandleScaleWithScreenSize()
		{
			SetScaleFactor(Mathf.Min(Screen.width / m_ReferenceResolution.x, Screen.height / m_ReferenceResolution.y));
		}

		protected void SetScaleFactor(float scaleFactor)
		{
			var canvas = GetComponent<Canvas>();
			if (canvas) canvas.scaleFactor = scaleFactor;
		}

		protected void SetReferencePixelsPerUnit(float value) { m_ReferencePixelsPerUnit = value; }
	}
}
