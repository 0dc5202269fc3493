/*
 * Holds references to the parts of one skin button and forwards pointer-enter and select events
 * from the UI event system to UnityEvents assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkinButtonPrefab : MonoBehaviour, IPointerEnterHandler, ISelectHandler
{
	public Image skinButtonTile;
    public Text skinButtonName;

    public Button skinButton;
    public GameObject skinButtonSelected;

    public GameObject skinButtonLockPanel;
    public Text skinButtonLockText;

    public UnityEvent PointerEnter, Select;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (PointerEnter != null)
            PointerEnter.Invoke();
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (Select != null)
            Select.Invoke();
    }

    public void FakeClick()
    {
        // Runs the button's click listeners directly, with no pointer event and no interactable
        // check.
        skinButton.onClick.Invoke();
    }

    public void SelectedBorderSetActive(bool active)
    {
        skinButtonSelected.SetActive(active);
    }
}
