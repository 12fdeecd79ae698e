using UnityEngine;
using UnityEngine.UI;

public class NPCSpeakPrompt : MonoBehaviour
{
	GameObject prompt;
	public float maxDistSqr=4;
	public int scenarioIndex; //Progress through multiple scenarios denoted on the same NPC
	ScenarioSimple waitingFor;
	public string customText;
	bool softButtonPressed;

	void Start()
	{
		prompt=Instantiate(Globals.me.npcPromptPrefab, transform.position + Globals.me.npcPromptPrefab.transform.localPosition, Quaternion.identity);
		prompt.SetActive(false);

		//Override text
		if(customText!= string.Empty) prompt.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = customText;
	}

	void Update()
	{
		if(Globals.paused) return;
		
		int n=Platformer2D.list.Count;
		if(n == 0)
		{
			//Dismiss prompt
			if(prompt.activeSelf) prompt.SetActive(false);
			return;
		}

		bool close=false;
		// A cutscene or transition hides the prompt but still lets a running scenario finish.
		bool cutscene=Globals.me.cutsceneCanvas.activeSelf || Transitions.inProgress!=0;
		Platformer2D nearest=null;

		//Not busy with an open scenario
		if(!waitingFor)
		{
			if(!cutscene)
			{
				float minDistSqr=0;

				//Get distance to nearest platformer
				for(int i=0; i<n; i++)
				{
					float dist=(Platformer2D.list[i].transform.position - transform.position).sqrMagnitude;
					if(i == 0 || dist < minDistSqr)
					{
						nearest=Platformer2D.list[i];
						minDistSqr = dist;
					}
				}

				// maxDistSqr is squared, so a value of 4 means within 2 units.
				close=minDistSqr < maxDistSqr;
			}
		}
		else
		{
			//Allow scenario to end if finished
			if(!waitingFor.enabled) waitingFor=null;
		}

		//Toggle prompt
		if(prompt.activeSelf != close) prompt.SetActive(close);

		if(close)
		{
			nearest.promptCatch=this;
			ControlsMobile.showPrompt=true;

			//Activate if pressed
			if(Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Jump") || (!softButtonPressed && ControlsMobile.buttonPress[1]))
			{
				//Freeze player
				nearest.targetVelocity=0;
				nearest.noMoveTimer=0.5f;
				nearest.flyback=0;

				//Face player towards NPC
				Vector3 scale=nearest.transform.localScale;
				scale.x=Mathf.Sign(nearest.transform.position.x - transform.position.x);
				//Invert if flipToFaceLeft
				if(nearest.flipToFaceLeft) scale.x=-scale.x;
				nearest.transform.localScale=scale;

				//Open scenario
				ScenarioSimple[] scenarios=GetComponents<ScenarioSimple>();
				// Scenarios play in component order, and once the last one is reached it repeats.
				scenarios[scenarioIndex].enabled=true;
				waitingFor=scenarios[scenarioIndex];
				scenarioIndex=Mathf.Min(scenarioIndex+1, scenarios.Length-1);
			}

			softButtonPressed=ControlsMobile.buttonPress[1];
		}
	}
}
