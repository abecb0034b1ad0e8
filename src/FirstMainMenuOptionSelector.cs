using System.Collections;
using UnityEngine;
using FMODUnity;

// First main menu stage: 0 co-op, 1 versus, 2 settings. Each pick hands input on to the next stage.
public class FirstMainMenuOptionSelector : OptionSelector
{
    public SecondMainMenuOptionSelector secondOptionSelector;
    public GameObject settingsPanel;

    protected override void Select()
    {
        base.Select();
        if (currentSelectedIndex == 2)
        {
            // The panel's selector disables this stage; Enable blocks its Select for a moment, so
            // this press does not also pick a setting.
            settingsPanel.SetActive(true);
            SettingsOptionSelector settings = settingsPanel.GetComponentInChildren<SettingsOptionSelector>();
            settings.StartCoroutine(settings.Enable(false, 0.2f));
        }
        else
        {
            RuntimeManager.PlayOneShot(FMODPaths.MENU_WHOOSH);
            StartCoroutine(HandOn(currentSelectedIndex == 1));
        }
    }

    // The second stage wakes a frame later, so it does not read this press, and gets its list
    // after its first Start (which always sets up co-op).
    private IEnumerator HandOn(bool versus)
    {
        enabled = false;
        yield return null;
        secondOptionSelector.enabled = true;
        yield return null;
        if (versus)
        {
            secondOptionSelector.SetUpVersusOptions();
        }
        else
        {
            secondOptionSelector.SetUpCoOpOptions();
        }
    }
}
