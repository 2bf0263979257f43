using UnityEngine;

namespace Project.Dialogs
{
    /// <summary>
    /// The parent of opened popups; a click on its Button closes them.
    /// </summary>
    public class PopupContainer : MonoBehaviour
    {
        private static PopupContainer _instance;

        public static PopupContainer Instance
        {
            get { return _instance; }
        }

        private void Awake()
        {
            _instance = this;
        }
    }
}
