/*
 * Forwards analytics events to a NerdFlurry instance. Init must run first: it creates the instance
 * only once and starts a session, and the write methods use the instance without checking for
 * null. Every event is logged with the last argument false.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Welradex {
	public class FlurryController : IAnalyticSystem {
		private	NerdFlurry mNerdFlurry;

		public FlurryController() {}

		public void Init() {
			if (mNerdFlurry == null) mNerdFlurry = new NerdFlurry();
			mNerdFlurry.StartSession("YOUR_FLURRY_API_KEY");
		}

		public void WriteAnalyticData(String eventName, String paramName, string value) {
			// Each call sends one event carrying a single parameter.
			Dictionary<string,string> valuesDictionary = new Dictionary<string,string>();
        
			valuesDictionary.Add(paramName,value);
	    
			mNerdFlurry.LogEvent(eventName, valuesDictionary, false);
		}
	
		public void WriteAnalyticData(String type) {
			mNerdFlurry.LogEvent (type, false);
		}

		public void WritePurchaseData(float revenue, string currencyCode, string storeItem) {
			Dictionary<string,string> valuesDictionary = new Dictionary<string,string>();
        
			// The revenue is turned into text with ToString, so its format follows the current
			// culture.
			valuesDictionary.Add("revenue", revenue.ToString());
			valuesDictionary.Add("currencyCode", currencyCode);
			valuesDictionary.Add("storeItem", storeItem);
	    
			mNerdFlurry.LogEvent("purchase", valuesDictionary, false);
		}

	}
}
