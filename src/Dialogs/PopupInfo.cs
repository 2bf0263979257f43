/*
 * An asset that holds a popup's object, which PopupNavigationButton receives in the scene.
 */
using UnityEngine;

namespace Project.Dialogs
{
    public class PopupInfo : ScriptableObject
    {
        public GameObject Popup;
    }
}
