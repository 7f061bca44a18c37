/*
 * Tracks five one-time achievements by checking this object's rigidbody each frame for height,
 * horizontal distance and a slow stop inside a trigger. When a condition first holds, the
 * achievement's earned flag is set and the static unlock event fires once with it, which the
 * message display listens to. The instance that ran Awake last is exposed through Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achievement
{
	public string name;
	public string description;
	public bool earned;
	
	public Achievement(string displayName, string verboseDescription)
	{
		name = displayName;
		description = verboseDescription;
		earned = false;
	}
}

public class AchievementSystem : MonoBehaviour
{
	public delegate void AchievementUnlocked(Achievement achievement);
	public static event AchievementUnlocked OnAchievementUnlocked;
	
	
	/// <summary>
	/// Keys must match the string literals used in Update exactly, or the indexer throws
	/// KeyNotFoundException.
	/// </summary>
	public Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>()
	{
		{ "piggyHawk"       , new Achievement("Piggyhawk"       , "Take to the skies!"               ) },
		{ "endsOfTheEarth"  , new Achievement("Ends of the Earth"   , "Fly to the end of the Earth."     ) },
		{ "groundHog"       , new Achievement("Ground Hog"       , "Get underground."                  ) },
		{ "highHam"         , new Achievement("High Ham"         , "Climb above the clouds."           ) },
		{ "roofOfBarn"      , new Achievement("How Do I Get Down?"   , "Land the pig on the roof of the barn." ) },
	};
	public static AchievementSystem Instance;
	
	/// <summary>
	/// Set on entering any trigger and cleared on leaving any, since the parameterless callbacks
	/// cannot tell which collider it was.
	/// </summary>
	private bool isInBarnTrigger;
	private Rigidbody rbody;

	void Awake()
	{
		Instance = this;
		rbody = this.rigidbody;
	}

	void Update ()
	{
		if (isInBarnTrigger)
		{
			// Counts as landed only while inside a trigger and moving slower than 1 unit per
			// second.
			if(rbody.velocity.magnitude < 1 && !achievements["roofOfBarn"].earned)
			{
				achievements["roofOfBarn"].earned = true;
				if(OnAchievementUnlocked != null) OnAchievementUnlocked(achievements["roofOfBarn"]);
			}
		}
		
		if(rbody.position.y > 15 && !achievements["piggyHawk"].earned)
		{
			achievements["piggyHawk"].earned = true;
			if(OnAchievementUnlocked != null) OnAchievementUnlocked(achievements["piggyHawk"]);
		}
		
		if(rbody.position.y > 11500 && !achievements["highHam"].earned)
		{
			achievements["highHam"].earned = true;
			if(OnAchievementUnlocked != null) OnAchievementUnlocked(achievements["highHam"]);
		}
		
		// Y is zeroed so the distance is horizontal only; e.g. (60000, 5000, 80000) gives exactly
		// 100000, not yet past the threshold.
		Vector3 pos = rbody.position;
		pos.y = 0;
		if(Vector3.Distance(pos, Vector3.zero) > 100000 && !achievements["endsOfTheEarth"].earned)
		{
			achievements["endsOfTheEarth"].earned = true;
			if(OnAchievementUnlocked != null) OnAchievementUnlocked(achievements["endsOfTheEarth"]);
		}
		
		if(rbody.position.y < -200 && !achievements["groundHog"].earned)
		{
			achievements["groundHog"].earned = true;
			if(OnAchievementUnlocked != null) OnAchievementUnlocked(achievements["groundHog"]);
		}
	}
	
	void OnTriggerEnter()
	{
		isInBarnTrigger = true;
	}
	
	void OnTriggerExit()
	{
		isInBarnTrigger = false;
	}
}
