/*
 * Fades a UISprite by moving its alpha linearly from its current value to toAlpha_, then setting
 * the exact target. setColor changes the RGB values and keeps the current alpha.
 */
using System.Collections;
using UnityEngine;

public class ScenarioFade : FadeBase
{
    private UISprite sprite_;

    void Awake()
    {
        sprite_ = GetComponent<UISprite>();
    }

    protected override IEnumerator updateFade()
    {
        bFade_ = true;

        Color color = sprite_.color;
        fromAlpha_ = color.a;

        while (Time.time - startTime_ < fadeDuration_)
        {
            // Reading the colour again each frame keeps any RGB change made through setColor
            // during a fade.
            color = sprite_.color;
            color.a = Mathf.Lerp(fromAlpha_, toAlpha_, (Time.time - startTime_) / fadeDuration_);
            sprite_.color = color;
            yield return null;
        }
        color = sprite_.color;
        color.a = toAlpha_;
        sprite_.color = color;

        bFade_ = false;
    }

    /// <summary>
    /// 色設定
    /// デフォルトでは黒
    /// </summary>
    public void setColor(float r, float g, float b)
    {
        // Alpha is taken from the sprite, so a fade in progress keeps its level.
        Color setCol = new Color(r, g, b, sprite_.color.a);
        sprite_.color = setCol;
    }
  }
