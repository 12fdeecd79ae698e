/*
 * Resizes the canvas each frame to the camera's visible world area, then enables the box images
 * after the first resize.
 */
using UnityEngine;
using UnityEngine.UI;

public class LetterboxResizer : MonoBehaviour
{
	RectTransform rtr;
	Camera cam;
	public Image[] boxes;
	bool init=false;

	void Start()
	{
		rtr=GetComponent<RectTransform>();
		cam=Globals.me.cam;

		GetComponent<Canvas>().worldCamera=cam;
	}

	void LateUpdate()
	{
		Vector2 newSize=rtr.sizeDelta;
		// With orthographicSize 5 and aspect 16/9, the size becomes 10 tall by about 17.78 wide.
		newSize.y=cam.orthographicSize * 2;
		newSize.x=newSize.y * cam.aspect;
		rtr.sizeDelta=newSize;

		if(!init)
		{
			init=true;
			foreach(Image img in boxes)
			{
				img.enabled=true; //Revert to blocking input
			}
		}
	}
}
