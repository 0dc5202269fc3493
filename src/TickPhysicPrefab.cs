/*
 * Holds a tick number with its label, visual transform and array of position transforms.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TickPhysicPrefab : MonoBehaviour {

	public int tickNumber;
	public Text tickNumberText;
	public Transform visual;
	public Transform[] positions;
}
