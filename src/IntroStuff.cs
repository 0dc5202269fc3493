/*
 * Runs the level intro. It plays a pass-by sound for the chosen ship, lays out decorative caves
 * and pulls the fog in, and animator-driven steps then release the asteroid, fire lasers, enable
 * input and start cave particles. The intro begins either on TransitionManager.OnTransitionEnd or
 * directly in Start. Both event subscriptions are removed when ScoreManager.OnLevelEnd fires.
 */
using System.Collections;
using UnityEngine;

public class IntroStuff : MonoBehaviour
{
    /// <summary>
    /// Static, so its value outlives this instance; Start resets it to false.
    /// </summary>
    public static bool introEnded;

    [Header("Dependencies"), SerializeField]
    CaveSpawner caveSpawner;
    [SerializeField]
    PlayerController playerController;
    [SerializeField]
    CaveParticles caveParticles;
    [SerializeField]
    Animator anim;
    [SerializeField]
    Animator cameraAnim;
    [SerializeField]
    GameObject musicVFX;
    [SerializeField]
    ParticleSystem stars;
    [SerializeField]
    GameObject asteroid;
    [SerializeField]
    GameObject asteroid_tapa;
    [SerializeField]
    GameObject background;
    public AudioSource ass;
    [SerializeField]
    AudioClip passby_Ship;
    [SerializeField]
    AudioClip passby_UFO;
    [SerializeField]
    AudioClip passby_Rocket;
    [SerializeField]
    AudioClip phaseShift;
    [SerializeField]
    Transform[] fakeCaves;

    [Header("Variables"), SerializeField]
    float fakeCavesDensity;

    /// <summary>
    /// Overshoot of the last fake cave past fakeCaves[1], multiplied by 100.
    /// </summary>
    [HideInInspector]
    public float remainder;

    [HideInInspector]
    public bool asterioidAnimStarted = false;

    /// <summary>
    /// FogFade pulls the fog first to 140/150 and then to 50/85.
    /// </summary>
    float endDist1 = 150f;
    float startDist1 = 140f;
    float endDist2 = 85f;
    float startDist2 = 50f;

    private void Awake()
    {
        TransitionManager.OnTransitionEnd += StartAnim;

        ScoreManager.OnLevelEnd += Unsubscribe;

        caveParticles.SetEmission(false);

        // Starting the fog at 270–280 gives FogFade far values to pull in from.
        RenderSettings.fogStartDistance = 270f;
        RenderSettings.fogEndDistance = 280f;
    }
    private void Unsubscribe()
    {
        TransitionManager.OnTransitionEnd -= StartAnim;

        ScoreManager.OnLevelEnd -= Unsubscribe;
    }
    void Start()
    {
        asterioidAnimStarted = false;

        introEnded = false;

        ass = GetComponent<AudioSource>();

        ass.volume = PlayerPrefs.GetFloat("MasterVolume") * PlayerPrefs.GetFloat("EffectsVolume");

        // Ship 0 plays the ship pass-by, 1 the UFO one, and any other value the rocket one.
        if (GameManager.actualLevel.ship == 0)
        {
            ass.PlayOneShot(passby_Ship);
        }
        else if (GameManager.actualLevel.ship == 1)
        {
            ass.PlayOneShot(passby_UFO);
        }
        else
        {
            ass.PlayOneShot(passby_Rocket);
        }

        musicVFX.SetActive(false);

        // Mini ships moving
        playerController.playerShip.SpawnMiniShips(1f, false);

        SetFakeCaves();

        // Intro animation
        if (Time.time < 1f)
        {
            // Time.time counts from application start, so this direct start happens only when the
            // scene begins within the first second; otherwise the intro waits for OnTransitionEnd.
            StartAnim();
        }
    }
    /// <summary>
    /// Tiles caves from fakeCaves[0] to fakeCaves[1], each scaled by fakeCavesDensity / 100. For a
    /// span of 10 and scaled lengths of 4, centres fall at 2, 6 and 10. The running total ends at
    /// 12, so the last cave is snapped onto fakeCaves[1] and remainder becomes 200.
    /// </summary>
    private void SetFakeCaves()
    {
        Vector3 dist = fakeCaves[1].position - fakeCaves[0].position;
        float count = 0f;
        while (count < dist.magnitude)
        {
            int caveType = caveSpawner.RandomCave();
            float caveLenght = caveSpawner.caveTypesLenths[caveType] * fakeCavesDensity / 100f;
            Vector3 pos = fakeCaves[0].position + dist.normalized * (caveLenght / 2f + count);

            Transform cave = Instantiate(caveSpawner.caveTypes[caveType], pos, Quaternion.identity, fakeCaves[0].transform);
            cave.rotation = Quaternion.Euler(fakeCaves[0].transform.rotation.eulerAngles);
            cave.transform.Rotate(new Vector3(0f, 0f, Random.Range(0, 360)));
            // Physics is turned off so the fake caves stay where they are placed and take part in
            // no collisions.
            cave.GetComponent<Rigidbody>().isKinematic = true;
            cave.GetComponent<BoxCollider>().enabled = false;
            count += caveLenght;

            if (count > dist.magnitude)
            {
                cave.transform.position = fakeCaves[1].position;
            }
        }

        remainder = (count - dist.magnitude) * 100;
    }
    void StartAnim()
    {
        anim.SetTrigger("StartIntro");

        StartCoroutine(FogFade());
    }

    /// <summary>
    /// The asteroid is detached before this Animator is disabled and is then sent backwards at
    /// caveSpeed. One second later BlackSquare removes the background and the stars.
    /// </summary>
    void AsteroidAnimEnd()
    {
        introEnded = true;
        asteroid.transform.parent = null;
        GetComponent<Animator>().enabled = false;
        asteroid.GetComponent<Rigidbody>().velocity = Vector3.back * GameManager.actualLevel.caveSpeed;

        StartCoroutine(BlackSquare());
    }

    /// <summary>
    /// Lasers and Boost start at once. At 1 s input, the music visuals and the cave particles turn
    /// on, and at 3 s asteroid_tapa is hidden. At 6 s IntroEnd schedules the asteroid's destruction
    /// one second later.
    /// </summary>
    void PhaseShift()
    {
        StartCoroutine(DeployLasers());

        cameraAnim.SetTrigger("Boost");

        ass.PlayOneShot(phaseShift);

        Invoke(nameof(StartCaveParticles), 1f);

        Invoke(nameof(DisableInside), 3f);
    }

    void StartCaveParticles()
    {
        caveParticles.SetEmission(true);
    }
    void DisableInside()
    {
        asteroid_tapa.SetActive(false);
    }

    IEnumerator BlackSquare()
    {
        yield return new WaitForSeconds(1f);
        background.SetActive(false);
        Destroy(stars.gameObject);
    }

    /// <summary>
    /// The start distance drops from 270 to 140 at 100/s, about 1.3 s, and then the end from 280 to
    /// 150. Next the start drops from 140 to 50 at 70/s while the end follows down to 85, reaching
    /// it after about 0.93 s, so the last loop usually exits at once.
    /// </summary>
    IEnumerator FogFade()
    {
        while (RenderSettings.fogStartDistance > startDist1)
        {
            yield return new WaitForEndOfFrame();
            RenderSettings.fogStartDistance -= 100f * Time.deltaTime;
        }

        while (RenderSettings.fogEndDistance > endDist1)
        {
            yield return new WaitForEndOfFrame();
            RenderSettings.fogEndDistance -= 100f * Time.deltaTime;
        }

        while (RenderSettings.fogStartDistance > startDist2)
        {
            yield return new WaitForEndOfFrame();
            RenderSettings.fogStartDistance -= 70f * Time.deltaTime;
            if (RenderSettings.fogEndDistance > endDist2)
                RenderSettings.fogEndDistance -= 70f * Time.deltaTime;
        }

        while (RenderSettings.fogEndDistance > endDist2)
        {
            yield return new WaitForEndOfFrame();
            RenderSettings.fogEndDistance -= 70f * Time.deltaTime;
        }
    }

    IEnumerator DeployLasers()
    {
        playerController.playerShip.LaserCast(1f);

        yield return new WaitForSeconds(1f);

        musicVFX.SetActive(true);
        playerController.InputEnable();

        // IntroEnd runs 5 s after input is enabled, 6 s after LaserCast is called.
        Invoke(nameof(IntroEnd), 5f);
    }

    void IntroEnd()
    {
        Destroy(asteroid, 1f);
    }
    void AsteroidAnimStarted()
    {
        asterioidAnimStarted = true;
    }
}
