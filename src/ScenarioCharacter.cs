/*
 * Shows a scenario character built on FadeBase. initialize calls setup, which wraps the object in
 * position, shake and scale layers so that move, shake, scaling and jump each drive their own
 * transform through iTween. setup also bakes "face" delta images into the base texture of chosen
 * expressions, moves shadows onto the scale layer and shows expression 00. Priority shifts widget
 * depths, then the character fades in. uninitialize frees the textures made at runtime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScenarioCharacter : FadeBase
{
    private UITexture[] textures_;                  // キャラ画像
    private float shadowAlpha_;                     // 影のα
    /// <summary>
    /// These textures are owned by this component and are destroyed only in uninitialize.
    /// </summary>
    private List<Texture2D> createTextureList_;     // ランタイムで生成したテクスチャのリスト。
    private GameObject posObj_;                     // 位置を制御するオブジェクト
    private GameObject jumpObj_;                    // ジャンプを制御するオブジェクト
    private GameObject shakeObj_;                   // 震えを制御するためのオブジェクト
    private GameObject scaleObj_;                   // 拡縮を制御するためのオブジェクト
    private GameObject shadowObj_;                  // 影オブジェクト
    private GameObject[] miens_;                    // 表情オブジェクト
    private GameObject effect_;                     // 表示エフェクト
    /// <summary>
    /// A second effect slot, replaced independently of effect_.
    /// </summary>
    private GameObject effectSub_;
    /// <summary>
    /// The alpha last applied, so effects created later start at the same alpha.
    /// </summary>
    private float alpha_;                           // α値
    private bool jumpLoop_;                         // ジャンプをループ？
    /// <summary>
    /// Start alpha for the next fade. It is updated to each fade's target when the fade ends.
    /// </summary>
    private float defaultAlpha_ = 1.0f;

    /// <summary>
    /// 必要オブジェクトの追加と設定
    /// </summary>
    /// <param name="useFaceList">デルタ部位を実装する表情番号</param>
    void setup(List<Int32> useFaceList)
    {
        name = name.Replace("(Clone)", string.Empty);


        // レイヤーオブジェクトの追加。元のオブジェクト -> shakeObj_ -> scaleObj_ -> posObj_の階層構造に成る
        posObj_ = new GameObject(name + "_pos");
        posObj_.transform.parent = transform.parent;

        shakeObj_ = new GameObject(name + "_shake");
        shakeObj_.transform.parent = posObj_.transform;

        scaleObj_ = new GameObject(name + "_scale");
        scaleObj_.transform.parent = shakeObj_.transform;

        jumpObj_ = gameObject;
        jumpObj_.transform.parent = scaleObj_.transform;


        name += "_jump";


        // デルタ処理
        createTextureList_ = new List<Texture2D>();
        Transform parent = transform.Find("character");
        if (parent != null)
        {
            // Slots are looked up by two-digit names, so a gap leaves a null slot. Example:
            // children "00", "01" and "03" fill slots 0 and 1, leave slot 2 null, and "03" is
            // never read.
            miens_ = new GameObject[parent.childCount];

            for (int i = 0; i < parent.childCount; i++)
            {
                Transform base_obj = parent.Find(i.ToString("D2"));
                if (base_obj == null)
                {
                    continue;
                }
                miens_[i] = base_obj.gameObject;
                // Only expressions listed in useFaceList are baked. A null list skips baking for
                // all of them.
                if (useFaceList == null)
                {
                    continue;
                }
                if (!useFaceList.Contains(i))
                {
                    continue;
                }

                Transform delta_obj = base_obj.Find("face");
                if (delta_obj == null)
                {
                    continue;
                }
                UITexture deltaTexture = delta_obj.GetComponent<UITexture>();
                if (deltaTexture == null)
                {
                    continue;
                }

                Transform base_base_obj = base_obj.Find("base");
                UITexture baseTexture = base_base_obj.GetComponent<UITexture>();
                Texture2D base_texture2d = (Texture2D)baseTexture.mainTexture;           // ベースのテクスチャ

                Texture2D delta_texture2d = (Texture2D)deltaTexture.mainTexture;         // デルタ部位のテクスチャ
                // GetPixels32 needs both textures to be readable. base_pixels is edited in place
                // and then written to the new texture.
                Color32[] base_pixels = base_texture2d.GetPixels32();                          // 各ピクセルのカラーコードの配列。
                Color32[] delta_pixels = delta_texture2d.GetPixels32();                        // 各ピクセルのカラーコードの配列。

                // デルタ部分の作成
                Texture2D create_texture2d = new Texture2D(base_texture2d.width, base_texture2d.height, TextureFormat.ARGB32, false);    // デルタ部位を書き換えた新規のテクスチャを生成。
                // Example: delta at local (10, 20), base at (0, 0), base 256x256 and delta 64x64
                // gives deltaPosX = 10 + 128 - 32 = 106 and deltaPosY = 20 + 128 - 32 = 116. Delta
                // pixel (x, y) then lands at base index (y + 116) * 256 + x + 106.
                int deltaPosX = (int)delta_obj.localPosition.x - (int)base_base_obj.localPosition.x + base_texture2d.width / 2 - delta_texture2d.width / 2;       // 部位のローカル位置。顔はベース画像の中心座標にあるので、衣装と顔の座標の差を足している。
                int deltaPosY = (int)delta_obj.localPosition.y - (int)base_base_obj.localPosition.y + base_texture2d.height / 2 - delta_texture2d.height / 2;       // 部位のローカル位置。顔はベース画像の中心座標にあるので、衣装と顔の座標の差を足している。

                for (int x = 0; x < delta_texture2d.width; x++)
                {
                    for (int y = 0; y < delta_texture2d.height; y++)
                    {
                        Color32 pixel = delta_pixels[y * delta_texture2d.width + x];

                        // Fully transparent delta pixels are skipped. Other pixels replace only
                        // RGB and keep the base alpha.
                        if (pixel.a == 0)
                            continue;

                        int index = (y + deltaPosY) * base_texture2d.width + x + deltaPosX;
                        // The break leaves only the inner loop, ending the rest of that column.
                        if (index >= base_pixels.Length)
                            break;

                        Color32 col = base_pixels[index];

                        col.r = pixel.r;
                        col.g = pixel.g;
                        col.b = pixel.b;

                        base_pixels[index] = col;
                    }
                }

                create_texture2d.SetPixels32(base_pixels);
                create_texture2d.Apply();

                baseTexture.mainTexture = create_texture2d;
                createTextureList_.Add(create_texture2d);

                // DestroyImmediate removes the face right away, so the GetComponentsInChildren
                // call below no longer finds its texture. A deferred Destroy would still list it.
                DestroyImmediate(delta_obj.gameObject);
            }
        }


        // 影
        textures_ = GetComponentsInChildren<UITexture>(true);        // 全テクスチャ
        foreach(UITexture texture in textures_)
        {
            // 影である
            if (!texture.name.Contains("shadow"))
                continue;

            // Moving the shadow under the scale layer keeps it on the ground while the jump layer
            // moves. If there are several shadows, the last one sets shadowAlpha_, and the last
            // active one becomes shadowObj_.
            texture.transform.parent = scaleObj_.transform;

            shadowAlpha_ = texture.alpha;
            if (texture.gameObject.activeSelf) {
                shadowObj_ = texture.gameObject;
            }
        }


        //表情作成
        changeMien(0);
    }

    /// <summary>
    /// uninitialize()よりこっち
    /// </summary>
    /// <param name="parent">親</param>
    /// <param name="pos">座標</param>
    /// <param name="scale">拡縮</param>
    /// <param name="alpha">α値</param>
    /// <param name="priority">優先度</param>
    /// <param name="useFaceList">デルタ部位を実装する表情番号</param> 
    public void initialize(Transform parent, Vector3 pos, Vector3 scale, float alpha, float priority, List<Int32> useFaceList = null)
    {
        // Example: priority 0 adds 1000 to every widget depth, and priority 2.5 adds 950.
        setup(useFaceList);

        // 優先度が高いものほど手前に表示されるようにdepthを変更。
        int depth = 1000 - (int)(priority * 20);
        UIWidget[] widgets = scaleObj_.GetComponentsInChildren<UIWidget>(true);
        foreach (UIWidget widget in widgets)
        {
            widget.depth += depth;
        }

        // 座標変更
        Utility.setParent(posObj_, parent, true);
        posObj_.transform.localPosition = pos;
        scaleObj_.transform.localScale = scale;
        // The fade runs through this class's updateFade, which starts from defaultAlpha_ rather
        // than the 0.0 passed here.
        StartCoroutine(startFade(0.0f, alpha, 0.0f)); // フェードイン（コルーチン）
    }

    /// <summary>
    /// 破棄
    /// Textureのメモリ開放処理実行
    /// </summary>
    public void uninitialize()
    {
        // ここではテクスチャのメモリ開放だけを行う
        foreach (Texture2D tex in createTextureList_){
            Destroy(tex);
        }
        createTextureList_.Clear();
    }

    /// <summary>
    /// フェード処理
    /// </summary>
    /// <returns>コルーチン</returns>
    protected override IEnumerator updateFade()
    {
        bFade_ = true;
        fromAlpha_ = defaultAlpha_;

        // α値を変更する
        while (Time.time - startTime_ < fadeDuration_)
        {
            setAlpha(Mathf.Lerp(fromAlpha_, toAlpha_, (Time.time - startTime_) / fadeDuration_));
            yield return null;
        }
        setAlpha(toAlpha_);
        defaultAlpha_ = toAlpha_;

        bFade_ = false;
    }

    /// <summary>
    /// 画像全てのα値を設定。影のα値も考慮する
    /// </summary>
    /// <param name="alpha">any</param>
    private void setAlpha(float alpha)
    {
        // Shadows keep their own relative alpha. Example: alpha 0.5 with shadowAlpha_ 0.6 gives
        // 0.3.
        foreach (UITexture image in textures_)
        {
            if (image.name.Contains("shadow"))
                image.alpha = alpha * shadowAlpha_;
            else
                image.alpha = alpha;
        }

        alpha_ = alpha;

        // 常駐エフェクトのα値を設定
        if (effect_ != null)
        {
            UISprite[] images = effect_.GetComponentsInChildren<UISprite>(true);
            foreach (UISprite image in images)
            {
                image.alpha = alpha;
            }
        }

        if (effectSub_ != null)
        {
            UISprite[] images = effectSub_.GetComponentsInChildren<UISprite>(true);
            foreach (UISprite image in images)
            {
                image.alpha = alpha;
            }
        }

    }

    /// <summary>
    /// 移動処理
    /// </summary>
    /// <param name="x">x座標</param>
    /// <param name="y">y座標</param>
    /// <param name="time">所要時間</param>
    public void move(float x, float y, float time)
    {
        // Only the position layer moves, so a shake, scale or jump in progress keeps running.
        iTween.MoveTo(posObj_, iTween.Hash(
            "x", x,
            "y", y,
            "islocal", true,
            "time", time,
            "easetype", iTween.EaseType.easeInOutQuad
        ));
    }

    /// <summary>
    /// 震える処理
    /// </summary>
    /// <param name="swingWidth">震える幅</param>
    /// <param name="time">所要時間</param>
    public void shake(float swingWidth, float time)
    {
        // Shakes the shake layer, which sits between the position and scale layers.
        iTween.ShakePosition(shakeObj_, iTween.Hash(
            "x", swingWidth,
            "y", swingWidth,
            "islocal", true,
            "time", time));
    }

    /// <summary>
    /// ジャンプ情報を格納する構造体
    /// </summary>
    private class JumpInfo
    {
        public float jumpHeight_;
        public float time_;
        public int loop_;

        public JumpInfo(float jumpHeight, float time, int loop)
        {
            jumpHeight_ = jumpHeight;
            time_ = time;
            loop_ = loop;
        }
    }

    /// <summary>
    /// ジャンプ処理
    /// </summary>
    /// <param name="jumpHeight">ジャンプの高さ。ものすごく適当に調整している。</param>
    /// <param name="time">所要時間</param>
    /// <param name="loop">ループ数</param>
    public void jump(float jumpHeight, float time, int loop)
    {
        // A height of zero or less starts nothing new. It only clears jumpLoop_, so a looping jump
        // ends after its current cycle.
        if (0 < jumpHeight)
        {
            // 途中で呼ばれた時のために再生中のアニメーションを消す
            Destroy(jumpObj_.GetComponent<iTween>());
            if(shadowObj_!=null)
                Destroy(shadowObj_.GetComponent<iTween>());
            StopCoroutine("jumpRoutine");

            JumpInfo info = new JumpInfo(jumpHeight, time, loop);
            StartCoroutine("jumpRoutine", info);
        }
        else
        {
            jumpLoop_ = false;
        }
    }

    private IEnumerator jumpRoutine(JumpInfo info)
    {
        // Any loop value above zero repeats the jump until jump is called with a height of zero or
        // less. The count itself is never used as a limit.
        jumpLoop_ = (0 < info.loop_) ? true : false;

        yield return null;
        do
        {
            // Resetting to zero each cycle keeps every jump starting from the ground.
            jumpObj_.transform.localPosition = Vector3.zero;
            iTween.MoveTo(jumpObj_, iTween.Hash(
                "y", info.jumpHeight_,
                "islocal", true,
                "time", info.time_,
                "easetype", iTween.EaseType.easeOutCubic
            ));
			// The shadow shrinks as the jump rises. Example: height 100 gives scale 0.8.
			float scale = 1.0f - info.jumpHeight_ * 0.002f;
			if(shadowObj_!=null)
            iTween.ScaleTo(shadowObj_, iTween.Hash(
				"x", scale,
				"y", scale,
                "islocal", true,
                "time", info.time_,
                "easetype", iTween.EaseType.easeOutCubic
            ));

            // iTween removes its component when the tween ends, so this waits for the rise to
            // finish before the fall.
            while (jumpObj_.GetComponent<iTween>())
            {
                yield return null;
            }
            yield return null;

            iTween.MoveTo(jumpObj_, iTween.Hash(
                "y", 0.0f,
                "islocal", true,
                "time", info.time_,
                "easetype", iTween.EaseType.easeInCubic
            ));
			if(shadowObj_!=null)
			  iTween.ScaleTo(shadowObj_, iTween.Hash(
				"x", 1.0f,
				"y", 1.0f,
			      "islocal", true,
			      "time", info.time_,
			      "easetype", iTween.EaseType.easeInCubic
			    ));

            while (jumpObj_.GetComponent<iTween>())
            {
                yield return null;
            }

        } while (jumpLoop_);
    }

    /// <summary>
    /// 拡縮処理
    /// </summary>
    /// <param name="scale">拡縮値</param>
    /// <param name="time">所要時間</param>
    public void scaling(float scale, float time)
    {
        iTween.ScaleTo(scaleObj_, iTween.Hash(
            "x", scale,
            "y", scale,
            "islocal", true,
            "time", time,
            "easetype", iTween.EaseType.easeInOutQuad
        ));
    }

    /// <summary>
    /// 表情変更(delta実装はsetup内)
    /// </summary>
    public void changeMien(int number)
    {
        // Does nothing before setup, or when the character has no "character" child.
        if (miens_ == null)
        {
            return;
        }
        StartCoroutine(changeMienRoutine(number));
    }

    private IEnumerator changeMienRoutine(int number)
    {
        if (number >= miens_.Length || miens_[number] == null)
        {
            Debug.Log("表情IDが不正：" + number.ToString("D2"));
            yield break;
        }

        // The new expression is turned on a frame before the others are turned off, so no frame
        // shows no expression at all.
        miens_[number].SetActive(true);
        yield return null;
        for (int i = 0; i < miens_.Length; i++)
        {
            if (miens_[i] == null)
            {
                continue;
            }
            miens_[i].SetActive(i == number);
        }
    }

    /// <summary>
    /// キャラの表示エフェクトを再生する
    /// </summary>
    /// <param name="effect">エフェクトオブジェクト</param>
    /// <param name="x">座標x</param>
    /// <param name="y">座標y</param>
    /// <param name="bSize">キャラクターの拡大縮小に影響を受けるかどうか</param>
    /// <param name="bSub">サブパーツとして扱い、他のサブパーツと削除時に同時に消去しないようにするフラグ。常駐エフェクト用。</param>
    public void displayEffect(UnityEngine.Object effect, float x, float y, bool bSize, bool bSub)
    {
        // There are two slots: the main one and the sub one for standing effects. Each call
        // replaces the effect in its chosen slot, and passing null just clears it.
        if (!bSub)
        {
            Destroy(effect_);
            effect_ = null;
            if (effect == null)
                return;

            effect_ = Instantiate(effect) as GameObject;
            // Under the scale layer, the effect follows scaling and jump shadows. Under the
            // position layer, it follows only movement.
            if (bSize)
                Utility.setParent(effect_, scaleObj_.transform, true);
            else
                Utility.setParent(effect_, posObj_.transform, true);

            effect_.transform.localPosition = new Vector3(x, y);
            UIWidget[] widgets = effect_.GetComponentsInChildren<UIWidget>(true);
            foreach (UIWidget widget in widgets)
            {
                widget.depth += 1200;   // キャラが3Dのみだと後ろになるので、優先的に手前に表示する。
            }
            UISprite[] sprites = effect_.GetComponentsInChildren<UISprite>(true);
            foreach (UISprite sprite in sprites)
            {
                // New sprites start at the character's current alpha so that they match.
                sprite.alpha = alpha_;
            }
        }
        else
        {
            Destroy(effectSub_);
            effectSub_ = null;
            if (effect == null)
                return;

            effectSub_ = Instantiate(effect) as GameObject;
            if (bSize)
                Utility.setParent(effectSub_, scaleObj_.transform, true);
            else
                Utility.setParent(effectSub_, posObj_.transform, true);

            effectSub_.transform.localPosition = new Vector3(x, y);
            UIWidget[] widgets = effectSub_.GetComponentsInChildren<UIWidget>(true);
            foreach (UIWidget widget in widgets)
            {
                widget.depth += 1200;   // キャラが3Dのみだと後ろになるので、優先的に手前に表示する。
            }
            UISprite[] sprites = effectSub_.GetComponentsInChildren<UISprite>(true);
            foreach (UISprite sprite in sprites)
            {
                sprite.alpha = alpha_;
            }
        }
    }

    /// <summary>
    /// 影の表示非表示切替
    /// </summary>
    /// <param name="bEnable">on/off</param>
    public void setShadow(bool bEnable)
    {
        if(shadowObj_!=null)
            shadowObj_.SetActive(bEnable);
    }

    /// <summary>
    /// Returns the position layer's x, the value that move animates.
    /// </summary>
    public float getPosX()
    {
        return posObj_.transform.localPosition.x;
    }
}
