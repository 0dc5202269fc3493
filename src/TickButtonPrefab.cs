/*
 * Holds a tick number and the background, label text and image slots for its button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TickButtonPrefab : MonoBehaviour {

	public int tickNumber;
	public Image tickBackground;
	public Text tickNumberText;
	public Image[] images;
}
