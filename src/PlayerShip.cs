/*
 * Abstract base for player ships. Start subscribes Shoot and LightBeat to GameManager.beat1, so
 * firing and light pulses follow that event, and subclasses override Shoot to spawn their
 * projectiles. Hit drains the shield before health, keeps the HUD in step, and starts a flashing
 * invulnerability window. DestroySelf spawns debris and an explosion and reports the death to the
 * player controller. The mini-ship part flies four ships in an arc into a formation, sets
 * miniShipsInPosition once they arrive, and can grow a forward and a backward laser from each.
 * Subclasses read miniShipsInPosition and miniShipList to drive their special attacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class PlayerShip : Ship
{
    [Header("Ship")]
    [SerializeField] protected GameObject playerModel;
    [SerializeField] protected Skineable skineable;
    [SerializeField] protected Transform proyectile;
    [SerializeField] protected AudioSource shipAss;
    [SerializeField] protected Transform[] shooters;
    [SerializeField] protected AudioClip[] shootSounds;
    [SerializeField] protected GameObject debrisPref;
    [SerializeField] protected GameObject explosionPref;

    [Header("Ship Light")]
    [SerializeField] protected Light playerLight;
    [SerializeField] protected float lightMaxIntensity;
    [SerializeField] protected float lightMinIntensity;
    [Range(0, 1)] [SerializeField] protected float lightDecay;
    [Range(0, 1)] [SerializeField] protected float lightUpcay;
    /// <summary>
    /// Raised to lightMaxIntensity on each beat and lowered in FixedUpdate. The actual light eases
    /// toward it.
    /// </summary>
    protected float lightTargetIntensity;

    [Header("Mini Ship Stuff")]
    [SerializeField] protected GameObject miniShipPrefab;
    [SerializeField] protected Transform miniShipSpawnPoint;
    [SerializeField] protected float miniShipSpawnDelay;
    [SerializeField] protected float miniShipZPos;
    [SerializeField] protected AnimationCurve miniShipVelocity;

    [Header("Mini Laser Stuff")]
    [SerializeField] protected GameObject miniShipLaserPrefab;
    [SerializeField] protected float miniShipLaserCastSpeed;

    protected HUDManager hUDManager;
    /// <summary>
    /// miniShipList holds the current formation. miniShipListSA holds a snapshot that a special
    /// attack takes over.
    /// </summary>
    protected List<MiniShipStruct> miniShipList = new List<MiniShipStruct>();
    protected List<MiniShipStruct> miniShipListSA = new List<MiniShipStruct>();

    /// <summary>
    /// rip is set once the ship is destroyed and keeps Hit from starting Invulnerable. invul makes
    /// Hit ignore damage.
    /// </summary>
    protected bool miniShipsInPosition, rip, invul;

    /// <summary>
    /// invulTime is split evenly across invulFlashes visibility toggles.
    /// </summary>
    [SerializeField] protected float invulTime = 1;
    [SerializeField] protected int invulFlashes = 5;

    [HideInInspector] public bool canShoot = true;
    [HideInInspector] public bool canSpecialAttack = true;

    public override void Start()
    {
        base.Start();
        canShoot = true;
        canSpecialAttack = true;
        GameManager.beat1 += Shoot;
        GameManager.beat1 += LightBeat;
        hUDManager = FindObjectOfType<HUDManager>();
        shipAss.pitch = 1.5f;
        // Invoke finds the method by its string name, so renaming SetHudHullShieldInitial breaks
        // this call silently.
        Invoke("SetHudHullShieldInitial", 0.5f);
    }

    private void SetHudHullShieldInitial()
    {
        // Shows the shield while any remains, otherwise the hull. The second argument is false
        // when the hull is at 1 or less, the same rule Hit follows.
        if (shield > 0)
            hUDManager.SetHudShield(false, true, Mathf.FloorToInt(shield));
        else if (health > 1)
            hUDManager.SetHudShield(true, true, Mathf.FloorToInt(health));
        else
            hUDManager.SetHudShield(true, false, Mathf.FloorToInt(health));
    }

    protected virtual void Update()
    {
        // Editor-only shortcut: the middle mouse button destroys the ship.
        if (Input.GetMouseButtonDown(2) && Application.isEditor)
        {
             DestroySelf(false);
        }
    }

    protected virtual void FixedUpdate()
    {
        #region Light
        // The target falls by 10 per second until it reaches the minimum, where it is clamped.
        if (lightTargetIntensity > lightMinIntensity)
            lightTargetIntensity -= 10 * Time.deltaTime;
        else
            lightTargetIntensity = lightMinIntensity;
        // The light closes a fixed fraction of the gap each step. With a gap of 2 and lightUpcay
        // at 0.5, the intensity rises by 1, then by 0.5 on the next step, and so on.
        float difference = lightTargetIntensity - playerLight.intensity;
        if (difference > 0)
            playerLight.intensity += difference * lightUpcay;
        else
            playerLight.intensity += difference * lightDecay;
        #endregion
    }

    public virtual void LightBeat()
    {
        lightTargetIntensity = lightMaxIntensity;
    }

    public virtual void Shoot()
    {
        // Plays only when the preference string is exactly "true". The volume is master times
        // effects.
        if (PlayerPrefs.GetString("shipFireSound") == "true")
        {
            shipAss.volume = PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("EffectsVolume");
            shipAss.PlayOneShot(shootSounds[Random.Range(0, shootSounds.Length)]);
        }
    }

    /// <summary>
    /// Damage never carries over from the shield into health. For example, shield 3 with damage 5
    /// leaves shield 0 and health untouched; only later hits reduce health.
    /// </summary>
    public override void Hit(float damage)
    {
        if (!invul)
        {
            if (shieldBroken == false)
            {
                shield -= damage;
                if (shield <= 0)
                {
                    shield = 0;
                    shieldBroken = true;
                    playerController.sfx.ShieldBreakSound();
                    hUDManager.SetHudShield(true, true, Mathf.FloorToInt(health));

                    if (shieldVisual != null)
                        DestroyShield();
                }
                else if (shield == 1)
                    hUDManager.SetHudShield(false, false, Mathf.FloorToInt(shield));
                else
                    hUDManager.SetHudShield(false, true, Mathf.FloorToInt(shield));
            }
            else
            {
                health -= damage;
                hUDManager.DamagedHud(true);
                if (health <= 0)
                {
                    // Runs before the HUD update. It also sets rip, so no invulnerability starts
                    // for the killing hit.
                    DestroySelf(false);
                    hUDManager.SetHudShield(true, false, Mathf.FloorToInt(health));
                }
                else if (health == 1)
                {
                    hUDManager.SetHudShield(true, false, Mathf.FloorToInt(health));
                    playerController.sfx.HullBreakSound();
                }
                else
                {
                    hUDManager.SetHudShield(true, true, Mathf.FloorToInt(health));
                    playerController.sfx.HullBreakSound();
                }
            }

            hUDManager.DamageEffect();

            if (!rip)
                StartCoroutine(Invulnerable());
        }
    }

    private IEnumerator Invulnerable()
    {
        invul = true;

        // Each pass toggles the model. For example, 5 flashes over 1 second toggle it every 0.2 s.
        for (int i = 0; i < invulFlashes; i++)
        {
            playerModel.SetActive(!playerModel.activeSelf);
            yield return new WaitForSeconds(invulTime / invulFlashes);
        }

        // With an odd flash count the loop ends with the model hidden, so it is forced back on.
        playerModel.SetActive(true);

        invul = false;
    }

    public override void DestroySelf(bool byDestroyer)
    {
        rip = true;

        #region debris
        GameObject debris = Instantiate(debrisPref, this.transform.position, Quaternion.identity, this.transform.parent);
        int j = 0;
        // Debris particle renderers take their materials from the ship's renderers in rotation,
        // using at most the first four. With 3 ship renderers and 5 particle renderers, j goes 0,
        // 1, 2, 0, 1.
        foreach (ParticleSystemRenderer ps in debris.GetComponentsInChildren<ParticleSystemRenderer>())
        {
            ps.material = GetComponentsInChildren<Renderer>()[j].material;
            if (j + 1 < GetComponentsInChildren<Renderer>().Length && j + 1 < 4)
                j++;
            else
                j = 0;
        }
        Destroy(debris, 4);
        #endregion

        #region explosion
        GameObject par = Instantiate(explosionPref, this.transform.position, Quaternion.identity);
        Destroy(par, 4);
        #endregion

        playerController.sfx.PlayerDeathSound();
        playerController.PlayerDied();
        // Deactivation also halts any coroutines running on this object.
        this.gameObject.SetActive(false);
    }



    public virtual void SpawnMiniShips(float delay, bool castLasers)
    {
        StartCoroutine(SpawnMiniShipsCorou(delay, castLasers));
    }

    private IEnumerator SpawnMiniShipsCorou(float delay, bool castLasers)
    {
        yield return new WaitForSeconds(delay);

        // Each mini ship gets two laser LineRenderers parented to it. Ships 0–2 fly concurrently
        // with staggered delays of 0 s, 0.3 s and 0.6 s. The fourth flight (0.9 s delay) is
        // yielded, so the loop waits for it.
        for(int i=0; i < 4; i++)
        {
            Transform miniShip = Instantiate(miniShipPrefab, this.transform.position, Quaternion.identity).transform;

            GameObject lFor = Instantiate(miniShipLaserPrefab, miniShip.position, Quaternion.identity, miniShip);
            GameObject lBack = Instantiate(miniShipLaserPrefab, miniShip.position, Quaternion.identity, miniShip);
            LineRenderer lrFor = lFor.GetComponent<LineRenderer>();
            LineRenderer lrBack = lBack.GetComponent<LineRenderer>();

            MiniShipStruct newMiniShip = new MiniShipStruct(miniShip, lrFor, lrBack);
            
            miniShipList.Add(newMiniShip);

            if (i == 0)
                StartCoroutine(MiniShipsSpawnRelocation("bot", new Vector3(-.5f, -.25f, miniShipZPos), newMiniShip, 0));
            if (i == 1)
                StartCoroutine(MiniShipsSpawnRelocation("bot", new Vector3(.5f, -.25f, miniShipZPos), newMiniShip, .3f));
            if (i == 2)
                StartCoroutine(MiniShipsSpawnRelocation("top", new Vector3(.5f, .75f, miniShipZPos), newMiniShip, .6f));
            if (i == 3)
                yield return MiniShipsSpawnRelocation("top", new Vector3(-.5f, .75f, miniShipZPos), newMiniShip, .9f);
        }

        // By this point all four have landed. Ship 2 finishes by 0.6 + 2 s at the latest, and ship
        // 3 finishes no earlier than 0.9 + 1 s, plus this 0.7 s wait.
        yield return new WaitForSeconds(.7f);
        miniShipsInPosition = true;

        if (castLasers)
            LaserCast();
    }

    /// <summary>
    /// Progress runs through the miniShipVelocity curve. The start point is reread each frame, so
    /// the arc follows the spawn point if it moves. The two branches differ only in the range of
    /// the negative arc height, which makes the path sag.
    /// </summary>
    protected IEnumerator MiniShipsSpawnRelocation(string topOrBot, Vector3 targetPos, MiniShipStruct ship, float delay)
    {
        yield return new WaitForSeconds(delay);
        float duration = Random.Range(1f,2);
        float counter = 0f;

        if (topOrBot == "bot")
        {
            float height = Random.Range(-.1f, -.2f);
            while (counter < duration)
            {
                ship.transform.position = SampleParabola(miniShipSpawnPoint.position, targetPos, height, miniShipVelocity.Evaluate(counter / duration));
                counter += Time.deltaTime;
                yield return null;
            }
            // Snaps to the target, since the last sampled frame can stop short of it.
            ship.transform.position = targetPos;
        }
        else
        {
            float height = Random.Range(-.1f, -.3f);
            while (counter < duration)
            {
                ship.transform.position = SampleParabola(miniShipSpawnPoint.position, targetPos, height, miniShipVelocity.Evaluate(counter / duration));
                counter += Time.deltaTime;
                yield return null;
            }
            ship.transform.position = targetPos;
        }
    }

    /// <summary>
    /// Linear interpolation plus a bump of (1 − (2t − 1)²) × height. The bump is 0 at t = 0 and t =
    /// 1 and reaches the full height at t = 0.5. For example, t = 0.25 gives 0.75 × height.
    /// </summary>
    private Vector3 SampleParabola(Vector3 start, Vector3 end, float height, float t)
    {
        float parabolicT = t * 2 - 1;
        Vector3 travelDirection = end - start;
        Vector3 result = start + t * travelDirection;
        result.y += (-parabolicT * parabolicT + 1) * height;
        return result;
    }

    #region mini ship lasers
    public void LaserCast()
    {
        LaserCast(0);
    }

    /// <summary>
    /// Starts one growth coroutine per ship in the current list. An empty list does nothing.
    /// </summary>
    public void LaserCast(float delay)
    {
        if(miniShipList.Count > 0)
        {
            foreach(MiniShipStruct miniShip in miniShipList)
            {
                StartCoroutine(LaserCastCorou(miniShip, delay));
            }
        }       
    }

    private IEnumerator LaserCastCorou(MiniShipStruct miniShip, float delay)
    {
        yield return new WaitForSeconds(delay);
        LineRenderer lr = miniShip.lrForward;
        LineRenderer lr2 = miniShip.lrBackward;
        float lenght = 0;

        // The forward end grows along +Z at miniShipLaserCastSpeed per second. The backward end
        // grows at half that rate along −Z.
        while (lenght < 150)
        {
            // The renderer can be destroyed mid-growth, as PlayerShip1's special attack does. A
            // destroyed Unity object compares equal to null, so both writes are then skipped.
            if (lr != null)
            {
                lr.SetPosition(1, new Vector3(0, 0, lenght));
                lr2.SetPosition(1, new Vector3(0, 0, -lenght / 2));
            }
                
            lenght += miniShipLaserCastSpeed * Time.deltaTime;
            yield return null;
        }

        if (lr != null)
        {
            // Final lengths are 150 forward and 30 backward, so the backward end jumps from −75 to
            // −30.
            lr.SetPosition(1, new Vector3(0, 0, 150));
            lr2.SetPosition(1, new Vector3(0, 0, -30));
        }        
    }
    #endregion

}
