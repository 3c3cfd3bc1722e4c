/*
 * Debug row that edits the smash trophy count in the save and saves each change.
 */
using Io.Helpers.SaveSystem;
using Io.UI.DebugPanel;

public class TrophySmashElement : DebugElement
{
    protected override int Value
    {
        get => Saver.GetCurrenetSave().smashTrophy.Trophy;
        set
        {
            Saver.GetCurrenetSave().smashTrophy.Trophy = value;
            Saver.SaveSave();
        }
    }
}
