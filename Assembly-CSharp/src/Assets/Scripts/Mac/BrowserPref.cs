/// The settings BrowserBasedPrefs keeps in the browser's local storage, under these names.
public enum BrowserPref
{
    AudioOn,
    AudioMusicOn,
    ShowHotKeys,
    ShowTipsAtStartup
}
