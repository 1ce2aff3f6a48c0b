/*
 * Holds event name constants for analytics. The two campaign constants share the value "campaing",
 * usable only as a prefix; AftermatchWnd forms its match-end name with its own format string, e.g.
 * "campaing3_match_end".
 */
using UnityEngine;



namespace Welradex
{
	public class AnalyticEvents
	{
		public const string MAIN_COMPAING_OPEN = "main_campaing_open";
		public const string MAIN_TEAM_OPEN = "main_team_open";
		public const string MAIN_INVENTORY_OPEN = "main_inventory_open";

        public const string COMPAING_MATCH_END = "campaing";
		public const string COMPAING_MATCH_START = "campaing";

        public const string SHOP_CRISTAL_ITEM = "shop_cristal_item";
        public const string SHOP_EXCHANGE_ITEM = "shop_exchange_item";
        public const string SHOP_SUBSCRIBE_BUY = "shop_subscribe_buy";
        public const string SHOP_MINISET_BUY = "shop_miniset_buy";
        public const string SHOP_MIDSET_BUY = "shop_midiset_buy";
        public const string SHOP_BGIGSET_BUY = "shop_bigset_buy";
        public const string SHOP_GREATSET_BUY = "shop_greatset_buy";
        public const string SHOP_KINGSET_BUY = "shop_kingset_buy";
	}
}
