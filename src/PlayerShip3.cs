/*
 * A rocket ship that pools 25 projectiles skinned with the active rocket skin. Its special attack
 * spawns a skinned rocket at the shooter and drives its z along a curve. Meanwhile LaneLock pulls
 * its x and y toward the EnemiesSpawner grid point that LaneDecider picks. Hit also triggers the
 * "Break" animation while health is at least 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerShip3 : PlayerShip
{
    [Header("Player Rocket References")]
    [SerializeField] private Animator animator;

    [Header("Special Attack")]
    [SerializeField] private GameObject specialAttackPrefab;
    [SerializeField] private float specialAttackDuration;
    [SerializeField] private AnimationCurve specialAttackVelocity;
    [SerializeField] public float laneLockDecider;
    [SerializeField] private float laneLockSpeed;
    [SerializeField] private int specialAttackCharges;

    private EnemiesSpawner enemiesSpawner;
    private Transform[] grid;

    public override void Start()
    {
        // The spawner is looked up only once. grid keeps the spawner's array reference.
        if (enemiesSpawner == null)
        {
            enemiesSpawner = FindObjectOfType<EnemiesSpawner>();
            grid = enemiesSpawner.grid;
        }

        base.Start();
        GenerateProjectiles(SkinScript.activeSkinRocket, 25);
        // The HUD starts at 3, independent of specialAttackCharges.
        hUDManager.SetHudSpecial(true, 3);
    }


    private void GenerateProjectiles(Skin skin, int quantity)
    {
        foreach (GameObject go in ObjectPooler.CreatePool(proyectile.gameObject, quantity))
            go.GetComponent<Skineable>().SetSkin(skin);
    }

    public override void Shoot()
    {
        if (canShoot)
        {
            base.Shoot();
            ObjectPooler.Spawn(proyectile.gameObject, shooters[0].position, Quaternion.identity, null);
        }
    }

    public override void Hit(float damage)
    {
        base.Hit(damage);
        // This also fires when the shield absorbed the hit or invulnerability ignored it, because
        // health is unchanged then.
        if (health >= 1)
            animator.SetTrigger("Break");
    }

    protected override void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetAxis("Triggers") > .15f || Input.GetAxis("Triggers") < -.15f)
        {
            // Like PlayerShip1, this requires miniShipsInPosition, which only SpawnMiniShipsCorou
            // sets.
            if (specialAttackCharges > 0 && miniShipsInPosition)
                SpecialAttack();
        }
        base.Update();
    }

    private void SpecialAttack()
    {
        if (!GameManager.gameIsOverPanelIsActive && !PauseMenuManager.pause && canSpecialAttack)
        {
            specialAttackCharges--;
            StartCoroutine(SpecialAttackCorou());

            if (specialAttackCharges <= 0)
                hUDManager.SetHudSpecial(false, 0);
            else
                hUDManager.SetHudSpecial(true, specialAttackCharges);
        }
    }

    private IEnumerator SpecialAttackCorou()
    {
        playerController.sfx.Ship3SpecialAttackSound();
        Transform specialAttack = Instantiate(specialAttackPrefab, shooters[0].position, Quaternion.identity).transform;
        specialAttack.GetComponent<Skineable>().SetSkin(SkinScript.activeSkinRocket);

        StartCoroutine(LaneLock(LaneDecider(), specialAttack));

        float counter = 0f;
        float duration = specialAttackDuration;

        while (counter < duration)
        {
            // LaneLock owns x and y, while this loop overwrites z each frame from the curve.
            Vector3 newPos = new Vector3(specialAttack.position.x, specialAttack.position.y, 90 * specialAttackVelocity.Evaluate(counter / duration));
            specialAttack.transform.position = newPos;
            counter += Time.deltaTime;
            yield return null;
        }
        Destroy(specialAttack.gameObject);
        yield return null;
    }

    private IEnumerator LaneLock(int lane, Transform thingToLock)
    {
        Vector2 targetPos = new Vector2(grid[lane].position.x, grid[lane].position.y);
        Vector2 myPos = new Vector2(thingToLock.position.x, thingToLock.position.y);
        Vector2 direction = targetPos - myPos;
        yield return null;

        // Each frame closes a laneLockSpeed fraction of the remaining xy gap, rereading the lane
        // so it follows a moving grid point. For example, at 0.2 a gap of 1 becomes 0.8, then
        // 0.64, until it is under 0.01.
        while (direction.magnitude > 0.01f)
        {
            targetPos = new Vector2(grid[lane].position.x, grid[lane].position.y);
            myPos = new Vector2(thingToLock.position.x, thingToLock.position.y);
            direction = targetPos - myPos;
            thingToLock.position = new Vector3(myPos.x + (direction.x * laneLockSpeed), myPos.y + (direction.y * laneLockSpeed), thingToLock.position.z);
            yield return null;
        }
        yield return null;
    }

    private int LaneDecider()
    {
        // The nearest grid point to the ship in x and y wins, with ties going to the later index
        // because of <=. The distance to the lane at newInputPos is recorded along the way. With
        // an empty grid the result stays lane 4.
        float shortestDistance = 100;
        int lane = 4;
        float inputDistance = 100;
        int inp = playerController.newInputPos;
        for (int i = 0; i < grid.Length; i++)
        {
            float distance = Mathf.Sqrt(Mathf.Pow(grid[i].position.x - transform.position.x, 2) + Mathf.Pow(grid[i].position.y - transform.position.y, 2));
            if (distance <= shortestDistance)
            {
                shortestDistance = distance;
                lane = i;
            }
            if (inp == i)
                inputDistance = distance;
        }
        if (lane == inp)
            return lane;

        // The input lane is kept if it is at most laneLockDecider farther than the nearest. For
        // example, nearest 0.3, input 0.8 and decider 0.6 give 0.5 ≤ 0.6, so the input lane is
        // returned. An input outside the grid keeps its distance at 100.
        float inputExtraDistance = inputDistance - shortestDistance;
        if (inputExtraDistance <= laneLockDecider)
            return inp;
        return lane;
    }
}
