/*
 * Shows a popup by activating it. A click on the popup container's Button drops that listener and
 * destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Project.Dialogs
{
    public class PopupController : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void CloseFromContainer()
        {
            PopupContainer.Instance.GetComponent<Button>().onClick.RemoveListener(CloseFromContainer);
            Destroy(gameObject);
        }
    }
}
