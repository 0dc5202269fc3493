/*
 * Loads key/value string tables from JSON text assets, one per language, chosen by their index in
 * jsonList, and answers key lookups. One instance becomes the shared static instance and persists
 * across scenes, and later copies destroy their GameObject. LoadLocalizedText replaces the table,
 * records the language and raises OnLanguageChange, which localized UI components listen to.
 * Lookups return "missing_loc" before a table is loaded or when a key is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}

[Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}

public class LocalizationManager : MonoBehaviour {

  public static LocalizationEvents OnLanguageChange;
  public static LocalizationManager instance;

  [SerializeField] List <TextAsset> jsonList = new List<TextAsset>();    //json editable lang files list
  public int currentLanguage;                         //index to difference between languages
  private string missingTextString = "missing_loc";   //string to return when text not found
  private Dictionary<string, string> localizedText;   //text stored in dictionary
  private bool isReady = false;                       //state to avoid instances when data not loaded

  void Awake ()
  {
    if (instance == null)
    {
        instance = this;
    }

    else if (instance != this)
    {
        Destroy(gameObject);
    }

    DontDestroyOnLoad(gameObject);
  }

  /// <summary>
  /// The returned index must match the order of jsonList: English gives 0, Spanish gives 1, and any
  /// other language gives 0.
  /// </summary>
  public int GetSystemLanguageInt()
  {
    switch(Application.systemLanguage){
      case SystemLanguage.English: return 0;
      case SystemLanguage.Spanish: return 1;
      default: return 0;
    }
  }


  //LOAD JSON FILES EN TEXTO-LANGUAGES
    public void LoadLocalizedText (int language) {

    // The table is replaced before the index check, so an out-of-range language leaves it empty
    // while isReady still becomes true.
    localizedText = new Dictionary<string, string>();

        if(language < jsonList.Count){
            string dataAsJson = jsonList[language].text;
            LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);

            for (int i = 0; i < loadedData.items.Length ; i++) {
              // Dictionary.Add throws on a repeated key, so each key may appear only once per
              // file.
              localizedText.Add (loadedData.items[i].key, loadedData.items[i].value);
            }

            Debug.Log ("Data loaded, dictionary contains: " + localizedText.Count + " entries");
            currentLanguage = language;
            // Listeners are told only after a file loads; an out-of-range index raises nothing.
            if(OnLanguageChange != null) OnLanguageChange();
        }
        else{
            Debug.LogError("CANNOT FIND LANGUAGE FILE");
        }

  isReady = true;

  }

    /// <summary>
    /// Returns the text for the key in the current language, or "missing_loc" when there is none.
    /// </summary>
    public string GetLocalizedValue (string key) {
        string result = missingTextString;
        if (localizedText != null && localizedText.ContainsKey (key)) {
        result = localizedText[key];
    }

    return result;
  }

  public bool GetIsReady(){ return isReady; }
}
