using System;

/// <summary>
/// A menu piece that the back key closes.
/// </summary>
public interface INavigationMenuItem
{
    event Action<INavigationMenuItem> OnClosed;
    void OnBackButtonPressed();
}
