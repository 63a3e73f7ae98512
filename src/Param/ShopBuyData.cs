/*
 * Serializable shop product: ids, count and price, bonus core stones with start and end stamps, a
 * purchase limit and bonus codes.
 */
using UnityEngine;

namespace Param
{
	[System.Serializable]
	public class ShopBuyData : JsonParamBase
	{
		//	購入商品情報
		public int id;
		public string product_id;
		public int num;
		public int price;
		public int bonus_corestone_num;
		public string bonus_start_stamp;
		public string bonus_end_stamp;
		public int avairable_count ;					//  購入可能回数
		public int bonus_type ;
		public int art_collation_id ;
	}

}
