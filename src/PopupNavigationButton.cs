/*
 * Makes its GameObject a button that opens the popup prefab named in PopupInfo inside the scene's
 * PopupContainer, optionally behind the parental gate.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Dialogs;

public class PopupNavigationButton : MonoBehaviour {

    private PopupContainer _popupContainer;

    [SerializeField]
    private PopupInfo _popupInfo;

    [SerializeField]
    private bool _useParentalGate = false;

    void Start()
    {
        var button = GetComponent<Button>();
        // If the object has no Button, one is added so that the click can be wired.
        if (button == null) button = gameObject.AddComponent<Button>();

        button.onClick.AddListener(OpenPopup);

        // The container is looked up once, at Start. If it is missing then, every later click logs
        // an error and opens nothing.
        _popupContainer = PopupContainer.Instance;
    }

    private void OpenPopup()
    {
        if(_useParentalGate)
            ParentalGateManager.Show(Success);
        else
            Success();
    }

    private void Success()
    {
        Debug.Log("Open Popup");

        if(_popupContainer == null)
        {
            Debug.LogError("Add PopupContainer to scene.");
            return;
        }

        var popupPrefab = Instantiate(_popupInfo.Popup);
        var popup = popupPrefab.GetComponent<PopupController>();
        popup.transform.SetParent(_popupContainer.transform, false);
        popup.Show();

        // Each opening adds another listener to the container's button, so one tap on the
        // container calls CloseFromContainer on every popup opened this way.
        _popupContainer.GetComponent<Button>().onClick.AddListener(popup.CloseFromContainer);
    }

}
