/*
 * Fills one ladder row for a day's alliance mission: the localized title, the first alliances to
 * reach bronze, silver and gold, and the world-record holder with its score. Alliance ids are
 * looked up in the list passed to init. Both helpers read that list from the alliancesConcerned
 * field, so it must be set before they are called.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class AllianceMissionLadderLine : MonoBehaviour
{

    public Text misionTitle;

    public Image flagBronze;
    public Text allianceBronze;

    public Image flagSilver;
    public Text allianceSilver;

    public Image flagGold;
    public Text allianceGold;

    public Image flagWR;
    public Text allianceWR;
    public Text WRCount;


    List<Alliance> alliancesConcerned;

    public void init(List<Alliance> alliancesConcerned, AllianceTodayMission atm)
    {
        this.alliancesConcerned = alliancesConcerned;
        // The title key is built from the mission id, so id 3 gives "Challenge_3_Title".
        misionTitle.text = GameLocalization.instance.Get("Challenge_" + atm.idMission + "_Title");
        changeAllianceLine(atm.firstBronze, flagBronze, allianceBronze);
        changeAllianceLine(atm.firstSilver, flagSilver, allianceSilver);
        changeAllianceLine(atm.firstGold, flagGold, allianceGold);
        changeWRLine(atm);
    }

    /// <summary>
    /// An empty id, or one not found in alliancesConcerned, shows the no-alliance picto with a grey
    /// "- - -". A found alliance gets its flag sprite, its hex color and a white name.
    /// </summary>
    public void changeAllianceLine(string first, Image image, Text name, int wr = -1)
    {
        if (!string.IsNullOrEmpty(first))
        {
            Alliance concerned = alliancesConcerned.Find(c => c.id.Equals(first));
            if (concerned != null)
            {
                image.sprite = AllianceManager.instance.getSpriteAvailableFlag(concerned.pictoIndex);
                image.color = AllianceManager.instance.getColorFromHexCode(concerned.colorHexa);
                name.text = concerned.name;
                name.color = Color.white;
            }
            else
            {
                image.sprite = GUIContentManager.instance.getPictoSprite("noalliance");
                image.color = Color.white;
                name.text = "- - -";
                name.color = Color.grey;
            }
        }
        else
        {
            image.sprite = GUIContentManager.instance.getPictoSprite("noalliance");
            image.color = Color.white;
            name.text = "- - -";
            name.color = Color.grey;
        }
    }

    public void changeWRLine(AllianceTodayMission atm)
    {
        // A world-record id with no match in alliancesConcerned shows grey placeholders for both
        // the name and the count.
        Alliance concerned = alliancesConcerned.Find(c => c.id.Equals(atm.idWorldRecord));
        if (concerned == null)
        {
            flagWR.sprite = GUIContentManager.instance.getPictoSprite("noalliance");
            flagWR.color = Color.white;
            allianceWR.text = "- - -";
            allianceWR.color = Color.grey;
            WRCount.text = "- - -";
            WRCount.color = Color.grey;
        }
        else
        {
            flagWR.sprite = AllianceManager.instance.getSpriteAvailableFlag(concerned.pictoIndex);
            flagWR.color = AllianceManager.instance.getColorFromHexCode(concerned.colorHexa);
            allianceWR.text = concerned.name;
            allianceWR.color = Color.white;
            // The count comes from the mission's GoalRanking key with _VALUE replaced by the
            // record, so a record of 250 fills in "250".
            WRCount.text = GameLocalization.instance.Get("Challenge_" + atm.idMission + "_GoalRanking").Replace("_VALUE", atm.worldRecord.ToString());
            WRCount.color = Color.white;
        }
    }
}
