/*
 * Debug row that edits the king trophy count in the save and saves each change.
 */
using Io.Helpers.SaveSystem;
using Io.UI.DebugPanel;

public class TrophyKingElement : DebugElement
{
    protected override int Value
    {
        get => Saver.GetCurrenetSave().kingTrophy.Trophy;
        set
        {
            Saver.GetCurrenetSave().kingTrophy.Trophy = value;
            Saver.SaveSave();
        }
    }
}
