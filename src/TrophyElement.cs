/*
 * Debug row that edits the save's Trophy and saves on every change.
 */
using Io.Helpers.SaveSystem;
using Io.UI.DebugPanel;

public class TrophyElement : DebugElement
{
    protected override int Value
    {
        get => Saver.GetCurrenetSave().Trophy;
        set
        {
            Saver.GetCurrenetSave().Trophy = value;
            Saver.SaveSave();
        }
    }
}
