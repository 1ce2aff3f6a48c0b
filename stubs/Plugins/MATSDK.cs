// Plain stand-in of the MAT (MobileAppTracking) SDK: it logs what it is sent and does nothing else.
using System;
using UnityEngine;

namespace MATSDK
{
	/// <summary>
	/// Every call here only writes to the log; the real SDK reports sessions and events to its
	/// tracking service.
	/// </summary>
	public static class MATBinding
	{
		public static void Init(string advertiserId, string conversionKey)
		{
			Debug.Log("MATBinding.Init: " + advertiserId + ", " + conversionKey);
		}

		public static void SetUserId(string userId)
		{
			Debug.Log("MATBinding.SetUserId: " + userId);
		}

		public static void SetPackageName(string packageName)
		{
			Debug.Log("MATBinding.SetPackageName: " + packageName);
		}

		public static void MeasureSession()
		{
			Debug.Log("MATBinding.MeasureSession");
		}

		public static void MeasureEvent(MATEvent matEvent)
		{
			string items = matEvent.eventItems == null ? "" : string.Join(", ", Array.ConvertAll(matEvent.eventItems, i => i.name));
			Debug.Log("MATBinding.MeasureEvent: " + matEvent.name + " revenue: " + matEvent.revenue + " " + matEvent.currencyCode + " items: [" + items + "]");
		}
	}

	public class MATEvent
	{
		public string name;
		public double revenue;
		public string currencyCode;
		public MATItem[] eventItems;

		public MATEvent(string name)
		{
			this.name = name;
		}
	}

	public class MATItem
	{
		public string name;
	}
}
