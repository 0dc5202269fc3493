/*
 * An enemy whose emissive meshes change hue as its health drops. Start records each child
 * MeshRenderer's emission color, and OnSpawn writes them back on reuse before the base setup runs.
 */
using UnityEngine;

public class Enemy1 : Enemy
{
    [SerializeField] private Color[] initialColors;
    [SerializeField] private MeshRenderer[] rends;
    public override void OnSpawn()
    {
        if (respawns > 0)
        {
            if (rends != null)
            {
                for (int i = 0; i < rends.Length; i++)
                {
                    // Indexes match because Start fills initialColors from the same renderer list.
                    rends[i].material.SetColor("_EmissionColor", initialColors[i]);
                }
            }
        }
        base.OnSpawn();
    }
    public override void Start()
    {
        rends = GetComponentsInChildren<MeshRenderer>();
        initialColors = new Color[rends.Length];
        for (int i = 0; i < rends.Length; i++)
        {
            initialColors[i] = rends[i].material.GetColor("_EmissionColor");
        }
        base.Start();
    }

    public override void Hit(float damage)
    {
        // The hue is chosen from health before the damage is applied, truncated to int: health 3.5
        // gives case 3 and hue 0.085. Other values keep the current hue, and saturation and value
        // are always kept.
        if (health > 1)
        {
            float hue, s, v;
            MeshRenderer[] rends = gameObject.GetComponentsInChildren<MeshRenderer>();

            foreach (MeshRenderer rend in rends)
            {
                Color.RGBToHSV(rend.material.GetColor("_EmissionColor"), out hue, out s, out v);
                switch ((int)health)
                {
                    case 4:
                        hue = .25f;
                        break;
                    case 3:
                        hue = .085f;
                        break;
                    case 2:
                        hue = 0;
                        break;
                }

                rend.material.SetColor("_EmissionColor", Color.HSVToRGB(hue, s, v));
            }
        }
        base.Hit(damage);
    }
}
