/*
 * Builds the skin picker for the selected aircraft and applies the chosen skin to the ship, UFO
 * and rocket models. After the first save load, SetSkinsFirstTime turns the saved skin names into
 * Skin entries and applies them. CreateButtons then rebuilds the carousel from one aircraft's
 * list, highlighting the active skin and locking skins whose progress requirements are unmet.
 * Clicking a button runs SkinButtonListener, which updates the save data, the static active skin,
 * the matching Skineable and OnSkinChange subscribers. Aircraft are chosen by index: 0 ship, 1
 * UFO, 2 rocket.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinScript : MonoBehaviour
{
    /// <summary>
    /// Raised with the newly applied skin, both after a button click and once after the first load,
    /// for whichever aircraft MainMenuScript.aircraft selects.
    /// </summary>
    public static SkinEvent OnSkinChange;
    
    [SerializeField] private MainMenuScript mainMenuScript;
    [SerializeField] private GameObject skinButtonPrefab;
    [SerializeField] private Color lockedTxtCol;
    [SerializeField] private UIScroller uiScroller;
    [SerializeField] private Transform contentHolder;
    /// <summary>
    /// Static, so every instance and other scripts share one active skin per aircraft;
    /// CreateButtons reads these to pick the highlighted button, so they must be set before it
    /// runs.
    /// </summary>
    public static Skin activeSkinShip;
    public static Skin activeSkinUfo;
    public static Skin activeSkinRocket;
    [Header("Skineables"), Space(20)]
    [SerializeField] private Skineable ship; 
    [SerializeField] private Skineable ufo; 
    [SerializeField] private Skineable rocket;

    /// <summary>
    /// The first entry in each list is the fallback when the saved skin name matches nothing.
    /// </summary>
    [SerializeField] private List<Skin> SkinShipList   = new List<Skin>();
    [SerializeField] private List<Skin> SkinUfoList = new List<Skin>();
    [SerializeField] private List<Skin> SkinRocketList = new List<Skin>();

    /// <summary>
    /// Holds the spawned button objects so the next CreateButtons call can destroy them before
    /// building a new set.
    /// </summary>
    private List<GameObject> currentToggles = new List<GameObject>();
    
    private void Awake()
    {
        SaveLoad.gameLoaded += DelaySetSkins;
    }

    public void CreateButtons(int aircraft)
    {
        // Muted while building because SetCurrentButton plays a select sound; this keeps the
        // highlight of the active skin silent.
        MenuSFX.Instance.SetMute(true);
        Debug.Log("Creating Skin Buttons for aircraft: " + aircraft);
        List<Skin> list = new List<Skin>();
        
        
        // Any index other than 0, 1 or 2 leaves the list empty, so the old buttons are cleared and
        // no new ones appear.
        if (aircraft == 0) { list = SkinShipList; }
        else if(aircraft == 1) { list = SkinUfoList; }
        else if (aircraft == 2) { list = SkinRocketList; }

        foreach (var toggle in currentToggles) { Destroy(toggle);}
        currentToggles.Clear();
        uiScroller.buttonsScripts.Clear();
        
        
        //Instantiate the skin buttons
        foreach (Skin skin in list)
        {
            GameObject skinButton = Instantiate(skinButtonPrefab, contentHolder);
            SkinButtonPrefab skinButtonScript = skinButton.GetComponent<SkinButtonPrefab>();
            skinButtonScript.skinButtonTile.sprite = skin.skinImg;
            skinButtonScript.skinButtonName.text = skin.skinName.ToString();
            // The lambda captures this iteration's skin and button script, so each button reports
            // its own skin.
            skinButtonScript.skinButton.onClick.AddListener(() => { SkinButtonListener(skin.skinName, skinButtonScript); });
            
            
            
            // && binds tighter than ||, so each clause compares only the active skin of the
            // aircraft being built; short-circuiting means the other two are not read.
            if(aircraft == 0 && skin.skinName == activeSkinShip.skinName ||
               aircraft == 1 && skin.skinName == activeSkinUfo.skinName  ||
               aircraft == 2 && skin.skinName == activeSkinRocket.skinName)
            {
                uiScroller.SetCurrentButton(skinButtonScript);
            }
            
            uiScroller.buttonsScripts.Add(skinButtonScript);
            currentToggles.Add(skinButton);
            
            // Only the first unmet requirement is shown, checked in the order cleared songs,
            // perfect songs, stars. With reqCleared 10 and 7 songs cleared, the lock shows 3, even
            // if the star requirement is also unmet.
            if (!mainMenuScript.unlockAllContent)
            {
                if (skin.reqCleared > SongsArray.clearedSongs)
                {
                    SetLock(skinButtonScript, " "+LocalizationManager.instance.GetLocalizedValue("skins_cleared"), skin.reqCleared - SongsArray.clearedSongs);
                }
                else if (skin.reqPerfect > SongsArray.perfectSongs)
                {
                    SetLock(skinButtonScript, " " + LocalizationManager.instance.GetLocalizedValue("skins_perfect"), skin.reqPerfect - SongsArray.perfectSongs);
                }
                else if (skin.reqStars > SongsArray.totalStars)
                {
                    SetLock(skinButtonScript, " " + LocalizationManager.instance.GetLocalizedValue("skins_stars"), skin.reqStars - SongsArray.totalStars);
                }
                //Set Locked
            }
        }

        MenuSFX.Instance.SetMute(false);
    }

    
    /// <summary>
    /// Receives the skin name, not the Skin, and uses the static MainMenuScript.aircraft to find
    /// the list. That is only correct while the shown buttons belong to that aircraft.
    /// </summary>
    void SkinButtonListener(SkinName sn, SkinButtonPrefab sbp)
    {
        Debug.Log("Button with skin " + sn + " listener activated");
        uiScroller.SetCurrentButton(sbp); // Snaps the button to the middle
        if (MainMenuScript.aircraft == 0) // Changes ship skin
        {
            Global.currentSaveData.activeSkinShip = sn;
            // The loop doesn't stop at the first match; if two entries share a name, each is
            // applied and announced in turn and the last one stays active.
            foreach (Skin skin in SkinShipList)
            {
                if (skin.skinName == sn)
                {
                    activeSkinShip = skin;
                    ship.SetSkin(skin);
                    OnSkinChange.Invoke(skin);
                }
            }
        }
        else if (MainMenuScript.aircraft == 1)
        {
            Global.currentSaveData.activeSkinUfo = sn;
            foreach (Skin skin in SkinUfoList)
            {
                if (skin.skinName == sn)
                {
                    activeSkinUfo = skin;
                    ufo.SetSkin(skin);
                    
                    OnSkinChange.Invoke(skin);
                }
            }
        }
        else if (MainMenuScript.aircraft == 2)
        {
            Global.currentSaveData.activeSkinRocket = sn;
            foreach (Skin skin in SkinRocketList)
            {
                if (skin.skinName == sn)
                {
                    activeSkinRocket = skin;
                    rocket.SetSkin(skin);
                    OnSkinChange.Invoke(skin);
                }
            }
        }
    }

    void SetLock(SkinButtonPrefab buttonScript, string lockText, int lockInt)
    {
        buttonScript.skinButton.interactable = false;
        buttonScript.skinButtonName.color = lockedTxtCol;
        
        buttonScript.skinButtonLockPanel.SetActive(true);
        // Every capital X in the localized text becomes the missing count; for example " X more
        // stars" with 4 missing reads " 4 more stars".
        lockText = lockText.Replace("X", lockInt.ToString());

        buttonScript.skinButtonLockText.text = LocalizationManager.instance.GetLocalizedValue("locked_text") + "\n" + lockText;
        buttonScript.skinButtonLockText.color = lockedTxtCol;
    }

    
    /// <summary>
    /// Unsubscribes after the first load so later loads do not reapply the skins.
    /// </summary>
    void DelaySetSkins()
    {
        // The skins are applied through Unity's Invoke rather than inside the load event.
        // Unsubscribing while the event is being raised is allowed because a delegate's invocation
        // list is fixed when the invoke starts.
        Invoke("SetSkinsFirstTime",.0f);
        SaveLoad.gameLoaded-=DelaySetSkins;
    }

    void SetSkinsFirstTime()
    {
        
        foreach (Skin sb in SkinShipList)
        {
            if (sb.skinName == Global.currentSaveData.activeSkinShip) { activeSkinShip = sb; }
        }
        foreach (Skin sb in SkinUfoList)
        {
            if (sb.skinName == Global.currentSaveData.activeSkinUfo) { activeSkinUfo = sb; }
        }
        foreach (Skin sb in SkinRocketList)
        {
            if (sb.skinName == Global.currentSaveData.activeSkinRocket) { activeSkinRocket = sb; }
        }
        
        
        // Any aircraft whose saved name matched no entry gets its list's first skin; this indexing
        // needs each list to be non-empty.
        if (activeSkinShip == null) { activeSkinShip = SkinShipList[0]; }
        if (activeSkinUfo == null) { activeSkinUfo = SkinUfoList[0]; }
        if (activeSkinRocket == null) { activeSkinRocket = SkinRocketList[0]; }
        
        ship.SetSkin(activeSkinShip);
        ufo.SetSkin(activeSkinUfo);
        rocket.SetSkin(activeSkinRocket);
       
        
        
        // All three models were already skinned above; this part raises OnSkinChange only for the
        // aircraft currently selected in the menu.
        if (MainMenuScript.aircraft == 0)
        {
            ship.SetSkin(activeSkinShip);
            OnSkinChange.Invoke(activeSkinShip);
        }
        if (MainMenuScript.aircraft == 1)
        {
            ufo.SetSkin(activeSkinUfo);
            OnSkinChange.Invoke(activeSkinUfo);
        }
        if (MainMenuScript.aircraft == 2)
        {
            rocket.SetSkin(activeSkinRocket);
            OnSkinChange.Invoke(activeSkinRocket);
        }
    }


    // If the skin is not the classic one and the game has run for at least 8 seconds
    public void ChameleonCheck(SkinName sName)
    {
        if (sName != SkinName.Classic && Time.time > 8f) {
            // A null result means the Steam query failed and a true result means it is already
            // unlocked; the achievement is set only when Steam reports it as locked.
            bool? achv = SteamStats.Instance.GetAchv(SteamEnumAchv.API_achv_chameleon);
            if (achv != null && achv == false) { SteamStats.Instance.SetAchv(SteamEnumAchv.API_achv_chameleon);}
        }
    }
}
