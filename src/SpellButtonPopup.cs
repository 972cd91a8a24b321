/*
 * One spell entry in the spell tree popup. It shows the spell's name, a medal per level unlocked
 * by the hero's ship level, and lit medals for the assigned level. A medal click becomes a level
 * request that SpellTreePopup approves against the medals available. displayInfos fills a
 * SpellInfoPopup with localized descriptions, cost text, and lock masks for levels not yet
 * unlocked.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

public class SpellButtonPopup : MonoBehaviour
{
    public SpellTreePopup spellPopup;

    public SpellManager.SpellName spellID;
    public Image icon;
    public Text spellName;
    public int levelOneUnlock;
    public GameObject medalObject;
    public GameObject medalRoot;
    public GameObject moreInfosButton;

    public int currentLevel;
    public int maxLevel;

    public List<MedalController> medals = new List<MedalController>();


    public void initSpellSlots()
    {
        spellName.text = GameLocalization.instance.Get("Research_" + spellID.ToString().ToLower() + "_Title");
        // One medal per unlocked level. levelAssociate is 1-based, so maxLevel 2 gives medals for
        // levels 1 and 2.
        for (int i = 0; i < maxLevel; i++)
        {
            GameObject newMedal = GameObject.Instantiate(medalObject);
            newMedal.transform.SetParent(medalRoot.transform);
            newMedal.transform.localPosition = Vector3.zero;
            newMedal.transform.localScale = Vector3.one;
            MedalController medalScript = newMedal.GetComponent<MedalController>();
            medalScript.manager = this;
            medalScript.levelAssociate = i + 1;
            medals.Add(medalScript);
        }
    }

    public void setSpellButtonLevel(int spellLevel)
    {
        for (int i = 0; i < medals.Count; i++)
        {
            // Lights the medals with an index below spellLevel, so level 2 lights medals 0 and 1.
            medals[i].medalOn.enabled = (spellLevel > i);
        }
        currentLevel = spellLevel;
    }

	public bool clickSpell(int clickedLvl){
		// While visiting a friend, a click reports success without changing anything.
		if (SocialManager.instance.isVisitingFriend)
			return true;
		
		// Clicking a medal at or below the current level lowers the level to one below it: at
		// level 3, clicking medal 2 requests level 1. Clicking a higher medal requests that level
		// directly.
		if (clickedLvl <= currentLevel)
			return spellPopup.trySetSpellButtonLevel (this, clickedLvl-1);
		else
			return spellPopup.trySetSpellButtonLevel (this, clickedLvl);
	}

    public void displayInfos()
    {
        GameObject spellInfo = GUIManager.instance.displayUIElement("SpellInfoPopup",false,true);
        SpellInfoPopup script = spellInfo.GetComponent<SpellInfoPopup>();
        script.spellIcon.sprite = icon.sprite;
        script.spellName.text = spellName.text;

        // displaying text
        for (int i = 0; i < 3; i++)
        {
            script.desc[i].text = GameLocalization.instance.Get("Research_" + spellID.ToString().ToLower() + "_Desc_" + (i + 1));
        }

        // The spell prefab is searched for first in the offensive list, then in the defensive one.
        GameObject computedObject = spellPopup.spellOffensif.Find(c => c.GetComponent<Spell>().spellName == spellID);
        if (computedObject == null)
        {
            computedObject = spellPopup.spellDefensif.Find(c => c.GetComponent<Spell>().spellName == spellID);
        }
        Spell computedSpell = computedObject.GetComponent<Spell>();
    
        // These two spells use their own text, which shows only the energy cost.
        if(spellID == SpellManager.SpellName.deathmeteor  || spellID == SpellManager.SpellName.voudoushield){
            script.shortDesc.text = GameLocalization.instance.Get("Popup_SpellInfo_ActiveSpell10").Replace("_ENERGY", computedSpell.manaCost.ToString("0"));
        }else{
            switch (computedSpell.type)
            {
                case Spell.SpellType.Active:
                    // Active spells read their cooldown from the AttackSpell component on the same
                    // prefab.
                    script.shortDesc.text = GameLocalization.instance.Get("Popup_SpellInfo_ActiveSpell").Replace("_ENERGY", computedSpell.manaCost.ToString("0")).Replace("_COOLDOWN", computedSpell.GetComponent<AttackSpell>().cooldown.ToString("0"));
                    break;
                case Spell.SpellType.Aura:
                    script.shortDesc.text = GameLocalization.instance.Get("Popup_SpellInfo_AuraSpell");
                    break;
                case Spell.SpellType.Passive:
                    script.shortDesc.text = GameLocalization.instance.Get("Popup_SpellInfo_PassiveSpell");
                    break;
            }
        }

        // Locks each level slot from maxLevel up to the third. The label shows the unlock level
        // levelOneUnlock + 10*i, which is the same threshold SpellTreePopup uses. For example,
        // levelOneUnlock 2 and i = 1 gives level 12.
        for (int i = maxLevel; i < 3; i++)
        {
            script.maskLock[i].SetActive(true);
            script.maskLevel[i].text = GameLocalization.instance.Get("level") + " " + (levelOneUnlock + 10*i);
        }

    }
}
