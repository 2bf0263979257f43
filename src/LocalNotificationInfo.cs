/*
 * Editor-created asset that pairs a notification text with its delay in hours.
 */
using Project.Controllers;
using SmartLocalization;
using UnityEngine;

[CreateAssetMenu(menuName="Push/info")]
public class LocalNotificationInfo : ScriptableObject {

    [Tooltip("Delay in Hours")]
    public int Delay;
    [Tooltip("Text of notification")]
    public string Text;
}
