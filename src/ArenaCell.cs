/*
 * Shows one arena as a cell in a horizontal list and plays its unlock animation. Init sets up the
 * cell from its sibling index, the arena count, the saved progress for the current mode and the
 * current location settings. A static reference records which cell shows the currentTop marker.
 * Show, Open and Init take that reference over, and Show first fades out the previous holder
 * through Hide. Show parks a placeholder in the cell's layout slot, reparents the cell under
 * holder and lets the Move coroutine carry it to the center and back; after that, NextArena on
 * this cell reloads the scene.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ArenaCell : MonoBehaviour
{
    /// <summary>
    /// Shared by all cells, so a newly shown cell can find and fade out the marker of the previous
    /// current cell.
    /// </summary>
    private static ArenaCell currentTopActive = null;
    
    [SerializeField] private Image backGround;
    [SerializeField] private Image lockImage;
    [SerializeField] private Text nameText;
    [SerializeField] private Text nameText2;
    [SerializeField] private Io.UI.FontFromTexture trophyText;
    [SerializeField] private Image topImage;
    [SerializeField] private Image currentTop;
    [SerializeField] private Image backImage;
    [SerializeField] private Sprite currentBack;
    [SerializeField] private Sprite oldBack;
    [SerializeField] private Transform holder;
    [SerializeField] private GameObject[] animationParts;
    
    [SerializeField] private AudioClip sound;
    
    private Io.Location.LocationSettings selfSettings = null;

    /// <summary>
    /// Set only partway through Move; after that, NextArena reloads the scene instead of starting
    /// play.
    /// </summary>
    private bool isLink = false;
    private bool isOpen = false;
    /// <summary>
    /// Static and set for the whole unlock animation, or until the new cell reloads the scene;
    /// ArenaSelect and NextArena ignore input while it is true.
    /// </summary>
    public static bool isAnimNow = false;

    /// <summary>
    /// Returns true only when this cell's settings are the same object as current; ArenaSelect uses
    /// that to record the current index. Cells whose sibling index is at or past the arena count
    /// are hidden; with 5 arenas, indices 0 to 4 stay and index 5 onward disappear.
    /// </summary>
    public bool Init(Io.Location.LocationSettings current)
    {
        if (transform.GetSiblingIndex() >= Io.Location.Arenas.ArenaHelper.GetArenasCount())
        {
            gameObject.SetActive(false);
            return false;
        }
        
        // The sibling index is the arena index, so the cells must stay in arena order under their
        // parent.
        selfSettings = Io.Location.Arenas.ArenaHelper.GetSettingsForCurrent(transform.GetSiblingIndex(), true);

        trophyText.Text = selfSettings.trophyMin + "+";
        // The displayed number is one-based: ArenaLevel 0 shows as arena 1.
        nameText.text = (Io.Localization.LocalizationManager.loadedLang == SystemLanguage.Russian ? "Арена " : "Arena ") + (selfSettings.ArenaLevel + 1);
        nameText2.text = (Io.Localization.LocalizationManager.loadedLang == SystemLanguage.Russian ? "Арена " : "Arena ") + (selfSettings.ArenaLevel + 1);
        // Each mode family keeps its own unlocked arena in the save; a mode not listed here
        // throws.
        int savedArena = 0;
        switch (Io.Location.Arenas.ArenaHelper.currentMode)
        {
            case Io.Location.Arenas.Mode.Classic:
            case Io.Location.Arenas.Mode.Classic1:
            case Io.Location.Arenas.Mode.Team2:
            case Io.Location.Arenas.Mode.Team3:
            case Io.Location.Arenas.Mode.Team4:
            case Io.Location.Arenas.Mode.DeathMatch:
            case Io.Location.Arenas.Mode.Offline:
                savedArena = Io.Helpers.SaveSystem.Saver.GetCurrenetSave().currentArena;
                break;
            case Io.Location.Arenas.Mode.Smash:
                savedArena = Io.Helpers.SaveSystem.Saver.GetCurrenetSave().smashTrophy.currentArena;
                break;
            case Io.Location.Arenas.Mode.KillTheKing:
                savedArena = Io.Helpers.SaveSystem.Saver.GetCurrenetSave().kingTrophy.currentArena;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
            
        // Arenas up to and including the saved one are unlocked; with savedArena 2, cells 0, 1 and
        // 2 lose their lock.
        if (transform.GetSiblingIndex() <= savedArena)
        {
            isOpen = true;
            lockImage.gameObject.SetActive(false);
        }
            
            
        // Reference comparison, so a separate settings object with equal contents does not count
        // as current.
        if (ReferenceEquals(selfSettings, current))
        {
            backImage.sprite = currentBack;
            topImage.gameObject.SetActive(false);
            currentTop.gameObject.SetActive(true);
            currentTopActive = this;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets isAnimNow before anything else, so the selection screen ignores input from the first
    /// frame of the sequence.
    /// </summary>
    [ContextMenu("Show")]
    public void Show()
    {
        Io.Sounds.SoundManager.Play(sound);
        isAnimNow = true;
        isOpen = true;
        // The empty placeholder takes the cell's size and sibling index, so the layout keeps the
        // slot while the cell moves freely under holder; Move later returns the cell into it.
        var tempHolder = new GameObject("asd");
        var tempRect = tempHolder.AddComponent<RectTransform>();

        var selfRect = GetComponent<RectTransform>();

        tempRect.sizeDelta = selfRect.sizeDelta;
        
        tempRect.SetParent(selfRect.parent);
        tempRect.SetSiblingIndex(selfRect.GetSiblingIndex());
        tempRect.localScale = Vector3.one;

        selfRect.SetParent(holder);

        foreach (var item in animationParts)
        {
            item.SetActive(true);
        }
        
        GetComponent<Animation>().Play("OpenArenaAnim");

        // The previous current cell cross-fades its marker back to the plain top image, then this
        // cell becomes current.
        if (currentTopActive != null)
        {
            currentTopActive.Hide();
        }
        backImage.sprite = currentBack;
        currentTopActive = this;
        
        StartCoroutine(Move(selfRect, tempRect));
    }

    /// <summary>
    /// Makes the cell unlocked and current at once, with no animation.
    /// </summary>
    [ContextMenu("Open")]
    public void Open()
    {
        isOpen = true;
        lockImage.gameObject.SetActive(false);

        backImage.sprite = currentBack;
        topImage.gameObject.SetActive(false);
        currentTop.gameObject.SetActive(true);
        currentTopActive = this;
    }

    /// <summary>
    /// Unlocked but not current: plain top image and the old background.
    /// </summary>
    [ContextMenu("Open")]
    public void OpenLight()
    {
        isOpen = true;
        lockImage.gameObject.SetActive(false);

        topImage.gameObject.SetActive(true);
        currentTop.gameObject.SetActive(false);
        backImage.sprite = oldBack;
    }

    /// <summary>
    /// Changes only the visuals to the past-arena look; the lock state and isOpen are left as they
    /// are.
    /// </summary>
    [ContextMenu("Old")]
    public void Old()
    {
        topImage.gameObject.SetActive(true);
        currentTop.gameObject.SetActive(false);
        backImage.sprite = oldBack;
    }

    /// <summary>
    /// Locked cells play a refusal sound and linked cells reload the scene. The current cell starts
    /// play only once no animation is running, and any other unlocked cell only clicks.
    /// </summary>
    public void NextArena()
    {
        if (!isOpen)
        {
            Io.Sounds.SoundManager.Play(Io.Sounds.SoundType.OnCantBuy);
        }
        else if (isLink)
        {
            // The reload may cut the unlock animation short, before Move clears the flag.
            isAnimNow = false;
            Io.Ads.AdsManager.Instance.HideBanner();
            Io.Sounds.SoundManager.Play(Io.Sounds.SoundType.UiClick);
            UnityEngine.SceneManagement.SceneManager
                .LoadSceneAsync(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            Io.UI.LoadingPanel.Instance.Show(true);
        }
        else
        {
            if (currentTopActive == this)
            {
                if (!isAnimNow)
                {
                    FindObjectOfType<Io.UI.EndGame.BaseEndGame>().OnPlayButton();
                }
            }
            else
            {
                Io.Sounds.SoundManager.Play(Io.Sounds.SoundType.UiClick);
            }
        }
    }

    /// <summary>
    /// Swaps the background at once, then fades the marker over one second.
    /// </summary>
    private void Hide()
    {
        backImage.sprite = oldBack;
        StartCoroutine(HideTop());
    }

    /// <summary>
    /// Linear cross-fade over one second of Time.time; at 0.25 s currentTop has alpha 0.75 and
    /// topImage 0.25.
    /// </summary>
    private IEnumerator HideTop()
    {
        topImage.gameObject.SetActive(true);
        topImage.color = new Color(1, 1, 1, 0);
        currentTop.color = new Color(1,1,1,1);
        
        var startTime = Time.time;
        while (Time.time - startTime < 1)
        {
            currentTop.color = new Color(1, 1, 1, 1 - (Time.time - startTime));
            topImage.color = new Color(1, 1, 1, Time.time - startTime);
            yield return null;
        }

        currentTop.gameObject.SetActive(false);
    }

    /// <summary>
    /// First slides the cell to the center of holder and holds it there for one second. It then
    /// plays the close animation and shrinks the cell back into the placeholder.
    /// </summary>
    private IEnumerator Move(RectTransform selfRect, RectTransform tempHolder)
    {
        // Anchors move to the center while the world position is restored, so the anchor change
        // does not make the cell jump.
        Vector2 initialPosition = selfRect.position;
        selfRect.anchorMin = new Vector2(0.5f, 0.5f);
        selfRect.anchorMax =new Vector2(0.5f, 0.5f);
        selfRect.position = initialPosition;

        var startTime = Time.time;
        // The target is 30 units below holder's origin, in holder's local space.
        Vector2 zeroPos = holder.TransformPoint(new Vector2(0, -30));
        while (Time.time - startTime < 0.5f)
        {
            yield return null;
            // Each frame lerps from the current position with a rising factor, so the cell eases
            // out; at 0.25 s it covers half of the remaining distance. It is snapped to the target
            // after 0.5 s.
            selfRect.position = Vector2.Lerp(selfRect.position, zeroPos, (Time.time - startTime) / 0.5f);
        }

        selfRect.position = zeroPos;

        yield return new WaitForSecondsRealtime(1);
        
        // From here on, a tap on this cell reloads the scene.
        isLink = true;
        selfRect.GetComponent<Animation>().Play("CloseArenaAnim");
        yield return new WaitForSecondsRealtime(0.35f);
        zeroPos = tempHolder.TransformPoint(new Vector3(0, 0));
        startTime = Time.time;
        while (Time.time - startTime < 0.2125f)
        {
            yield return null;
            selfRect.position = Vector2.Lerp(selfRect.position, zeroPos, (Time.time - startTime) / 0.2125f);
            // Scale goes from 1.6 to 1 over the same 0.2125 s as the move into the placeholder.
            selfRect.localScale = Vector2.Lerp(new Vector2(1.6f, 1.6f), Vector2.one, (Time.time - startTime) / 0.2125f);
        }
        
        selfRect.position = zeroPos;
        
        // Back inside the placeholder, centered at scale 1, the cell is in its layout slot again.
        // The ScrollRect that ArenaSelect.Show turned off is turned back on.
        selfRect.SetParent(tempHolder);
        selfRect.anchoredPosition = new Vector2(0, 0);
        selfRect.localScale = Vector3.one;
        GetComponentInParent<ScrollRect>().enabled = true;
        GetComponent<Animation>().Play("ShowStars");

        isAnimNow = false;
    }
}
