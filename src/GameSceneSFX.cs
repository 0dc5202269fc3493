/*
 * Plays one-shot sound effects through a single AudioSource. Before each clip, the volume is set
 * from the MasterVolume and EffectsVolume preferences. Awake mutes the source, and for the first
 * half second SetVolume leaves it at zero, so any effect requested then plays silently.
 */
using UnityEngine;

public class GameSceneSFX : MonoBehaviour {

    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip hit;
    [SerializeField] private AudioClip exploder_beep;
    [SerializeField] private AudioClip exploder_explosion;
    [SerializeField] private AudioClip explosion_enemy;
    [SerializeField] private AudioClip explosion_playerDeath;
    [SerializeField] private AudioClip explosion_shieldBreak;
    [SerializeField] private AudioClip explosion_hullBreak;
    [SerializeField] private AudioClip star1;
    [SerializeField] private AudioClip star2;
    [SerializeField] private AudioClip star3;
    [SerializeField] private AudioClip ship1Special;
    [SerializeField] private AudioClip ship2Special;
    [SerializeField] private AudioClip ship3Special;

    private bool starting;

    private void Awake()
    {
        audioSource.volume = 0;

        starting = true;

        // Invoke looks Started up by name, so renaming that method means the source would never be
        // unmuted.
        Invoke("Started", 0.5f);
    }

    private void Started()
    {
        starting = false;
    }


    private void SetVolume()
    {
        //Evitar el inicio con el volumen grande
        if (!starting)
        {
            // Applied on every call, so a changed volume setting takes effect on the next effect.
            audioSource.volume = sfxVolume();
        }
    }

    private float sfxVolume()
    {
        // PlayerPrefs.GetFloat returns 0 for a missing key, so an unset preference mutes all
        // effects.
        return PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("EffectsVolume");
    }

    public void HitSound()
    {
        SetVolume();
        // PlayOneShot lets overlapping effects share the one source without cutting each other
        // off.
        audioSource.PlayOneShot(hit);
    }

    public void EnemyDeathSound()
    {
        SetVolume();
        audioSource.PlayOneShot(explosion_enemy);
    }

    public void PlayerDeathSound()
    {
        SetVolume();
        audioSource.PlayOneShot(explosion_playerDeath);
    }

    public void Ship1SpecialAttackSound()
    {
        SetVolume();
        // Only the special-attack clips are checked for null, so a ship without a clip plays
        // nothing.
        if (ship1Special != null) { audioSource.PlayOneShot(ship1Special); }
    }

    public void Ship2SpecialAttackSound()
    {
        SetVolume();
        if(ship2Special != null) { audioSource.PlayOneShot(ship2Special); }
    }

    public void Ship3SpecialAttackSound()
    {
        SetVolume();
        if (ship3Special != null) { audioSource.PlayOneShot(ship3Special); }
    }

    public void ShieldBreakSound()
    {
        SetVolume();
        audioSource.PlayOneShot(explosion_shieldBreak);
    }

    public void HullBreakSound()
    {
        SetVolume();
        audioSource.PlayOneShot(explosion_hullBreak);
    }

    public void ExploderBeep()
    {
        SetVolume();
        audioSource.PlayOneShot(exploder_beep);
    }

    public void ExploderExplosion()
    {
        SetVolume();
        audioSource.PlayOneShot(exploder_explosion);
    }

    public void StarSound1()
    {
        SetVolume();
        audioSource.PlayOneShot(star1);
    }

    public void StarSound2()
    {
        SetVolume();
        audioSource.PlayOneShot(star2);
    }

    public void StarSound3()
    {
        SetVolume();
        audioSource.PlayOneShot(star3);
    }
}
