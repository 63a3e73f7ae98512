/*
 * Builds and fills the tooltip listing what an evolution needs. Initialize loads the shared icon
 * prefab once, collects the plus signs and count labels by child order, clones one item icon per
 * plus sign plus one into a grid, and clones another as the unit icon. SetTipData looks up the
 * target unit's evolution materials and shows one icon and required-count label per material.
 * Materials the user holds too few of are greyed out and shown in red, and the evolved unit's icon
 * is shown last. Initialize must run before SetTipData.
 */
using System.Collections;
using UnityEngine;

public class MenuParts_MonsterEvoTip : MonoBehaviour {
    /// <summary>
    /// Static, so the prefab is loaded on the first Initialize and reused by every later instance.
    /// </summary>
    private static GameObject objIconResource_;

    private UISprite[] spritePlus_;
    private UILabel[] labelNeedItemNum_;
    private MenuParts_IconItem[] iconItem_;
    private MenuParts_IconUnit iconUnit_;

    public void Initialize() {
        if (objIconResource_ == null) {
            objIconResource_ = Resources.Load<GameObject>("Prefabs/GUI/Menu/hang_item_01");
        }

        Transform backGround = transform.FindChild("Background");
        // 「＋」テクスチャの配列
        Transform transPlus = backGround.FindChild("Plus");
        spritePlus_ = new UISprite[transPlus.childCount];
        for (int i = 0; i < transPlus.childCount; ++i) {
            spritePlus_[i] = transPlus.GetChild(i).GetComponent<UISprite>();
        }
        // 進化素材の必要数ラベルの配列
        Transform transLabel = backGround.FindChild("Label");
        labelNeedItemNum_ = new UILabel[transLabel.childCount];
        for (int i = 0; i < transLabel.childCount; ++i) {
            labelNeedItemNum_[i] = transLabel.GetChild(i).GetComponent<UILabel>();
        }
        // アイテムアイコン
        iconItem_ = new MenuParts_IconItem[spritePlus_.Length + 1];
        // 進化素材アイテムアイコン
        UIGrid uiGrid = backGround.FindChild("Item_Grid").GetComponent<UIGrid>();
        // One more icon than plus signs, since a plus sits between neighbours: 3 plus signs give 4
        // icons; the Label node needs at least that many children for SetTipData.
        for (int i = 0; i < iconItem_.Length; ++i) {
            GameObject obj = Instantiate(objIconResource_) as GameObject;
            Utility.setParent(obj, uiGrid.transform, true);
            iconItem_[i] = obj.AddComponent<MenuParts_IconItem>();
            iconItem_[i].InitializeParts(null);
            iconItem_[i].SetChangeDrawGrid(false);
            iconItem_[i].SetDrawLevel(false);
        }
        // The grid is laid out once, after all icons have been parented to it.
        uiGrid.Reposition();
        // 進化前モンスターアイコンのクローンを生成
        GameObject iconUnitRoot = Instantiate(objIconResource_) as GameObject;
        // The unit icon is another clone of the same prefab, parented under MonsterIcon_Root
        // instead of the grid.
        Utility.setParent(iconUnitRoot, backGround.FindChild("MonsterIcon_Root"), true);
        iconUnit_ = iconUnitRoot.AddComponent<MenuParts_IconUnit>();
        iconUnit_.InitializeParts(null);
        iconUnit_.SetChangeDrawGrid(false);
        iconUnit_.SetDrawPlate(true);

        // ボタンにアニメが付いているので無効化したい
        UIButtonScale[] uiButtonScale = GetComponentsInChildren<UIButtonScale>();
        for (int i = 0; i < uiButtonScale.Length; ++i) {
            uiButtonScale[i].enabled = false;
        }
    }

    public IEnumerator SetTipData(int nextUnitMID) {
        Param_m_unit m_next_unit = MasterData.getUnitData(nextUnitMID);
        // Material rows are chosen by the evolved unit's rarity and attribute; needEvoItem is
        // indexed in step with m_next_evo, so it must hold at least as many entries.
        Param_m_evolution_rarity[] m_next_evo = MasterData.getEvolutionRarityData(GetServer_UserUnitMng.GetUnitEvolutionRarity(m_next_unit), m_next_unit.attribute);
        Param.UEvolutionItem[] needEvoItem = GetServer_UserItemMng.GetUserItemEvolution(m_next_evo);

        // 進化素材アイテムアイコン情報
        for (int i = 0; i < iconItem_.Length; ++i) {
            // Materials beyond the number of icons are not shown.
            if (m_next_evo.Length > i) {
                iconItem_[i].gameObject.SetActive(true);
                labelNeedItemNum_[i].enabled = true;
                iconItem_[i].SetItemSprite("item_" + needEvoItem[i].id.ToString("00"));
                string needItemMsg;
                // Held quantity is compared with the required one, e.g. holding 2 of 5 greys the
                // icon and wraps the message in red colour tags; in both branches the required
                // number is inserted into message 3410.
                if (needEvoItem[i].num < m_next_evo[i].num) {
                    // 所持数不足
                    iconItem_[i].SetSpriteColor(Color.gray);
                    needItemMsg = TextMessage.Instance.getColorCode("[Red]");
                    needItemMsg += TextMessage.Instance.getMessage(3410);
                    needItemMsg += "[-]";
                    labelNeedItemNum_[i].text = TextMessage.Instance.castCtrlCode(needItemMsg, 1, m_next_evo[i].num.ToString());
                }
                else {
                    iconItem_[i].SetSpriteColor(Color.white);
                    needItemMsg = TextMessage.Instance.getMessage(3410);
                    labelNeedItemNum_[i].text = TextMessage.Instance.castCtrlCode(needItemMsg, 1, m_next_evo[i].num.ToString());
                }
            }
            else {
                iconItem_[i].gameObject.SetActive(false);
                labelNeedItemNum_[i].enabled = false;
            }
        }
        // 「＋」テクスチャ情報
        for (int i = 0; i < spritePlus_.Length; ++i) {
            // All plus signs are hidden, then one fewer than the material count is re-enabled,
            // e.g. 3 materials show 2 and 0 or 1 materials show none.
            spritePlus_[i].enabled = false;
        }
        if (m_next_evo.Length > 1) {
            for (int i = 0; i < m_next_evo.Length - 1; ++i) {
                spritePlus_[i].enabled = true;
            }
        }
        // 進化後モンスターアイコン情報
        iconUnit_.SetUnitIcon(nextUnitMID, true);
        iconUnit_.SetLabelUnitLevel("1");
        iconUnit_.SetRarity(3);

        yield break;
    }

    public MenuParts_IconUnit GetIconUnit() {
        return iconUnit_;
    }
}
