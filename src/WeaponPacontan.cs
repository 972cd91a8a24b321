/*
 * Runs a boss weapon that mixes a regular shot with four timed specials: mine drops around the
 * king, a homing king attack, an angry burst from every muzzle and a rotating spray. Update
 * compares each timer with Time.time and starts a coroutine for whichever is due. The coroutines
 * block rival attacks by pushing their timestamps far ahead (10000 or 100000 seconds), then
 * restore or rebase those timestamps when they finish. The inherited dps is shared state: the
 * burst and the spray each swap in their own value while firing and restore it afterwards. Start
 * must run first, because it fills the muzzle array and the obstacle warning list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponPacontan : Weapon
{
    /// <summary>
    /// Speed along the projectile's forward axis for the regular shot fired by shoot.
    /// </summary>
    public float velocityNormalShoot = 150;

    public bool adjustVelocityWithDistance;
    protected float maxVelocity;
    protected float effectiveVelocity;
    /// <summary>
    /// Recomputed every frame in Update from lastShot and getCooldown.
    /// </summary>
    protected bool onCooldown;
    /// <summary>
    /// Time of the regular shot; the coroutines set it into the future to delay that shot or block
    /// it outright.
    /// </summary>
    protected float lastShot;
    public float cooldownAngryAttack;
    public GameObject angryProjectile;
    public float dpsAngryAttack;
    /// <summary>
    /// Seconds between the warning appearing and the first angry volley.
    /// </summary>
    public float timeWaitBeforeAttack = 2;
    public float velocityAngryProjectile;
    /// <summary>
    /// Offset passed to Weapon.adjustPosition when aiming the regular shot.
    /// </summary>
    public Vector3 targetPositionModifier = Vector3.zero;
    private float lastShotAngryAttack;
    /// <summary>
    /// Lateral shift for burst projectiles, applied only when the boat has exactly four muzzles.
    /// </summary>
    public float spaceBetweenBullets;
    public float cooldownDotEffect;
    /// <summary>
    /// Degrees of yaw added per spray projectile; with 90 and 20 projectiles, the yaw cycles
    /// through 0, 90, 180 and 270 five times.
    /// </summary>
    public float dispertionDotEffect = 90;
    /// <summary>
    /// Delay between spray projectiles; 20 projectiles at 0.2 s make a four second spray.
    /// </summary>
    public float speedDotEffect = 0.2f;
    public int numberProjectile = 20;
    public GameObject dotEffectProjectile;
    public float dpsDotEffect;
    public float velocityDotEffect;
    private float lastShotDotEffect;
    /// <summary>
    /// True while dotEffectSpecial runs; Update holds back the angry burst so the two never
    /// overwrite each other's dps swap.
    /// </summary>
    private bool dotEffectRunning;
    public GameObject specialKingProjectile;
    public float cooldownSpecialKingAttack;
    public float percentDamageKingAttack;
    public float velocityKingProjectile;
    public GameObject specialKingEffect;
    public Color lightColor;
    private float lastShotSpecialKing;

    public GameObject minesHeal;
    public GameObject minesBonus;
    public float cooldownHealMine;
    public int mineHealNumber;
    public int mineBonusNumber;
    /// <summary>
    /// x is the minimum and y the maximum distance from the king at which mines land.
    /// </summary>
    public Vector2 rangeMinesHeal;
    private float lastShotMine;


    protected Transform shootPosition;
    public Transform[] allShootPositions;
    public List<GameObject> obstacleWarning;
    public GameObject pacontanLaugh;
    /// <summary>
    /// Number of muzzles; it bounds the burst loop and the size of allShootPositions.
    /// </summary>
    private int shootPositionCount;


    // Use this for initialization
    void Start()
    {
        base.Start();
        // The muzzles are the children of the boat's shootPosition.
        this.shootPosition = this.boatUnit.shootPosition.transform;
        this.shootPositionCount = this.shootPosition.childCount;
        this.allShootPositions = new Transform[shootPositionCount];
        for (int i = 0; i < shootPositionCount; i++)
        {
            this.allShootPositions[i] = shootPosition.GetChild(i);
        }
        // Every timer starts now, so each special first becomes due one full cooldown after spawn.
        this.lastShot = Time.time;
        this.lastShotAngryAttack = Time.time;
        this.lastShotDotEffect = Time.time;
        this.lastShotSpecialKing = Time.time;
        this.lastShotMine = Time.time;

        // Below level 49 the king attack gets a 100000 second cooldown, so it never comes up
        // during a match.
        if (GameManager.instance.levelAsked < 49)
            this.cooldownSpecialKingAttack = 100000;

        // Collects the current obstacle's children whose names contain "SafeTarget";
        // specialKingAttack switches them on as warnings and off again afterwards.
        this.obstacleWarning = new List<GameObject>();
        for (int i = 0; i < BattleObstacleManager.instance.currentObstacle.transform.childCount; i++)
        {
            if (BattleObstacleManager.instance.currentObstacle.transform.GetChild(i).name.Contains("SafeTarget"))
            {
                this.obstacleWarning.Add(BattleObstacleManager.instance.currentObstacle.transform.GetChild(i).gameObject);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Mines run on their own timer, which no other attack blocks.
        if (Time.time - this.lastShotMine >= this.cooldownHealMine)
        {
            StartCoroutine(mineDrop());
            this.lastShotMine = Time.time;
        }

        if (Time.time - this.lastShotSpecialKing >= this.cooldownSpecialKingAttack)
        {
            CombatComponent kingTarget = null;

            kingTarget = this.getTarget(TargetMode.King);

            if (kingTarget != null)
            {
                StartCoroutine(specialKingAttack(kingTarget));
            }
            else
            {
                // With no king, the timestamp moves to 100000, so Time.time minus it stays
                // negative and the king attack stops retrying.
                this.lastShotSpecialKing = 100000;
            }
        }

        // The angry burst waits while the dot spray runs, since both swap dps.
        if (Time.time - this.lastShotAngryAttack >= this.cooldownAngryAttack && !this.dotEffectRunning)
        {
            CombatComponent targetSeen = null;

            targetSeen = this.getTarget(TargetMode.Randomize);

            if (targetSeen != null)
            {
                StartCoroutine(angryAttack(targetSeen.gameObject));
            }
            else
            {
                // Without a target, the timer is rebased so the check passes again after one
                // second: with a cooldown of 12 at t=50 it becomes 39, and 51 - 39 = 12 passes.
                this.lastShotAngryAttack = Time.time + 1 - this.cooldownAngryAttack;
            }
        }

        this.onCooldown = Time.time - this.lastShot < this.getCooldown();

        if (!this.onCooldown)
        {
            CombatComponent targetSeen = null;
            targetSeen = this.getTarget(TargetMode.Randomize);

            if (targetSeen != null)
            {
                // When the spray is due it replaces the regular shot; the spray does not use the
                // target that was found.
                if (Time.time - this.lastShotDotEffect >= this.cooldownDotEffect)
                {
                    StartCoroutine(dotEffectSpecial());
                }
                else
                {
                    this.shoot(targetSeen.gameObject);
                }
            }
        }
    }

    IEnumerator angryAttack(GameObject target)
    {
        // Blocks the regular shot and the king attack for the length of the burst; the king timer
        // is saved so it can be restored.
        this.lastShot = 100000;
        float oldLastShotSpecialKing = this.lastShotSpecialKing;
        this.lastShotSpecialKing = 100000;
        this.lastShotAngryAttack = Time.time;

        if (this.owner != null)
        {
            // Stops the boat and turns it to face the target before the burst.
            this.owner.boatUnit.agentManager.stuckBoat(true);
            this.owner.boatUnit.agentManager.rotateSnapOnTarget(target.transform.position);
        }

        // Waits one frame before the laugh and the warning appear.
        yield return 0;

        Instantiate(this.pacontanLaugh);
        // The weapon needs a child named "Warning"; the same object is hidden again when the burst
        // ends.
        GameObject warning = this.transform.FindChild("Warning").gameObject;
        warning.SetActive(true);

        // applyDps reads this.dps, so every burst projectile carries dpsAngryAttack until the old
        // value is restored.
        float oldDps = this.dps;
        this.dps = this.dpsAngryAttack;

        yield return new WaitForSeconds(this.timeWaitBeforeAttack);

        // Ten volleys 0.33 s apart, about 3.3 s in all, with one projectile from each muzzle per
        // volley.
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < this.shootPositionCount; j++)
            {
                GameObject proj = Instantiate(this.angryProjectile, this.allShootPositions[j].position, this.shootPosition.transform.rotation) as GameObject;
                if (shootPositionCount == 4)
                {
                    // Even muzzles shift right and odd muzzles shift left, each by half of
                    // spaceBetweenBullets.
                    if (j % 2 == 0)
                    {
                        proj.transform.position += proj.transform.right * this.spaceBetweenBullets / 2;
                    }
                    else
                    {
                        proj.transform.position -= proj.transform.right * this.spaceBetweenBullets / 2;
                    }
                }
                proj.GetComponent<Projectile>().launcher = this.boatUnit.combatComponent;
                // Clears the x rotation so the projectile travels level.
                proj.transform.localEulerAngles = new Vector3(0, proj.transform.localEulerAngles.y, proj.transform.localEulerAngles.z);
                this.applyDps(proj.GetComponent<Projectile>());
                proj.GetComponent<Rigidbody>().velocity = proj.transform.forward * this.velocityAngryProjectile;
                proj.GetComponent<Rigidbody>().useGravity = false;
                proj.transform.parent = InstancesSingleton.instance.transform;
            }
            yield return new WaitForSeconds(0.33f);
        }
        if (this.owner != null)
        {
            this.owner.boatUnit.agentManager.unlockBoat();
        }

        this.dps = oldDps;
        warning.SetActive(false);
        // Restores the king timer plus 5 seconds, so the king attack comes due at least 5 seconds
        // later than it would have.
        this.lastShotSpecialKing = oldLastShotSpecialKing + 5;
        // Both range bounds are a quarter cooldown, so the next regular shot comes 1.25 cooldowns
        // from now: with a cooldown of 2, lastShot becomes t+0.5 and the shot fires at t+2.5.
        this.lastShot = Time.time + Random.Range(this.cooldown * 0.25f, this.cooldown * 0.25f);
    }

    IEnumerator dotEffectSpecial()
    {
        float oldDps = this.dps;
        this.dps = this.dpsDotEffect;
        // Blocks both the spray and the regular shot while the spray runs.
        this.lastShotDotEffect = 10000;
        this.lastShot = 10000;
        this.dotEffectRunning = true;
        float angle = 0;
        for (int i = 0; i < this.numberProjectile; i++)
        {
            // Each spray projectile spawns 16 units behind the shoot position along its forward
            // axis, then turns by the running angle.
            GameObject proj = Instantiate(this.dotEffectProjectile, this.shootPosition.transform.position - this.shootPosition.transform.forward * 16, this.shootPosition.transform.rotation) as GameObject;
            proj.transform.Rotate((Vector3.up * angle));
            angle += this.dispertionDotEffect;
            proj.GetComponent<Projectile>().launcher = this.boatUnit.combatComponent;
            proj.transform.localEulerAngles = new Vector3(0, proj.transform.localEulerAngles.y, proj.transform.localEulerAngles.z);
            this.applyDps(proj.GetComponent<Projectile>());
            proj.GetComponent<Rigidbody>().velocity = proj.transform.forward * this.velocityDotEffect;
            proj.GetComponent<Rigidbody>().useGravity = false;
            proj.transform.parent = InstancesSingleton.instance.transform;

            yield return new WaitForSeconds(this.speedDotEffect);
        }

        // The spray cooldown is counted from the end of the spray, not from its start.
        this.lastShotDotEffect = Time.time;
        this.lastShot = Time.time + Random.Range(this.cooldown * 0.25f, this.cooldown * 0.25f); ;
        this.dps = oldDps;
        this.dotEffectRunning = false;
    }

    /// <summary>
    /// Shifts four timestamps by time: a positive value delays the regular shot, burst, spray and
    /// king attack by that much, and a negative value brings them closer. The mine timer is left
    /// unchanged.
    /// </summary>
    public void decalAllCooldown(float time)
    {
        this.lastShot += time;
        this.lastShotAngryAttack += time;
        this.lastShotDotEffect += time;
        this.lastShotSpecialKing += time;
    }

    IEnumerator specialKingAttack(CombatComponent kingTarget)
    {
        // The whole king sequence depends on owner; without one nothing happens.
        if (this.owner != null)
        {
            // Adds a 1000 ShieldPercent bonus; the returned id is used to remove it after the
            // attack.
            int bonusShield = this.owner.GetComponent<StatsManager>().addBonus(StatsManager.StatType.ShieldPercent, 1000);

            // Blocks the regular shot and the angry burst; the burst timer is saved so it can be
            // restored.
            this.lastShot = 100000;
            float oldLastShotAngryAttack = this.lastShotAngryAttack;
            this.lastShotAngryAttack = 100000;

            this.lastShotSpecialKing = Time.time;

            if (MainLightManager.instance != null)
            {
                MainLightManager.instance.clignChangeColorSmooth(this.lightColor, 8);
            }
            // Shows a localized tutorial popup, which is closed at the end of the sequence.
            TutorialManager.instance.displayInfoTuto(GameLocalization.instance.Get("PacontanTuto_Help"), true, false);
            foreach (GameObject go in this.obstacleWarning)
            {
                if (go != null)
                {

                    go.SetActive(true);
                }
            }
            GameObject effect = Instantiate(this.specialKingEffect, this.shootPosition.transform.position, this.specialKingEffect.transform.rotation) as GameObject;
            effect.transform.SetParent(this.shootPosition.transform);

            // Orders the boat toward the king, then waits 10 seconds while the effect plays.
            this.boatUnit.agentManager.orderBoatTarget(kingTarget, true);
            yield return new WaitForSeconds(10);

            // If the king has been destroyed during the wait, no projectile is fired, but the
            // cleanup below still runs.
            if (kingTarget != null)
            {
                GameObject proj = Instantiate(this.specialKingProjectile, this.shootPosition.transform.position, this.shootPosition.transform.rotation) as GameObject;
                proj.transform.LookAt(kingTarget.transform);
                proj.GetComponent<Projectile>().launcher = this.boatUnit.combatComponent;
                proj.GetComponent<Projectile>().target = kingTarget;
                proj.GetComponent<Rigidbody>().velocity = proj.transform.forward * this.velocityKingProjectile;
                proj.GetComponent<Rigidbody>().useGravity = false;
                // ProjectileFollowCC keeps homing on the king, starting at the launch velocity.
                proj.GetComponent<ProjectileFollowCC>().toFollow = kingTarget;
                proj.GetComponent<ProjectileFollowCC>().currentVelocity = this.velocityKingProjectile;
                proj.transform.parent = InstancesSingleton.instance.transform;
            }

            // Restores the burst timer plus 6 seconds.
            this.lastShotAngryAttack = oldLastShotAngryAttack + 6;
            this.lastShot = Time.time + Random.Range(this.cooldown * 0.25f, this.cooldown * 0.25f); ;

            this.owner.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.ShieldPercent, bonusShield);

            TutorialManager.instance.closeLastInfoPopup();

            foreach (GameObject go in this.obstacleWarning)
            {
                if (go != null)
                {

                    go.SetActive(false);
                }
            }

        }
    }

    IEnumerator mineDrop()
    {
        int mineDroping = 0;
        // The king is read once, so every mine in this drop lands around its position at that
        // moment, or around the origin if there is no king.
        CombatComponent kingTarget = this.getTarget(TargetMode.King);

        while (mineDroping < this.mineHealNumber + this.mineBonusNumber)
        {
            Vector3 spawnPos = Vector3.zero;

            if (kingTarget != null)
            {
                spawnPos = kingTarget.transform.position;
            }

            // A normalized direction scaled by a random distance between rangeMinesHeal.x and
            // rangeMinesHeal.y.
            Vector2 randomSphere = Random.insideUnitCircle.normalized * Random.Range(this.rangeMinesHeal.x, this.rangeMinesHeal.y);
            // Clamps x and z to the square from -550 to 550 and sets y to 0.
            spawnPos = new Vector3(Mathf.Clamp(spawnPos.x + randomSphere.x, -550, 550), 0, Mathf.Clamp(spawnPos.z + randomSphere.y, -550, 550));

            NavMeshHit closestHit;
            // Snaps the point to the nearest navmesh point within 300 units; if none is found, the
            // clamped point is kept.
            if (NavMesh.SamplePosition(spawnPos, out closestHit, 300, NavMesh.AllAreas))
            {
                spawnPos = closestHit.position;
            }

            // The first mineHealNumber mines are heal mines and the rest are bonus mines: with 3
            // and 2, indices 0 to 2 heal and 3 to 4 are bonus. Both kinds use the heal prefab's
            // rotation.
            GameObject mine = Instantiate((mineDroping >= mineHealNumber) ? this.minesBonus : this.minesHeal, spawnPos, this.minesHeal.transform.rotation) as GameObject;
            ProjectileMine mineProj = mine.GetComponent<ProjectileMine>();
            // The cast requires the owner's agent to be an AgentManagerIA.
            mineProj.enemies = ((AgentManagerIA)this.owner.agent).getEnemies();
            mineDroping++;
            yield return new WaitForSeconds(0.1f);
        }


    }

    protected void shoot(GameObject target)
    {
        this.lastShot = Time.time + Random.Range(this.cooldown * 0.25f, this.cooldown * 0.25f);

        Vector3 adjustedTargetPosition = Weapon.adjustPosition(target.transform, this.targetPositionModifier);

        // The integer Random.Range excludes its maximum, so one of muzzles 0 to 3 is picked.
        GameObject proj = Instantiate(this.projectile, this.allShootPositions[Random.Range(0, 4)].position, Quaternion.identity) as GameObject;
        proj.GetComponent<Projectile>().launcher = this.boatUnit.combatComponent;
        proj.transform.LookAt(adjustedTargetPosition);
        this.applyDps(proj.GetComponent<Projectile>());
        this.applyMissChance(proj.GetComponent<Projectile>());
        proj.GetComponent<Rigidbody>().velocity = proj.transform.forward * this.velocityNormalShoot;
        proj.GetComponent<Rigidbody>().useGravity = false;
        proj.transform.parent = InstancesSingleton.instance.transform;
        // Records the CombatComponent on the target as the projectile's target.
        proj.GetComponent<Projectile>().target = target.GetComponent<CombatComponent>();
        this.displayEffectOnShoot();
    }
}
