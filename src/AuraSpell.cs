/*
 * Keeps one aura object per spell, built once in Start and switched on or off by each call.
 * Turning it on needs enough mana; it then shuts the team's other aura spells through
 * SpellManager, charges the mana and enables the Aura. Turning it off charges and refunds nothing.
 * While wait is set, call only shows an error.
 */
using UnityEngine;

public class AuraSpell : Spell {



    public GameObject aura;
    public TeamLayerManager.Hostility targetEffect;
    [HideInInspector]
    public float percentRangeAura;
    [HideInInspector]
    public bool activated;
    public float lengthEffect;

    private GameObject instantiateAura;
    private float timeEnable;
    private bool onCooldown;
    [HideInInspector]
    public bool wait;
    void Start()
    {
        base.Start();

        activated = false;
        timeEnable = -100;
        // The copy is placed at the origin of the hero's grandparent and takes the team filter,
        // hero and level as they are at Start.
        instantiateAura = Instantiate(aura);
        instantiateAura.transform.parent = hero.transform.parent.parent;
        instantiateAura.transform.localPosition = Vector3.zero;
        instantiateAura.GetComponent<Aura>().targetEffect = targetEffect;
        instantiateAura.GetComponent<Aura>().hero = hero;
        instantiateAura.GetComponent<Aura>().level = level;
        if(percentRangeAura > 0)
        {
            // The collider radius grows by the given percent: a radius of 5 with 20 gives 5 + 1 =
            // 6.
            instantiateAura.GetComponent<SphereCollider>().radius += (instantiateAura.GetComponent<SphereCollider>().radius * percentRangeAura) / 100f;
        }
        instantiateAura.gameObject.SetActive(false);
    }

    void Update()
    {
        base.Update();
    }

    public override void call()
    {
        base.call();
        if (instantiateAura != null && !wait)
        {
            if (!activated)
            {
                if (manager.canBeLaunched(manaCost, team))
                {
                    SpellManager.instance.disableAllAuraSpellBut(team, spellName);
                    if (team == TeamLayerManager.Hostility.Friendly)
                    {
                        buttonAssociated.activeAura.SetActive(true);
                        onCooldown = true;
                        BattleUI.instance.closeAuraGrid();
                    }
                    // activated flips only after the mana check passes, so a failed launch leaves
                    // the aura off and just shows the error.
                    activated = !activated;
                    manager.applyManaCost(manaCost, team);
                    instantiateAura.gameObject.SetActive(activated);
                    instantiateAura.GetComponent<Aura>().enable();
                    PassiveSpellManager.instance.removeEnergyPackBuff(team);
                    timeEnable = Time.time;
                }
                else
                {
                    showError(false,true);
                }
            }
            else
            {
                if (team == TeamLayerManager.Hostility.Friendly)
                {
                    buttonAssociated.activeAura.SetActive(false);
                    onCooldown = false;
                    // On switching off, the Friendly button is blocked if the mana for another
                    // activation is lacking.
                    if (!manager.canBeLaunched(manaCost, team))
                    {
                        buttonAssociated.block(true);
                    }
                    else
                    {
                        buttonAssociated.unblock(true);
                    }
                    BattleUI.instance.closeAuraGrid();

                }
                activated = !activated;
                instantiateAura.gameObject.SetActive(activated);
                instantiateAura.GetComponent<Aura>().disable();
            }
        }else if(wait)
        {
            BattleUI.instance.showError(GameLocalization.instance.Get("spellErrorAura"));
        }
    }

    public float getRangeAura()
    {
        // Reads the transform scale, not the collider radius: a scale of 12 by 8 on x and z gives
        // 6.
        return Mathf.Max(instantiateAura.transform.localScale.x,instantiateAura.transform.localScale.z) / 2;
    }
}
