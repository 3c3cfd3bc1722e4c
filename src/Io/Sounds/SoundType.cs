/*
 * Enumerates kinds of sound effects with explicit numbers from 0 to 17.
 */
namespace Io.Sounds
{
    [System.Flags]
    public enum SoundType
    {
        /// <summary>
        /// UiClick is zero, so it is the default value of any uninitialised SoundType.
        /// </summary>
        UiClick = 0,
        OnKill = 1,
        OnTop = 2,
        OnSprint = 3,
        OnSelect = 4,
        OnOpen = 5,
        OnBuy = 6,
        OnCantBuy = 7,
        OnStartSound = 8,
        CantStartSound = 9,
        OnEndGameOpen = 10,
        OnBubble = 11,
        OnBubble3 = 12,
        OnRevenge = 13,
        OnKillTop = 14,
        OnOpenDayly = 15,
        /// <summary>
        /// The numbers do not follow the name suffixes: OnBubble2 is 16 while OnBubble3 is 12.
        /// </summary>
        OnBubble2 = 16,
        OnStarCatch = 17,
    }
}
