/*
 * Turns a component on or off at Awake from an integer PlayerPrefs setting. A missing setting
 * counts as enabled.
 */
using UnityEngine;

public class SettingsEnabledObject : MonoBehaviour
{
    public Behaviour enabledComponent;
    public string playerPrefsString = string.Empty;
    
    void Awake()
    {
        if (!string.IsNullOrEmpty(playerPrefsString))
        {
            int enabled = PlayerPrefs.GetInt(playerPrefsString, 1);
            // Only 1 enables the component; a stored 0 or 2 disables it.
            enabledComponent.enabled = (enabled == 1);
        }
    }
}
