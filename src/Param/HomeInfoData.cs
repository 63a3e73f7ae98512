/*
 * Serializable container grouping arrays of BannerData, UnderMenuData and EventData records.
 */
using System;

namespace Param
{
	[Serializable]
	public class HomeInfoData : JsonParamBase
	{
		// バナー情報
		public BannerData[] banner_data;
		// アンダーメニュー情報
		public UnderMenuData[] under_menu_data;
		// イベント情報
		public EventData[] event_data;
	}
}
