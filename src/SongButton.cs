/*
 * Song list button that plays the MenuSFX highlight sound on pointer enter and the select sound on
 * selection, passing its own Selectable. Its title, author, duration and star fields are set by
 * other code.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SongButton : MonoBehaviour , IPointerEnterHandler, ISelectHandler{
	[Header ("References")]
	public Text levelTitle;
	public Text levelAuthor;
	public Text songDuration;
	public Image[] stars;

    public void OnPointerEnter(PointerEventData eventData)
    {
		MenuSFX.Instance.HighlightSound (GetComponent<Selectable> ());
    }
    public void OnSelect(BaseEventData eventData)
    {
        MenuSFX.Instance.SelectSound (GetComponent<Selectable> ());
    }
}
