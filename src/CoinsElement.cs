/*
 * Debug row that edits the save's Stars and saves on every change.
 */
using Io.Helpers.SaveSystem;
using Io.UI.DebugPanel;

public class CoinsElement : DebugElement
{
    protected override int Value
    {
        get => Saver.GetCurrenetSave().Stars;
        set
        {
            Saver.GetCurrenetSave().Stars = value;
            Saver.SaveSave();
        }
    }
}
