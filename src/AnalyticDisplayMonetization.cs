/*
 * Builds the monetization board of an analytics view. A coroutine gathers every user's sessions
 * from AnalyticsEngine.instance, sorts them by date and walks them once, grouping active users,
 * payers and revenue by day, by rolling week and by rolling month. A second pass per user turns
 * each purchase into minutes of cumulative play time. A third pass totals diamond spending per
 * action type, split by whether the user had already bought something. The results become summary
 * text rows and graphs made through inherited factory methods, and the helpers at the bottom map
 * product-name substrings to prices, pack numbers and labels.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using UnityEngine.Advertisements;

/// <summary>
/// Uses the inherited reload, getNewInfoStandard, getNewGraphicStandard and loaded members. Every
/// value it computes is local to one reload run, so it declares no fields of its own.
/// </summary>
public class AnalyticDisplayMonetization : AnalyticsBoardResult
{ 
    void Awake()
    {
       
    }

    /// <summary>
    /// Must run as a Unity coroutine, where each yield return 0 waits one frame. The work is split
    /// across frames at each yield, and the base reload is awaited in full before any engine data
    /// is read.
    /// </summary>
    public override IEnumerator reload()
    {
        yield return 0;
        yield return 0;
        yield return StartCoroutine(base.reload());
        List<User> userToCheck = AnalyticsEngine.instance.users;

        List<Session> allOrderedSessions = new List<Session>();
        // Flattens sessionsPerUser into one list. The date sort that follows is what lets the
        // single pass below close day, week and month buckets as the date moves forward.
        foreach (KeyValuePair<string, List<Session>> userSession in AnalyticsEngine.instance.sessionsPerUser)
        {
            allOrderedSessions.AddRange(userSession.Value);
        }
        allOrderedSessions = allOrderedSessions.OrderBy(c => c.date).ToList();
        
        // firstPayment and totalPayment are declared outside the session check but only filled
        // inside it. With no sessions, everything below is skipped and only loaded is set.
        List<int> firstPayment = new List<int>();
        Dictionary<string, List<int>> totalPayment = new Dictionary<string, List<int>>();
        if (allOrderedSessions.Count > 0)
        {
            DateTime dateFirstSession = allOrderedSessions.First().date;
            DateTime dateLastSession = allOrderedSessions.Last().date;
            // weekDate and monthDate mark where the current rolling week and month windows began.
            // Each window restarts at the session that overflows it, not at a calendar boundary.
            DateTime weekDate = allOrderedSessions.First().date;
            DateTime monthDate = allOrderedSessions.First().date;
            int dayOfYear = allOrderedSessions.First().date.DayOfYear;
            // Counts ItemBought actions per user id across all sessions. Its value sum divided by
            // its key count gives the buys-per-user row.
            Dictionary<string, int> payingUsersBuyCount = new Dictionary<string, int>();

            // Closed-bucket series. The same index in DPU, DAU, RPDAU, cumulatedDAU, cumulatedDPU
            // and DiamondPackPAU refers to the same day bucket, and WAU/RPWAU and MAU/RPMAU line
            // up the same way for weeks and months. Later loops index these lists in parallel.
            List<int> DPU = new List<int>();
            List<int> DAU = new List<int>();
            List<int> WAU = new List<int>();
            List<int> MAU = new List<int>();
            List<int> cumulatedDAU = new List<int>();
            List<int> cumulatedDPU = new List<int>();
            List<float> RPDAU = new List<float>();
            List<float> RPWAU = new List<float>();
            List<float> RPMAU = new List<float>();

            // Open buckets hold the distinct user ids of the period in progress. List.Contains
            // keeps them free of duplicates, at linear cost per check.
            List<string> actualDPU = new List<string>();
            List<string> actualDAU = new List<string>();
            List<string> actualWAU = new List<string>();
            List<string> actualMAU = new List<string>();
            // The two cumulative lists are never cleared, so their counts are the distinct users
            // and payers seen since the first session.
            List<string> actualcumulatedDAU = new List<string>();
            List<string> actualcumulatedDPU = new List<string>();
            float actualRPDAU = 0;
            float actualRPWAU = 0;
            float actualRPMAU = 0;
            // Per-day purchase counts of diamond and bundle items, keyed by the pack number from
            // getIndex.
            List<Dictionary<int,int>> DiamondPackPAU = new List<Dictionary<int, int>>();
            Dictionary<int, int> actualDiamondPackPAU = new Dictionary<int, int>();

            foreach (Session ses in allOrderedSessions)
            {
                // A day bucket closes only when a session's DayOfYear differs from the previous
                // one. Each stored day therefore had at least one session, so its DAU entry is at
                // least 1, and days without sessions get no entry at all.
                if (ses.date.DayOfYear != dayOfYear)
                {
                    DAU.Add(actualDAU.Count);
                    DPU.Add(actualDPU.Count);
                    RPDAU.Add(actualRPDAU);
                    cumulatedDAU.Add(actualcumulatedDAU.Count);
                    cumulatedDPU.Add(actualcumulatedDPU.Count);
                    // The stored dictionary is a separate snapshot taken before the open one is
                    // replaced, so each day keeps its own counts.
                    Dictionary<int, int> DPAUToClone = new Dictionary<int, int>();
                    foreach (KeyValuePair<int,int> kvp in actualDiamondPackPAU)
                    {
                        DPAUToClone.Add(kvp.Key, kvp.Value);
                    }
                    DiamondPackPAU.Add(DPAUToClone);
                    actualDAU.Clear();
                    actualDPU.Clear();
                    actualRPDAU = 0;
                    actualDiamondPackPAU = new Dictionary<int, int>();
                    dayOfYear = ses.date.DayOfYear;
                }

                // The week closes only when more than 7 days have passed since the window start.
                // Example: a window opened Monday 10:00 keeps a session at 10:00 the next Monday
                // (7.0 days), but a session at 10:01 closes it and opens a new window at 10:01.
                if ((ses.date - weekDate).TotalDays > 7)
                {
                    WAU.Add(actualWAU.Count);
                    RPWAU.Add(actualRPWAU);
                    actualWAU.Clear();
                    actualRPWAU = 0;
                    weekDate = ses.date;
                }
                // Same rule with a 30-day threshold, independent of the week window.
                if ((ses.date - monthDate).TotalDays > 30)
                {
                    MAU.Add(actualMAU.Count);
                    RPMAU.Add(actualRPMAU);
                    actualMAU.Clear();
                    actualRPMAU = 0;
                    monthDate = ses.date;
                }

                // Membership is updated after any bucket has closed, so the session that triggered
                // a close counts toward the new period.
                if (!actualcumulatedDAU.Contains(ses.userId))
                {
                    actualcumulatedDAU.Add(ses.userId);
                }
                if (!actualDAU.Contains(ses.userId))
                {
                    actualDAU.Add(ses.userId);
                }
                if (!actualWAU.Contains(ses.userId))
                {
                    actualWAU.Add(ses.userId);
                }
                if (!actualMAU.Contains(ses.userId))
                {
                    actualMAU.Add(ses.userId);
                }
                // Here only ItemBought actions carrying at least one value count as payments. The
                // first value is the product name, and an optional second value is a quantity.
                foreach (ActionSession ases in ses.actionsSession)
                {
                    if (ases.action == ActionSession.Actions.ItemBought && ases.actionValues.Count > 0)
                    {
                        if (!actualDPU.Contains(ses.userId))
                        {
                            actualDPU.Add(ses.userId);
                        }
                        if (!actualcumulatedDPU.Contains(ses.userId))
                        {
                            actualcumulatedDPU.Add(ses.userId);
                        }
                        if (!payingUsersBuyCount.ContainsKey(ses.userId))
                        {
                            payingUsersBuyCount.Add(ses.userId, 1);
                        }
                        else
                        {
                            payingUsersBuyCount[ses.userId]++;
                        }
                        // Revenue is price times quantity, with quantity 1 when there is no second
                        // value. int.Parse throws FormatException on a non-numeric quantity.
                        // Example: diamondpack2 with quantity 3 adds 6.99 × 3 = 20.97 to the day,
                        // week and month totals.
                        actualRPDAU += getPrice(ases.actionValues[0]) * int.Parse(ases.actionValues.Count < 2 ? "1" : ases.actionValues[1]);
                        actualRPWAU += getPrice(ases.actionValues[0]) * int.Parse(ases.actionValues.Count < 2 ? "1" : ases.actionValues[1]);
                        actualRPMAU += getPrice(ases.actionValues[0]) * int.Parse(ases.actionValues.Count < 2 ? "1" : ases.actionValues[1]);
                        // Pack counts rise by one per purchase action, whatever the quantity. A
                        // name containing diamond or bundle that matches no known pack is counted
                        // under index 0.
                        if (ases.actionValues[0].Contains("diamond") || ases.actionValues[0].Contains("bundle"))
                        {
                            if (actualDiamondPackPAU.ContainsKey(getIndex(ases.actionValues[0])))
                            {
                                actualDiamondPackPAU[getIndex(ases.actionValues[0])]++;
                            }
                            else
                            {
                                actualDiamondPackPAU[getIndex(ases.actionValues[0])] = 1;
                            }
                        }
                    }
                }
            }
            yield return 0;
            // Second pass, per user in connectionTime order. Users are taken from the user list,
            // so anyone without sessions adds nothing.
            List<User> userOrderedByTime = userToCheck.OrderBy(c => c.connectionTime).ToList();
            List<int> paymentPerUser = new List<int>();
            List<float> moneyPerUser = new List<float>();
            foreach (User u in userOrderedByTime)
            {
                float timetotal = 0;
                int totalBuy = 0;
                float totalmoney = 0;
                List<Session> ses = null;
                // Users missing from sessionsPerUser are skipped, so the indexer never throws
                // KeyNotFoundException.
                if(AnalyticsEngine.instance.sessionsPerUser.ContainsKey(u.userId)) { 
                ses = AnalyticsEngine.instance.sessionsPerUser[u.userId].OrderBy(c => c.date).ToList();
                bool hasMadeHisFirstPaiment = false;
                foreach (Session s in ses)
                {
                    for (int i = 0; i < s.actionsSession.Count; i++)
                    {
                        // Unlike the first pass, every ItemBought counts whatever its value count,
                        // so each one needs at least one value or actionValues[0] throws. The
                        // money total here ignores quantity.
                        if (s.actionsSession[i].action == ActionSession.Actions.ItemBought)
                        {
                            totalBuy++;
                            totalmoney += getPrice(s.actionsSession[i].actionValues[0]);
                            if (!hasMadeHisFirstPaiment)
                            {
                                hasMadeHisFirstPaiment = true;
                                    // Play time before this session plus the action's offset
                                    // inside it, divided by 60, then rounded half up by adding 0.5
                                    // and casting. Example: 300 earlier plus 150 gives 450 / 60 =
                                    // 7.5, plus 0.5 = 8.0, stored as 8.
                                    firstPayment.Add((int)((timetotal + s.actionsSession[i].time) / 60f + 0.5f));
                            }
                            if (!totalPayment.ContainsKey(s.userId))
                            {
                                totalPayment.Add(s.userId, new List<int>());
                            }
                                // Each purchase minute is appended in session date order, with
                                // timetotal only growing. The range loop further down takes each
                                // list's Last() as that user's latest minute.
                                totalPayment[s.userId].Add((int)((timetotal + s.actionsSession[i].time) / 60f + 0.5f));
                            }
                    }
                    // timetotal advances only after a session's actions have been read, so it
                    // holds the play time before the next session.
                    timetotal += s.length;
                }
   
                 
            }
                // Only users with at least one purchase or positive spend enter the distributions,
                // so zero never becomes a data point.
                if (totalBuy > 0)
                    paymentPerUser.Add(totalBuy);
                if (totalmoney > 0f)
                    moneyPerUser.Add(totalmoney);
            }
            // Mean over day buckets of revenue per active user. DAU entries are at least 1. With
            // no buckets the final division is 0/0 and gives NaN, which the display avoids by
            // checking DAU.Count. Example: days with revenue 10 and 20 over 5 and 10 users give (2
            // + 2) / 2 = 2.
            float averageARPDAU = 0f;
            for (int i = 0; i < RPDAU.Count; i++)
            {
                averageARPDAU += RPDAU[i] / DAU[i];
            }
            averageARPDAU /= RPDAU.Count;

            float averageARPWAU = 0f;
            for (int i = 0; i < RPWAU.Count; i++)
            {
                averageARPWAU += RPWAU[i] / WAU[i];
            }
            averageARPWAU /= RPWAU.Count;

            float averageARPMAU = 0f;
            for (int i = 0; i < RPMAU.Count; i++)
            {
                averageARPMAU += RPMAU[i] / MAU[i];
            }
            averageARPMAU /= RPMAU.Count;
            // Paying users and totalGain are read from each user's usedItems, not from session
            // actions. totalGain prices each item with getPrice.
            int payingUsersAv = userToCheck.Count(c => c.usedItems.Count() > 0);
            yield return 0;
            float totalGain = 0f;

            foreach (User user in userToCheck)
            {
                foreach (string item in user.usedItems)
                {
                    totalGain += getPrice(item);
                }
                
            }

            Dictionary<int, float> conversionRateGraph = new Dictionary<int, float>();
            Dictionary<int, float> payingUserGraph = new Dictionary<int, float>();
            Dictionary<int, float> LTVGraph = new Dictionary<int, float>();
            Dictionary<int, float> ARPPUGraph = new Dictionary<int, float>();
            Dictionary<int, float> DAUGraph = new Dictionary<int, float>();
            Dictionary<int, float> WAUGraph = new Dictionary<int, float>();
            Dictionary<int, float> MAUGraph = new Dictionary<int, float>();

            Dictionary<int, float> graphFirstPayment = new Dictionary<int, float>();
            Dictionary<int, float> graphPaymentUser = new Dictionary<int, float>();
            Dictionary<int, float> graphTotalMoney = new Dictionary<int, float>();
            Dictionary<int, float> graphAllPayment = new Dictionary<int, float>();
            Dictionary<int, Dictionary<string, float>> allPayment3D = new Dictionary<int, Dictionary<string, float>>();


            // Conversion rate per day bucket: cumulative distinct payers over cumulative distinct
            // users, as a percent. Example: 3 payers among 12 users gives 25.
            for (int i = 0; i < cumulatedDAU.Count; i++)
            {
                conversionRateGraph[i] = cumulatedDAU[i] == 0 ? 0 : ((float)cumulatedDPU[i] / (float)cumulatedDAU[i] *100);
            }
            for (int i = 0; i < DPU.Count; i++)
            {
                payingUserGraph[i] = (float)DPU[i];
            }


            // LTV per day is running revenue divided by cumulative distinct users. The running sum
            // is then reset and rebuilt to give ARPPU, with cumulative distinct payers as the
            // divisor.
            float cumulatedRPDAU = 0f;
            for (int i = 0; i < cumulatedDAU.Count; i++)
            {
                cumulatedRPDAU += RPDAU[i];
                LTVGraph[i] = cumulatedDAU[i] == 0 ? 0 : cumulatedRPDAU / cumulatedDAU[i];
            }

            cumulatedRPDAU = 0f;
            for (int i = 0; i < cumulatedDPU.Count; i++)
            {
                cumulatedRPDAU += RPDAU[i];
                ARPPUGraph[i] = cumulatedDPU[i] == 0 ? 0 : cumulatedRPDAU / cumulatedDPU[i];
            }
            for (int i = 0; i < DAU.Count; i++)
            {
                DAUGraph[i] = DAU[i] == 0 ? 0 : (RPDAU[i] / DAU[i]);
            }
            Dictionary<int, string> infoDateWAU = new Dictionary<int, string>();
            for (int i = 0; i < WAU.Count; i++)
            {
                WAUGraph[i] = WAU[i] == 0 ? 0 : (RPWAU[i] / WAU[i]);
                // The label is the first session date plus i weeks, in dd/MM form, computed from
                // the start date. Example: a first session on 3 March gives 17/03 for i = 2.
                infoDateWAU[i] = dateFirstSession.AddDays(i * 7).Day.ToString("00") + "/" + dateFirstSession.AddDays(i * 7).Month.ToString("00");
            }

            Dictionary<int, string> infoDateMAU = new Dictionary<int, string>();
            for (int i = 0; i < MAU.Count; i++)
            {
                MAUGraph[i] = MAU[i] == 0 ? 0 : (RPMAU[i] / MAU[i]);
                // Monthly labels use calendar months added to the first session date, in the same
                // dd/MM form.
                infoDateMAU[i] = dateFirstSession.AddMonths(i).Day.ToString("00") + "/" + dateFirstSession.AddMonths(i).Month.ToString("00");
            }
            if (firstPayment.Count > 0)
            {
                // One bar per minute, from 0 to the latest first-purchase minute. Each bar counts
                // the users whose first purchase fell in that minute, so minutes with none get 0.
                for (int i = 0; i <= firstPayment.Max(c => { return c; }); i++)
                {
                    graphFirstPayment[i] = firstPayment.Count(c => c == i);
                }
            }
            if (paymentPerUser.Count > 0)
            {
                // Starts at 1 because paymentPerUser holds only positive counts.
                for (int i = 1; i <= paymentPerUser.Max(c => c); i++)
                {
                    graphPaymentUser[i] = paymentPerUser.Count(c => c == i);
                }
            }
            if (moneyPerUser.Count > 0)
            {
                // Buckets are one unit wide: bucket i counts users whose total lies in [i, i+1).
                // The bound (int)(max + 1.5) adds a trailing bucket. Example: a maximum of 49
                // gives 50, so buckets 0 to 50.
                for (int i = 0; i <= (int)(moneyPerUser.Max(c => c) + 1.5f); i++)
                {
                    graphTotalMoney[i] = moneyPerUser.Count(c => c >= i && c < i + 1);
                }
            }

            if (totalPayment.Count > 0)
            {
                // Walks every minute up to the largest last-purchase minute of any payer.
                // listPayers holds the users who have a purchase at minute i.
                for (int i = 0; i <= totalPayment.Max(c => c.Value.Last()); i++)
                { 
                    int maxPurchase = 0;
                    IEnumerable<KeyValuePair<string, List<int>>> listPayers = totalPayment.Where(c => c.Value.Contains(i));
                    allPayment3D[i] = new Dictionary<string, float>();
                    if (listPayers.Count() > 0)
                    {
                        // IndexOf returns the first position of this minute in a user's list, so j
                        // is which of that user's purchases it was. Two purchases in the same
                        // minute count once, under the earlier number. Example: minutes [2, 5, 5]
                        // place this user at minute 5 under Purchase n°2 only.
                        maxPurchase = listPayers.Max(c => c.Value.IndexOf(i)) + 1;
                       

                        for (int j = 0; j < maxPurchase; j++)
                        {
                            int listPayersCount = listPayers.Count(c => c.Value.IndexOf(i) == j);
                            if (listPayersCount > 0)
                                allPayment3D[i].Add("Purchase n°" + (j + 1), listPayersCount);
                         }

                        
                    }
                    // listPayers is a deferred LINQ query, so it is re-run on each Count and Max
                    // call.
                    graphAllPayment[i] = listPayers.Count();
                }
            }
            yield return 0;
            AnalyticsInfoStandard ais = getNewInfoStandard();
            // goToPercent works in float, so zero users gives NaN rather than an exception.
            ais.setInfo("Conversion rate total", goToPercent(payingUsersAv, userToCheck.Count).ToString("0.00") + "%");
            ais = getNewInfoStandard();
            ais.setInfo("Paying users", payingUsersAv + " (out of " + userToCheck.Count + ")");
            ais = getNewInfoStandard();
            // Total ItemBought actions divided by the number of users who made any. With no payers
            // this is 0/0 and prints NaN.
            ais.setInfo("Buys per user", ((float) payingUsersBuyCount.Sum(c => c.Value) / (float)payingUsersBuyCount.Count()).ToString("0.0"));
            ais = getNewInfoStandard();
            ais.setInfo("Average LTV", (totalGain /userToCheck.Count).ToString("0.000") + "u");
            ais = getNewInfoStandard();
            // Spend per paying user, scaled to a monthly figure. The span in days is divided by 30
            // and floored at 1, so shorter data counts as one month. Example: a 90-day span gives
            // 3, so 30 per payer shows as 10 u / month.
            ais.setInfo("Average Revenue per Paying Users", ((totalGain / (float)payingUsersAv) / (Mathf.Max(1f,(float)(dateLastSession-dateFirstSession).TotalDays/30f))).ToString("0.000") + "u / month");
            ais = getNewInfoStandard();
            ais.setInfo("Average Revenue per DAU", DAU.Count > 0 ? averageARPDAU.ToString("0.000") : "No datas !");
            ais = getNewInfoStandard();
            ais.setInfo("Average Revenue per WAU", WAU.Count > 0 ? averageARPWAU.ToString("0.000") : "No datas !");
            ais = getNewInfoStandard();
            ais.setInfo("Average Revenue per MAU", MAU.Count > 0 ? averageARPMAU.ToString("0.000") : "No datas !");

            yield return 0;

            // All four action dictionaries are seeded with 0 for every action the switch uses as a
            // key. Without this, the += and ++ below would throw KeyNotFoundException.
            Dictionary<ActionSession.Actions, int> diamondPerAction = new Dictionary<ActionSession.Actions, int>();
            diamondPerAction.Add(ActionSession.Actions.BoatRez, 0);
            diamondPerAction.Add(ActionSession.Actions.MedalsBought, 0);
            diamondPerAction.Add(ActionSession.Actions.ResearchBought, 0);
            diamondPerAction.Add(ActionSession.Actions.WorkerBought, 0);
            diamondPerAction.Add(ActionSession.Actions.WorkerBoost, 0);
            diamondPerAction.Add(ActionSession.Actions.CanBought, 0);
            diamondPerAction.Add(ActionSession.Actions.ResearchBoost, 0);
            diamondPerAction.Add(ActionSession.Actions.ResearchResourcesBought, 0);
            diamondPerAction.Add(ActionSession.Actions.LifeguardBought, 0);
            int numberOfDiamondUsed = 0;

            Dictionary<ActionSession.Actions, int> countPerAction = new Dictionary<ActionSession.Actions, int>();
            countPerAction.Add(ActionSession.Actions.BoatRez, 0);
            countPerAction.Add(ActionSession.Actions.MedalsBought, 0);
            countPerAction.Add(ActionSession.Actions.ResearchBought, 0);
            countPerAction.Add(ActionSession.Actions.WorkerBought, 0);
            countPerAction.Add(ActionSession.Actions.WorkerBoost, 0);
            countPerAction.Add(ActionSession.Actions.CanBought, 0);
            countPerAction.Add(ActionSession.Actions.ResearchBoost, 0);
            countPerAction.Add(ActionSession.Actions.ResearchResourcesBought, 0);
            countPerAction.Add(ActionSession.Actions.LifeguardBought, 0);
            int numberOfUse = 0;

            Dictionary<ActionSession.Actions, int> diamondPerActionAfterBougth = new Dictionary<ActionSession.Actions, int>();
            diamondPerActionAfterBougth.Add(ActionSession.Actions.BoatRez, 0);
            diamondPerActionAfterBougth.Add(ActionSession.Actions.MedalsBought, 0);
            diamondPerActionAfterBougth.Add(ActionSession.Actions.ResearchBought, 0);
            diamondPerActionAfterBougth.Add(ActionSession.Actions.WorkerBought, 0);
            diamondPerActionAfterBougth.Add(ActionSession.Actions.WorkerBoost, 0);
            diamondPerActionAfterBougth.Add(ActionSession.Actions.CanBought, 0);
            diamondPerActionAfterBougth.Add(ActionSession.Actions.ResearchBoost, 0);
            diamondPerActionAfterBougth.Add(ActionSession.Actions.ResearchResourcesBought, 0);
            diamondPerActionAfterBougth.Add(ActionSession.Actions.LifeguardBought, 0);
            int numberOfDiamondUsedDuringPaymentSessions = 0;

            Dictionary<ActionSession.Actions, int> countActionAfterBougth = new Dictionary<ActionSession.Actions, int>();
            countActionAfterBougth.Add(ActionSession.Actions.BoatRez, 0);
            countActionAfterBougth.Add(ActionSession.Actions.MedalsBought, 0);
            countActionAfterBougth.Add(ActionSession.Actions.ResearchBought, 0);
            countActionAfterBougth.Add(ActionSession.Actions.WorkerBought, 0);
            countActionAfterBougth.Add(ActionSession.Actions.WorkerBoost, 0);
            countActionAfterBougth.Add(ActionSession.Actions.CanBought, 0);
            countActionAfterBougth.Add(ActionSession.Actions.ResearchBoost, 0);
            countActionAfterBougth.Add(ActionSession.Actions.ResearchResourcesBought, 0);
            countActionAfterBougth.Add(ActionSession.Actions.LifeguardBought, 0);
            int numberOfUseDuringPaymentSession = 0;

            // Third pass: diamond spending per action type. itemBought turns true at a user's
            // first ItemBought and stays true through that user's later sessions, so the
            // after-bought totals cover everything from the first purchase on. The flag starts
            // false again for each user.
            foreach (User u in AnalyticsEngine.instance.users.Where(c => AnalyticsEngine.instance.sessionsPerUser.ContainsKey(c.userId)))
            {
                bool itemBought = false;
                foreach (Session s in AnalyticsEngine.instance.sessionsPerUser[u.userId].OrderBy(c => c.date).ToList())
                {

                    foreach (ActionSession ses in s.actionsSession)
                    {
                        switch (ses.action)
                        {
                            case ActionSession.Actions.BoatRez:
                                // BoatRez counts only when a fourth value equal to "1" is present,
                                // and its cost is the third value.
                                if (ses.actionValues.Count > 3 && ses.actionValues[3] == "1")
                                {
                                    int cost = int.Parse(ses.actionValues[2]);
                                    diamondPerAction[ses.action] += cost;
                                    countPerAction[ses.action]++;
                                    numberOfDiamondUsed+=cost;
                                    numberOfUse ++;

                                    if(itemBought)
                                    {
                                        diamondPerActionAfterBougth[ses.action] += cost;
                                        countActionAfterBougth[ses.action]++; numberOfDiamondUsedDuringPaymentSessions += cost;
                                        numberOfUseDuringPaymentSession++;
                                    }
                                }
                                break;
                            case ActionSession.Actions.MedalsBought:
                                countPerAction[ses.action]++;
                                numberOfUse++;
                                if (itemBought)
                                {
                                    countActionAfterBougth[ses.action]++;
                                    numberOfUseDuringPaymentSession++;
                                }
                                // The medal cost comes from the second value when present;
                                // otherwise a fixed 175 is charged.
                                if (ses.actionValues.Count >= 2)
                                {
                                    int cost = int.Parse(ses.actionValues[1]);
                                    diamondPerAction[ses.action] += cost;
                                    numberOfDiamondUsed += cost;
                                    if (itemBought)
                                    {
                                        diamondPerActionAfterBougth[ses.action] += cost;
                                        numberOfDiamondUsedDuringPaymentSessions += cost;
                                    }
                                }
                                else
                                {
                                    diamondPerAction[ses.action] += 175;
                                    numberOfDiamondUsed += 175;
                                    if (itemBought)
                                    {
                                        diamondPerActionAfterBougth[ses.action] += 175;
                                        numberOfDiamondUsedDuringPaymentSessions += 175;
                                    }
                                }
                                break; 
                            case ActionSession.Actions.ResearchBought:
                                countPerAction[ses.action]++;
                                numberOfUse++;
                                // A ResearchBought with fewer than two values still counts as a
                                // use but adds no cost.
                                if (ses.actionValues.Count >= 2)
                                {
                                    int cost = int.Parse(ses.actionValues[1]);
                                    diamondPerAction[ses.action] += cost;
                                    numberOfDiamondUsed+=cost;
                                    if (itemBought)
                                    {
                                        diamondPerActionAfterBougth[ses.action] += cost;
                                        numberOfDiamondUsedDuringPaymentSessions += cost;
                                    }
                                }
                                if (itemBought)
                                {
                                    countActionAfterBougth[ses.action]++;
                                    numberOfUseDuringPaymentSession++;
                                }
                                break;
                            case ActionSession.Actions.ResearchResourcesBought:
                                // This case and the next two read the second value without
                                // checking the count, so each action needs at least two values or
                                // the index throws and the coroutine stops.
                                int resourcesCost = int.Parse(ses.actionValues[1]);
                                diamondPerAction[ses.action] += resourcesCost;
                                countPerAction[ses.action]++;
                                numberOfDiamondUsed+=resourcesCost;
                                numberOfUse++;
                                
                                if (itemBought)
                                {
                                    diamondPerActionAfterBougth[ses.action] += resourcesCost;
                                    countActionAfterBougth[ses.action]++;
                                    numberOfDiamondUsedDuringPaymentSessions+=resourcesCost;
                                    numberOfUseDuringPaymentSession++;
                                }
                                break;
                            case ActionSession.Actions.ResearchBoost:
                                int boostCost = int.Parse(ses.actionValues[1]);
                                diamondPerAction[ses.action] += boostCost;
                                countPerAction[ses.action]++;
                                numberOfDiamondUsed += boostCost;
                                numberOfUse++;
                                if (itemBought)
                                {
                                    diamondPerActionAfterBougth[ses.action] += boostCost;
                                    countActionAfterBougth[ses.action]++;
                                    numberOfDiamondUsedDuringPaymentSessions+=boostCost;
                                    numberOfUseDuringPaymentSession++;
                                }
                                break;
                            case ActionSession.Actions.WorkerBought:
                                int workerCost = int.Parse(ses.actionValues[1]);
                                diamondPerAction[ses.action] += workerCost;
                                countPerAction[ses.action]++;
                                    numberOfDiamondUsed += workerCost;
                                numberOfUse++;
                                if (itemBought)
                                {
                                    diamondPerActionAfterBougth[ses.action] += workerCost;
                                    countActionAfterBougth[ses.action]++;
                                    numberOfDiamondUsedDuringPaymentSessions += workerCost;
                                    numberOfUseDuringPaymentSession++;
                                }
                                break;
                            case ActionSession.Actions.WorkerBoost:
                                // WorkerBoost carries no cost value and counts as one diamond per
                                // use.
                                diamondPerAction[ses.action] ++;
                                countPerAction[ses.action]++;
                                numberOfDiamondUsed++;
                                numberOfUse++;
                                if (itemBought)
                                {
                                    diamondPerActionAfterBougth[ses.action]++;
                                    countActionAfterBougth[ses.action]++;
                                    numberOfDiamondUsedDuringPaymentSessions++;
                                    numberOfUseDuringPaymentSession++;
                                }
                                break;
                            case ActionSession.Actions.CanBought:
                                // CanBought reads its cost from the third value and needs at least
                                // three values.
                                int cansCost = int.Parse(ses.actionValues[2]);
                                diamondPerAction[ses.action] += cansCost;
                                numberOfDiamondUsed += cansCost;
                                numberOfUse++;
                                if (itemBought)
                                {
                                    diamondPerActionAfterBougth[ses.action] += cansCost;
                                    countActionAfterBougth[ses.action]++;
                                    numberOfDiamondUsedDuringPaymentSessions+=cansCost;
                                    numberOfUseDuringPaymentSession++;
                                }
                                break;
                            case ActionSession.Actions.LifeguardBought:
                                // LifeguardBought reads its cost from the first value.
                                int lifeguardCost = int.Parse(ses.actionValues[0]);
                                diamondPerAction[ses.action] += lifeguardCost;
                                countPerAction[ses.action]++;
                                numberOfDiamondUsed+=lifeguardCost;
                                numberOfUse++;
                                if (itemBought)
                                {
                                    diamondPerActionAfterBougth[ses.action] += lifeguardCost;
                                    countActionAfterBougth[ses.action]++;
                                    numberOfDiamondUsedDuringPaymentSessions += lifeguardCost;
                                    numberOfUseDuringPaymentSession++;
                                }
                                break;
                            case ActionSession.Actions.ItemBought:
                                // The first purchase adds one to numberOfUseDuringPaymentSession
                                // before the flag is set; later purchases add nothing.
                                if (!itemBought)
                                    {
                                        numberOfUseDuringPaymentSession++;
                                    }
                                itemBought = true;
                                break;
                        }
                    }
                }
            }
            yield return 0;
            yield return 0;
            
            // The dated graphs take index-keyed series along with the first and last session
            // dates. The WAU and MAU graphs also pass the label dictionaries built above.
            speedGraphDateConstruct("Evolution of convertion rate during time","Date","","Users converted","%", dateFirstSession,dateLastSession,conversionRateGraph);
            speedGraphDateConstruct("Paying users during time", "Date", "", "Payers", "users", dateFirstSession, dateLastSession, payingUserGraph);
            speedGraphDateConstruct("Evolution of LTV during time", "Date", "", "LTV", "u",  dateFirstSession, dateLastSession, LTVGraph);
            speedGraphDateConstruct("Evolution of ARPPU during time", "Date", "", "Revenues","u", dateFirstSession, dateLastSession, ARPPUGraph);
            speedGraphDateConstruct("Evolution of Revenues from DAU", "Date", "", "Revenues","u", dateFirstSession, dateLastSession, DAUGraph);
            speedGraphDateConstructStaticInfo("Evolution of Revenues from WAU", "Date", "", "Revenues", "u",dateFirstSession, dateLastSession, WAUGraph,infoDateWAU);
            speedGraphDateConstructStaticInfo("Evolution of Revenues from MAU","Date", "", "Revenues", "u",dateFirstSession, dateLastSession,MAUGraph,infoDateMAU);

            speedGraphConstruct("First buy time", "Play time", "mn" ,"Buyers", "users", graphFirstPayment);
            speedGraphConstruct("Number of purchase repartition", "Purchase count","","Buyers", "users",graphPaymentUser);
            speedGraphConstruct("Revenue repartition per paying users", "Revenues", "u","Buyers", "users", graphTotalMoney);
            


            // Stacked graph: graphAllPayment holds the payer total per minute, and allPayment3D
            // splits each total by purchase number.
            AnalyticsGraphicStandard ags = getNewGraphicStandard();
            ags.init("Time of buy with occurence", "Play time", "mn", "Payers", "users","icongold");
            ags.setMultidimentionalDatas(graphAllPayment,allPayment3D,true);
            ags.setCompressionMethod(AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod.ADDITION);
            ags.calc(true);

            Dictionary<int, string> diamondPackDesc = new Dictionary<int, string>();
            // Labels 0 to 6 match the values getIndex can return, with 0 shown as unknown.
            int maxPack = 7;
            for(int i = 0; i < maxPack; i++)
            {
                diamondPackDesc[i] = getItem(i);
            }
            // Three passes sum the most recent 1, 7 and 30 day buckets of DiamondPackPAU for packs
            // 1 to 6, so pack 0 is left out. The bounds check stops early when fewer buckets
            // exist. Example: with 5 buckets, the 7- and 30-bucket windows both sum all 5.
            for(int i = 0; i < 3; i++)
            {
                Dictionary<int, float> sumPacks = new Dictionary<int, float>();
                 for(int j = 1; j < maxPack; j++)
                 {
                    if(!sumPacks.ContainsKey(j))
                        sumPacks[j] = 0;
                    for(int h=0; h<(i==0? 1:i == 1? 7 : 30); h++)
                        {
                            if(DiamondPackPAU.Count -1 -h >=0 && DiamondPackPAU[DiamondPackPAU.Count - 1 - h].ContainsKey(j))
                            {
                                sumPacks[j] += DiamondPackPAU[DiamondPackPAU.Count - 1 - h][j];
                            }
                    }
                    }
                ags = getNewGraphicStandard();
                ags.init("Diamond Pack per " + (i==0? "DAU" : i == 1? "WAU" : "MAU"), "", "", "Pack buyed", "pack","icondiamond");
                ags.setDatas(sumPacks);
                ags.setStaticInfos(diamondPackDesc,false);
                ags.setColorMethod(AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.NoRed);
                ags.calc(true);
            }

            
        }

        // Set whether or not any session existed.
        loaded = true;
        yield return 0;

    }

    /// <summary>
    /// Builds one graph from index-keyed values, using ADDITION compression and MaxIsBest
    /// colouring, then calls calc(true).
    /// </summary>
    public void speedGraphConstruct(string title, string xAxis, string xAxisUnit, string yAxis, string yAxisUnit, Dictionary<int, float> graphValue)
    {
        AnalyticsGraphicStandard ags = getNewGraphicStandard();
        ags.init(title, xAxis, xAxisUnit, yAxis, yAxisUnit, "icongold");
        ags.setDatas(graphValue);
        ags.setCompressionMethod(AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod.ADDITION);
        ags.setColorMethod(AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.MaxIsBest);
        ags.calc(true);
    }
    /// <summary>
    /// Dated variant: passes the series together with the start and end dates through
    /// setTimedDatas, with no compression.
    /// </summary>
    public void speedGraphDateConstruct(string title, string xAxis, string xAxisUnit, string yAxis, string yAxisUnit, DateTime start, DateTime end, Dictionary<int, float> graphValue)
    {
        AnalyticsGraphicStandard ags = getNewGraphicStandard();
        ags.init(title, xAxis, xAxisUnit, yAxis, yAxisUnit, "icongold");
        ags.setTimedDatas(graphValue, start, end);
        ags.setCompressionMethod(AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod.NONE);
        ags.setColorMethod(AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.MaxIsBest);
        ags.calc(true);
    }
    /// <summary>
    /// Same as the dated helper, plus setStaticInfos to attach a label per index, such as the dd/MM
    /// strings.
    /// </summary>
    public void speedGraphDateConstructStaticInfo(string title, string xAxis, string xAxisUnit, string yAxis, string yAxisUnit, DateTime start, DateTime end, Dictionary<int, float> graphValue, Dictionary<int, string> staticInfo)
    {
        AnalyticsGraphicStandard ags = getNewGraphicStandard();
        ags.init(title, xAxis, xAxisUnit, yAxis, yAxisUnit, "icongold");
        ags.setTimedDatas(graphValue, start, end);
        ags.setStaticInfos(staticInfo,false);
        ags.setCompressionMethod(AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod.NONE);
        ags.setColorMethod(AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.MaxIsBest);
        ags.calc(true);
    }
    /// <summary>
    /// Float division: a b of zero gives infinity or NaN, not an exception.
    /// </summary>
    public float goToPercent(float a, float b)
    {
        return a / b * 100;
    }

    /// <summary>
    /// Prices by substring, tested in a fixed order where the first match wins. Anything unmatched
    /// is worth 0 and adds nothing to revenue.
    /// </summary>
    public float getPrice(string item)
    {
        if (item.Contains("diamondpack1"))
        {
            return 2.99f;
        }
        else if (item.Contains("diamondpack2"))
        {
             return 6.99f;
        }
        else if (item.Contains("diamondpack3"))
        {
            return 49f;
        }
        else if (item.Contains("diamondpack4"))
        {
            return 19.99f;
        }
        else if (item.Contains("diamondpack5"))
        {
            return 99.99f;
        }
        else if (item.Contains("bundlepack1a"))
        {
            return 4.99f;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Pack number, tested in the same substring order as getPrice. 0 means no known pack and falls
    /// outside the summed range of the pack graphs.
    /// </summary>
    public int getIndex(string item)
    {
        if (item.Contains("diamondpack1"))
        {
            return 1;
        }
        else if (item.Contains("diamondpack2"))
        {
            return 2;
        }
        else if (item.Contains("diamondpack3"))
        {
            return 3;
        }
        else if (item.Contains("diamondpack4"))
        {
            return 4;
        }
        else if (item.Contains("diamondpack5"))
        {
            return 5;
        }
        else if (item.Contains("bundlepack1a"))
        {
            return 6;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Display label for a pack number as returned by getIndex. Anything outside 1 to 6 is unknown.
    /// </summary>
    public string getItem(int index)
    { switch (index)
        {
            case 0:
                return "unknown";
            case 1:
                return "Pack 1";
            case 2:
                return "Pack 2";
            case 3:
                return "Pack 3";
            case 4:
                return "Pack 4";
            case 5:
                return "Pack 5";
            case 6: return "Bundle 1A";
            default:
                return "unknown";
        }
    }

    /// <summary>
    /// Icon name for a pack number, using the same numbering as getItem.
    /// </summary>
    public string getItemPicto(int index)
    {
        switch (index)
        {
            case 0:
                return "unknown";
            case 1:
                return "icondiamond01";
            case 2:
                return "icondiamond02";
            case 3:
                return "icondiamond03";
            case 4:
                return "icondiamond04";
            case 5:
                return "icondiamond05";
            case 6:
                return "charatrader";
            default:
                return "unknown";
        }
    }
}
