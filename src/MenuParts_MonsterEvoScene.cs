/*
 * Plays the evolution presentation. StartEvoScene fills the material item icons and the base
 * unit's icon and image, loads the evolved unit's image, shows the object and launches three
 * coroutines. The first swaps the shown icon and image to the evolved unit after a fixed delay.
 * The second hides the skip button once the current Animator state's length has passed. The third
 * waits for a click and invokes the callback set through SetButtonCB_SkipButton. Initialize must
 * run first, since it caches every child object the other methods use.
 */
using System.Collections;
using UnityEngine;

public class MenuParts_MonsterEvoScene : MenuPartsBase {
    /// <summary>
    /// Seconds WaitChangeImgRoutine waits before the displayed base unit is replaced by the evolved
    /// one.
    /// </summary>
    private const float EVO_SCENE_CHANGE_IMG_TIME = 7.3f;

    public delegate void ButtonCB();

    private Transform transform_;
    private UITexture texBaseMonsterImage_;
    private Texture texNextMonsterImage_;
    private UISprite[] spriteEvoItemIcon_4_;
    private UISprite[] spriteEvoItemIcon_3_;
    private UISprite spriteBaseUnitIcon_;
    private ButtonCB buttonCB_SkipButton;

    private Transform transItem3;
    private Transform transItem4;
    private GameObject objEffect3Root_;
    private GameObject objEffect4Root_;
    private GameObject[] objEffects3_;
    private GameObject[] objEffects4_;
    private UILabel labelButton_;
    private GameObject objButton_;

    public override void Initialize() {
        // Guarded so the call from InitializeParts, or any later call, does not repeat the child
        // lookups.
        if (isInit_) {
            // 初期化済み
            return;
        }

        transform_ = transform;

        // Item3 or Item4のICON設定
        spriteEvoItemIcon_4_ = new UISprite[4];
        spriteEvoItemIcon_3_ = new UISprite[3];

        // 進化元ユニットアイコン
        spriteBaseUnitIcon_ = transform_.FindChild("bg/origin/img").GetComponent<UISprite>();
        // 進化元ユニット画像
        texBaseMonsterImage_ = transform_.FindChild("bg/origin/img_l").GetComponent<UITexture>();

        // 進化後ユニット画像
        texNextMonsterImage_ = new Texture();

        labelButton_ = transform_.FindChild("Skip_Button/Label").GetComponent<UILabel>();
        objButton_ = transform_.FindChild("Skip_Button").gameObject;
        Utility.setupButton(objButton_, true, eButtonTrigger.Click, this);

        transItem3 = transform_.FindChild("Item_01_03");
        transItem4 = transform_.FindChild("Item_04");
        for (int i = 0; i < spriteEvoItemIcon_4_.Length; ++i) {
            // Slot children are found by two-digit names, e.g. i = 0 gives "01/img" under Item_04,
            // so slots 01 to 04 and 01 to 03 must exist.
            spriteEvoItemIcon_4_[i] = transItem4.FindChild((i + 1).ToString("00") + "/img").GetComponent<UISprite>();
        }
        for (int i = 0; i < spriteEvoItemIcon_3_.Length; ++i) {
            spriteEvoItemIcon_3_[i] = transItem3.FindChild((i + 1).ToString("00") + "/img").GetComponent<UISprite>();
        }

        objEffect3Root_ = transform_.FindChild("EFf_light_01_03").gameObject;
        objEffect4Root_ = transform_.FindChild("EFf_light_04").gameObject;
        objEffects3_ = new GameObject[3];
        for (int i = 0; i < objEffects3_.Length; ++i) {
            // Effects are taken by child order, so effect i pairs with icon slot i; each root
            // needs at least 3 or 4 children.
            objEffects3_[i] = objEffect3Root_.transform.GetChild(i).gameObject;
        }
        objEffects4_ = new GameObject[4];
        for (int i = 0; i < objEffects4_.Length; ++i) {
            objEffects4_[i] = objEffect4Root_.transform.GetChild(i).gameObject;
        }

        isInit_ = true;
    }

    public override IEnumerator InitializeParts(Hashtable args) {
        Initialize();
        // Kept hidden until StartEvoScene activates it; the coroutine then waits until
        // Input.enable is true.
        gameObject.SetActive(false);
        while (Input.enable == false) {
            yield return 0;
        }
    }

    public IEnumerator StartEvoScene(int baseUnitMID, int nextUnitMID, Param.UEvolutionItem[] evoItems) {
        // Input stays off through the layout setup and both texture loads, and is turned back on
        // only after the coroutines have started.
        Input.enable = false;

        // 素材アイテム消費
        if ((evoItems.Length % 2) == 0) {
            // 進化素材数偶数
            transItem3.gameObject.SetActive(false);
            // Even material counts use the four-slot layout and odd counts the three-slot one,
            // e.g. 2 items fill slots 1 and 2 of four and 3 items fill all three; an empty array
            // counts as even, and items past the layout's slot count are not shown.
            transItem4.gameObject.SetActive(true);
            objEffect3Root_.SetActive(false);
            objEffect4Root_.SetActive(true);

            for (int i = 0; i < spriteEvoItemIcon_4_.Length; ++i) {
                if (evoItems.Length > i) {
                    // Sprite name from the item id padded to two digits, e.g. id 7 gives
                    // "item_07".
                    spriteEvoItemIcon_4_[i].spriteName = "item_" + evoItems[i].id.ToString("00");
                    spriteEvoItemIcon_4_[i].MakePixelPerfect();
                    spriteEvoItemIcon_4_[i].transform.parent.gameObject.SetActive(true);
                    objEffects4_[i].SetActive(true);
                }
                else {
                    // Unused slots hide both the icon's parent object and the light effect at the
                    // same index.
                    spriteEvoItemIcon_4_[i].transform.parent.gameObject.SetActive(false);
                    objEffects4_[i].SetActive(false);
                }
            }
        }
        else {
            // 進化素材数奇数
            transItem3.gameObject.SetActive(true);
            transItem4.gameObject.SetActive(false);
            objEffect3Root_.SetActive(true);
            objEffect4Root_.SetActive(false);

            for (int i = 0; i < spriteEvoItemIcon_3_.Length; ++i) {
                if (evoItems.Length > i) {
                    spriteEvoItemIcon_3_[i].spriteName = "item_" + evoItems[i].id.ToString("00");
                    spriteEvoItemIcon_3_[i].MakePixelPerfect();
                    spriteEvoItemIcon_3_[i].transform.parent.gameObject.SetActive(true);
                    objEffects3_[i].SetActive(true);
                }
                else {
                    spriteEvoItemIcon_3_[i].transform.parent.gameObject.SetActive(false);
                    objEffects3_[i].SetActive(false);
                }
            }
        }
        objButton_.SetActive(true);

        // 単体進化素材のアイコン画像取得
        MenuManager.unitAtlasManager_.SettingUnitSprite(baseUnitMID, spriteBaseUnitIcon_);
        spriteBaseUnitIcon_.MakePixelPerfect();

        // Texture paths pad the unit id to five digits, e.g. 123 gives "m00123". The base image is
        // shown at once, while the evolved one is only held in texNextMonsterImage_ until
        // WaitChangeImgRoutine swaps it in.
        yield return Loader.Instance.load<Texture2D>("_Outside/Texture/MonsterImage/m" + baseUnitMID.ToString("D5"), (t) => {
            // 単体進化素材のモンスター画像取得
            texBaseMonsterImage_.mainTexture = t;
        });
        texBaseMonsterImage_.MakePixelPerfect();
        yield return Loader.Instance.load<Texture2D>("_Outside/Texture/MonsterImage/m" + nextUnitMID.ToString("D5"), (t) => {
            // 進化後のモンスター画像取得
            texNextMonsterImage_ = t;
        });

        // Activated after both loads finish, so the Animator starts with both textures already
        // set.
        gameObject.SetActive(true);

        // ボタンテキスト設定
        labelButton_.text = TextMessage.Instance.getMessage(3350);

        // The image swap routine is started by reference, the other two by name; EndEvoScene stops
        // those two by the same names.
        StartCoroutine(WaitChangeImgRoutine(nextUnitMID));
        StartCoroutine("WaitAnimationEndRoutine");
        StartCoroutine("SkipRoutine");

        Input.enable = true;
    }

    private IEnumerator SkipRoutine() {
        yield return StartCoroutine(Utility.clickCoroutine());
        OnClick_Skip_Button();
    }

    private IEnumerator WaitAnimationEndRoutine() {
        yield return null;
        var animator = gameObject.GetComponent<Animator>();
        // One frame is yielded first so the just-activated Animator reports its current state; the
        // wait equals that layer 0 state's length, after which the skip button is hidden.
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);

        objButton_.SetActive(false);
    }

    private IEnumerator WaitChangeImgRoutine(int nextUnitMID) {
        // The master row is fetched before the delay; its id builds the icon sprite name, e.g. 42
        // gives "unit_m00042".
        Param_m_unit m_unit = MasterData.getUnitData(nextUnitMID);
        yield return new WaitForSeconds(EVO_SCENE_CHANGE_IMG_TIME);

        spriteBaseUnitIcon_.spriteName = "unit_m" + m_unit.id.ToString("00000");
        spriteBaseUnitIcon_.MakePixelPerfect();

        texBaseMonsterImage_.mainTexture = texNextMonsterImage_;
        texBaseMonsterImage_.MakePixelPerfect();
    }

    public IEnumerator EndEvoScene() {
        Input.enable = false;
        StopCoroutine("WaitAnimationEndRoutine");
        StopCoroutine("SkipRoutine");

        // Deactivating the object also halts every coroutine still running on this component.
        gameObject.SetActive(false);
        Input.enable = true;
        yield break;
    }

    public void SetButtonCB_SkipButton(ButtonCB method) {
        buttonCB_SkipButton = method;
    }

    public override void FinalizeParts() {
    }

    private void OnClick_Skip_Button() {
        // Nothing happens when no callback has been set.
        if (buttonCB_SkipButton != null) {
            buttonCB_SkipButton();
        }
    }
}
