/*
 * Shows a feedback form and sends its contents as a Trello card through a TrelloSend component.
 * The panel starts hidden, and the open and back buttons only toggle its visibility. Two toggles
 * pick the feedback type, and the toggle handler keeps exactly one of them on. Sending needs a
 * subject, a body and a chosen type; on success the fields and toggles are cleared and the panel
 * closes, and otherwise a red notification asks the user to fill every field. The card description
 * adds the app version, system details and playtime.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeedbackManager : MonoBehaviour
{
    #region FEEDBACK VARIABLES
    [SerializeField] Trello.TrelloSend trelloSend;
    [SerializeField] GameObject feedbackPanel;
    [SerializeField] Toggle feedbackSuggestionToggle;
    [SerializeField] Toggle feedbackBugToggle;
    [SerializeField] InputField feedbackSubject;
    [SerializeField] InputField feedbackText;
    /// <summary>
    /// Stays null until a toggle handler runs, which is what the send check tests.
    /// </summary>
    string feedbackType;
    /// <summary>
    /// Setting isOn raises the toggles' value-changed events, which call the handler again if it is
    /// wired to them; while this flag is set those nested calls do nothing.
    /// </summary>
    bool beenEdited;
    #endregion

    public void Start()
    {
        feedbackPanel.SetActive(false);
    }

    #region FEEDBACK FUNCTIONS

    public void FeedbackButtonOpenPanel()
    {
        feedbackPanel.SetActive(true);
    }

    public void FeedbackButtonBack()
    {
        feedbackPanel.SetActive(false);
    }

    public void FeedbackButtonSendFeedback()
    {
        // The type test passes for any non-null feedbackType, so a type must have been picked
        // before sending.
        if (feedbackSubject.text.Length > 0 && feedbackText.text.Length > 0 && (feedbackType != null || feedbackType == string.Empty))
        {
            SendFeedback(feedbackType, feedbackSubject.text, feedbackText.text);

            feedbackSubject.text = string.Empty;
            feedbackText.text = string.Empty;
            feedbackSuggestionToggle.isOn = false;
            feedbackBugToggle.isOn = false;

            FeedbackButtonBack();
        }
        else
            NotificationManager.Instance.Notify(NotifColors._red, NotifSprites._cross, "Please Fill all fields.", 1f);
    }

    public void FeedbackTogglesOnValueChanged(string type)
    {
        if (!beenEdited)
        {
            beenEdited = true;
            feedbackType = type;
            // Any type other than "Suggestion" turns on the bug toggle.
            if (type == "Suggestion")
            {
                feedbackBugToggle.isOn = false;
                feedbackSuggestionToggle.isOn = true;
            }
            else
            {
                feedbackBugToggle.isOn = true;
                feedbackSuggestionToggle.isOn = false;
            }
            beenEdited = false;
        }
    }

    public void SendFeedback(string type, string subject, string text)
    {
        Trello.TrelloCard trelloCard = new Trello.TrelloCard();
        trelloCard.name = subject;
        // Playtime comes from Time.time: at 3725.4 seconds it reads "1h 02m 05s", since
        // 3725.4/3600 floors to 1, (3725.4/60)%60 floors to 2, and 5.4 is rounded to two digits.
        trelloCard.desc = "#Demo "
            + Application.version + "\n___\n###"
            + "System Information\n- " + SystemInfo.operatingSystem + "\n- "
            + SystemInfo.processorType + "\n- " + SystemInfo.systemMemorySize + " MB\n- "
            + SystemInfo.graphicsDeviceName + " (" + SystemInfo.graphicsDeviceType + ")\n\n___\n###"
            + "User Description\n```\n" + text + "\n```\n___\n###"
            + "Other Information\nPlaytime: " + string.Format("{0:0}h {1:00}m {2:00}s", Mathf.Floor(Time.time / 3600), Mathf.Floor(Time.time / 60 % 60), Time.time % 60);

        // The target list name is the type plus "s", so "Suggestion" sends to "Suggestions".
        trelloSend.SendNewCard(trelloCard, type + "s", null);
    }

    #endregion
}
