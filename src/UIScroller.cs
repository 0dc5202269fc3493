/*
 * Drives the horizontal carousel of skin buttons, keeping the selected button centred on a marker.
 * SetCurrentButton moves the selection border, gives the button UI focus and starts a coroutine
 * that slides the content panel until the button lines up with centerSnapper. Mouse wheel and
 * arrow input move the focus to the neighbouring button in buttonsScripts. A locked,
 * non-interactable neighbour stops the move there instead of being skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScroller : MonoBehaviour,IScrollHandler
{
    
    [HeaderAttribute("References")]
    [SerializeField] private RectTransform contentPanel;
    [SerializeField] private RectTransform centerSnapper;
    [HeaderAttribute("Variables")]
    [SerializeField] private float sizeSnapped;
    [SerializeField] private float sizeAdjacent;
    [SerializeField] private float sizeElse;
    [SerializeField] private float alphaSnapped;
    [SerializeField] private float alphaAdjacent;
    [SerializeField] private float alphaElse;
    [SerializeField] private float snapSpeed;
    Coroutine rearange;



    /// <summary>
    /// Set only by SetCurrentButton; the glide coroutine and the neighbour lookups depend on it.
    /// </summary>
    private SkinButtonPrefab currentButtonScript;
    private int buttonSeparation;
    private int closestButtonNum;

    [HeaderAttribute("Button List")]
    public List<SkinButtonPrefab> buttonsScripts = new List<SkinButtonPrefab>();

    
    

    private void Start()
    {
        // Recentres on start; a current button must already be set by then.
        CurrentToggleRearange(0f);
    }

    /// <summary>
    /// The border is cleared on every listed button first, so only the chosen one stays marked.
    /// </summary>
    public void SetCurrentButton(SkinButtonPrefab buttonsScript)
    {

        foreach (SkinButtonPrefab script in buttonsScripts)
        {
            script.SelectedBorderSetActive(false);
        }
        buttonsScript.SelectedBorderSetActive(true);
        buttonsScript.skinButton.Select();
        currentButtonScript = buttonsScript;
        // Coroutines can't start on an inactive object, so while the carousel is hidden only the
        // selection state changes.
        if (gameObject.activeInHierarchy && gameObject.activeSelf)
        {
            CurrentToggleRearange(0f);
            MenuSFX.Instance.SelectSound(buttonsScript.skinButton);
        }
        
    }

    /// <summary>
    /// Select only gives the button UI focus; it doesn't raise onClick.
    /// </summary>
    public void FakeClickSkinButton(SkinButtonPrefab buttonsScript)
    {
        buttonsScript.skinButton.Select();
    }

    
    public void CurrentToggleRearange(float delay)
    {
        // Only one glide runs at a time; a new selection replaces the previous movement.
        if (rearange != null) { StopCoroutine(rearange); }
        rearange = StartCoroutine(CurrentToggleRearangeCorou(delay));
    }

    IEnumerator CurrentToggleRearangeCorou(float delay)
    {
        Debug.Log("Rearange Skin Buttons");
        yield return new WaitForSeconds(delay);
        float distance = centerSnapper.position.x - currentButtonScript.transform.position.x;
        // Each frame the panel moves by distance × snapSpeed × deltaTime, so it slows as it nears
        // the marker. With distance 100, snapSpeed 10 and deltaTime 0.016, it moves 16 units and
        // 84 remain. It stops within 0.5 units; both branches apply the same signed step.
        while (distance > 0.5f || distance < -0.5f)
        {
            distance = centerSnapper.position.x - currentButtonScript.transform.position.x;
            if (currentButtonScript.transform.position.x > centerSnapper.position.x)
            {
                Vector3 contentMove = contentPanel.transform.position;
                float moveX = distance * snapSpeed * Time.deltaTime;
                contentPanel.transform.position = new Vector3(contentMove.x + moveX, contentMove.y, contentMove.z);
            }
            else if (currentButtonScript.transform.position.x < centerSnapper.position.x)
            {
                Vector3 contentMove = contentPanel.transform.position;
                float moveX = distance * snapSpeed * Time.deltaTime;
                contentPanel.transform.position = new Vector3(contentMove.x + moveX, contentMove.y, contentMove.z);
            }
            yield return null;
        }

        yield return null;
    }

    public void OnScroll(PointerEventData eventData)
    {
        
        float scrollDelta = eventData.scrollDelta.y;
        SkinButtonPrefab buttonToClick = null;
        
        // A negative wheel delta (scroll down) goes to the next button; a positive delta goes to
        // the previous one.
        if (scrollDelta < 0)
        {
            // If the current button is not in the list, IndexOf gives -1, so scrolling forward
            // lands on the first button and scrolling back does nothing.
            if(buttonsScripts.IndexOf(currentButtonScript) +1 <= buttonsScripts.Count - 1)
            {
                buttonToClick = buttonsScripts[buttonsScripts.IndexOf(currentButtonScript)+1];
            }
            
        }else if (scrollDelta > 0)
        {
            if(buttonsScripts.IndexOf(currentButtonScript)-1 >= 0)
            {
                buttonToClick = buttonsScripts[buttonsScripts.IndexOf(currentButtonScript) -1];
            }
        }
        
        if(buttonToClick !=null)
        {
            // Locked skins are not interactable, so focus never moves onto or past them.
            if (buttonToClick.skinButton.interactable)
            {
                FakeClickSkinButton(buttonToClick);
            }
        }
    }

    /// <summary>
    /// Arrow version of OnScroll: right means the next index and left the previous one, with the
    /// same end and lock checks.
    /// </summary>
    public void OnClickingArrows(bool right)
    {
        SkinButtonPrefab buttonToClick = null;

        if (right)
        {
            if (buttonsScripts.IndexOf(currentButtonScript) + 1 <= buttonsScripts.Count - 1)
                {
                buttonToClick = buttonsScripts[buttonsScripts.IndexOf(currentButtonScript) + 1];
            }

        }else if (!right)
        {
            if(buttonsScripts.IndexOf(currentButtonScript)-1 >= 0)
                {
                buttonToClick = buttonsScripts[buttonsScripts.IndexOf(currentButtonScript) -1];
            }
        }

        if (buttonToClick != null)
        {
            if (buttonToClick.skinButton.interactable)
            {           
                FakeClickSkinButton(buttonToClick);
            }
        }
    }
}
