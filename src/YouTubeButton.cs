/*
 * Button that, once the parental gate passes, opens the Russian URL when the current language code
 * is ru and the English URL otherwise.
 */
using UnityEngine;
using Project.Dialogs;

public class YouTubeButton : ButtonBase 
{
    [SerializeField] private string _urlRu, _urlEn;
    private void OpenUrl()
    {
        Application.OpenURL(Project.Controllers.LocalizationController.GetCurrentLanguageCode() == Project.Controllers.LocalizationController.LanguageCode.ru.ToString() ? _urlRu : _urlEn);
    }

    public override void OnClick()
    {
        ParentalGateManager.Show(OpenUrl);
    }
}
