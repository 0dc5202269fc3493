/*
 * Lays out and animates the in-game HUD. It fits the frame and holo panels to the camera's aspect
 * ratio, pulses and blinks images on each beat, and shows shield and special status, damage
 * overlays and missed-enemy alarms. Start hides the damage images and applies the layout once, or
 * every half second. It also subscribes both pulse handlers to GameManager.beat1, and Update then
 * refills the beat images every frame. Missed lanes collect in a shared list that one batching
 * coroutine drains, starting one alarm coroutine per lane.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HUDManager : MonoBehaviour
{
    /// <summary>
    /// When true, Start re-runs the aspect check every 0.5 s so that a resized view gets a new
    /// layout; otherwise the layout is applied once.
    /// </summary>
    [Header("Variables"), SerializeField]
    bool updateHUDInRuntime;

    [Header("Dependencies"), SerializeField]
    Camera HUDCamera;
    [SerializeField]
    AudioSource ass;

    [Header("HUD Elements"), SerializeField]
    CanvasGroup damageEffect;
    [SerializeField]
    AnimationCurve effectCurve;
    [SerializeField]
    Image frameImage;
    [SerializeField]
    RectTransform rightHolo;
    [SerializeField]
    RectTransform leftHolo;
    [SerializeField]
    RectTransform topRightHolo;
    [SerializeField]
    RectTransform topLeftHolo;
    [SerializeField]
    RectTransform DamageImg1;
    [SerializeField]
    RectTransform DamageImg2;

    [Header("Special Elements"), SerializeField]
    Text specialName;
    [SerializeField]
    Text specialStatus;
    [SerializeField]
    Text specialNumber;
    [SerializeField]
    Animator specialAnim;

    [Header("Hull/Shields Elements"), SerializeField]
    Text shieldName;
    [SerializeField]
    Text shieldStatus;
    [SerializeField]
    Text shieldNumber;
    [SerializeField]
    Animator shieldAnim;

    [Header("HUD Configurations"), SerializeField]
    HUDConfiguration AR21_9;
    [SerializeField]
    HUDConfiguration AR16_10;
    [SerializeField]
    HUDConfiguration AR16_9;
    [SerializeField]
    HUDConfiguration AR5_4;
    [SerializeField]
    HUDConfiguration AR4_3;
    [SerializeField]
    HUDConfiguration Rocket_AR21_9;
    [SerializeField]
    HUDConfiguration Rocket_AR16_10;
    [SerializeField]
    HUDConfiguration Rocket_AR16_9;
    [SerializeField]
    HUDConfiguration Rocket_AR5_4;
    [SerializeField]
    HUDConfiguration Rocket_AR4_3;
    [SerializeField]
    HUDConfiguration UFO_AR21_9;
    [SerializeField]
    HUDConfiguration UFO_AR16_10;
    [SerializeField]
    HUDConfiguration UFO_AR16_9;
    [SerializeField]
    HUDConfiguration UFO_AR5_4;
    [SerializeField]
    HUDConfiguration UFO_AR4_3;

    [Header("HUD Beat Reactors"), SerializeField]
    Image hudFill1;
    [SerializeField]
    Image hudFill2;
    [SerializeField]
    Image hudBlink1;
    [SerializeField]
    Image hudBlink2;

    [Header("HUD Missed Enemies"), SerializeField]
    AudioClip missedEnemySound;
    [SerializeField]
    float missedEnemyMarkerOnDuration;
    [SerializeField]
    float missedEnemyMarkerOffDuration;
    [SerializeField]
    GameObject[] enemiesMissedMarkers;
    [SerializeField]
    ParticleSystem[] enemiesMissedParticles;


    [Space(10)]
    Color32 alertColor_Active = new Color32(255, 170, 0, 168);
    Color32 alertColor_Neutral = new Color32(255, 255, 255, 168);
    Color32 alertColor_Critical = new Color32(255, 0, 0, 168);

    /// <summary>
    /// Flips on every beat, so HudPulse1 empties hudFill1 and hudFill2 on alternate beats.
    /// </summary>
    bool HudAlt = false;

    private void Start()
    {
        DamagedHud(false);

        if (!updateHUDInRuntime)
        {
            LoadFrame();
        }
        else
        {
            InvokeRepeating(nameof(LoadFrame), 0f, 0.5f);
        }

        // Both handlers run on every beat1 event: one empties a fill image, the other swaps the
        // blink images.
        GameManager.beat1 += HudPulse1;
        GameManager.beat1 += HudPulse05;
    }
    private void Update()
    {
        FillHud();
    }

    /// <summary>
    /// Picks a layout by formatting the aspect to two decimals; a 21:9 view has aspect 2.333… and
    /// becomes "2.33". Invariant culture keeps the separator a dot, so the cases match under any
    /// system locale. An aspect with no case, such as 3:2 ("1.50"), falls back to AR16_9.
    /// </summary>
    void LoadFrame()
    {
        switch (HUDCamera.aspect.ToString("F2", System.Globalization.CultureInfo.InvariantCulture))
        {
            case "2.33":
                LoadFrame(AR21_9);
                Debug.Log("Frame AR21_9 loaded");
                break;

            case "1.77":
                LoadFrame(AR16_9);
                Debug.Log("Frame AR16_9 loaded");
                break;

            case "1.60":
                LoadFrame(AR16_10);
                Debug.Log("Frame AR16_10 loaded");
                break;

            case "1.33":
                LoadFrame(AR4_3);
                Debug.Log("Frame AR4_3 loaded");
                break;

            case "1.25":
                LoadFrame(AR5_4);
                Debug.Log("Frame AR5_4 loaded");
                break;

            default:
                LoadFrame(AR16_9);
                Debug.Log("Frame AR16_9 loaded");
                break;
        }
    }

    /// <summary>
    /// Position uses anchoredPosition3D, relative to each element's anchors, while rotation is
    /// assigned as a world rotation built from the config's Euler angles.
    /// </summary>
    void LoadFrame(HUDConfiguration config)
    {
        // frame image
        frameImage.sprite = config.frameSprite;
        
        // right HUD elements
        rightHolo.anchoredPosition3D = config.rightHolo.position;
        rightHolo.sizeDelta = config.rightHolo.width_height;
        rightHolo.rotation = Quaternion.Euler(config.rightHolo.rotation);

        // left HUD elements
        leftHolo.anchoredPosition3D = config.leftHolo.position;
        leftHolo.sizeDelta = config.leftHolo.width_height;
        leftHolo.rotation = Quaternion.Euler(config.leftHolo.rotation);

        // top right HUD element
        topRightHolo.anchoredPosition3D = config.topRightHolo.position;
        topRightHolo.sizeDelta = config.topRightHolo.width_height;
        topRightHolo.rotation = Quaternion.Euler(config.topRightHolo.rotation);

        // top left HUD element
        topLeftHolo.anchoredPosition3D = config.topLeftHolo.position;
        topLeftHolo.sizeDelta = config.topLeftHolo.width_height;
        topLeftHolo.rotation = Quaternion.Euler(config.topLeftHolo.rotation);

        // damage effect
        DamageImg1.anchoredPosition3D = config.DamageImg1.position;
        DamageImg1.sizeDelta = config.DamageImg1.width_height;
        DamageImg1.rotation = Quaternion.Euler(config.DamageImg1.rotation);
    }

    /// <summary>
    /// Image.fillAmount is clamped to 0..1, so a fill reset to 0 climbs at 2 per second and is full
    /// again after 0.5 s, then holds at 1. Alpha copies the fill, so 0.25 s after a reset the image
    /// is half filled at alpha 0.5.
    /// </summary>
    void FillHud()
    {
        hudFill1.fillAmount += 2f * Time.deltaTime;
        hudFill2.fillAmount += 2f * Time.deltaTime;

        hudFill1.color = new Color(hudFill1.color.r, hudFill1.color.g, hudFill1.color.b, hudFill1.fillAmount);
        hudFill2.color = new Color(hudFill2.color.r, hudFill2.color.g, hudFill2.color.b, hudFill2.fillAmount);
    }

    public void HudPulse1()
    {
        HudAlt = !HudAlt;

        if (HudAlt)
            hudFill1.fillAmount = 0;
        else
            hudFill2.fillAmount = 0;
    }
    /// <summary>
    /// Whatever the starting state, after the first call exactly one blink image is active, and the
    /// two alternate beat by beat.
    /// </summary>
    public void HudPulse05()
    {
        if (hudBlink1.gameObject.activeSelf)
        {
            hudBlink1.gameObject.SetActive(false);
            hudBlink2.gameObject.SetActive(true);
        }
        else
        {
            hudBlink1.gameObject.SetActive(true);
            hudBlink2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// type picks the label (true for hull, false for shield), and state picks the status text and
    /// colour (active or critical). The "Change" trigger fires on every call, even when nothing
    /// differs from the previous update.
    /// </summary>
    public void SetHudShield(bool type, bool state, int number)
    {
        shieldAnim.SetTrigger("Change");

        if (type)
        {
            shieldName.text = LocalizationManager.instance.GetLocalizedValue("gamescene_hud_hull");
        }
        else
        {
            shieldName.text = LocalizationManager.instance.GetLocalizedValue("gamescene_hud_shield");
        }

        if (state)
        {
            shieldStatus.text = LocalizationManager.instance.GetLocalizedValue("gamescene_hud_active");
            shieldStatus.color = alertColor_Active;
        }
        else
        {
            shieldStatus.text = LocalizationManager.instance.GetLocalizedValue("gamescene_hud_critical");
            shieldStatus.color = alertColor_Critical;
        }

        shieldNumber.text = number.ToString();
    }
    /// <summary>
    /// The "Active" animator bool follows state. A false state shows the used text in the neutral
    /// colour, not the critical one.
    /// </summary>
    public void SetHudSpecial(bool state, int number)
    {
        specialAnim.SetTrigger("Change");

        if (state)
        {
            specialAnim.SetBool("Active", true);
            specialStatus.text = LocalizationManager.instance.GetLocalizedValue("gamescene_hud_ready");
            specialStatus.color = alertColor_Active;
        }
        else
        {
            specialAnim.SetBool("Active", false);
            specialStatus.text = LocalizationManager.instance.GetLocalizedValue("gamescene_hud_used");
            specialStatus.color = alertColor_Neutral;
        }

        specialNumber.text = number.ToString();
    }

    /// <summary>
    /// Each call starts an independent coroutine, so overlapping hits run at the same time and each
    /// writes damageEffect.alpha every frame.
    /// </summary>
    public void DamageEffect()
    {
        StartCoroutine(DamageEffectCoroutine());
    }
    IEnumerator DamageEffectCoroutine()
    {
        // Fade-in
        float count = 0f;
        // At 60 fps count grows by about 0.033 per frame, so the curve is sampled about 30 times;
        // the last sample can land slightly past 1.
        float duration = 0.5f;
        // count is advanced by deltaTime / duration, so it runs as a 0..1 curve time over duration.
        while (count < 1f)
        {
            count += Time.deltaTime / duration;
            damageEffect.alpha = effectCurve.Evaluate(count);
            yield return null;
        }
    }
    /// <summary>
    /// Start calls this with false, so both overlays begin hidden.
    /// </summary>
    public void DamagedHud(bool mode)
    {
        if (mode)
        {
            DamageImg1.gameObject.SetActive(true);
            DamageImg2.gameObject.SetActive(true);
        }
        else
        {
            DamageImg1.gameObject.SetActive(false);
            DamageImg2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Non-null while a batch is pending; a new batch coroutine starts only when this is null.
    /// </summary>
    Coroutine enemiesMissedEnemiesCorou;
    /// <summary>
    /// Lanes missed since the last batch ran. Duplicates are kept, and each one gets its own alarm.
    /// </summary>
    List<int> enemiesMissedList = new List<int>();
    /// <summary>
    /// The first miss starts a batch, and later misses before it runs only append, so lanes
    /// reported within the same couple of frames are alerted together.
    /// </summary>
    public void EnemyMissed(int lane)
    {
        if (enemiesMissedEnemiesCorou == null)
        {
            enemiesMissedList.Add(lane);
            enemiesMissedEnemiesCorou = StartCoroutine(EnemyMissedEnemies());
        }
        else
        {
            enemiesMissedList.Add(lane);
        }
    }
    IEnumerator EnemyMissedEnemies()
    {
        // Waiting two frames lets misses from this frame and the next join the batch before the
        // list is read.
        yield return null;
        yield return null;

        
        // Only the first lane in a batch plays sound, so a burst of misses gives one set of beeps,
        // not overlapping ones.
        bool first = false;
        foreach (var lane in enemiesMissedList)
        {
            if (!first)
            {
                first = true;
                StartCoroutine(EnemyAlarm(lane, true));
            }
            else
            {
                StartCoroutine(EnemyAlarm(lane, false));
            }
        }

        // Clearing the list and the handle lets the next miss open a new batch, while the alarms
        // already started keep running.
        enemiesMissedList.Clear();

        enemiesMissedEnemiesCorou = null;
    }
    /// <summary>
    /// Lanes are 1-based: lane 1 uses element 0 of both arrays. Every lane emits 150 particles with
    /// default emit parameters, and lane 5 gets only the particles.
    /// </summary>
    IEnumerator EnemyAlarm(int lane, bool sound)
    {
        if (sound)
        {
            // PlayerPrefs.GetFloat returns 0 for a key that was never saved.
            ass.volume = PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("EffectsVolume");
        }

        ParticleSystem.EmitParams emitOverride = new ParticleSystem.EmitParams();
        enemiesMissedParticles[lane - 1].Emit(emitOverride, 150);

        // The marker blinks three times, with a beep at each blink when sound is true. With an on
        // time of 0.2 s and an off time of 0.1 s, the sequence lasts 3 × 0.2 + 2 × 0.1 = 0.8 s.
        if (lane != 5)
        {
            if (sound)
            {
                ass.PlayOneShot(missedEnemySound);
            }
            enemiesMissedMarkers[lane - 1].SetActive(true);
            yield return new WaitForSeconds(missedEnemyMarkerOnDuration);
            enemiesMissedMarkers[lane - 1].SetActive(false);
            yield return new WaitForSeconds(missedEnemyMarkerOffDuration);

            if (sound)
            {
                ass.PlayOneShot(missedEnemySound);
            }
            enemiesMissedMarkers[lane - 1].SetActive(true);
            yield return new WaitForSeconds(missedEnemyMarkerOnDuration);
            enemiesMissedMarkers[lane - 1].SetActive(false);
            yield return new WaitForSeconds(missedEnemyMarkerOffDuration);

            if (sound)
            {
                ass.PlayOneShot(missedEnemySound);
            }
            enemiesMissedMarkers[lane - 1].SetActive(true);
            yield return new WaitForSeconds(missedEnemyMarkerOnDuration);
            enemiesMissedMarkers[lane - 1].SetActive(false);
        }
    }
}
