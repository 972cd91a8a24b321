/*
 * Runs server maintenance routines in cycles. Routines are registered by name, with their
 * arguments, in one of three frequency dictionaries. Each startNextRoutine call sends at most one
 * message of the current frequency that has not gone out yet, over the PlayerIO connection. Once
 * every routine of that frequency has been sent, the cycle moves to medium or low frequency
 * depending on the count of high-frequency cycles. Otherwise it returns to high frequency and
 * waits until timeBetween2HF seconds have passed since the last high-frequency start.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using PlayerIOClient;

public class ServerTasksManager : MonoBehaviour {

    private static ServerTasksManager mInst;
    public bool displayDebug = false;

    public enum RoutineFrequency { lowFrequency, mediumFrequency, highFrequency };
    public int numberOfRoutineCalls = 0;
    public bool routineEnabled = true;
    public List<string> currentRoutineCalled = new List<string>();
    public List<string> currentRoutineTreated = new List<string>();
    public RoutineFrequency currentRoutinesType = RoutineFrequency.highFrequency;

    /// <summary>
    /// With these defaults, medium-frequency routines follow every 5th high-frequency cycle and
    /// low-frequency ones every 10th, because both ratios must divide numberOfRoutineCalls.
    /// </summary>
    public int MiddleFrequencyToHFRatio = 5;
    public int LowFrequencyToMFRatio = 2;
    public float timeBetween2HF = 900;

    /// <summary>
    /// Starting far in the past makes the first rescheduleHFRoutines call start at once instead of
    /// waiting.
    /// </summary>
    public float lastStartedHFRoutines = - 10000;

    public Dictionary<string, object[]> HFRoutines = new Dictionary<string, object[]>();
    public Dictionary<string, object[]> MFRoutines = new Dictionary<string, object[]>();
    public Dictionary<string, object[]> LFRoutines = new Dictionary<string, object[]>();
    public string lastRoutineCalled = string.Empty;

	#region interface

    public static ServerTasksManager instance {
		get {
			return mInst;
        }
	}

    void Awake()
    {
        if (mInst == null)
            mInst = this;
        DontDestroyOnLoad(this);
    }

    public void Start() {
        // Arguments after the frequency are stored and later sent with the message: doNothing goes
        // out with 10000 and updateAllRankings with false.
        addRoutine("doNothing", RoutineFrequency.highFrequency, 10000);
        addRoutine("cleanCombats", RoutineFrequency.lowFrequency);
        addRoutine("updateAllRankings", RoutineFrequency.lowFrequency, false);
    }

    public void startNextRoutine() {
        if (!routineEnabled) return;

        if (displayDebug == true) Debug.Log(Time.frameCount + " - Starting routine : " + currentRoutinesType.ToString());

        switch(currentRoutinesType) {
            case RoutineFrequency.highFrequency:
                startNextHFRoutine();
                break;
            case RoutineFrequency.mediumFrequency:
                startNextMFRoutine();
                break;
            case RoutineFrequency.lowFrequency:
                startNextLFRoutine();
                break;
        }

        if (AdminMainUIManager.instance != null) AdminMainUIManager.instance.updateRoutine();
    }

    public void rescheduleHFRoutines() {
        if (displayDebug == true) Debug.Log("rescheduleHFRoutines | " + (Time.time - lastStartedHFRoutines));
        currentRoutineCalled.Clear();
        currentRoutineTreated.Clear();
        currentRoutinesType = RoutineFrequency.highFrequency;

        // Example: if the last start was at 100 s and it is now 400 s, the default 900 s gives a
        // delayed call after 600 s.
        if (Time.time - lastStartedHFRoutines > timeBetween2HF) { startNextHFRoutine(); }
        else Invoke("startNextRoutine", timeBetween2HF - (Time.time - lastStartedHFRoutines));
    }

    public void startNextHFRoutine() {
        // An empty sent list marks a new high-frequency pass, so the cycle counter and start time
        // are taken only at its first step.
        if (currentRoutineCalled.Count == 0) {
            numberOfRoutineCalls ++;
            lastStartedHFRoutines = Time.time;
        }

        // This is also true when there are no high-frequency routines, so an empty dictionary goes
        // straight to the switch.
        if (HFRoutines.Count.Equals(currentRoutineCalled.Count)) {
            currentRoutineCalled.Clear();
            if (numberOfRoutineCalls % MiddleFrequencyToHFRatio == 0) {
                currentRoutinesType = RoutineFrequency.mediumFrequency;
                currentRoutineTreated.Clear();
                startNextRoutine();
            }  else  { rescheduleHFRoutines(); }
        } else {
            // Sends the first unsent key in dictionary enumeration order and stops, so one routine
            // goes out per call.
            foreach(string message in HFRoutines.Keys) {
                if (currentRoutineCalled.Contains(message) == false) {
                    callRoutine(message, HFRoutines[message]);
                    break;
                }
            }
        }
    }

    public void startNextMFRoutine() {
        if (MFRoutines.Count.Equals(currentRoutineCalled.Count)) {
            currentRoutineCalled.Clear();
            // With ratios 5 and 2, cycle counts 10, 20 and so on go on to low-frequency routines,
            // while 5, 15 and so on go back to high frequency.
            if (numberOfRoutineCalls % LowFrequencyToMFRatio == 0 && numberOfRoutineCalls % MiddleFrequencyToHFRatio == 0) {
                currentRoutinesType = RoutineFrequency.lowFrequency;
                currentRoutineTreated.Clear();
                startNextRoutine();
            } else {
                rescheduleHFRoutines();
            }
        } else {
            foreach(string message in MFRoutines.Keys) {
                if (currentRoutineCalled.Contains(message) == false) {
                    callRoutine(message, MFRoutines[message]);
                    break;
                }
            }
        }
    }

    public void startNextLFRoutine() {
        if (LFRoutines.Count.Equals(currentRoutineCalled.Count)) {
            rescheduleHFRoutines();
        } else {
            foreach(string message in LFRoutines.Keys) {
                if (currentRoutineCalled.Contains(message) == false) {
                    callRoutine(message, LFRoutines[message]);
                    break;
                }
            }
        }
    }

    public void stopRoutine(string routineMessage, RoutineFrequency frequency) {
        switch(frequency) {
            case RoutineFrequency.highFrequency:
                HFRoutines.Remove(routineMessage);
                break;
            case RoutineFrequency.mediumFrequency:
                MFRoutines.Remove(routineMessage);
                break;
            case RoutineFrequency.lowFrequency:
                LFRoutines.Remove(routineMessage);
                break;
        }
        // Removing the name from the sent list keeps the count comparison with the dictionary
        // valid for the current pass.
        if (frequency == currentRoutinesType) currentRoutineCalled.Remove(routineMessage);
    }

    /// <summary>
    /// A stored object[] passed here becomes the params array itself, so Send receives the
    /// registered arguments rather than one nested array.
    /// </summary>
    public void callRoutine(string routineMessage, params object[] args) {
        if (displayDebug == true) Debug.Log(numberOfRoutineCalls.ToString() + " : Calling routine on server : " + routineMessage);
        currentRoutineCalled.Add(routineMessage);
        AdministrationManager.instance.pioconnection.Send (routineMessage, args);
        if (AdminMainUIManager.instance != null) AdminMainUIManager.instance.updateRoutine();
        lastRoutineCalled = routineMessage;
    }

    /// <summary>
    /// Dictionary.Add throws if the name is already registered under the same frequency; the same
    /// name can still sit in different frequencies.
    /// </summary>
    public void addRoutine(string routineMessage, RoutineFrequency frequency, params object[] args) {
        switch(frequency) {
            case RoutineFrequency.highFrequency:
                 HFRoutines.Add(routineMessage, args);
                break;
            case RoutineFrequency.mediumFrequency:
                MFRoutines.Add(routineMessage, args);
                break;
            case RoutineFrequency.lowFrequency:
                LFRoutines.Add(routineMessage, args);
                break;
        }
    }

    public void startStopRoutines() {
        routineEnabled = !routineEnabled;
        // Restarting only when no delayed startNextRoutine is pending keeps two chains from
        // running at once.
        if (routineEnabled == true && !IsInvoking("startNextRoutine")) startNextRoutine();
        else if (AdminMainUIManager.instance != null) AdminMainUIManager.instance.updateRoutine();
    }

	#endregion
}
