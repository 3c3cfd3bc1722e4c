/*
 * Debug row that edits maxNoseLenght in the loaded settings, one step at a time.
 */
using Io.Assets.Scripts.Helpers;
using Io.UI.DebugPanel;

public class MaxNoseElement : DebugElement
{
    protected override int PlusValue => 1;

    protected override int Value
    {
        get => GameSettings.Loaded.maxNoseLenght;
        set => GameSettings.Loaded.maxNoseLenght = value;
    }
}
