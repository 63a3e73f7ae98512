/*
 * Keeps a local stamina count running between server updates. SetStaminaParameter takes server
 * values and restarts a per-frame coroutine. That coroutine adds one point per heal interval,
 * timed on WWWManager's app-uptime clock, and never goes past the max. Awake keeps the first
 * instance and destroys the GameObject of any later one. A resume with stamina below max raises a
 * flag that MenuManager reads to refetch user data, and SetStaminaParameter clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StaminaManager : MonoBehaviour 
{

	private static StaminaManager instance_ = null;

	// シングルトンインスタンス
	public static StaminaManager Instance
	{
		get
		{
			return	instance_ ;
		}
	}

    private int     currentStamina_ = 0;           // 現在のスタミナ
    private int     currentStaminaMax_ = 0;        // 現在のスタミナの最大値
    /// <summary>
    /// Seconds left until the next point, as passed in by the server; UpdateRoutine turns it into
    /// time already elapsed.
    /// </summary>
    private float   currentStaminaIntervalSec_ = 0;
    private bool    isResume_ = false;             // アプリケーションレジューム時かどうかのフラグ


    // 回復間隔(秒)
    private int staminaHealIntervalSec_ = (60 * 3);

    //=========================================================================
    // GetIsResume() アプリケーションレジューム時かどうか取得
    //=========================================================================
    #region
    public bool GetIsResume()
    {
        return isResume_;
    }
    #endregion

    /// <summary>
    /// The flag is raised only on resume (pauseStatus false) while stamina is below max, and stays
    /// raised until SetStaminaParameter runs.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
      
        if (pauseStatus == false)
        {
            if(currentStamina_ < currentStaminaMax_)
            { 
                isResume_ = true;
            }
        }
    }

    private void Awake()
    {
        if (instance_ == null)
        {
            instance_ = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // 時間経過でのスタミナ増加
    float nowTime_ = 0;
    float prevTime_ = 0;
    IEnumerator UpdateRoutine()
    {
        // prevTime_ is set back by the time already elapsed. With a 180 s interval and 60 s left,
        // elapsed time starts at 120, so the next point arrives 60 s later.
        prevTime_ = WWWManager.Instance.GetAppStartUpElapseSec() - (staminaHealIntervalSec_ - currentStaminaIntervalSec_);
        while (true)
        {
            if (currentStamina_ < currentStaminaMax_)
            {
                nowTime_ = WWWManager.Instance.GetAppStartUpElapseSec() - prevTime_;
                if (nowTime_ >= (float)staminaHealIntervalSec_)
                {
                    // Catches up on several intervals at once. With a 180 s interval and 400 s
                    // elapsed, two points are added if there is room, and the 40 s remainder
                    // carries over through the new prevTime_.
                    int i = 0;
                    do
                    {
                        ++i;
                        nowTime_ -= (float)staminaHealIntervalSec_;
                        if (currentStamina_ < currentStaminaMax_)
                        {
                            ++currentStamina_;
                        }
                    }
                    while (nowTime_ >= (float)staminaHealIntervalSec_);

                    Debug.Log(nowTime_);
                    prevTime_ = WWWManager.Instance.GetAppStartUpElapseSec() - nowTime_;
                }

                // At max, elapsed time is held at one full interval, so
                // GetCurrentStaminaIntervalSec reports 0.
                if (currentStamina_ == currentStaminaMax_)
                {
                    nowTime_ = (float)staminaHealIntervalSec_;
                }
            }
            else
            {
                nowTime_ = (float)staminaHealIntervalSec_;
            }

            yield return null;
        }
    }

    public int GetCurrentStamina() { return currentStamina_; }
    public int GetCurrentStaminaMax() { return currentStaminaMax_; }
    /// <summary>
    /// Interval minus elapsed time; with 180 s and 120 elapsed this gives 60.
    /// </summary>
    public int GetCurrentStaminaIntervalSec() { return staminaHealIntervalSec_ - (int)nowTime_; }     // インターバル更新秒数

    //=========================================================================
    // SetStaminaParameter() スタミナパラメータ設定
    //=========================================================================
    #region
    public void SetStaminaParameter(int stamina, int staminaMax = -1, int currentIntervalSec = -1, int healIntervalSec = -1)
    {
        currentStamina_ = stamina;

        // A value of zero or below keeps the earlier setting, so callers pass -1 to leave a field
        // as it is.
        if (staminaMax > 0)
        {
            currentStaminaMax_ = staminaMax;
        }

        if (currentIntervalSec > 0)
        {
            currentStaminaIntervalSec_ = currentIntervalSec;
        }

        if (healIntervalSec > 0)
        {
            staminaHealIntervalSec_ = healIntervalSec;
        }

        if (currentStamina_ >= currentStaminaMax_)
        {
            currentStaminaIntervalSec_ = 0;
        }

        isResume_ = false;

        // Restarting the coroutine makes it recompute prevTime_ from the new values. Stopping by
        // name works because the coroutine is always started by name.
        StopCoroutine("UpdateRoutine");
        StartCoroutine("UpdateRoutine");
    }
    #endregion

    //----------------------------------------------------------------
    // 現在のスタミナ増減
    //----------------------------------------------------------------
    public void SetCurrentStamina(int set)
    {
        // When stamina leaves the full state, the timer restarts with a whole interval left, so
        // the next point comes one full interval after spending.
        if (currentStamina_ == currentStaminaMax_)
        {
            currentStaminaIntervalSec_ = staminaHealIntervalSec_;
            StopCoroutine("UpdateRoutine");
            StartCoroutine("UpdateRoutine");
            nowTime_ = (float)staminaHealIntervalSec_;
        }
        currentStamina_ = set;
    }
}
