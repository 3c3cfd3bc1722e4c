/*
 * Shows the bubble mini-game score and the rise-speed settings. Buttons raise or lower one of
 * three static speed modifiers on BubbleMiniGameController in steps of 5 and refresh all three
 * labels. UpdateScore is static and adds to the first UIMiniGame it finds. Exit ends the current
 * arena and loads scene build index 1 behind the loading panel.
 */
using Io.Location.Arenas;
using Io.UI;
using Io.Props;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class UIMiniGame : MonoBehaviour
{
    public Text scoreText;
    public Text bubblesText;

    /// <summary>
    /// Running totals behind the two score labels: points, and the count of scoring calls.
    /// </summary>
    public int realScore;
    public int realScoreBubbles;

    public Text speedS;
    public Text speedM;
    public Text speedH;


    /// <summary>
    /// Cached by UpdateScore on its first call, so static callers need no reference.
    /// </summary>
    private static UIMiniGame miniGameUI;

    // Use this for initialization
    public void Start()
    {
        // F0 prints no decimal places; Small shows modificator2 and Large shows modificator0.
        speedS.text = "Small " + BubbleMiniGameController.speedModificator2.ToString("F0");
        speedM.text = "Medium " + BubbleMiniGameController.speedModificator1.ToString("F0");
        speedH.text = "Large " + BubbleMiniGameController.speedModificator0.ToString("F0");
    }

    public static void UpdateScore(int score)
    {
        if (miniGameUI == null)
        {
            miniGameUI = FindObjectOfType<UIMiniGame>();
        }

        // Each call counts one bubble, whatever the score added.
        miniGameUI.realScore += score;
        miniGameUI.realScoreBubbles += 1;

        miniGameUI.scoreText.text = miniGameUI.realScore.ToString();
        miniGameUI.bubblesText.text = miniGameUI.realScoreBubbles.ToString();
    }

    public void Exit()
    {
        if (ArenaHelper.currentArena != null)
        {
            ArenaHelper.currentArena.EndGame();
        }

        LoadingPanel.Instance.Show(true);
        SceneManager.LoadSceneAsync(1);
        LoadingPanel.Instance.Show(true);
    }

    public void PlusSpeed(int index)
    {
        // Index 0 adjusts Small (modificator2), 1 Medium (modificator1), and 2 or any other value
        // Large (modificator0).
        switch (index)
        {
            case 0:
                BubbleMiniGameController.speedModificator2 += 5;
                break;
            case 1:
                BubbleMiniGameController.speedModificator1 += 5;
                break;
            case 2:
                BubbleMiniGameController.speedModificator0 += 5;
                break;
            default:
                BubbleMiniGameController.speedModificator0 += 5;
                break;
        }

        speedS.text = "Small " + BubbleMiniGameController.speedModificator2.ToString("F0");
        speedM.text = "Medium " + BubbleMiniGameController.speedModificator1.ToString("F0");
        speedH.text = "Large " + BubbleMiniGameController.speedModificator0.ToString("F0");
    }

    public void MinusSpeed(int index)
    {
       
        // Same index mapping as PlusSpeed, with no lower limit on the result.
        switch (index)
        {
            case 0:
                BubbleMiniGameController.speedModificator2 -= 5;
                break;
            case 1:
                BubbleMiniGameController.speedModificator1 -= 5;
                break;
            case 2:
                BubbleMiniGameController.speedModificator0 -= 5;
                break;
            default:
                BubbleMiniGameController.speedModificator0 -= 5;
                break;
        }

        speedS.text = "Small " + BubbleMiniGameController.speedModificator2.ToString("F0");
        speedM.text = "Medium " + BubbleMiniGameController.speedModificator1.ToString("F0");
        speedH.text = "Large " + BubbleMiniGameController.speedModificator0.ToString("F0");
    }
}
