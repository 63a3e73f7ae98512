/*
 * Maps unit master IDs to the NGUI atlas that holds each unit's sprite, and applies that atlas to
 * a UISprite. LoadAtlas loads numbered atlas objects one after another until a load returns null.
 * It records each sprite whose name, with "unit_m" removed, parses as an integer.
 * SettingUnitSprite looks up that list, and DestroyAtlas drops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitAtlasManager : MonoBehaviour
{
	/// <summary>
	/// ユニットの参照アトラスデータ
	/// </summary>
	private class UnitSpriteData
	{
		/// <summary> ユニットマスターID </summary>
		public int mUnitId_;

		/// <summary> ユニットの参照アトラス </summary>
		public UIAtlas spriteReferencesAtlas_ = null;
	}

	/// <summary>ユニットごとのアトラスデータリスト</summary>
	private List<UnitSpriteData> unitSpriteDataList_ = null;

	/// <summary>
	/// アトラスの読み込み
	/// </summary>
	/// <param name="loadAtlasName">ロードするアトラスオブジェクト名</param>
	/// <param name="atlasNameStartIdx">アトラスのファイル名からIdxを引いた終了時点のIdx(開始時のIdPrefix)</param>
	public IEnumerator LoadAtlas(string loadAtlasName, int atlasNameStartIdx, bool enableIdxFillZero = true, int idxDigit = 2)
	{
		if (this.unitSpriteDataList_ == null) {
			this.unitSpriteDataList_ = new List<UnitSpriteData>();
		}

		GameObject loadAtlasObj = null;
		int loadAtlasIdx = atlasNameStartIdx;

		// Example: with idxDigit 2, the format is "D2", so index 3 becomes "03". With padding off,
		// the empty format gives "3".
		string digitStr = enableIdxFillZero ? "D" + idxDigit.ToString() : string.Empty;

		// Loading stops at the first index whose load gives null, so any gap in the numbering ends
		// the scan.
		while (true) {
			yield return Loader.Instance.load<GameObject>(loadAtlasName + loadAtlasIdx.ToString(digitStr), delegate(GameObject obj) {
				loadAtlasObj = obj;
			});
			if (loadAtlasObj == null) {
				break;
			}

			UIAtlas atlas = loadAtlasObj.GetComponent<UIAtlas>();
			if (atlas != null) {
				foreach (var sprite in atlas.spriteList) {
					//名前からユニットマスターIDのみを取得する
					string unitMasterIdStr = sprite.name.Replace ("unit_m", string.Empty);
					int unitMasterId = 0;
					// Sprites whose remaining name is not an integer are skipped.
					if (!int.TryParse (unitMasterIdStr, out unitMasterId)) {
						continue;
					}else{
						//ユニットスプライトリストに今のアトラスのデータが無ければ追加
						if (this.unitSpriteDataList_.Find (delegate(UnitSpriteData a) {
							return a.mUnitId_ == unitMasterId;
						}) == null) {
							UnitSpriteData addData = new UnitSpriteData ();
							addData.mUnitId_ = unitMasterId;
							addData.spriteReferencesAtlas_ = atlas;
							this.unitSpriteDataList_.Add (addData);
						}
					}
				}
			}
			loadAtlasIdx++;
			// This reads the loaded object's name, which exists even without a UIAtlas component.
			Debug.Log("読み込みAtlas名=" + loadAtlasObj.name);
		}
		yield break;
	}

	/// <summary>
	/// アトラスの破棄
	/// </summary>
	public void DestroyAtlas()
	{
		Debug.Log("Atlas破棄");
		if (this.unitSpriteDataList_ != null) {
			foreach (UnitSpriteData unit in this.unitSpriteDataList_) {
				unit.spriteReferencesAtlas_ = null;
			}
			this.unitSpriteDataList_.Clear();
			this.unitSpriteDataList_ = null;
		}
	}


	/// <summary>
	/// ユニットのスプライト設定
	/// </summary>
	/// <param name="mUnitId">ユニットのマスターID</param>
	/// <param name="sprite">スプライト(UIWidget)</param>
	public void SettingUnitSprite(int mUnitId, UISprite sprite)
	{
		// Does nothing when the sprite is null or no atlas data is loaded.
		if ((sprite == null) || (this.unitSpriteDataList_ == null) || (this.unitSpriteDataList_.Count == 0)) {
			return;
		}

		UnitSpriteData unitSpriteData = this.unitSpriteDataList_.Find (delegate(UnitSpriteData a) {
			return a.mUnitId_ == mUnitId;
		});

		if ((unitSpriteData != null) && (unitSpriteData.spriteReferencesAtlas_ != null)) {
			sprite.atlas = unitSpriteData.spriteReferencesAtlas_;
			// The name is rebuilt with five digits: ID 101 gives "unit_m00101", which is the form
			// LoadAtlas parsed back to 101.
			sprite.spriteName = "unit_m" + unitSpriteData.mUnitId_.ToString ("D5");
		} else {
			// For an unknown unit, the sprite name is cleared and the atlas is left as it was.
			sprite.spriteName = String.Empty;
		}
	}
}
