/*
 * A ship that alternates shots between two shooters. Its special attack launches the current
 * mini-ship formation forward. It snapshots miniShipList, spawns a replacement formation with
 * lasers, moves the old ships outward while their lasers shrink, then parents them to a canvas
 * that fades in as it flies out along Z before being destroyed. Update allows the attack only
 * while charges remain and miniShipsInPosition is set, which SpawnMiniShips sets again once the
 * new formation lands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerShip1 : PlayerShip
{
    [Header("Special Attack")]
    [SerializeField] private GameObject specialAttackCanvas;
    [SerializeField] private float specialAttackDuration;
    [SerializeField] private AnimationCurve specialAttackVelocity;
    [SerializeField] private int specialAttackCharges;

    /// <summary>
    /// Toggles between 0 and 1 so consecutive shots alternate shooters[0] and shooters[1]. At least
    /// two shooters are needed.
    /// </summary>
    private int shooterFlip;

    public override void Start()
    {
        base.Start();
        ObjectPooler.CreatePool(proyectile.gameObject, 5);
        miniShipsInPosition = false;
        // The HUD shows a special value of 1 here, whatever specialAttackCharges holds.
        hUDManager.SetHudSpecial(true, 1);
    }

    public override void Shoot()
    {
        if (canShoot)
        {
            base.Shoot();
            ObjectPooler.Spawn(proyectile.gameObject, shooters[shooterFlip].position, Quaternion.identity, null);
            if (shooterFlip == 0)
                shooterFlip = 1;
            else
                shooterFlip = 0;
        }
    }

    protected override void Update()
    {
        // A trigger held past ±0.15 passes this check on every frame. Clearing miniShipsInPosition
        // in SpecialAttack stops repeated firing.
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetAxis("Triggers") > .15f || Input.GetAxis("Triggers") < -.15f)
        {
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
            miniShipsInPosition = false;
            StartCoroutine(SpecialAttackCorou());
            hUDManager.SetHudSpecial(false, 0);
        }
    }

    private IEnumerator SpecialAttackCorou()
    {
        // The formation is copied before the list is cleared, and SpawnMiniShips then refills
        // miniShipList. The old and new ships stay in separate lists. The snapshot must hold four
        // ships for the indexing below.
        miniShipListSA = new List<MiniShipStruct>(miniShipList);
        yield return null;
        miniShipList.Clear();

        SpawnMiniShips(0, true);

        playerController.sfx.Ship1SpecialAttackSound();

        // All moves last 0.5 s. The first three run concurrently and the fourth is awaited.
        for (int i=0; i < 4; i++)
        {
            if (i == 0)
                StartCoroutine(SpecialAttackMiniShipsRelocation(new Vector3(-1.5f, -1.25f, 0), miniShipListSA[i]));
            if (i == 1)
                StartCoroutine(SpecialAttackMiniShipsRelocation(new Vector3(1.5f, -1.25f, 0), miniShipListSA[i]));
            if (i == 2)
                StartCoroutine(SpecialAttackMiniShipsRelocation(new Vector3(1.5f, 1.75f, 0), miniShipListSA[i]));
            if (i == 3)
                yield return SpecialAttackMiniShipsRelocation(new Vector3(-1.5f, 1.75f, 0), miniShipListSA[i]);
        }

        GameObject canvas = Instantiate(specialAttackCanvas, new Vector3(0, .25f, 0), Quaternion.identity);
        Image image = canvas.GetComponentInChildren<Image>();
        var imageOColor = image.color;
        // Alpha starts at 0 and rises to counter / duration. Z follows 90 times the velocity
        // curve.
        image.color = new Color(imageOColor.r, imageOColor.g, imageOColor.b, 0);

        foreach (MiniShipStruct ship in miniShipListSA)
        {
            // Parenting makes the ships ride the canvas, and destroying the canvas takes them with
            // it.
            ship.transform.parent = canvas.transform;
        }

        float counter = 0f;
        float duration = specialAttackDuration;

        while (counter < duration)
        {
            image.color = new Color(imageOColor.r, imageOColor.g, imageOColor.b, counter / duration);
            Vector3 newPos = new Vector3(0, .25f, 90 * specialAttackVelocity.Evaluate(counter / duration));
            canvas.transform.position = newPos;
            counter += Time.deltaTime;
            yield return null;
        }

        Destroy(canvas);
    }

    private IEnumerator SpecialAttackMiniShipsRelocation(Vector3 targetPos, MiniShipStruct ship)
    {
        // The lasers are unparented so they stay put while the ship moves.
        ship.lrBackward.transform.parent = null;
        ship.lrForward.transform.parent = null;
        float duration = .5f;
        float counter = 0f;
        Vector3 travelDirection = targetPos - ship.transform.position;
        Vector3 initialPos = ship.transform.position;

        while (counter < duration)
        {
            ship.transform.position = travelDirection * miniShipVelocity.Evaluate(counter / duration) + initialPos;
            // Each start point slides toward its end point, so the beam shrinks to nothing. For
            // example, with the end at z = 150, halfway through the start sits at z = 75.
            ship.lrForward.SetPosition(0, new Vector3(0,0,ship.lrForward.GetPosition(1).z * (counter/duration)));
            ship.lrBackward.SetPosition(0, new Vector3(0, 0, ship.lrBackward.GetPosition(1).z * (counter / duration)));
            counter += Time.deltaTime;
            yield return null;
        }

        Destroy(ship.lrBackward.gameObject);
        Destroy(ship.lrForward.gameObject);
        // Snaps to the target in case the curve does not end exactly at 1.
        ship.transform.position = targetPos;
    }
}
