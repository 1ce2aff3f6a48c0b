/*
 * Fans analytics calls out to a fixed list of systems: AppsFlyer, Flurry and MobileAppTracking. A
 * lazily created singleton builds the list and initialises each system in that order, and every
 * static Write method forwards its arguments to all registered systems in turn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Welradex
{
    internal class AnalyticItem
    {
        public string eventName;
        public string eventValue;
    }
    /// <summary>
    /// Class for simple analytic systems.
    /// Sends some anlytic data. Can call it pretty simple.
    /// </summary>
    public class AnalyticsManager
    {
        private static AnalyticsManager instance;
        private List<IAnalyticSystem> registredAnalyticSystems = new List<IAnalyticSystem>();

        /// <summary>
        /// Constructor
        /// </summary>
        public AnalyticsManager()
        {
            //Custom analytic systems
            registredAnalyticSystems.Add(new AppsFlyerManager());
            registredAnalyticSystems.Add(new FlurryController());
            registredAnalyticSystems.Add(new MobileAppTracking());
            foreach (var system in registredAnalyticSystems)
            {
                system.Init();
            }
        }
        public static AnalyticsManager Instance
        {
            get
            {
                if (instance == null) instance = new AnalyticsManager();

                return instance;
            }
        }

        /// <summary>
        /// Forces creation early so the systems start before the first event; repeated calls do
        /// nothing.
        /// </summary>
        public static void Init()
        {
            if (instance == null)
                instance = new AnalyticsManager();
        }

        public static void WriteAnalyticData(string eventName, string paramName, string paramValue)
        {
            foreach (var system in Instance.registredAnalyticSystems)
            {
                system.WriteAnalyticData(eventName, paramName, paramValue);
            }
        }

        /// <summary>
        /// The value becomes the parameter name and "1" the parameter value, e.g.
        /// WriteAnalyticData("shop_cristal_item", 5) sends parameter "5" with value "1".
        /// </summary>
        public static void WriteAnalyticData(string type, string value)
        {
            WriteAnalyticData(type, value, "1");
        }

        public static void WriteAnalyticData(string type, int value)
        {
            WriteAnalyticData(type, value.ToString());
        }

        /// <summary>
        /// AppsFlyerManager and MobileAppTracking ignore both generic overloads, so these events
        /// reach only the other registered system.
        /// </summary>
        public static void WriteAnalyticData(string eventName)
        {
            Debug.Log("WriteAnalyticData for event " + eventName + " with no paramets.");
            foreach (var system in Instance.registredAnalyticSystems)
            {
                system.WriteAnalyticData(eventName);
            }
        }

        /// <summary>
        /// Revenue is passed on as given; AppsFlyer turns it into a string and MAT widens it to
        /// double.
        /// </summary>
        public static void WritePurchaseData(float revenue, string currencyCode, string storeItem)
        {
            foreach (var system in Instance.registredAnalyticSystems)
            {
                system.WritePurchaseData(revenue, currencyCode, storeItem);
            }
        }
    }
}
