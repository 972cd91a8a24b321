/*
 * Serializable dialog settings for the campaign, edited in the inspector: each entry sets speaker,
 * situation, music, side and cutscene options, grouped by level.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class CampaignDialogObject{
	
	public enum Situation{MAP, BEGIN, END}
	public enum MusicDialog{DANNY, KWAK, KRAKEN, CRABY, PACONTAN, PEOPLE, NONE}
	
	public TutorialManager.NPCDisplay npc;	
	public Situation situation;

	public MusicDialog music = MusicDialog.NONE;

	public bool left=true;
	public bool gotCutscene;

	public bool shortScene;
	public int shortSceneId;
}

[System.Serializable]
public class CampaignDialogLevel{	
	public int level;
	public List<CampaignDialogObject> listDialog;
}
