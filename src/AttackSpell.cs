/*
 * Runs an attack spell's cooldown and its button's clock, and alters each cast through a random
 * level bump and a per-team cast counter. applyUsedEffect starts the cooldown for the Friendly
 * team. Update then redraws the clock each frame until the time since timeLastShot reaches
 * getCooldown(), and at that point blocks or unblocks the button by mana. beginCall must come
 * before endCall, which restores the level and applies any flagged cooldown cut.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackSpell : Spell
{
    
    public float cooldown = 1f;
    public List<CombatComponent> targets;

    protected float timeLastShot;
    protected bool onCooldown;

    private int oldLevel = 0;
    bool reducCDAtEnd = false;

    protected void Start()
    {
        base.Start();
        // Pushing the last-shot time far into the past makes the elapsed time read as longer than
        // any normal cooldown until a cast sets it again.
        timeLastShot -= 10000;
        onCooldown = false;
    }


    protected void Update()
    {
        base.Update();

            if (onCooldown)
            {
                if (!buttonAssociated.clockImage.gameObject.activeSelf)
                {
                    buttonAssociated.goToCooldown();
                }

                float timeSpent = Time.time - timeLastShot;
                float cooldown = getCooldown();
                
                // The clock empties as time passes: with a cooldown of 8 and 2 seconds spent it
                // shows 0.75, and the label shows (int)(8 - 2 + 1) = 7, so it reads 1 during the
                // last second rather than 0.
                buttonAssociated.clockImage.fillAmount = 1f - Mathf.Clamp(timeSpent / cooldown, 0f, 1f);
                if (cooldown > 1000)
                {
                    buttonAssociated.cooldown.text = "-";
                }else
                {
                    buttonAssociated.cooldown.text = ((int)(cooldown - timeSpent + 1)).ToString();
                }
                if (timeSpent >= cooldown)
                {
                    buttonAssociated.recoverFromCooldown();
                    if (manager.canBeLaunched(manaCost, team))
                    {
                        buttonAssociated.unblock(true);
                    }
                    else
                    {
                        buttonAssociated.block(true);
                    }

                    onCooldown = false;
                }
            }
        
    }

    public float getCooldown()
    {
        // The intel speed bonus divides the base cooldown: 10 with a 25% bonus gives 10 / 1.25 =
        // 8. The clamp keeps the divisor above zero, so a bonus of -100% or lower gives 10 / 0.001
        // = 10000, which the display shows as a dash.
        return cooldown / (1f + Mathf.Clamp(hero.bonusIntelSpeedPercent / 100f, -0.999f, float.PositiveInfinity));
    }

    protected void applyUsedEffect()
    {
        if (team == TeamLayerManager.Hostility.Friendly)
        {
            onCooldown = true;
            buttonAssociated.goToCooldown();
            buttonAssociated.clockImage.fillAmount = 1f;
            buttonAssociated.cooldown.text = cooldown.ToString();
            if (cooldown > 1000)
            {
                buttonAssociated.cooldown.text = "-";
            }
        }
    }
    public void reductionCooldown(float percentReduction)
    {
        if(spellName == SpellManager.SpellName.voudoushield || spellName == SpellManager.SpellName.deathmeteor)
        {
            return;
        }
        // Moving timeLastShot back lengthens the elapsed time Update measures, so the cooldown
        // ends sooner: 10% of an 8 second cooldown moves it back 0.8 seconds. voudoushield and
        // deathmeteor are never shortened.
        timeLastShot -= (getCooldown() * percentReduction) / 100f;
    }

    public override bool isUsed()
    {
        return false;
    }

    public float getTimeLastShot()
    {
        return timeLastShot;
    }

    public override void call()
    {
        base.call();
    }

    public void beginCall()
    {
        oldLevel = level;
        setAdjustedLevel();
    }

    public void endCall()
    {
        level = oldLevel;
        if (reducCDAtEnd) { reductionCooldown(10); reducCDAtEnd = false; }
    }

    public void setAdjustedLevel()
    {
        if (ResearchesEffectManager.instance.getChanceWhereIsMyMana(team) < 0)
        {
            return;
        }
        // With a chance of 20 and a roll of 13, a level 2 spell casts at level 3. Above level 2 it
        // instead flags a 10% cooldown cut for endCall. A negative chance skips the roll entirely.
        float rand = Random.Range(0f, 100f);

        if (rand <= ResearchesEffectManager.instance.getChanceWhereIsMyMana(team))
        {
            if (level > 2)
            {
                reducCDAtEnd = true;
            }else
            {
                level++;
            }
            

        }
    }

    public void applyCallPassiveEffect()
    {
        if (SpellManager.instance != null)
        {
            SpellManager.instance.spellLaunchedCounter[(int)team]++;
            if (hero != null && hero.overpowered)
            {
                WeaponHero weap = (WeaponHero)hero.boatUnit.getWeapon();
                if (weap != null)
                {
                    // A hero marked overpowered gets an overpowered next shot once enough spells
                    // have been cast since the weapon's count: with lastSpellCount 4 and
                    // spellCount 3, the team's seventh spell triggers it.
                    if ((SpellManager.instance.spellLaunchedCounter[(int)team] - weap.lastSpellCount) >= hero.spellCount && !weap.nextShootIsOverpowered) { weap.nextShootOP();  }
                }
            }
        }
    }

}
