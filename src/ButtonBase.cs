using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A script of a button: a click on the Button of its object calls OnClick.
/// </summary>
public abstract class ButtonBase : MonoBehaviour
{
    protected virtual void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    public abstract void OnClick();
}
