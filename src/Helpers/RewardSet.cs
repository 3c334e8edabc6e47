/*
 * Describes a reward bundle and prints it compactly, leaving out zero amounts and an empty misc
 * text. For example, description "Bonus" with score 10 and coins 0 prints "Reward: Bonus, score:
 * 10". ToStringSerializedJson prints any subclass as JSON through Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Template.Helpers
{
[Serializable]
public class RewardSet
{
    public string description;
    public int score;
    public int coins;
    public int gems;
    public int time;
    public string misc;
    public List<RewardType> rewardTypes = new List<RewardType>();
            
    public override string ToString()
    {
        return "Reward: " + description + (score != 0 ? ", score: " + score : string.Empty) + (coins != 0 ? ", coins: " + coins : string.Empty) + (gems != 0 ? ", gems: " + gems : string.Empty) + (time != 0 ? ", time: " + time : string.Empty) + (misc.IsNullOrEmpty() == false ? ", misc: " + misc : string.Empty);
    }
}

[Serializable]
public class ToStringSerializedJson
{
	public override string ToString()
	{
		return JsonConvert.SerializeObject(this);	
	}
}
}
