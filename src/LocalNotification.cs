/*
 * Schedules Android local notifications through a Java plugin class reached with AndroidJavaClass.
 * SetupNotifications first cancels every id below NotificationId.max. For each hero of
 * PlayerInfo.Instance it then schedules survival-reward, energy-full, talent-upgrade and
 * daily-quest reminders, and finally four idle reminders. Several kinds move a time that falls in
 * the night: 23:00 or later goes to 09:00 the next day, and before 09:00 goes to 09:00 the same
 * day. Initialize creates the receiver object whose pause handler calls SetupNotifications.
 */
using UnityEngine;
using System;

class LocalNotification
{
    /// <summary>
    /// These are base ids. Energy and talent reminders add the hero index and idle reminders add 0
    /// to 3, so energy uses 18 to 27, talent uses 8 to 17 and idle uses 4 to 7; max bounds the
    /// cancel loop.
    /// </summary>
    private enum NotificationId {
        test = 0,
        daily = 1,
        offer = 2,
        survival = 3,
        idle = 4,
        talent = 8,
        energy = 18,
        max = 28
    }

    /// <summary>
    /// Holds the single receiver object; Initialize creates it only while this is null.
    /// </summary>
    static GameObject _receiver = null;

    static string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";
    static string unityClass = "com.unity3d.player.UnityPlayerNativeActivity";
    /// <summary>
    /// Idle reminder offsets in hours from now, one notification per entry.
    /// </summary>
    static int[] IdleNotifyDeltas = new int[] { 48, 72, 120, 168};

    public static void Initialize()
    {
        if (_receiver == null)
        {
            _receiver = new GameObject("LocalNotificationReceiver");
            _receiver.AddComponent<LocalNotificationReceiver>();
        } 
    }

    public static void SetupNotifications()
    {
        Debug.Log("SetupNotifications");
        // cancel all notifications
        for(int eIter = 0; eIter < (int)NotificationId.max; eIter++)
        {
            // Clears ids 0 to max - 1, so a reminder from an earlier schedule does not stay when
            // its condition no longer holds.
            CancelNotification(eIter);
        }
        
        DateTime curTime = DateTime.Now;

        if (PlayerInfo.Instance != null)
        {
            for (int heroIter = 0; heroIter < PlayerInfo.Instance.Heroes.Count; heroIter++)
            {
                HeroStats hero = PlayerInfo.Instance.Heroes[heroIter];
                // send survival reward notification
                {
                    int survivalPoints = hero.SurvivalPoints;
                    if (survivalPoints > 0)
                    {
                        MissionsDB.SurvivalRewardInfo nextRewardInfo = MissionsDB.Instance.GetNextSurvivalReward(PlayerInfo.ActiveHero.SurvivalPoints);
                        if (nextRewardInfo != null)
                        {
                            DateTime serverTime = Connection.ConnectionManager.Instance.GetServerTime();
                            // Offset of the server clock from the local clock, used below to turn
                            // the server reset time into local time.
                            TimeSpan localServerDelta = serverTime - curTime;

                            // calculate Reset day.
                            int weekDayDelta = ((int)MissionsDB.Instance.SurvivalResetDay - (int)serverTime.DayOfWeek + 7) % 7; 
                            // weekDayDelta counts days forward to the reset weekday. With the
                            // reset on Monday (1) and the server on Wednesday (3), (1 - 3 + 7) % 7
                            // = 5. The time is then cut to midnight and the reset time of day is
                            // added.
                            serverTime = serverTime.AddDays(weekDayDelta);
                            serverTime = serverTime.Date;
                            serverTime = serverTime + MissionsDB.Instance.SurvivalResetTime;
                            // A reset that has already passed moves to the same weekday of the
                            // next week.
                            if (serverTime < curTime)
                            {
                                serverTime = serverTime.AddDays(7);
                            }

                            // calculate local time.
                            DateTime notifyDate = serverTime.AddDays(-1.01) - localServerDelta;

                            // notifyDate is 1.01 days (about 24 h 14 min) before the reset,
                            // shifted by the server offset into local time; nothing is sent if
                            // that moment has already passed.
                            if (curTime < notifyDate)
                            {
                                TimeSpan period;
                                // Date.AddHours(33) is 09:00 on the next day, so 23:40 on day D
                                // becomes 09:00 on D+1, and 06:00 becomes 09:00 on the same day.
                                if (notifyDate.Hour >= 23)
                                {
                                    period = notifyDate.Date.AddHours(33) - curTime;
                                }
                                else if (notifyDate.Hour < 9)
                                {
                                    period = notifyDate.Date.AddHours(9) - curTime;
                                }
                                else
                                {
                                    period = notifyDate - curTime;
                                }

                                SendNotification((int)NotificationId.survival, (long)period.TotalSeconds, CymeVik.Localization.LocalizedString("LOCAL_NOTIFICATION_SURVIVAL_TITLE"), CymeVik.Localization.LocalizedString("LOCAL_NOTIFICATION_SURVIVAL_TEXT"), new Color32(0x00, 0x00, 0x00, 0xFF), true, true, true, string.Empty, "app_icon");
                            }
                        }
                    }
                }
                // send energy notification
                {
                    int fulEnergySeconds = hero.FullEnergySeconds;
                    // Only the first ten heroes get energy and talent reminders. This keeps energy
                    // + heroIter at most 27 and talent + heroIter at most 17, below max and so
                    // inside the cancel loop.
                    if (heroIter < 10 && fulEnergySeconds > 0)
                    {
                        TimeSpan period = new TimeSpan(0, 0, fulEnergySeconds);
                        DateTime notifyDate = curTime + period;
                        double totalMinutes = period.TotalMinutes;
                        // Full energy in under an hour is announced no sooner than an hour from
                        // now. For example, 1800 seconds is 30 minutes, and adding 60 - 30 gives
                        // 60 minutes.
                        if (totalMinutes < 60)
                        {
                            notifyDate = notifyDate.AddMinutes(60 - totalMinutes);
                        }

                        if (notifyDate.Hour >= 23)
                        {
                            period = notifyDate.Date.AddHours(33) - curTime;
                        }
                        else if (notifyDate.Hour < 9)
                        {
                            period = notifyDate.Date.AddHours(9) - curTime;
                        }
                        else
                        {
                            period = notifyDate - curTime;
                        }

                        // period was recomputed from the shifted notifyDate, so it is the final
                        // delay; the long cast drops the fraction of a second.
                        SendNotification((int)NotificationId.energy + heroIter, (long)period.TotalSeconds, 
                            CymeVik.Localization.LocalizedString("LOCAL_NOTIFICATION_ENERGY_TITLE"), 
                            string.Format(CymeVik.Localization.LocalizedString("LOCAL_NOTIFICATION_ENERGY_TEXT"), hero.HeroName),
                            new Color32(0x00, 0x00, 0x00, 0xFF), true, true, true, string.Empty, "app_icon");
                    }
                }
                // send talent notification
                {
                    if (heroIter < 10 && hero.IsUpgradingTalent())
                    {
                        TimeSpan remaining = new TimeSpan(0, 0, hero.UpgradingTalantRemainingTime());
                        // An upgrade with five minutes or less left gets no reminder.
                        if (remaining.TotalMinutes > 5)
                        {
                            SendNotification((int)NotificationId.talent + heroIter, (long)remaining.TotalSeconds, 
                                CymeVik.Localization.LocalizedString("LOCAL_NOTIFICATION_TALENT_TITLE"), 
                                string.Format(CymeVik.Localization.LocalizedString("LOCAL_NOTIFICATION_TALENT_TEXT"), hero.HeroName, hero.TalantName(hero.UpgradingTalantId)),
                                new Color32(0x00, 0x00, 0x00, 0xFF), true, true, true, string.Empty, "app_icon");
                        }
                    }
                }
                // send Daily notification
                foreach (Quest quest in hero.Quests.Values)
                {
                    if ((Quest.QuestPolicyFlags.daily & quest.Policy) != 0)
                    {
                        // Quest expiry is in server time, so the span is measured against the
                        // server clock and then added to the local time.
                        TimeSpan period = quest.Expire - Connection.ConnectionManager.Instance.GetServerTime();
                        DateTime notifyDate = curTime + period;
                        // There is no else branch here, so a time between 09:00 and 23:00 keeps
                        // the period computed above.
                        if (notifyDate.Hour >= 23)
                        {
                            period = notifyDate.Date.AddHours(33) - curTime;
                        }
                        else if(notifyDate.Hour < 9)
                        {
                            period = notifyDate.Date.AddHours(9) - curTime;
                        }

                        // Every daily quest of every hero is sent under the same daily id, with
                        // Quest.OneDaySeconds as the repeat argument.
                        SendRepeatingNotification((int)NotificationId.daily, (long)period.TotalSeconds, Quest.OneDaySeconds, 
                            CymeVik.Localization.LocalizedString("LOCAL_NOTIFICATION_DAILY_TITLE"),
                            CymeVik.Localization.LocalizedString("LOCAL_NOTIFICATION_DAILY_TEXT"),
                            new Color32(0x00, 0x00, 0x00, 0xFF), true, true, true, string.Empty, "app_icon");
                    }
                }
            }
        }

        // send idle notification
        for (int i = 0; i < IdleNotifyDeltas.Length; i++)
        {
            TimeSpan period = new TimeSpan(IdleNotifyDeltas[i], 0, 0);
            DateTime notifyDate = curTime + period;
            // Idle reminders land at 20:00. A target before 20:00 moves to 20:00 that day,
            // otherwise to 20:00 the next day (44 hours after that midnight). For example, 48
            // hours from Monday 15:00 is Wednesday 15:00, which becomes Wednesday 20:00.
            if (notifyDate.Hour < 20)
            {
                period = notifyDate.Date.AddHours(20) - curTime;
            }
            else
            {
                period = notifyDate.Date.AddHours(44) - curTime;
            }

            SendNotification((int)NotificationId.idle + i, (long)period.TotalSeconds, 
                CymeVik.Localization.LocalizedString("LOCAL_NOTIFICATION_IDLE_TITLE"),
                CymeVik.Localization.LocalizedString("LOCAL_NOTIFICATION_IDLE_TEXT"),
                new Color32(0x00, 0x00, 0x00, 0xFF), true, true, true, string.Empty, "app_icon");
        }
    }

    //-------------------------------------------------------------------------

    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string smallIcon = "app_icon")
    {
        // The delay goes from seconds to milliseconds and the message is passed twice. Flags
        // become 1 or 0, and the colour is packed as r*65536 + g*256 + b, so (255, 128, 0) gives
        // 16744448.
        AndroidJavaClass cls = new AndroidJavaClass(fullClassName);
        if (cls != null)
        {
            cls.CallStatic("SetNotification", id, unityClass, delay * 1000, title, message, message, sound ? 1 : 0, vibrate ? 1 : 0, lights ? 1 : 0, bigIcon, smallIcon, bgColor.r * 65536 + bgColor.g * 256 + bgColor.b);
        }   
        
    }

    /// <summary>
    /// Same conversions as SendNotification; timeout, which SetupNotifications fills with
    /// Quest.OneDaySeconds, is also scaled to milliseconds.
    /// </summary>
    public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string smallIcon = "app_icon")
    {
        AndroidJavaClass cls = new AndroidJavaClass(fullClassName);
        if (cls != null)
        {
            cls.CallStatic("SetRepeatingNotification", id, unityClass, delay * 1000, title, message, message, timeout * 1000, sound ? 1 : 0, vibrate ? 1 : 0, lights ? 1 : 0, bigIcon, smallIcon, bgColor.r * 65536 + bgColor.g * 256 + bgColor.b);
        }
    }

    public static void CancelNotification(int id)
    {
        AndroidJavaClass cls = new AndroidJavaClass(fullClassName);
        if (cls != null)
        {
            cls.CallStatic("CancelNotification", id);
        }
    }

    /// <summary>
    /// LocalNotificationReceiver passes true when the app pauses and false when it resumes.
    /// </summary>
    public static void SetNotificationsEnabled(bool enabled)
    {
        AndroidJavaClass cls = new AndroidJavaClass(fullClassName);
        if (cls != null)
        {
            cls.CallStatic("SetNotificationsEnabled", enabled);
        }
    }
}
