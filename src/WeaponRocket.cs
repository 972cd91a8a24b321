/*
 * Fires rockets in salvos from the boat's shoot position. Update waits out a cooldown shifted by a
 * random percentage, fills rocketTargets either with one target per rocket or with a single target
 * repeated, then starts shootRoutine. shootRoutine launches the rockets one at a time: each goes
 * straight up with cone dispersion and random speed. It rolls the twins research for an extra
 * rocket and the explosion research for splash damage. projsPerShot is reset to initialProjPerShot
 * at the start of every salvo; publicShoot overwrites that value to force a salvo.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class WeaponRocket : Weapon
{
    public float velocityMin = 8;
    public float velocityMax = 10;

    public bool shootRandomInRange = true;

    public bool shootMultipleTargets = true;
    public float intervalBetweenShots = 0.05f;

    private bool onCooldown;
    private float lastShot;
    public float percentCooldownRandom = 10;
    private float actualRandomCooldown;

    private float effectiveVelocity;

    private List<CombatComponent> rocketTargets;

    private float initialTimeBetweenProj;
    public float shortIntervalShot;
    private int initialProjPerShot;

    private Transform shootPosition;

    public bool noAnim = false;
    // Use this for initialization
    void Start()
    {
        base.Start();
        this.lastShot = Time.time;
        this.initialTimeBetweenProj = this.intervalBetweenShots;
        this.initialProjPerShot = this.projsPerShot;
        this.rocketTargets = new List<CombatComponent>();
        // A percentage between -percentCooldownRandom and +percentCooldownRandom, rerolled for
        // each salvo.
        this.actualRandomCooldown = Random.Range(-this.percentCooldownRandom, this.percentCooldownRandom);
        this.shootPosition = this.boatUnit.shootPosition.transform;
    }

    // Update is called once per frame
    void Update()
    {
        // With a cooldown of 4 and a roll of -7.5, the wait is 4 - 0.3 = 3.7 s.
        this.onCooldown = Time.time - this.lastShot < this.getCooldown() + (this.getCooldown() * this.actualRandomCooldown / 100);

        if (!this.onCooldown)
        {
            this.rocketTargets.Clear();
            CombatComponent targetSeen = null;

            // Each rocket gets its own target lookup; null results are skipped, so the list can be
            // shorter than projsPerShot.
            if (this.shootMultipleTargets)
            {
                for (int i = 0; i < this.projsPerShot; i++)
                {
                    CombatComponent target = null;
                    if (this.shootRandomInRange)
                    {
                        target = this.getTarget(TargetMode.Randomize);
                    }
                    else
                    {
                        target = this.getTarget(this.targetMode);
                    }

                    if (target != null)
                        this.rocketTargets.Add(target);
                }
            }
            else if (this.shootRandomInRange)
            {
                targetSeen = getTarget(TargetMode.Randomize);
            }
            else
            {
                targetSeen = getTarget(this.targetMode);
            }

            // In multi-target mode targetSeen stays null, so this repeat applies only to the
            // single-target modes.
            if (targetSeen != null)
            {
                for (int i = 0; i < this.projsPerShot; i++)
                {
                    this.rocketTargets.Add(targetSeen);
                }
            }

            if (this.rocketTargets.Count > 0)
            {
                StartCoroutine(this.shootRoutine(this.rocketTargets));
                // The timer starts when the salvo starts, so the salvo's own duration counts
                // toward the cooldown.
                this.lastShot = Time.time;
            }
        }
    }

    IEnumerator shootRoutine(List<CombatComponent> targets)
    {
        int currentShot = 0;
        this.actualRandomCooldown = Random.Range(-this.percentCooldownRandom, this.percentCooldownRandom);
        bool extraRocket = false;
        // Undoes any change made to projsPerShot since the last salvo.
        this.projsPerShot = this.initialProjPerShot;
        int bonusProj = 0;

        // bonusProj grows with each twins success, which lengthens the loop.
        while (currentShot < this.projsPerShot + bonusProj)
        {
            if (!noAnim)
            {
                this.shootAnim();
            }
            yield return new WaitForSeconds(0.2f);

            GameObject proj = Instantiate(this.projectile, this.shootPosition.position, Quaternion.identity) as GameObject;

            proj.GetComponent<ProjectileRocket>().launcher = this.boatUnit.combatComponent;

            // extraRocket was set on the previous rocket; if a target is in range, the entry at
            // currentShot, or the last entry at the tail, is duplicated so the list grows by one.
            if (extraRocket)
            {
                CombatComponent newTarget = getTarget(TargetMode.Randomize);
                if (newTarget != null)
                {
                    if (currentShot >= this.rocketTargets.Count - 1)
                    {
                        this.rocketTargets.Add(this.rocketTargets.Last());
                    }
                    else
                    {
                        this.rocketTargets.Insert(currentShot, this.rocketTargets[currentShot]);
                    }
                }
            }

            if (targets.Count > 0)
            {
                // The clamp makes rockets beyond the end of the list reuse the last target: with 3
                // targets, shot 4 uses index 2.
                proj.GetComponent<ProjectileRocket>().target = targets[Mathf.Clamp(currentShot, 0, targets.Count - 1)];
            }
            proj.transform.forward = Vector3.up;
            proj.GetComponent<ProjectileRocket>().applyConeDispersion(this.dispersion);
            // Picks a speed between the minimum and maximum: 8 and 10 with a value of 0.5 give 9.
            this.effectiveVelocity = this.velocityMin + (Random.value * (this.velocityMax - this.velocityMin));
            this.applyDps(proj.GetComponent<Projectile>());
            this.applyMissChance(proj.GetComponent<Projectile>());
            proj.GetComponent<Rigidbody>().velocity = proj.transform.forward * this.effectiveVelocity;
            proj.transform.parent = InstancesSingleton.instance.transform;
            this.displayEffectOnShoot(this.shootPosition.position, this.shootPosition.rotation, this.shootPosition);

            currentShot++;
            this.intervalBetweenShots = this.initialTimeBetweenProj;

            // The extraRocket check stops twins from triggering on two rockets in a row; a success
            // shortens the wait before the bonus rocket.
            if (!extraRocket && this.owner.researchesTriggers.tryResearchesRoll(ResearchesEffectManager.Researches.twins))
            {
                this.intervalBetweenShots = this.shortIntervalShot;
                extraRocket = true;
                bonusProj++;
            }
            else
            {
                extraRocket = false;
            }
            // Splash damage is rolled separately for each rocket.
            if (this.owner.researchesTriggers.tryResearchesRoll(ResearchesEffectManager.Researches.explosion))
            {
                proj.GetComponent<Projectile>().splashDmg = true;
            }
            else
            {
                proj.GetComponent<Projectile>().splashDmg = false;
            }
            yield return new WaitForSeconds(this.intervalBetweenShots);
        }
    }

    public void publicShoot(CombatComponent target)
    {
        // Disabling the component stops Update, so no automatic salvo starts while the forced one
        // runs.
        this.enabled = false;
        this.rocketTargets.Clear();
        for (int i = 0; i < this.projsPerShot; i++)
        {
            this.rocketTargets.Add(target);
        }
        this.initialProjPerShot = this.projsPerShot;
        // A 300 second cooldown, applied after the forced salvo is started.
        this.cooldown = 300;
        StartCoroutine(this.shootRoutine(this.rocketTargets));
    }
}
