using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persistent toast messages: each notification is a copy of the prefab in the container, tinted by
/// its colour, with its icon and text, shown for some real-time seconds.
/// </summary>
public class NotificationManager : MonoBehaviour
{
    public static NotificationManager Instance { get; private set; }

    [Header("Dependencies")]
    [SerializeField] private GameObject notificationPrefab = null;
    [SerializeField] private Transform notificationContainer = null;
    [Header("Lists")]
    [SerializeField] private Color[] colors = null;      // indexed by NotifColors
    [SerializeField] private Sprite[] sprites = null;    // indexed by NotifSprites

    public List<GameObject> activeNotifications = new List<GameObject>();

    void Awake()
    {
        if (Instance == null)
        {
            DontDestroyOnLoad(transform);
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Notify(NotifColors color, NotifSprites sprite, string text, float seconds)
    {
        Notify(color, sprite, text, seconds, 1);
    }

    /// <summary>
    /// Shows the message count times in a row.
    /// </summary>
    public void Notify(NotifColors color, NotifSprites sprite, string text, float seconds, int count)
    {
        StartCoroutine(NotifyCorou(color, sprite, text, seconds, count));
    }

    IEnumerator NotifyCorou(NotifColors color, NotifSprites sprite, string text, float seconds, int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject notification = Instantiate(notificationPrefab, notificationContainer);
            notification.GetComponent<Image>().color = colors[(int)color];
            notification.transform.GetChild(0).GetComponent<Image>().sprite = sprites[(int)sprite];
            notification.GetComponentInChildren<Text>().text = text;
            activeNotifications.Add(notification);
            Debug.Log("Notification: " + text);

            // Real time, so notifications also leave while the game is paused.
            yield return new WaitForSecondsRealtime(seconds);

            activeNotifications.Remove(notification);
            Destroy(notification);
        }
    }
}
