using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{

    public string key;

    Text text;

    void Start()
    {
        text = GetComponent<Text>();
        LocalizationManager.OnLanguageChange += SetText;
        TransitionManager.OnTransitionStart += Unsubscribe;

        SetText();
    }

    void SetText()
    {
        string localizedValue = LocalizationManager.instance.GetLocalizedValue(key);
        // A missing key yields missing_loc rather than null, so that marker is what gets shown.
        if (localizedValue != null)
        {
            text.text = localizedValue;
        }

    }

    void Unsubscribe()
    {
        // Both handlers are detached once a transition starts, or when this object is destroyed,
        // so the static events keep no reference to this object afterwards.
        LocalizationManager.OnLanguageChange -= SetText;
        TransitionManager.OnTransitionStart -= Unsubscribe;
    }

    void OnDestroy()
    {
        Unsubscribe();
    }
}
