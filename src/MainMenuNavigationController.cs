/*
 * Keeps a stack of open menu items and, on each frame that Escape goes down, calls the newest
 * one's back handler. Each item leaves the stack by itself through its OnClosed event.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the back key to the newest menu item still open.
/// </summary>
public class MainMenuNavigationController : MonoBehaviour
{
    private static MainMenuNavigationController _instance;

    private readonly List<INavigationMenuItem> _items = new List<INavigationMenuItem>();

    public static MainMenuNavigationController Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

    private void Update()
    {
        // Only the last item gets the key. Once that item raises OnClosed it is removed, so the
        // next press goes to the item before it.
        if (Input.GetKeyDown(KeyCode.Escape) && _items.Count > 0)
        {
            _items[_items.Count - 1].OnBackButtonPressed();
        }
    }

    public void AddMenuItem(INavigationMenuItem item)
    {
        // Duplicates are ignored, so an item is never subscribed twice and never gets two
        // removals.
        if (_items.Contains(item)) return;
        _items.Add(item);
        item.OnClosed += RemoveMenuItem;
    }

    private void RemoveMenuItem(INavigationMenuItem item)
    {
        item.OnClosed -= RemoveMenuItem;
        _items.Remove(item);
    }
}
