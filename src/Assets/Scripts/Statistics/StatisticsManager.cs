/*
 * Copies the lifetime counters held by GameDataManager.instance into UI labels, when the component
 * starts and again each time Refresh is called, so labels only change on those calls.
 */
using UnityEngine;

public class StatisticsManager : MonoBehaviour
{

    public UILabel stat_playTime;
    public UILabel stat_demonSlain;
    public UILabel stat_bossSlain;
    public UILabel stat_goldEarned;
    public UILabel stat_goldSpent;
    public UILabel stat_rubyEarned;
    public UILabel stat_rubySpent;
    public UILabel stat_stageClear;
    public UILabel stat_stageFail;
    public UILabel stat_craft;
    public UILabel stat_dismantle;
    public UILabel stat_upSuccess;
    public UILabel stat_upFail;
    public UILabel stat_appraise;

    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        var gm = GameDataManager.instance;

        // timeCounter is read as a count of seconds.
        var ts = System.TimeSpan.FromSeconds(gm.timeCounter);

        // Hours come from TotalHours cast to int so they keep counting past a day, e.g. 90061
        // seconds gives TotalHours 25.02 and shows "25:01:01"; D2 only pads to two digits.
        stat_playTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);

        // The "#,0" format shows whole numbers with the current culture's group separator, e.g.
        // 1234567 shows as "1,234,567" under a comma culture.
        stat_demonSlain.text = string.Format("{0:#,0}", gm.stat_demonSlain);
        stat_bossSlain.text = string.Format("{0:#,0}", gm.stat_bossSlain);
        stat_goldEarned.text = string.Format("{0:#,0}", gm.stat_goldEarned);
        stat_goldSpent.text = string.Format("{0:#,0}", gm.stat_goldSpent);
        stat_rubyEarned.text = string.Format("{0:#,0}", gm.stat_rubyEarned);
        stat_rubySpent.text = string.Format("{0:#,0}", gm.stat_rubySpent);
        stat_stageClear.text = string.Format("{0:#,0}", gm.stat_stageClear);
        stat_stageFail.text = string.Format("{0:#,0}", gm.stat_stageFail);
        stat_upFail.text = string.Format("{0:#,0}", gm.stat_upFail);
        stat_upSuccess.text = string.Format("{0:#,0}", gm.stat_upSuccess);
        stat_appraise.text = string.Format("{0:#,0}", gm.stat_appraise);
        stat_craft.text = string.Format("{0:#,0}", gm.stat_craft);
        stat_dismantle.text = string.Format("{0:#,0}", gm.stat_dismantle);
    }

}
