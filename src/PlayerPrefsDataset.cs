/*
 * Stores the selected deck index in PlayerPrefs, with 0 as the default. Each set saves at once and
 * broadcasts OnDeckSelected with the new value.
 */
using UnityEngine;

public class PlayerPrefsDataset
{
    public int SelectedDeck {
        get {
            return PlayerPrefs.GetInt ("melvevia4.player.selectedDeck", 0);
        }
        set {
            PlayerPrefs.SetInt ("melvevia4.player.selectedDeck", value);
            PlayerPrefs.Save ();
            EBus<PlayerPrefsServiceBus.IHandler, PlayerPrefsServiceBus.Traits>.Broadcast (PlayerPrefsServiceBus.Events.OnDeckSelected, value);
        }
    }
}
