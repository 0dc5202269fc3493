/*
 * Holds the label and the save and remove buttons of a save entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveFileButton : MonoBehaviour {
	public Text levelName;
	public Button saveButton;
	public Button removeButton;
}
