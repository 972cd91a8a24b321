/*
 * Fires single aimed shots once a randomly shifted cooldown passes and the target is aligned.
 * Start subscribes reload to the global ReloadSniperEvent, and OnDestroy unsubscribes it. A
 * successful reload roll for this team brings the next shot closer and marks it reloaded. A
 * reloaded bullet gets bonus damage and never rolls the one-shot research.
 */
using UnityEngine;

public class WeaponSniper : Weapon
{
    public float velocity = 300;

    public bool shootRandomInRange = true;
    public Vector3 targetPositionModifier = Vector3.zero;

    private bool onCooldown;
    private float lastShot;
    public float percentCooldownRandom = 10;
    private float actualRandomCooldown;
    public bool nextBulletIsReloaded;
    public GameObject buffReload;
    public GameObject projectileOneShot;

    private Transform shootPosition;

    // Use this for initialization
    void Start()
    {
        base.Start();
        this.lastShot = Time.time;
        this.shootPosition = this.boatUnit.shootPosition.transform;
        // Percentage offset on the cooldown, rerolled after every shot.
        this.actualRandomCooldown = Random.Range(-this.percentCooldownRandom, this.percentCooldownRandom);
        Events.instance.ReloadSniperEvent += reload;
    }

    // Update is called once per frame
    void Update()
    {
        this.onCooldown = Time.time - this.lastShot < this.getCooldown() + (this.getCooldown() * this.actualRandomCooldown / 100);

        if (!this.onCooldown)
        {
            CombatComponent targetSeen = null;

            if (this.shootRandomInRange)
            {
                targetSeen = this.getTarget(TargetMode.Randomize);
            }
            else
            {
                targetSeen = this.getTarget(this.targetMode);
            }

            if (targetSeen != null)
                if (this.alignmentIsEnough(targetSeen))
                {
                    this.shoot(targetSeen.gameObject);
                }
        }
    }

    void OnDestroy()
    {
        Events.instance.ReloadSniperEvent -= reload;
    }

    void shoot(GameObject target)
    {
        this.lastShot = Time.time;
        this.actualRandomCooldown = Random.Range(-this.percentCooldownRandom, this.percentCooldownRandom);

        this.shootAnim();
        Vector3 adjustedTargetPosition = Weapon.adjustPosition(target.transform, this.targetPositionModifier);

        // Short-circuit evaluation means the oneshot research is not even rolled for a reloaded
        // bullet.
        bool doOneShot = !this.nextBulletIsReloaded && this.owner.researchesTriggers.tryResearchesRoll(ResearchesEffectManager.Researches.oneshot);

        // A one-shot uses its own prefab and sets mustKill below.
        GameObject proj = Instantiate(doOneShot ? projectileOneShot : projectile, this.shootPosition.position, Quaternion.identity) as GameObject;
        proj.GetComponent<Projectile>().launcher = this.boatUnit.combatComponent;
        proj.transform.LookAt(adjustedTargetPosition);
        this.applyDps(proj.GetComponent<Projectile>());
        if (this.nextBulletIsReloaded)
        {
            this.nextBulletIsReloaded = false;
            // Adds AtkBonusPercent percent of the damage: with 100 damage and 50 percent, the
            // bullet deals 150.
            proj.GetComponent<Projectile>().damage += proj.GetComponent<Projectile>().damage * this.owner.researchesTriggers.getVariable(ResearchesEffectManager.Researches.reload, "AtkBonusPercent", owner.bonusIntelPercent) / 100;
        }
        proj.GetComponent<Projectile>().mustKill = doOneShot;
        this.applyMissChance(proj.GetComponent<Projectile>());
        proj.GetComponent<Rigidbody>().velocity = proj.transform.forward * this.velocity;
        proj.transform.parent = InstancesSingleton.instance.transform;
        displayEffectOnShoot(this.shootPosition.position, this.shootPosition.rotation, this.shootPosition);
    }

    public void reload(TeamLayerManager.Hostility teamAsked)
    {
        if (teamAsked == this.team && this.owner.researchesTriggers.tryResearchesRoll(ResearchesEffectManager.Researches.reload))
        {
            // Places lastShot so the cooldown ends 1 to 1.3 s from now: with a cooldown of 5 at
            // t=20 and a roll of 1.2, lastShot becomes 16.2 and the shot is ready at 21.2.
            float addLastShot = Time.time - this.getCooldown() + Random.Range(1.0f, 1.3f);
            // lastShot is only moved earlier, never pushed later.
            if (lastShot > addLastShot)
            {
                lastShot = addLastShot;
            }
            this.nextBulletIsReloaded = true;

            this.buffReload.GetComponent<BuffWind>().buffLenght = this.owner.researchesTriggers.getVariable(ResearchesEffectManager.Researches.reload, "LengthSpeed", owner.bonusIntelPercent);
            this.owner.applyBuff(this.buffReload, false);
        }
    }
}
