/*
 * Keeps a clock aligned with the server and refills energy after it has stayed empty for
 * RECOVERY_TIME_SEC. UpdateTime(long) stores the server-minus-device offset that NowTime adds to
 * the device's UTC seconds. The parameterless UpdateTime stamps the moment energy reached zero in
 * PlayerPrefs, and once the recovery time has passed it clears the stamp and refills the energy.
 */
using UnityEngine;

/// <summary>
/// 時刻管理（サーバー時刻基準）とエナジーの時間回復
/// </summary>
public class TimeManager : MonoBehaviour
{
    public const long RECOVERY_TIME_SEC = 3 * 60 * 60;  // エナジーが無くなってから回復するまでの時間（秒）

    private static TimeManager s_pInstance;
    private static readonly System.DateTime s_pUnixEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

    /// <summary>
    /// e.g., server time 1000 against device time 990 gives an offset of 10.
    /// </summary>
    private long m_lTimeOffset;         // サーバー時刻 - 端末時刻（秒）
    private bool m_bEnableTimer = true;

    public static TimeManager Instance
    {
        get { return s_pInstance; }
    }

    // 現在時刻（unix秒）
    public long NowTime
    {
        get { return localTime() + m_lTimeOffset; }
    }

    void Awake()
    {
        s_pInstance = this;
    }

    // サーバーのタイムスタンプで時刻を合わせる
    public void UpdateTime(long timestamp)
    {
        m_lTimeOffset = timestamp - localTime();
    }

    // 毎フレーム: 回復時間が過ぎたらエナジー回復
    public void UpdateTime()
    {
        GameData pGameData = GameDataManager.GameDatas;
        // Does nothing while the timer is disabled or while any energy remains.
        if (!m_bEnableTimer || pGameData == null || pGameData.tap_stamina > 0)
        {
            return;
        }

        long pRecoveryTime = getRecoveryTime();
        if (pRecoveryTime < 0)
        {
            // No stamp yet, so the countdown starts from now.
            ResetRecoveryTime();
        }
        else if (NowTime - pRecoveryTime >= RECOVERY_TIME_SEC)
        {
            // The stamp is cleared first, so the next time energy runs out a fresh countdown
            // begins.
            PlayerPrefs.SetString(GameConfig.prev_recovery_time, string.Empty);
            GameDataManager.RecoveryStamina(GameDataManager.DefaultEnergy, true);
        }
    }

    // エナジーが無くなった時刻を保存
    public void ResetRecoveryTime()
    {
        PlayerPrefs.SetString(GameConfig.prev_recovery_time, NowTime.ToString());
    }

    // 回復までの残り秒数
    public float GetAtRecoveryTime()
    {
        long pRecoveryTime = getRecoveryTime();
        if (pRecoveryTime < 0)
        {
            return 0f;
        }
        // e.g., stamp 1000 and now 5000 give 1000 + 10800 - 5000 = 6800 seconds left; past the
        // deadline it returns 0.
        long pRemain = pRecoveryTime + RECOVERY_TIME_SEC - NowTime;
        return pRemain > 0 ? pRemain : 0f;
    }

    public void SetDisableTimer()
    {
        m_bEnableTimer = false;
    }

    public void SetEnableTimer()
    {
        m_bEnableTimer = true;
    }

    // シェアした時刻を保存
    public void SetShare()
    {
        PlayerPrefs.SetString(GameConfig.prev_share_time, NowTime.ToString());
    }

    private static long localTime()
    {
        return (long)(System.DateTime.UtcNow - s_pUnixEpoch).TotalSeconds;
    }

    private long getRecoveryTime()
    {
        long pTime;
        if (long.TryParse(PlayerPrefs.GetString(GameConfig.prev_recovery_time, string.Empty), out pTime))
        {
            return pTime;
        }
        // -1 covers both a missing and an unparsable stamp.
        return -1;
    }
}
