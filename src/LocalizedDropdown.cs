/*
 * Localizes every option of the Dropdown on the same GameObject, setting option i to the text for
 * keys[i]. It relabels on Start and on each language change, and it detaches its handlers when a
 * transition starts or the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedDropdown : MonoBehaviour {

    public string[] keys;

    Dropdown dd;

    void Start()
    {
        dd = GetComponent<Dropdown>();
        LocalizationManager.OnLanguageChange += SetText;
        TransitionManager.OnTransitionStart += Unsubscribe;

        SetText();
    }

    //set text each time language is changed
    void SetText(string[] foreingKeys){    
            // Replaces the key array before relabeling, so the new array must have one key per
            // option.
            keys = foreingKeys;
            SetText();
    }

    void SetText(){   

        // Nothing is relabeled when the option count and key count differ; only a warning is
        // logged.
        if (dd.options.Count == keys.Length)
        {
            for (int i = 0; i < dd.options.Count; i++)
            {
                dd.options[i].text = LocalizationManager.instance.GetLocalizedValue(keys[i]);
            }

            // The caption is copied from the selected option so the shown label also takes the new
            // language.
            dd.captionText.text = dd.options[dd.value].text;
        }
        else
            Debug.LogWarning("Localization Dropdown: options count not equal to keys count");
    }

    void Unsubscribe()
    {
        LocalizationManager.OnLanguageChange -= SetText;
        TransitionManager.OnTransitionStart -= Unsubscribe;
    }

    void OnDestroy()
    {
        Unsubscribe();
    }
}
