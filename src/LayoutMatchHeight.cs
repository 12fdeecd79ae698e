using UnityEngine;

//Simple script for making RectTransform height match its child
public class LayoutMatchHeight : MonoBehaviour
{
	public RectTransform matchRtr;
	RectTransform rtr;
	public float padding;

	bool hasInit;

	void Start()
	{
		if(!hasInit) Init();
	}

	void Init()
	{
		hasInit=true;
		rtr=GetComponent<RectTransform>();
	}

	/// <summary>
	/// This runs in LateUpdate so the child's size for this frame is already settled.
	/// </summary>
	void LateUpdate()
	{
		Vector2 targetSize=rtr.sizeDelta;
		targetSize.y=matchRtr.sizeDelta.y + padding;
		rtr.sizeDelta=targetSize;
	}
}
