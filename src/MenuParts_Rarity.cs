/*
 * Shows a rarity as rows of large and small star sprites. Initialize collects up to four of each
 * kind by child name and rebuilds their sprite animations. setRarity then turns on a number of
 * stars derived from the rarity and, when reasonType is 3, swaps in evolution icons and restarts
 * the animations. Initialize must run before setRarity.
 */
using UnityEngine;

public class MenuParts_Rarity : MonoBehaviour {
	/// <summary>
	/// Filled from children named Rarity_item_N_2; the small stars use names ending in _1.
	/// </summary>
	private UISprite[] spriteRarityBig_;
	private UISprite[] spriteRaritySmall_;
	private UISpriteAnimationEx[] animExScripts_;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		// 星スプライトをキャッシュ
		spriteRarityBig_ = new UISprite[4];
		spriteRaritySmall_ = new UISprite[4];

		// レアアニメーションの取得とスプライト再登録
		animExScripts_ = gameObject.GetComponentsInChildren<UISpriteAnimationEx>(true);
		foreach (UISpriteAnimationEx animEx in animExScripts_)
		{
			animEx.RebuildSpriteList();
		}

		// 親をキャッシュ
		Transform sParent = transform;

		// 大　レア用
		for(int i = 0, spriteNum = 0; i < sParent.childCount; i++)
		{
			// spriteNum advances only on a match, so Rarity_item_2_2 is found only if it comes
			// after Rarity_item_1_2 in child order.
			if(sParent.GetChild(i).gameObject.name == "Rarity_item_" + (spriteNum + 1) + "_2")
			{
				spriteRarityBig_[spriteNum++] = sParent.GetChild(i).GetComponent<UISprite>();
			}
		}

		// 小さい　レア用
		for(int i = 0, spriteNum = 0; i < sParent.childCount; i++)
		{
			if(sParent.GetChild(i).gameObject.name == "Rarity_item_" + (spriteNum + 1) + "_1")
			{
				spriteRaritySmall_[spriteNum++] = sParent.GetChild(i).GetComponent<UISprite>();
			}
		}
	}

	/// <summary>
	/// 星設定
	/// </summary>
	public void setRarity(int rarity, int reasonType)
	{
		// 進化の場合は専用アイコンで表示
		bool isEvolution = reasonType == 3 ? true : false;

		// 星を表示
		int rarityBig	= rarity / 2;
		// Example: rarity 5 gives rarityBig 2 and rarityHalf 1, so 2 large stars and 3 small stars
		// are shown.
		int rarityHalf	= rarity % 2;

		for(int i = 0; i < spriteRarityBig_.Length; i++)
		{
			spriteRarityBig_[i].gameObject.SetActive(i < rarityBig);

			if(i < rarityBig)
			{
				spriteRarityBig_[i].spriteName = (isEvolution == true) ? "rarity_icon_evo" : "rarity_icon";
				// The first child of each shown star is visible only for evolution.
				spriteRarityBig_[i].transform.GetChild(0).gameObject.SetActive(isEvolution);
			}
		}

		for(int i = 0; i < spriteRaritySmall_.Length; i++)
		{
			spriteRaritySmall_[i].gameObject.SetActive(i < (rarityBig + rarityHalf));

			if(i < (rarityBig + rarityHalf))
			{
				spriteRaritySmall_[i].spriteName = (isEvolution == true) ? "rarity_icon_evo" : "rarity_icon";		//進化演出用のアイコンに差し替える
				spriteRaritySmall_[i].transform.GetChild(0).gameObject.SetActive(isEvolution);
			}
		}

		// レアリティアニメ再生
		if (isEvolution)
		{
			// 進化の場合は、アニメーションを再生する
			foreach (UISpriteAnimationEx animEx in animExScripts_)
			{
				// Restarts every star animation so the evolution effect plays from the start.
				animEx.ResetToBeginning();
			}
		}
	}
}
