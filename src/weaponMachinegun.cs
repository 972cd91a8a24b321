/*
 * Rapid-fire weapon with a firing interval of at least 0.2 s; for cooldowns shorter than that,
 * each bullet deals proportionally more damage. Update fires at a target, then uses agent.stopAnim
 * as the on/off flag for a looping animation, a persistent muzzle effect and a looping sound.
 * These turn off when the target is lost or misaligned. OnDisable resets the same three pieces of
 * state. Bullets may get a random texture slice, a random roll about their axis and the pierce
 * research.
 */
using UnityEngine;

public class WeaponMachinegun : Weapon
{
    public float mineRange = 30f;
    public float velocity = 300f;

    public bool shootRandomInRange = true;
    public Vector3 targetPositionModifier = Vector3.zero;
    public GameObject projectileMine;
    public float damageMine;
    public bool decalTexture = true;
    public bool rotateAround = true;

    private bool onCooldown;
    private float lastShot;
    private Vector3 onX = new Vector3(1, 0, 0);

    private float xTile1 = 0.4f;
    private float xTile2 = 0.6f;
    /// <summary>
    /// Stays at its default of 0 and serves as the texture offset paired with xTile1.
    /// </summary>
    private float xOffset1;
    private float xOffset2 = 0.4f;

    private CombatComponent targetAnim;
    private Transform shootPosition;
    private GameObject shootEffect;

    public SoundTrigger soundTrig;

    // Use this for initialization
    void Start()
    {
        base.Start();
        this.lastShot = Time.time;
        this.shootPosition = this.boatUnit.shootPosition.transform;
        // A single muzzle effect is created once and reused, toggled on and off rather than
        // spawned for each shot.
        this.shootEffect = Instantiate(this.effectOnShoot, this.shootPosition.position, this.shootPosition.rotation) as GameObject;
        this.shootEffect.transform.parent = this.shootPosition;
        this.shootEffect.transform.localPosition = Vector3.zero;
        this.shootEffect.transform.localRotation = Quaternion.identity;
        this.shootEffect.transform.localScale = Vector3.one;
        this.shootEffect.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Shots never come more often than every 0.2 s, however low getCooldown goes.
        this.onCooldown = Time.time - this.lastShot < Mathf.Max(this.getCooldown(), 0.2f);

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
            // targetAnim is refreshed only on frames that are off cooldown.
            this.targetAnim = targetSeen;
        }

        // stopAnim guards this branch, so the looping animation, effect and sound start once per
        // firing spell rather than every frame.
        if (!this.agent.stopAnim && this.targetAnim != null && this.alignmentIsEnough(this.targetAnim))
        {
            //shoot anim

            this.agent.stopAnim = true;
            this.shootAnimLoop();

            if (!this.shootEffect.activeSelf)
            {
                this.shootEffect.SetActive(true);
            }
            // Randomly stretches the effect on x by up to 20 percent when it starts.
            this.shootEffect.transform.localScale = Vector3.one + (Random.Range(-0.2f, 0.2f) * onX);
            this.soundTrig.playSound();
        }
        else if (this.agent.stopAnim && ((!this.alignmentIsEnough(this.targetAnim) || this.targetAnim == null)))
        {
            this.agent.stopAnim = false;
            this.shootEffect.SetActive(false);
            this.soundTrig.stopSound();
        }
    }

    /// <summary>
    /// Clears stopAnim, the muzzle effect and the sound, so a disabled gun leaves none of them
    /// running.
    /// </summary>
    void OnDisable()
    {
        if (this.agent != null)
        {
            this.agent.stopAnim = false;
        }
        if (this.shootEffect != null)
        {
            this.shootEffect.SetActive(false);
        }
        this.soundTrig.stopSound();
    }

    void shoot(GameObject target)
    {
        this.lastShot = Time.time;
        Vector3 adjustedTargetPosition = Weapon.adjustPosition(target.transform, this.targetPositionModifier);

        GameObject proj = Instantiate(this.projectile, this.shootPosition.position, Quaternion.identity) as GameObject;
        Projectile projSc = proj.GetComponent<Projectile>();
        projSc.launcher = this.boatUnit.combatComponent;
        if (decalTexture)
        {
            // Random.Range(0, 2) gives 0 or 1: 0 uses a tile of 0.6 at offset 0.4, and 1 uses 0.4
            // at offset xOffset1.
            int value = Random.Range(0, 2);
            float scale = xTile1;
            float offSet = xOffset1;
            if (value == 0)
            {
                scale = xTile2;
                offSet = xOffset2;
            }
            proj.GetComponentInChildren<Renderer>().material.mainTextureScale = new Vector2(scale, 1);
            proj.GetComponentInChildren<Renderer>().material.mainTextureOffset = new Vector2(offSet, 0);
        }

        proj.transform.LookAt(adjustedTargetPosition);
        projSc.applyPlaneDispersion(this.dispersion);
        if (rotateAround)
        {
            proj.transform.RotateAround(proj.transform.position, proj.transform.forward, Random.Range(0, 360));
        }
        this.applyDps(projSc);
        // Makes up for the 0.2 s interval floor: a cooldown of 0.1 doubles each bullet's damage,
        // keeping the damage per second of the real cooldown.
        if (this.getCooldown() < 0.2f)
        {
            projSc.damage *= 0.2f / this.getCooldown();
        }
        this.applyMissChance(projSc);

        // On a successful pierce roll the bullet penetrates, with percentPenetration set to 1.5.
        if (this.owner.researchesTriggers.tryResearchesRoll(ResearchesEffectManager.Researches.pierce))
        {
            projSc.isPenetration = true;
            projSc.percentPenetration = 1.5f;
        }
        proj.GetComponent<Rigidbody>().velocity = proj.transform.forward * this.velocity;
        proj.transform.parent = InstancesSingleton.instance.transform;
    }
}
