/*
 * Drives the crowd of spectator NPCs found under the "BowLing_ball_NPC" object, switching all of
 * them together to animations for a game moment such as idle, ready, strike, spare, miss, turkey
 * or result. Start gathers every child Animation once into npcList and puts the crowd into Idle.
 * Later callers pass a BOW_NpcState to SetNpcState, which picks a clip for each NPC independently,
 * so neighbours often play different variants. Each NPC also gets a random playback speed, which
 * keeps identical clips from running in lockstep.
 */
using UnityEngine;
using System.Collections;

public class BOW_NpcProcess : MonoBehaviour {

	/// <summary>
	/// Holds the NPCs' Animation components, filled once in Start; SetNpcState loops over it and
	/// casts each entry back to Animation.
	/// </summary>
	private ArrayList npcList = new ArrayList();

	// Use this for initialization
	void Start () {
		// Find returns null when no object has this name, and the next line would then throw, so
		// the scene must contain it.
		GameObject npcRoot = GameObject.Find("BowLing_ball_NPC");
		npcList.Clear();
		Animation[] animationList = npcRoot.GetComponentsInChildren<Animation>();
		foreach (Animation item in animationList)
		{
			npcList.Add(item);
		}
			
		SetNpcState(BOW_NpcState.Idle);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Applies one game moment to every NPC. Each branch looks up a clip by name, sets its wrap
	/// mode, layer, weight and a random speed, then cross-fades to it over 0.3 seconds.
	/// </summary>
	public void SetNpcState( BOW_NpcState state )
	{
		Debug.Log(state);
		
		for(int i =0;i < npcList.Count;i++)
		{
			Animation npcAnim = (Animation)npcList[i];
			
			// Idle is the only branch on layer 0 and the only one using PlayMode.StopAll, so it
			// clears any reaction clips; every other state plays on layer 1 above the idle loop.
			if(state == BOW_NpcState.Idle)
			{
				AnimationState actState = npcAnim["act_idle_people_02"];
				actState.wrapMode = WrapMode.Loop;
				actState.layer = 0;
				actState.weight = 1;
				actState.speed = Random.Range(0.8f,1.1f);
				npcAnim.CrossFade("act_idle_people_02",0.3f,PlayMode.StopAll);
			}
			else if(state == BOW_NpcState.Into)
			{
				string actName = string.Empty;
				
				// Half the NPCs get one of the three back variants and the rest one of the two
				// left variants, so each left variant has a 25% overall chance.
				if(Random.value > 0.5f)
				{
					float val = Random.value;
					// The thresholds split Random.value into 40% for variant 01 (above 0.6), 30%
					// for 02 (0.3 to 0.6) and 30% for 03 (0.3 or below); spare, miss and turkey
					// use the same split.
					if(val > 0.6f)
					{
						actName = "act_into_back_01";
					}
					else if(val > 0.3f)
					{
						actName = "act_into_back_02";
					}
					else 
					{
						actName = "act_into_back_03";
					}
				}
				else
				{
					if(Random.value > 0.5f)
					{
						actName = "act_into_left_01";
					}
					else
					{
						actName = "act_into_left_02";
					}
				}
				
				AnimationState actState = npcAnim[actName];
				actState.wrapMode = WrapMode.Loop;
				actState.layer = 1;
				actState.weight = 1;
				actState.speed = Random.Range(0.6f,0.9f);
				npcAnim.CrossFade(actName,0.3f);
			}
			else if(state == BOW_NpcState.Rand)
			{
				// Only about half the NPCs react at all; the rest keep whatever they were already
				// playing.
				if(Random.value > 0.5f)
				{
					string actName = "act_idle_people_01";
						 
					// Among the NPCs that react, 50% get a back variant and 25% a left variant.
					// The remaining 25% keep the default act_idle_people_01, because the else-if
					// rolls a fresh Random.value.
					if(Random.value > 0.5f)
					{
						float val = Random.value;
						if(val > 0.6f)
						{
							actName = "act_into_back_01";
						}
						else if(val > 0.3f)
						{
							actName = "act_into_back_02";
						}
						else 
						{
							actName = "act_into_back_03";
						}
					}
					else if(Random.value > 0.5f)
					{
						if(Random.value > 0.5f)
						{
							actName = "act_into_left_01";
						}
						else
						{
							actName = "act_into_left_02";
						}
					}
					
					AnimationState actState = npcAnim[actName];
					actState.wrapMode = WrapMode.Once;
					actState.layer = 1;
					actState.weight = 1;
					actState.speed = Random.Range(0.6f,0.8f);
					npcAnim.CrossFade(actName,0.3f);
				}
			}
			else if(state == BOW_NpcState.Ready)
			{
				string actName = "act_ready_people_01";
				
				// With CompleteOthers, the ready loop starts only after the other playing
				// animations finish, so a running reaction is not cut off; the state returned for
				// the queued clip is configured next.
				AnimationState actState = npcAnim.CrossFadeQueued(actName,0.3f,QueueMode.CompleteOthers,PlayMode.StopSameLayer);
				actState.wrapMode = WrapMode.Loop;
				actState.layer = 1;
				actState.weight = 1;
				actState.speed = Random.Range(0.6f,0.9f);
			}
			else if(state == BOW_NpcState.Strike)
			{
				string actName = string.Empty;
				if(Random.value > 0.5f)
				{
					actName = "act_strike_people_01";
				}
				else
				{
					actName = "act_strike_people_02";
				}
				
				AnimationState actState = npcAnim[actName];
				actState.wrapMode = WrapMode.Once;
				actState.layer = 1;
				actState.weight = 1;
				actState.speed = Random.Range(0.6f,0.9f);
				npcAnim.CrossFade(actName,0.3f);
			}
			else if(state == BOW_NpcState.Spare)
			{
				string actName = string.Empty;
				float val = Random.value;
				
				if(val > 0.6f)
				{
					actName = "act_spare_people_01";
				}
				else if(val > 0.3f)
				{
					actName = "act_spare_people_02";
				}
				else 
				{
					actName = "act_spare_people_03";
				}
				
				AnimationState actState = npcAnim[actName];
				actState.wrapMode = WrapMode.Once;
				actState.layer = 1;
				actState.weight = 1;
				actState.speed = Random.Range(0.6f,0.9f);
				npcAnim.CrossFade(actName,0.3f);
			}
			else if(state == BOW_NpcState.Miss)
			{
				string actName = string.Empty;
				float val = Random.value;
				
				if(val > 0.6f)
				{
					actName = "act_miss_people_01";
				}
				else if(val > 0.3f)
				{
					actName = "act_miss_people_02";
				}
				else 
				{
					actName = "act_miss_people_03";
				}
				
				AnimationState actState = npcAnim[actName];
				actState.wrapMode = WrapMode.Once;
				actState.layer = 1;
				actState.weight = 1;
				actState.speed = Random.Range(0.6f,0.9f);
				npcAnim.CrossFade(actName,0.3f);
			}
			else if(state == BOW_NpcState.Turkey)
			{
				string actName = string.Empty;
				float val = Random.value;
				
				if(val > 0.6f)
				{
					actName = "act_turkey_people_01";
				}
				else if(val > 0.3f)
				{
					actName = "act_turkey_people_02";
				}
				else 
				{
					actName = "act_turkey_people_03";
				}
				
				AnimationState actState = npcAnim[actName];
				actState.wrapMode = WrapMode.Once;
				actState.layer = 1;
				actState.weight = 1;
				actState.speed = Random.Range(0.6f,0.9f);
				npcAnim.CrossFade(actName,0.3f);
			}
			else if(state == BOW_NpcState.Result)
			{
				string actName = string.Empty;
				if(Random.value > 0.5f)
				{
					actName = "act_result_people_01";
				}
				else
				{
					actName = "act_result_people_02";
				}
				
				AnimationState actState = npcAnim[actName];
				actState.wrapMode = WrapMode.Once;
				actState.layer = 1;
				actState.weight = 1;
				actState.speed = Random.Range(0.6f,0.8f);
				npcAnim.CrossFade(actName,0.3f);
			}
		}
	}
}
