/*
 * Runs the duel lobby as a chain of coroutines. After a random search delay a made-up opponent is
 * shown and the layout animates. The wheel then appears and the opponent starts its own timed
 * pick, while the player spins or is spun for after autoSpin seconds. OnPlayerReady tracks both
 * sides and restarts the countdown only when both are ready. When the countdown runs out, all
 * coroutines stop, a final layout animation plays, and StartGame passes both picks and tuned arena
 * settings to GameManager before loading the duel scene.
 */
using System.Collections;
using Io.Assets.Scripts.Helpers;
using Io.Helpers;
using Io.Helpers.SaveSystem.Data;
using Io.Location;
using Io.Network;
using Io.Player;
using Io.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Io.SpinerGame
{
    public class SpinnerGameController : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer background;
        [SerializeField] private SpriteRenderer backgroundToFade;
        
        [SerializeField] private SpinGame spinGame;
        [SerializeField] private GameObject vs;
        
        [SerializeField] private Transform arrow;
        [SerializeField] private Transform arrowLimit;

        [SerializeField] private PersonCell selfCell;
        [SerializeField] private PersonCell enemieCell;

        [SerializeField] private GameObject[] respinButtons;
        [SerializeField] private Material progressBarMat;
        [SerializeField] private GameObject progressBarGo;
        [SerializeField] private Coroutine timer;
        [SerializeField] private Text chippsCount;
        [SerializeField] private CanvasScaler uiCanvas;
        
        [SerializeField] private Timings timings = new Timings()
        {
            autoSpin = 10,
            enemieSpin = new Vector2(4, 7),
            enemieThink = new Vector2(5, 10),
            findEnemie = new Vector2(3, 8),
            startGame = 10,
            enemieThinkFirst = new Vector2(1, 10), 
            enemyChangeChar = 0.1f
        };

        [SerializeField] private TextMesh spinCost;
        [SerializeField] private GameObject loading;

        private Save save;

        private bool selfReady;
        private bool enemieReady;
        
        private string selfId;
        private string enemieId;

        private Coroutine selectEnemieFish;

        private bool isChooseNow;
        
        private void Start()
        {
            // StopTimer here also hides the progress bar and resets it to full before anything can
            // make a side ready.
            LoadingPanel.Instance.Show(false);
            spinCost.text = GameSettings.Loaded.duelSpinCost.ToString();
            ScaleSprite();
            save = Helpers.SaveSystem.Saver.GetCurrenetSave();
            InitializeSelfCell();
            StartCoroutine(LookingForEnemie());
            StopTimer();
            chippsCount.text = save.duelChipps.ToString();
        }

        /// <summary>
        /// Both backgrounds are centred and stretched to the orthographic camera view. The view
        /// height is twice orthographicSize and the view width is that times the screen aspect. The
        /// x scale is view width over sprite width, and the y scale is view height over sprite
        /// height.
        /// </summary>
        private void ScaleSprite()
        {
            background.transform.position = Vector3.zero;
            backgroundToFade.transform.position = Vector3.zero;
            float worldScreenHeight = background.sprite.bounds.size.x;
            float worldScreenWidth = background.sprite.bounds.size.y;
            
            float width = Camera.main.orthographicSize * 2.0f;
            float height = width / Screen.height * Screen.width;

            background.transform.localScale = new Vector3(
                height/worldScreenHeight,
                width / worldScreenWidth,
                0);
            
            backgroundToFade.transform.localScale = new Vector3(
                height/worldScreenHeight,
                width / worldScreenWidth,
                0);
        }

        public void Respin()
        {
            // A respin needs enough chips and an idle wheel. With 150 chips and a cost of 100, the
            // balance becomes 50 and is saved at once; with 50 chips nothing happens.
            if (save.duelChipps - GameSettings.Loaded.duelSpinCost >=
                0 && spinGame.IsFree)
            {
                save.duelChipps -= GameSettings.Loaded.duelSpinCost;
                Helpers.SaveSystem.Saver.SaveSave(false);
                // The player's current character is replaced by what Drop returns and hidden
                // behind the unknown marker until the wheel reports.
                selfCell.charCell = selfCell.charCell.Drop();
                selfCell.charCell.gameObject.SetActive(false);
                selfCell.unknown.SetActive(true);
                spinGame.StartSpin();
                // Marking the player not ready stops any running countdown; the respin buttons
                // stay hidden until the result arrives.
                OnPlayerReady(true, false);
                foreach (var respinButton in respinButtons)
                {
                    respinButton.SetActive(false);
                }
                chippsCount.text = save.duelChipps.ToString();
            }
        }

        public void AddChipps()
        {
            // Adds 200 chips, saves and refreshes the counter.
            save.duelChipps += 200;
            Helpers.SaveSystem.Saver.SaveSave(false);
            chippsCount.text = save.duelChipps.ToString();
        }

        private void InitializeSelfCell()
        {
            selfCell.name.text = PlayerPrefs.GetString("PlayerName", "Pixel Swordfish");
            selfCell.kills.text = save.duelKills.ToString();
            selfCell.death.text = save.duelDeaths.ToString();
            // Rank is kills over deaths with one decimal, so 12 and 5 give "2.4"; if either is
            // zero the text reads "Ranking".
            selfCell.rank.text = save.duelKills == 0 || save.duelDeaths == 0 ? 
                "Ranking" : (save.duelKills * 1f / save.duelDeaths).ToString("F1");

        }

        private IEnumerator LookingForEnemie()
        {
            enemieCell.name.text = "Serching...";
            loading.SetActive(true);
            enemieCell.kills.text = string.Empty;
            enemieCell.death.text = string.Empty;
            enemieCell.rank.text = string.Empty;
    
            // Every wait in this class uses real time, so lobby timing ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(RandomHelper.GetRandom(timings.findEnemie));

            var newEnemie = GetEnemie();

            enemieCell.name.text = newEnemie.name;
            enemieCell.kills.text = newEnemie.kills.ToString();
            enemieCell.death.text = newEnemie.death.ToString();
            enemieCell.rank.text = newEnemie.kills == 0 || newEnemie.death == 0 ? 
                "Ranking" : (newEnemie.kills * 1f / newEnemie.death).ToString("F1");

            loading.SetActive(false);
            
            // The wheel is shown only once the opponent has been found.
            StartCoroutine(ShowSpinner());
        }

        private IEnumerator ChooseEnemieFish()
        {
            yield return new WaitForSecondsRealtime(RandomHelper.GetRandom(timings.enemieThinkFirst));
            enemieCell.unknown.SetActive(false);
            enemieCell.spinner.SetActive(true);

            yield return new WaitForSecondsRealtime(RandomHelper.GetRandom(timings.enemieSpin));

            enemieCell.spinner.SetActive(false);
            enemieCell.charCell.gameObject.SetActive(true);
            enemieCell.charCell.id = GameSettings.Loaded.duelCharacters[Random.Range(0, GameSettings.Loaded.duelCharacters.Length)];
            enemieId = enemieCell.charCell.id;
            enemieCell.charCell.SetChar(false);
            OnPlayerReady(false, true);

            CharacterDatabase.Character enemieChar = CharacterDatabase.Database.internalIdToChar[enemieId];
            // Each weapon of the picked character adds 0.01, which makes a change less likely.
            // With 3 weapons and enemyChangeChar at 0.1, the re-roll happens when Random.value is
            // at most 0.07.
            var percent = Random.value + 0.01f * enemieChar.weapons.Length;

            if (percent <= timings.enemyChangeChar)
            {
                // isChooseNow marks the re-roll window, so the player's result does not stop this
                // coroutine partway through.
                isChooseNow = true;
                yield return new WaitForSecondsRealtime(RandomHelper.GetRandom(timings.enemieThink));

                // The opponent becomes unready, so a running countdown stops and restarts only
                // after its new pick.
                OnPlayerReady(false, false);
                enemieCell.charCell = enemieCell.charCell.Drop();
                enemieCell.spinner.SetActive(true);
                enemieCell.charCell.gameObject.SetActive(false);

                yield return new WaitForSecondsRealtime(RandomHelper.GetRandom(timings.enemieSpin));

                enemieCell.unknown.SetActive(false);
                enemieCell.spinner.SetActive(false);
                enemieCell.charCell.gameObject.SetActive(true);
                enemieCell.charCell.id = GameSettings.Loaded.duelCharacters[Random.Range(0, GameSettings.Loaded.duelCharacters.Length)];
                enemieId = enemieCell.charCell.id;
                enemieCell.charCell.SetChar(false);
                OnPlayerReady(false, true);
                isChooseNow = false;
            }
        }

        private IEnumerator ShowSpinner()
        {
            // Each wheel result from here on goes through SpinGameOnOnCompleate.
            spinGame.OnCompleate += SpinGameOnOnCompleate;
            var needSize = new Vector2(225, 150);
            var needPos = 118f;

            var initialSize = selfCell.self.sizeDelta;
            var initialPos = selfCell.self.anchoredPosition.x;
            
            // The arrow's end point is the world x of 222.5 reference pixels across the screen.
            // Its start is the right edge of the player cell. Both are turned into viewport
            // fractions through the canvas reference width.
            var newArrowPos = Camera.main.ViewportToWorldPoint(new Vector3(222.5f/uiCanvas.referenceResolution.x, 0 )).x;
            var initialArrowPos = Camera.main.ViewportToWorldPoint(new Vector3((selfCell.self.anchoredPosition.x + selfCell.self.sizeDelta.x / 2) / uiCanvas.referenceResolution.x, 0 )).x;
            
            spinGame.Init(GameSettings.Loaded.duelCharacters);
            spinGame.gameObject.SetActive(true);
            
            foreach (var respinButton in respinButtons)
            {
                respinButton.SetActive(true);
            }
            
            vs.SetActive(false);

            var startAnimTime = Time.realtimeSinceStartup;
            // progress is elapsed real time over 2, so the tween lasts two seconds. The cells
            // shrink to 225 by 150 and move to x 118, with the opponent mirrored to -118, while
            // the fade layer becomes transparent.
            var progress = (Time.realtimeSinceStartup - startAnimTime) / 2;

            while (progress < 1)
            {
                backgroundToFade.color = new Color(1, 1, 1, 1 - progress);
                
                selfCell.self.sizeDelta = initialSize - (initialSize - needSize) * progress;
                enemieCell.self.sizeDelta = initialSize - (initialSize - needSize) * progress;

                selfCell.self.anchoredPosition = new Vector2(initialPos - (initialPos - needPos) * progress, 0);
                enemieCell.self.anchoredPosition = -new Vector2(initialPos - (initialPos - needPos) * progress, 0);

                arrow.position = new Vector3(initialArrowPos - ( initialArrowPos - newArrowPos) * progress, 0, 0);

                // While the arrow is right of arrowLimit it is scaled to zero. Once it is left of
                // the limit, the negative distance becomes its scale, which mirrors it and grows
                // it with the distance.
                var scale = arrow.position.x - arrowLimit.position.x;
                
                if (scale <= 0)
                {
                    arrow.localScale = new Vector3(scale, scale, scale);
                }
                else
                {
                    arrow.localScale = new Vector3(0, 0, 0);
                }
                
                yield return null;
                progress = (Time.realtimeSinceStartup - startAnimTime) / 2;
            }
            // Final values are set exactly because the loop exits as soon as progress reaches 1,
            // with only the previous frame's value applied.
            selfCell.self.sizeDelta = initialSize - (initialSize - needSize);
            enemieCell.self.sizeDelta = initialSize - (initialSize - needSize);

            selfCell.self.anchoredPosition = new Vector2(initialPos - (initialPos - needPos), 0);
            enemieCell.self.anchoredPosition = -new Vector2(initialPos - (initialPos - needPos), 0);

            arrow.position = new Vector3(initialArrowPos - ( initialArrowPos - newArrowPos) , 0, 0);

            var finalScale = Mathf.Abs(arrow.position.x - arrowLimit.position.x);
            arrow.localScale = -new Vector3(finalScale, finalScale, finalScale);

            backgroundToFade.gameObject.SetActive(false);
            
            // A handle is kept so the result handler can stop the opponent's pick.
            selectEnemieFish = StartCoroutine(ChooseEnemieFish());

            
            var startWaitTime = Time.realtimeSinceStartup;

            // The loop ends early once the wheel is busy, meaning the player has spun; otherwise,
            // after autoSpin seconds, the wheel is started for them.
            while (Time.realtimeSinceStartup - startWaitTime < timings.autoSpin)
            {
                yield return null;
                if (!spinGame.IsFree)
                {
                    yield break;
                }
            }

            if (spinGame.IsFree)
            {
                spinGame.StartSpin();
            }
        }

        private void SpinGameOnOnCompleate(string characterId)
        {
            selfCell.unknown.SetActive(false);
            // The first result reveals the hidden cell; a later one replaces the shown character
            // through Drop before the new id is applied.
            if (selfCell.charCell.gameObject.activeSelf)
            {
                selfCell.charCell = selfCell.charCell.Drop();
            }
            else
            {
                selfCell.charCell.gameObject.SetActive(true);
            }
            
            selfId = characterId;
            selfCell.charCell.id = characterId;
            selfCell.charCell.SetChar(false);
            
            foreach (var respinButton in respinButtons)
            {
                respinButton.SetActive(true);
            }

            // Once the opponent has a pick and is not in the middle of a re-roll, its pending
            // coroutine is stopped, so it makes no further change after the player's result.
            if (!isChooseNow && !string.IsNullOrEmpty(enemieId))
            {
                if (selectEnemieFish != null) 
                    StopCoroutine(selectEnemieFish);
                selectEnemieFish = StartCoroutine(ThinkToChangeChar());
            }

            OnPlayerReady(true, true);
        }

        private EnemieInfo GetEnemie()
        {
            return new EnemieInfo()
            {
                name = NetworkName.GetNewName(),
                kills = Mathf.Clamp(save.duelKills + Random.Range(-20, 20), 0, int.MaxValue),
                death = Mathf.Clamp(save.duelDeaths + Random.Range(-20, 20), 0, int.MaxValue),
            };
        }
        
        private struct EnemieInfo
        {
            public string name;
            public int kills;
            public int death;
        }

        [System.Serializable]
        private struct PersonCell
        {
            public RectTransform self;
            public Text name;
            public Text kills;
            public Text death;
            public Text rank;
            public GameObject spinner;
            public GameObject unknown;
            public NewCharacterCell charCell;
        }

        /// <summary>
        /// Every call stops the countdown first, so any change of readiness, even marking a side
        /// ready again, starts it over from the full startGame time.
        /// </summary>
        private void OnPlayerReady(bool self, bool isReady)
        {
            if (self)
            {
                selfReady = isReady;
            }
            else
            {
                enemieReady = isReady;
            }

            StopTimer();
            
            if (selfReady && enemieReady)
                timer = StartCoroutine(DoTimer());
        }

        [System.Serializable]
        private struct Timings
        {
            public Vector2 findEnemie;
            public float autoSpin;
            public Vector2 enemieThinkFirst;
            public Vector2 enemieThink;
            public Vector2 enemieSpin;
            public float startGame;
            public float enemyChangeChar;
        }

        private void StopTimer()
        {
            if(timer != null)
                StopCoroutine(timer);
            progressBarGo.SetActive(false);
            // A _Cutoff of 1 is the bar's reset value, and DoTimer lowers it toward 0.
            progressBarMat.SetFloat("_Cutoff", 1);
        }
        
        private IEnumerator DoTimer()
        {
            progressBarGo.SetActive(true);
            var startTime = Time.realtimeSinceStartup;
            float progress = 0;
            while (progress <= 1)
            {
                progressBarMat.SetFloat("_Cutoff", 1 - progress);
                yield return null;
                // With startGame at 10, the cutoff falls by 0.1 each second, and the loop ends
                // once progress passes 1.
                progress = (Time.realtimeSinceStartup - startTime) / timings.startGame;
            }
            progressBarMat.SetFloat("_Cutoff", 1);
            // StopAllCoroutines also ends the opponent's pick and the auto-spin wait.
            // StartGameAnim is started after it, so it is not stopped as well.
            StopAllCoroutines();
            StartCoroutine(StartGameAnim());
        }

        private IEnumerator StartGameAnim()
        {
            // The same two-second tween as ShowSpinner, now growing the cells to 311 by 205 at x
            // ±262, with the wheel hidden and the versus marker shown.
            var needSize = new Vector2(311, 205);
            var needPos = 262f;

            var initialSize = selfCell.self.sizeDelta;
            var initialPos = selfCell.self.anchoredPosition.x;
            
            spinGame.gameObject.SetActive(false);
            
            vs.SetActive(true);

            var startAnimTime = Time.realtimeSinceStartup;
            var progress = (Time.realtimeSinceStartup - startAnimTime) / 2;

            while (progress < 1)
            {
                backgroundToFade.color = new Color(1, 1, 1, 1 - progress);
                
                selfCell.self.sizeDelta = initialSize - (initialSize - needSize) * progress;
                enemieCell.self.sizeDelta = initialSize - (initialSize - needSize) * progress;

                selfCell.self.anchoredPosition = new Vector2(initialPos - (initialPos - needPos) * progress, 0);
                enemieCell.self.anchoredPosition = -new Vector2(initialPos - (initialPos - needPos) * progress, 0);
                yield return null;
                progress = (Time.realtimeSinceStartup - startAnimTime) / 2;
            }
            selfCell.self.sizeDelta = initialSize - (initialSize - needSize);
            enemieCell.self.sizeDelta = initialSize - (initialSize - needSize);

            selfCell.self.anchoredPosition = new Vector2(initialPos - (initialPos - needPos), 0);
            enemieCell.self.anchoredPosition = -new Vector2(initialPos - (initialPos - needPos), 0);
            StartGame();
        }

        private IEnumerator ThinkToChangeChar()
        {
            
            yield break;
        }
        
        private void StartGame()
        {
            GameManager.Instance.AddArgument(GameManager.LevelArguments.DuelSelfFish, selfId);
            GameManager.Instance.AddArgument(GameManager.LevelArguments.DuelEnemieFish, enemieId);
            GameManager.Instance.AddArgument(GameManager.LevelArguments.DuelEnemieName, enemieCell.name.text);

            // The last simple arena's settings are cloned through a JSON round trip, so the
            // changes below stay on the copy passed to the duel.
            var needSet = JsonUtility.FromJson<LocationSettings>(
                JsonUtility.ToJson(ArenasSettings.Current.simpleArenas[ArenasSettings.Current.simpleArenas.Length - 1]));

            // Distances are raised by a quarter, reaction chances are set to 0.99 or 1, reaction
            // ranges are set to zero and findEnemyTime to 0.1, and the camera size is taken from
            // the duel settings.
            needSet.firstDistance *= 1.25f;
            needSet.secondDistance *= 1.25f;
            needSet.miniDistance *= 1.25f;

            needSet.findEnemyTime = 0.1f;
            needSet.firstChanceToReact = 0.99f;
            needSet.secondChanceToReact = 0.99f;
            needSet.miniChanceToReact = 1f;

            needSet.firstReactionMin = 0;
            needSet.firstReactionMax = 0;

            needSet.secondReactionMin = 0;
            needSet.secondReactionMax = 0;

            needSet.miniReactionMin = 0;
            needSet.miniReactionMax = 0;

            needSet.moveToOldPositionChance = 0;

            needSet.cameraSize = ArenasSettings.Current.duelSettings.cameraSize;
            
            GameManager.Instance.AddArgument(GameManager.LevelArguments.SettingsNumber, needSet);
            // The loading panel is shown before the async scene load starts.
            LoadingPanel.Instance.Show(true);
            SceneManager.LoadSceneAsync("DuelArena");
        }
    }
}
