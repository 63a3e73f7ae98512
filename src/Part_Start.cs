/*
 * Shows the caution panel. Once input is enabled, it moves to the title part with a white fade
 * after a tap or three seconds, whichever comes first.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// スタートパート：ゲーム開始時の最初のパート.
/// </summary>
public class Part_Start : PartBase
{
	public override IEnumerator setup(Hashtable args)
	{
		// タイトル画面を生成
		GameObject caution = Instantiate(Resources.Load("Prefabs/GUI/Title/Panel_Caution")) as GameObject;
		Utility.setParent(caution, uiRoot.transform, true);

        // 待機
        StartCoroutine(execute());
		yield break;
	}

    private IEnumerator execute()
    {
        // 入力を待つ
        while (!Input.enable)
        {
            yield return null;
        }

        // 何かタップされたり、３秒経つと次に進める
        bWait_ = true;
        // Both waits run at once, and either one clears bWait_. The slower one still finishes
        // later, and its write has no further effect.
        StartCoroutine(waitTap());
        StartCoroutine(waitTime());
        while(bWait_)
        {
            yield return null;
        }

        // タイトルパートに遷移
        Hashtable args = new Hashtable();
        args["FadeColor"] = Color.white;
        partManager.requestTransition(PartManager.ePart.Title, args);
    }

    /// <summary>
    /// 画面タップ待ち.
    /// </summary>
    /// <returns>The tap.</returns>
    private IEnumerator waitTap()
    {
        yield return StartCoroutine(Utility.clickCoroutine());
        bWait_ = false;
    }

    /// <summary>
    /// 時間経過待ち.
    /// </summary>
    /// <returns>The time.</returns>
    private IEnumerator waitTime()
    {
        yield return new WaitForSeconds(3f);
        bWait_ = false;
    }

    private bool bWait_ = true;
}
