/*
 * Runs the HUD for one lifeguard swimmer: a countdown bar while the lifeguard at index id is
 * working, a take-buoy button once its working time has run out, and a give-buoy button when
 * visiting a friend's island. Start reads id, subscribes to events and runs LateStart, which waits
 * for Player's buoysManager, hides every widget and then turns on only what the current state
 * needs; the refresh-buoy event runs it again. refreshTimeEnd computes the end time and hands off
 * to refreshTimeSwimmer, which repeats each second through InvokeRepeating to update the text and
 * hide the bar when work stops. giveBuoy and takeBuoy change the local buoy count and lifeguard
 * state right after sending their server request, without waiting for a reply.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

public class SwimmerPanel : MonoBehaviour
{
    /// <summary>
    /// Index into Player.instance.buoysManager.lifeguards, and the swimmer index passed to
    /// SwimmerManager animations.
    /// </summary>
    public int id;
    public GameObject timeBar;
    public Text timeText;
    /// <summary>
    /// Lifeguard start date plus the base buoy duration; only refreshTimeEnd sets it, so it keeps
    /// the default DateTime until then.
    /// </summary>
    public DateTime timeEnd;
    public Animation canBonus;
    public Animation buttonGiveBuoy;
    public Animation buttonTakeBuoy;
    public Animation buoyBonus;

    /// <summary>
    /// Stays true until LateStart has finished its first setup, so onRefreshBuoy cannot start a
    /// second setup before the first has run.
    /// </summary>
    private bool notStartedYet = true;

    // Use this for initialization
    void Start()
    {
        // The master object's name must parse as an integer, or int.Parse throws; a master named
        // "2" binds this panel to lifeguards[2].
        id = int.Parse(GetComponent<HudSlave>().hudMaster46.gameObject.name);
        StartCoroutine(LateStart());
        // Both handlers are removed in OnDestroy so the shared event object holds no reference to
        // a destroyed panel.
        Events.instance.RefreshBuoyDisplayEvent += onRefreshBuoy;
        Events.instance.PlayEnergyOnPauseEvent += refreshTimeSwimmer;
    }

    void OnDestroy()
    {
        Events.instance.RefreshBuoyDisplayEvent -= onRefreshBuoy;
        Events.instance.PlayEnergyOnPauseEvent -= refreshTimeSwimmer;
    }

    public void onRefreshBuoy()
    {
        // Unity cannot start a coroutine on an inactive GameObject, so refreshes are ignored while
        // hidden or before the first setup.
        if( notStartedYet == false && gameObject.activeInHierarchy)
        {
            StartCoroutine(LateStart());
        }
    }

    public IEnumerator LateStart()
    {
        // Waits one frame, then keeps polling each frame until the buoy manager exists, because
        // every later step reads it.
        yield return 0;

        while (Player.instance.buoysManager == null)
        {
            yield return 0;
        }

        // Everything is hidden first so a rerun starts from a clean state; the branches below turn
        // on only what applies.
        timeBar.SetActive(false);
        canBonus.gameObject.SetActive(false);
        buttonGiveBuoy.gameObject.SetActive(false);
        buttonTakeBuoy.gameObject.SetActive(false);
        buoyBonus.gameObject.SetActive(false);

        refreshTimeEnd();

        SwimmerManager.instance.doAnim(UnityEngine.Random.value > 0.5f ? "idle1" : "idle2", id, true);

        if (SocialManager.instance.isVisitingFriend)
        {
            timeBar.SetActive(false);

            // The give button appears only on the swimmer chosen for giving, while the visited
            // player's buoyGiven list is below the daily limit and does not yet hold this player's
            // id. The per-second countdown is stopped first.
            if (id == SwimmerManager.instance.givenSwimmerSelected
                &&  SocialManager.instance.orignalPlayerBuoy.buoyGiven.Count < Player.instance.maxBuoyPerDay
                && !SocialManager.instance.orignalPlayerBuoy.buoyGiven.Contains(Player.instance.userData.userId))
            {
                if (IsInvoking("refreshTimeSwimmer"))
                {
                    CancelInvoke("refreshTimeSwimmer");
                }
                buttonGiveBuoy.gameObject.SetActive(true);
            }
        }
        else if(Player.instance.buoysManager.lifeguards.Count > id)
        {
            // Shows the take button once start plus duration is already before server time; a
            // lifeguard started at 10:00 with a 60-minute duration is ready at server time 11:05.
            if (Player.instance.buoysManager.lifeguards[id].isWorking && DateTime.Compare(Player.instance.buoysManager.lifeguards[id].dateStartConstruct.AddMinutes(Player.instance.getBaseBuoyDurationInMinutes()), Player.instance.getServerTime()) < 0)
            {
                timeBar.SetActive(false);
                buttonTakeBuoy.gameObject.SetActive(true);
            }
        }

        notStartedYet = false;

        // ResourcesGUI may not exist yet, hence the null check.
        if(ResourcesGUI.instance != null)
            ResourcesGUI.instance.refreshBuoys();


        // A random 0.5 to 3 second delay keeps swimmers from animating in sync; the next idle clip
        // matches whether the countdown bar is showing.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 3f));

        if(timeBar.activeInHierarchy)
        {
            SwimmerManager.instance.doAnim("idle2buoy", id, false);
        }
        else
        {
            SwimmerManager.instance.doAnim("idle2", id, false);
        }
    }

    /// <summary>
    /// Does nothing when id is past the end of the lifeguard list. Outside a visit, an elapsed
    /// working lifeguard switches straight to the take button; refreshTimeSwimmer then decides
    /// whether a countdown is needed.
    /// </summary>
    public void refreshTimeEnd()
    {
        if (Player.instance.buoysManager.lifeguards.Count > id)
        {
            timeEnd = Player.instance.buoysManager.lifeguards[id].dateStartConstruct.AddMinutes(Player.instance.getBaseBuoyDurationInMinutes());

            if (!SocialManager.instance.isVisitingFriend)
            {
                if (Player.instance.buoysManager.lifeguards.Count > id)
                {
                    if (Player.instance.buoysManager.lifeguards[id].isWorking && DateTime.Compare(Player.instance.buoysManager.lifeguards[id].dateStartConstruct.AddMinutes(Player.instance.getBaseBuoyDurationInMinutes()), Player.instance.getServerTime()) <= 0)
                    {
                        timeBar.SetActive(false);
                        buttonTakeBuoy.gameObject.SetActive(true);
                    }
                }
            }

            refreshTimeSwimmer();
        }
    }

    /// <summary>
    /// Runs on the visited island: sends the gift to the server, plays the bonus animation and
    /// raises the local buoy count, capped at getMaxBuoys. The notification is only queued;
    /// TipPopupManager shows it when it flushes its custom notification queue.
    /// </summary>
    public void giveBuoy()
    {
        ServerManager.instance.sendGiveBuoy();
        buttonGiveBuoy.gameObject.SetActive(false);
        canBonus.gameObject.SetActive(true);
        canBonus.Play();
        if (Player.instance.buoysManager.count < Player.instance.getMaxBuoys())
        {
            Player.instance.buoysManager.count++;
        }
        ResourcesGUI.instance.buoyQuantity.text = Player.instance.buoysManager.count.ToString();

        SwimmerManager.instance.doAnim("takebuoy", SwimmerManager.instance.givenSwimmerSelected, false);
        SocialManager.instance.giveABuoy = true;

        TipPopupManager.instance.addCustomNotifToQueue(new CustomTip("iconcanette", String.Empty, GameLocalization.instance.Get("Notif_Event_BuoyGain").Replace("_USERNAME",StringUtils.UppercaseFirst(Player.instance.userData.userDisplayName) )));

        if (ResourcesGUI.instance != null)
            ResourcesGUI.instance.refreshBuoys();
    }

    /// <summary>
    /// Collects the finished lifeguard's buoy, then restarts the lifeguard only if the new count
    /// plus the lifeguards still working stays below the maximum. With a maximum of 3, a count of 2
    /// and no other working lifeguard gives 2 + 0 &lt; 3, so it restarts at server time; with one
    /// other working it gives 3 and it stays idle.
    /// </summary>
    public void takeBuoy()
    {
        ServerManager.instance.sendAddBuoy(id);

        if (Player.instance.buoysManager.count < Player.instance.getMaxBuoys())
        {
            Player.instance.buoysManager.count++;
        }

        buttonTakeBuoy.gameObject.SetActive(false);
        buoyBonus.gameObject.SetActive(true);
        buoyBonus.Play();

        // Cleared before the count below so this lifeguard is not counted among the working ones.
        Player.instance.buoysManager.lifeguards[id].isWorking = false;

        //  true < 3 - guard working
        if (Player.instance.buoysManager.count + Player.instance.buoysManager.lifeguards.FindAll(delegate (Lifeguard c){
            return c.isWorking;
        }).Count
            < Player.instance.getMaxBuoys() )
        {
            Player.instance.buoysManager.lifeguards[id].isWorking = true;
            Player.instance.buoysManager.lifeguards[id].dateStartConstruct = Player.instance.getServerTime();
        }
        else
        {
            Player.instance.buoysManager.lifeguards[id].isWorking = false;
        }
        refreshTimeEnd();

        if (ResourcesGUI.instance != null)
            ResourcesGUI.instance.refreshBuoys();
    }

    /// <summary>
    /// Called directly, each second through InvokeRepeating, and by the PlayEnergyOnPause event.
    /// While the end time is still ahead, the lifeguard works and no visit is running, it shows the
    /// bar and starts the repeat once; otherwise a visible bar is either rechecked through
    /// refreshTimeEnd, if the lifeguard still works, or hidden with the repeat stopped.
    /// </summary>
    public void refreshTimeSwimmer()
    {
        if (timeEnd.Year < 2030 && DateTime.Compare(timeEnd, Player.instance.getServerTime()) > 0 && Player.instance.buoysManager.lifeguards[id].isWorking && !SocialManager.instance.isVisitingFriend)
        {
            if (timeBar.activeInHierarchy == false)
            {
                timeBar.SetActive(true);
                if (!IsInvoking("refreshTimeSwimmer"))
                {
                    InvokeRepeating("refreshTimeSwimmer", 0f, 1f);
                }
                SwimmerManager.instance.doAnim("idle1buoy", id, true);
            }

            // Remaining seconds until timeEnd; an end of 11:00 at server time 10:58:30 gives 90.
            timeText.text = TimeFormatter.formatTime((timeEnd - Player.instance.getServerTime()).TotalSeconds);

        }
        else
        {
            if (timeBar.activeInHierarchy == true)
            {
                if (Player.instance.buoysManager.lifeguards[id].isWorking)
                {
                    refreshTimeEnd();
                }
                else
                {
                    if (IsInvoking("refreshTimeSwimmer"))
                    {
                        CancelInvoke("refreshTimeSwimmer");
                    }
                    timeBar.SetActive(false);
                    SwimmerManager.instance.doAnim("idle1", id, true);
                }
            }
        }
    }
}
