/*
 * Fills one ranking row from the Faction that FactionRankingPopup assigns before Start runs: logo,
 * colored localized title, player count, and today's, yesterday's and total combat wins. A faction
 * with id 0 removes its own row instead.
 */
using UnityEngine;

public class FactionRankingLine : MonoBehaviour
{
    public FactionPopup master;
    public Faction faction;

    public UISprite logo;
    public UILabel title;
    public UILabel playerCount;
    public UILabel combatWonTodayScore;
    public UILabel combatWonYesterdayScore;
    public UILabel combatWonTotal;

    void Start()
    {
        if (faction.factionId == 0)
        {
            Destroy(gameObject);
            return;
        }
        logo.spriteName = FactionManager.instance.getFactionLogoName(faction.factionId);
        title.color = FactionManager.instance.getFactionColor(faction.factionId);
        // The key is built from the id; for example, id 2 gives "Faction_2_Title".
        title.text = GameLocalization.instance.Get("Faction_" + faction.factionId.ToString() + "_Title");

        playerCount.text = faction.playerCount.ToString();
        combatWonTodayScore.text = faction.combatWonThisDay.ToString();
        combatWonYesterdayScore.text = faction.combatWonYesterday.ToString();
        combatWonTotal.text = faction.combatWonTotal.ToString();
    }
}
