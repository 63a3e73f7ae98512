/*
 * Serializable JsonParamBase subclass of eight integer settings, grouped by menu: quest, unit,
 * base, gacha and friend.
 */
using System;

namespace Param {
	[Serializable]
	public class UnderMenuData : JsonParamBase {
		public int quest_menu;
		public int unit_menu_minutes;
		public int base_menu;
		public int base_menu_scrap_rate;
		public int base_menu_bell_rate;
		public int gacha_menu;
		public int friend_menu_num;
		public int friend_menu_request_num;
	}
}
