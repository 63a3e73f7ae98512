/*
 * Numbers visual effects in separate ranges by category: attacks and heals use 0–31, enemy shots
 * start at 101, the burst shot is 201, and catch, item and other effects start at 301. Because of
 * the gaps, the enum values are not a dense array index.
 */
namespace CommonDefine
{
	/// <summary>
	/// エフェクトの種類
	/// </summary>
	public enum Effect
	{
		// 攻撃
		Ef_Fire				= 0,
		Ef_Grass			= 1,	
		Ef_Water			= 2,	
		Ef_Light			= 3,	
		Ef_Dark				= 4,	
		/// <summary>
		/// The five elements repeat in the same order of fire, grass, water, light and dark. The
		/// all-target variant is therefore the single one plus 5, and the big one plus 10. For
		/// example, Ef_Water 2 leads to Ef_Waterall 7 and then to Ef_Waterbig 12. The Mskill_A and
		/// Kaifuku rows keep the same order.
		/// </summary>
		Ef_Fireall			= 5,	
		Ef_Grassall			= 6,	
		Ef_Waterall			= 7,	
		Ef_Lightall			= 8,	
		Ef_Darkall			= 9,	
		Ef_Firebig			= 10,	
		Ef_Grassbig			= 11,	
		Ef_Waterbig			= 12,	
		Ef_Lightbig			= 13,	
		Ef_Darkbig			= 14,	
		Ef_Mskill01			= 15,
		Ef_Mskill_Afire		= 16,
		Ef_Mskill_Agrass	= 17,
		Ef_Mskill_Awater	= 18,
		Ef_Mskill_Alight	= 19,
		Ef_Mskill_Adark		= 20,

		// 回復
		Ef_Healing01		= 21,
		Ef_Healing02		= 22,
		Ef_Healing_Gauge	= 23,
		
		// スキル：ダメージ
		Ef_Poison			= 24,
		Ef_Haole01			= 25,
		Ef_Splinter01		= 26,

		// 回復：属性別（火,草,水,光,闇の順）
		Ef_KaifukuFire		= 27,
		Ef_KaifukuGrass		= 28,
		Ef_KaifukuWater		= 29,
		Ef_KaifukuLight		= 30,
		Ef_KaifukuDark		= 31,
		
		// 敵弾
		Ef_Bullet01			= 101,
		Ef_Eattack01		= 102,
		Ef_Destruct			= 103,
		Ef_Eplaydestruct01	= 104,
		Ef_Eplaydestruct02	= 105,
		Ef_Eplaydestruct03	= 106,
		Ef_Eplaydestruct04	= 107,
		Ef_Eplaydestruct05	= 108,
		Ef_Eplaydestruct_D	= 109,
		Ef_Guard01			= 110,
		Ef_Guard02			= 111,
		Ef_DMG2				= 112,	// コロシアム：相手ユニットからのダメージ

		// バーストショット
		Ef_Burst01			= 201,

		// キャッチ
		Ef_Catch			= 301,
		Ef_Catch_Stay		= 302,
		Ef_Counter			= 303,
		Ef_Sweat01			= 304,		// 汗のエフェクト

		// アイテム
		Ef_Item02_Lv2		= 305,
		Ef_Item02_Lv3		= 306,
		Ef_Item03_Lv2		= 307,
		Ef_Item03_Lv3		= 308,
		Ef_Item04_Lv2		= 309,
		Ef_Item04_Lv3		= 310,
		Ef_Item05_Lv2		= 311,
		Ef_Item05_Lv3		= 312,
		Ef_Item_Light		= 313,
		Ef_Poisonitem		= 314,

		// その他のエフェクト
		Ef_Time_Stop		= 315,
		Ef_Fever_Explosion	= 316,
		Ef_Unit_Explosion	= 317,
	}
}
