/*
 * A single-shooter ship whose special attack fires one extra shot outside the beat, limited by a
 * charge count shown on the HUD.
 */
using UnityEngine;

public class PlayerShip2 : PlayerShip
{
    [Header("Special Attack")]
    [SerializeField] private int specialAttackCharges;

    public override void Start()
    {
        base.Start();
        ObjectPooler.CreatePool(proyectile.gameObject, 5);
        miniShipsInPosition = false;
        hUDManager.SetHudSpecial(true, specialAttackCharges);
    }

    protected override void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetAxis("Triggers") > .15f || Input.GetAxis("Triggers") < -.15f)
        {
            // No formation is needed here, so a held trigger can spend one charge per frame until
            // none remain.
            if (specialAttackCharges > 0)
                SpecialAttack();
        }
        base.Update();
    }

    public override void Shoot()
    {
        if (canShoot)
        {
            base.Shoot();
            ObjectPooler.Spawn(proyectile.gameObject, shooters[0].position, Quaternion.identity, null);
        }
    }

    private void SpecialAttack()
    {
        if (!GameManager.gameIsOverPanelIsActive && !PauseMenuManager.pause && canSpecialAttack && specialAttackCharges > 0 && IntroStuff.introEnded)
        {
            specialAttackCharges--;
            // Shoot still checks canShoot, so a charge can be spent without producing a shot.
            Shoot();
            
            if (specialAttackCharges > 0)
                hUDManager.SetHudSpecial(true, specialAttackCharges);
            else
                hUDManager.SetHudSpecial(false, specialAttackCharges);
        }
    }
}
