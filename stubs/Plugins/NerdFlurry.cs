// Plain stand-in of the NerdFlurry wrapper of the Flurry analytics SDK: it logs what it is sent and does nothing else.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NerdFlurry
{
	public void StartSession(string apiKey)
	{
		Debug.Log("NerdFlurry.StartSession: " + apiKey);
	}

	public void LogEvent(string eventName, Dictionary<string, string> parameters, bool timed)
	{
		Debug.Log("NerdFlurry.LogEvent: " + eventName + " {" + string.Join(", ", parameters.Select(v => v.Key + "=" + v.Value)) + "} timed: " + timed);
	}

	public void LogEvent(string eventName, bool timed)
	{
		Debug.Log("NerdFlurry.LogEvent: " + eventName + " timed: " + timed);
	}
}
