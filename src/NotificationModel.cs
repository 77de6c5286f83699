using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows short messages over the game for a given number of seconds; at most
/// GHConst.NOTIFICATION_COUNT at once, the oldest making way for a new one.
/// </summary>
public class NotificationModel : Singleton<NotificationModel>
{
    private List<GameObject> notifications = new List<GameObject>();

    public void ShowNotification(string message, float duration)
    {
        if (notifications.Count >= GHConst.NOTIFICATION_COUNT)
        {
            Destroy(notifications[0]);
            notifications.RemoveAt(0);
        }

        GameObject notification = new GameObject("Notification");
        notification.transform.SetParent(transform);
        notification.transform.localPosition = new Vector3(0f, 0f, GHConst.NOTIFICATION_Z);
        notification.AddComponent<TextMeshPro>().text = message;
        notifications.Add(notification);
        StartCoroutine(HideNotification(notification, duration));
    }

    private IEnumerator HideNotification(GameObject notification, float duration)
    {
        yield return new WaitForSeconds(duration);
        if (notifications.Remove(notification))
        {
            Destroy(notification);
        }
    }
}
