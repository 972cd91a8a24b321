/*
 * Spell tree where the player spends medals on spell levels. Start prices the next bonus medal and
 * computes the available medals. It then creates a SpellButtonPopup for each offensive and
 * defensive spell pair. Buttons call trySetSpellButtonLevel, which moves medals between the pool
 * and the spell and updates the hero template locally. close sends the full list of spell ids and
 * levels to the server. BonusMedalsChangedEvent recomputes the pool while the popup is alive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class SpellTreePopup : MonoBehaviour {

    public List<GameObject> spellOffensif;
    public List<GameObject> spellDefensif;

    public List<SpellButtonPopup> spellButtons;
    public GameObject spellsGridRoot;
    public GameObject defaultSpellObject;
    public RectTransform scrollRect;
    public Text medalNumber;
    public GameObject warningMedals;
    public GameObject medalCountImage;
    public GameObject buyMedalButton;
    public Button closeButton;


    public ParticleSystem medalBonusParticles;

    public GameObject soundBonusBuyed;

    int pointAvailable;

    public Text diamondCost;
    int newMedalDiamondCost;
    // Use this for initialization
    void Start () {
        
		if(SocialManager.instance.isVisitingFriend){
			buyMedalButton.SetActive(false);
		}
		
		int numberOfBonusMedalsOwned = Player.instance.userData.bonusMedals;

		// The price grows geometrically with owned bonus medals: base 100, coefficient 1.5 and 2
		// owned give 225.
		newMedalDiamondCost = (int)(Player.instance.medalDiamondBasePrice * Mathf.Pow(Player.instance.medalDiamondCoef,numberOfBonusMedalsOwned));
        // The custom format groups digits in threes with spaces and pads unused groups with
        // spaces. Trim removes that padding, so 1234567 shows as "1 234 567".
        diamondCost.text = newMedalDiamondCost.ToString("### ### ### ### ##0").Trim(' ');

        // pointAvailable must be set before any button can request a level.
        onMedalsChanged(0);//Init pointAvailable
        // Creates buttons only up to the shorter list's length, adding an offensive spell and then
        // a defensive spell for each index.
        for (int i = 0; i < Mathf.Min(spellOffensif.Count,spellDefensif.Count); i++)
        {
            createObject(spellOffensif[i], "off", i);
            createObject(spellDefensif[i], "def", i );
        }
        PlayerInfoUI.instance.checkNotificationLevel(false);


        TutorialManager.instance.validActionTuto(true, TutoIslandRoutine.ValidStepAction.SPELLTREEOPENNED);
        // Subscribed here and removed in OnDestroy, so the event does not call back into a
        // destroyed popup.
        Events.instance.BonusMedalsChangedEvent += onMedalsChanged;
	}

    void OnDestroy()
    {
        Events.instance.BonusMedalsChangedEvent -= onMedalsChanged;
    }

    void createObject(GameObject spell, string id, int index)
    {
        int levelOfThisSpell = Player.instance.hero.getSpellLevel((int)spell.GetComponent<Spell>().spellName);
        GameObject newBoard = GameObject.Instantiate(defaultSpellObject);
        newBoard.transform.SetParent(spellsGridRoot.transform);
        newBoard.transform.localPosition = Vector3.zero;
        newBoard.transform.localScale = Vector3.one;

        newBoard.GetComponent<ScrollRectOptimizer>().scrollRect = scrollRect;

        SpellButtonPopup newSpellPopup = newBoard.GetComponent<SpellButtonPopup>();
        spellButtons.Add(newSpellPopup);

        newSpellPopup.spellPopup = this;
        newSpellPopup.spellID = spell.GetComponent<Spell>().spellName;
        newSpellPopup.icon.sprite = spell.GetComponent<Spell>().icon;
        newSpellPopup.currentLevel = levelOfThisSpell;
        // Slot i unlocks at ship level index+1 + 10*i.
        newSpellPopup.levelOneUnlock = index+1;
        newSpellPopup.maxLevel = 0;
        // Counts the unlocked slots, at most three. For index 0 at ship level 15, the thresholds
        // are 1, 11 and 21, so maxLevel is 2.
        for (int i = 0; i < 3; i++)
        {
            if (Player.instance.hero.heroShip.level >= (index + 1) + i * 10)
            {
                newSpellPopup.maxLevel++;
            }
        }
        newSpellPopup.initSpellSlots();
        newSpellPopup.setSpellButtonLevel(levelOfThisSpell);
	}

	public void close(){
		if(!SocialManager.instance.isVisitingFriend){
	        // Builds parallel comma-separated lists of spell ids and levels in button creation
	        // order. This needs at least one button.
	        string newListID = ((int)spellButtons[0].spellID).ToString();
	        string newListLevel = spellButtons[0].currentLevel.ToString();
	        for (int i = 1; i < spellButtons.Count; i++)
	        {
	            newListID = newListID + "," + ((int)spellButtons[i].spellID).ToString();
	            newListLevel = newListLevel + "," + spellButtons[i].currentLevel.ToString();
	        }
	        ServerManager.instance.sendChangeHeroTemplate(newListID, newListLevel);

            PlayerInfoUI.instance.refreshMedalNotif();
        }

        GUIManager.instance.hideUIElement(this.gameObject.name);
        
    }

    public bool trySetSpellButtonLevel(SpellButtonPopup button, int levelRequested)
    {
        bool validated = false;
        // Raising the level costs the difference. Lowering gives a negative difference, which
        // normally passes this test and returns medals through the same subtraction. For example,
        // going from level 1 to 3 with 2 medals available leaves 0.
        if (levelRequested - button.currentLevel <= pointAvailable)
        {
            pointAvailable -= levelRequested - button.currentLevel;
            button.setSpellButtonLevel(levelRequested);
            validated = true;
        }
        else if (levelRequested < button.currentLevel)
        {
            pointAvailable += (button.currentLevel - levelRequested);
            button.setSpellButtonLevel(levelRequested);
            validated = true;
        }

        if (validated)
        {
            Player.instance.hero.modifyTemplate((int)button.spellID, levelRequested);
        }
        // The total shown is the ship level plus bonus medals plus one, the same total
        // onMedalsChanged uses.
        medalNumber.text = pointAvailable.ToString() + "/" + (Player.instance.hero.heroShip.level + Player.instance.userData.bonusMedals + 1).ToString();
        warningMedals.SetActive(pointAvailable > 0);
        return validated;

    }


    public void autoAssignSpell(SpellManager.SpellName name)
    {
        SpellButtonPopup[] buttons = spellsGridRoot.GetComponentsInChildren<SpellButtonPopup>();
    
        // FirstOrDefault yields null when no button in the grid has this spell.
        SpellButtonPopup correctButton = buttons.ToList().FirstOrDefault(c => c.spellID == name);
  
        // A click on medal 1 requests level 1 at level 0. At level 1 or above it requests level 0.
        correctButton.clickSpell(1);
    }

    public SpellButtonPopup getSpellButton(SpellManager.SpellName name)
    {
        SpellButtonPopup[] buttons = spellsGridRoot.GetComponentsInChildren<SpellButtonPopup>();

        SpellButtonPopup correctButton = buttons.ToList().FirstOrDefault(c => c.spellID == name);

        return correctButton;
    }
    
    public void getMoreMedals()
    {
        if (TipPopupReceiver.instance.isEnoughResources(0, 0, newMedalDiamondCost))
        {
            // Stop then Play restarts the particle burst even if it is still running.
            medalBonusParticles.gameObject.SetActive(true);
            medalBonusParticles.Stop();
            medalBonusParticles.Play();
            
			GameObject.Instantiate(soundBonusBuyed);
            ServerManager.instance.sendBuyMedal();
        }
        else
            TipPopupReceiver.instance.displayResourceMissing(0, 0, newMedalDiamondCost);
    }

    void onMedalsChanged(int newMedals)
    {
        // Available medals equal the ship level plus one, minus medals already spent, plus bonus
        // medals. Ship level 10, 8 spent and 2 bonus give 5, shown as "5/13".
        pointAvailable = Player.instance.hero.heroShip.level + 1 - Player.instance.hero.getPointSpent() + Player.instance.userData.bonusMedals;
        medalNumber.text = pointAvailable.ToString() + "/" + (Player.instance.hero.heroShip.level + Player.instance.userData.bonusMedals + 1).ToString();
        warningMedals.SetActive(pointAvailable > 0);
    }
}
