/*
 * Each frame, while energy is below maximum, credits whole recovery intervals elapsed on the
 * server clock and asks the battle-choose screen to refresh its energy text.
 */
using UnityEngine;

public class SinglePlayEnergyUI : MonoBehaviour
{
    /// <summary>
    /// Starting at -1 makes the first computed countdown differ, so it triggers a refresh.
    /// </summary>
    int mHours = -1;

    int mMinutes = -1;

    int mSeconds = -1;

    void Update()
    {
        SinglePlayData instance = SinglePlayData.Instance;
        if (instance.CurrentEnergy >= instance.MaxEnergy)
        {
            return;
        }
        uint now = (uint)EFGlobal.ServerTimeStamp;
        int elapsed = (int)(now - instance.LastRecoverTime);
        int recovered = 0;
        if (elapsed > instance.RecoverInterval)
        {
            recovered = elapsed / instance.RecoverInterval;
            instance.CurrentEnergy = Mathf.Clamp(instance.CurrentEnergy + recovered, 0, instance.MaxEnergy);
            // Keeps the partial interval: with interval 300 and elapsed 700, two points are added
            // and the last recovery time becomes now minus 100.
            instance.LastRecoverTime = now - (uint)(elapsed % instance.RecoverInterval);
            if (instance.CurrentEnergy == instance.MaxEnergy)
            {
                BattleChooseUI.RefreshEnergyString(false);
                return;
            }
            elapsed -= recovered * instance.RecoverInterval;
        }
        int remain = instance.RecoverInterval - elapsed;
        // For example, remain 3725 splits into 1 hour, 2 minutes and 5 seconds.
        int hours = remain / 3600;
        int minutes = (remain - hours * 3600) / 60;
        int seconds = remain - hours * 3600 - minutes * 60;
        if (minutes != mMinutes || hours != mHours || seconds != mSeconds)
        {
            mHours = hours;
            mMinutes = minutes;
            mSeconds = seconds;
            BattleChooseUI.RefreshEnergyString(true);
        }
    }
}
