/*
 * Pooled marker that moves down the track on the same velocity curve as a spawned enemy group and
 * lights per-lane renderers where those enemies are. OnSpawn resets its state and starts a loop
 * that re-applies velocity every 0.1 s. While track is set, FixedUpdate rebuilds the lane flags
 * each physics step, either from an overlap box on the enemies layer or from the beenTracked list.
 * UpdateAlphas then eases lit lanes toward a depth-based alpha and decays the others. The tracker
 * deactivates when its enemies are gone, when the box stays empty for too long, or once it passes
 * z -5.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyTracker : MonoBehaviour, IPooleable{

    [Header("Dependencies")]
    [SerializeField] private List<RendersList> laneRends;

    [Header("Variables")]
    public bool track;
    public bool raycastCheck;
    /// <summary>
    /// Both rates are multiplied by Time.deltaTime in UpdateAlphas, so they act per second.
    /// </summary>
    [SerializeField] private float upcay;
    [SerializeField] private float decay;
    [SerializeField] private LayerMask enemiesLayerMask;

    [Header("Lists")]
    public bool[] lanes = new bool[9];
    public List<Transform> beenTracked;
    [HideInInspector] public AnimationCurve velocityCurve;

    private Rigidbody rb;
    private bool active;
    /// <summary>
    /// Consecutive empty overlap checks still allowed. After 30 FixedUpdate steps with no hit, the
    /// tracker deactivates.
    /// </summary>
    private int rayCastTolerance;
    private int rayCastToleranceInit = 30;
    /// <summary>
    /// Counts reuses and only feeds the object name.
    /// </summary>
    private int respawns;

    public void OnSpawn()
    {
        name = "Tracker (" + Time.time.ToString("F2") + ") " + respawns;
        // Pooled instances keep their old field values, so the flags and tolerance must be reset
        // on every reuse.
        AllLanesFalse();
        active = true;
        rayCastTolerance = rayCastToleranceInit;

        //Reseting los renders del tracker
        for (int i = 0; i < lanes.Length; i++)
        {
            foreach (Renderer auxRend in laneRends[i].list)
            {
                // Lanes start fully transparent and only show as UpdateAlphas raises them.
                auxRend.material.color = new Color(1, 1, 1, 0);
            }
        }

        rb = GetComponent<Rigidbody>();
        // DestroySelfCorou stops all coroutines, so every reuse needs a fresh velocity loop.
        StartCoroutine(UpdateVelocityCoroutine());
        respawns++;
    }

    private void FixedUpdate()
    {
        if (active) {
            CheckLines(raycastCheck);
        }
        // Runs every step, so lanes whose flags are false keep fading.
        UpdateAlphas();
    }

    private void CheckLines(bool withRaycast)
    {
        //Reset Lanes to false and detect again next update
        AllLanesFalse();

        // With track off, every flag stays false, so the lanes fade out and nothing here
        // deactivates the tracker. The z check in the velocity loop still does.
        if (track)
        {
            if (withRaycast)
            {
                Vector3 origin = transform.position;

                // The half extents give a box 3 units wide and tall and 1 unit deep, centred on
                // the tracker.
                Collider[] cols = Physics.OverlapBox(origin, new Vector3(1.5f, 1.5f, 0.5f), Quaternion.identity, enemiesLayerMask);

                if (cols.Length > 0)
                {
                    //Si hay enemigos que colisionaron este frame, reiniciar la tolerancia
                    //Solo destruirlo si no detecta nada por X cantidad de frames
                    rayCastTolerance = rayCastToleranceInit;
                    if (cols.Length > 0)
                    {
                        // Each hit must carry an Enemy with lane 1 to 9. Two enemies in one lane
                        // just set the same flag.
                        foreach (Collider col in cols)
                        {
                            //Setar la lane detectada como true
                            lanes[col.GetComponent<Enemy>().lane - 1] = true;
                        }
                    }
                }
                else
                {
                    // Example: starting at 30, thirty empty steps in a row reach 0 and deactivate
                    // the tracker. Any hit in between restores 30.
                    rayCastTolerance--;

                    if (rayCastTolerance < 1)
                    {
                        StartCoroutine(DestroySelfCorou());
                    }
                }
            }
            else
            {
                //Si todos los enemigos a los que debería trackear ya fueron eliminados
                //destruir el tracker
                List<Transform> currentEnemies = EnemiesLeft(beenTracked);
                // Only enemies that are active and within 3 units light a lane.
                if (currentEnemies.Count > 0)
                {
                    //Setar la lane detectada como true
                    foreach (Transform enemy in currentEnemies)
                    {
                        lanes[enemy.GetComponent<Enemy>().lane - 1] = true;
                    }
                }
                else
                {
                    //Ya no hay más enemigos
                    StartCoroutine(DestroySelfCorou());
                }
            }
        }        
    }

    private void UpdateAlphas()
    {
        // The target alpha grows as the tracker nears: z 25 gives 0, z 5 gives 0.5 and z -15 gives
        // 1. Beyond z 25 it turns negative.
        float zAlpha = (25 - transform.position.z) / 40;

        for (int i = 0; i < lanes.Length; i++)
        {
            if (lanes[i])
            {
                foreach(Renderer rend in laneRends[i].list)
                {
                    float alpha = rend.material.color.a;
                    // Moves a fraction upcay*deltaTime of the gap toward zAlpha. For example,
                    // alpha 0.2 with target 0.5, upcay 5 and deltaTime 0.02 gives 0.2 + 0.3*0.1 =
                    // 0.23.
                    float newAlpha = alpha + ((zAlpha - rend.material.color.a) * upcay * Time.deltaTime);

                    // A negative zAlpha can pull the value below zero, so it is clamped.
                    if(newAlpha < 0)
                    {
                        newAlpha = 0;
                    }

                    rend.material.color = new Color(1, 1, 1, newAlpha);
                }
            }
            else
            {
                foreach (Renderer rend in laneRends[i].list)
                {
                    // Removes decay*deltaTime of the current alpha each step. For example, 0.5
                    // with decay 2 and deltaTime 0.02 becomes 0.48.
                    float newAlpha = rend.material.color.a - (rend.material.color.a * decay * Time.deltaTime);

                    if (newAlpha < 0)
                    {
                        newAlpha = 0;
                    }

                    rend.material.color = new Color(1, 1, 1, newAlpha);
                }
            }
        }
    }

    private void AllLanesFalse()
    {
        for (int i = 0; i < lanes.Length; i++)
        {           
            lanes[i] = false;
        }
    }

    private List<Transform> EnemiesLeft(List<Transform> beenTracked)
    {
        List<Transform> actualEnemies = new List<Transform>();

        foreach(Transform enemy in beenTracked)
        {
            //El if chequea que el enemigo esté vivo en el game scene
            //y que la distancia sea menor a 3, de forma tal que se detecte a los enemigos rebote que vienen detras
            if(enemy.gameObject.activeSelf && Vector3.Distance(transform .position, enemy.position) < 3f)
            {
                actualEnemies.Add(enemy);
            }
        }

        // This assigns the parameter, not the field. The full beenTracked list is therefore
        // filtered again on every call.
        beenTracked = actualEnemies;

        return beenTracked;
    }

    IEnumerator UpdateVelocityCoroutine()
    {
        // Waiting one frame lets keys added to velocityCurve right after spawning take part in the
        // first evaluation.
        yield return null;

        // The curve is sampled at the current z, so speed depends on how far down the track the
        // tracker is.
        rb.velocity = -Vector3.forward * velocityCurve.Evaluate(transform.position.z);

        while (true)
        {
            //En este caso, le otrogamos la misma velocidad que los enemigos
            rb.velocity = -Vector3.forward * velocityCurve.Evaluate(transform.position.z);

            yield return new WaitForSeconds(0.1f);

            // Checked once per 0.1 s loop, so the tracker can pass slightly beyond -5 before it
            // deactivates.
            if (transform.position.z < -5){ DestroySelf(); }
        }
    }

    /// <summary>
    /// Serializable so the inspector can hold one renderer list per lane.
    /// </summary>
    [System.Serializable]
    public class RendersList
    {
        public List<Renderer> list = new List<Renderer>();

        public RendersList(List<Renderer> _list)
        {
            list = _list;
        }
    }

    public Coroutine DestroySelf()
    {
        return StartCoroutine(DestroySelfCorou());
    }

    IEnumerator DestroySelfCorou()
    {
        active = false;
        // This also stops the velocity loop. The rest of this method still runs up to its yield,
        // so the object is deactivated either way.
        StopAllCoroutines();
        gameObject.SetActive(false);
        yield return null;
    }
}
