/*
 * Runs the coin shop screen, where each child of content is one product whose object name is also
 * its store id. Start subscribes to the purchasing manager's reload and purchase events, fills
 * prices and wires click handlers, and OnDestroy removes the subscriptions. While the store is not
 * initialized on enable, the panel is switched to a grayscale material with a covering object
 * shown; once it is initialized the panel is restored and repainted from the current save. Prices
 * wait for initialization through a coroutine that polls every frame. Buy routes by substrings of
 * the id, either starting a purchase or, for owned levels and boosts, just selecting them.
 */
using System.Collections;
using System.Linq;
using Io.Ads;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using Io.Sounds;
using UnityEngine;
using UnityEngine.UI;

namespace Io.UI
{
    public class CoinMenu : MonoBehaviour
    {
        [SerializeField] Transform content;
        [SerializeField] Text starsText;

        //no adss
        [SerializeField] Image noAds;
        [SerializeField] Sprite noAdsActive;
        [SerializeField] ScrollRect scrollView;
        [SerializeField] GameObject specialOfferShop;
        [SerializeField] Material grayScale;
        [SerializeField] GameObject hideShop;
        [SerializeField] Image background;
        /// <summary>
        /// Records whether the grayscale materials are applied, so OnEnable swaps materials only
        /// when the state actually changes.
        /// </summary>
        bool isGrayScale = false;

        private void Start()
        {
            // OnReload is static and onPurchase belongs to the current instance, which is why
            // OnDestroy null-checks only the latter.
            InAppPurchasingManager.OnReload += RefreshCoinsPrices;
            InAppPurchasingManager.current.onPurchase += RefreshUi;
            InAppPurchasingManager.current.onPurchase += PlayBuy;
            RefreshPrices();
            RefreshCoinsPrices();
            // The special offer panel starts hidden and is shown only by OpenSpecialOffer.
            specialOfferShop.SetActive(false);
        }

        private void OnEnable()
        {
            if (!InAppPurchasingManager.current.IsInitialized())
            {
                if (!isGrayScale)
                {
                    background.material = grayScale;
                    hideShop.SetActive(true);
                    isGrayScale = true;

                    // GetComponentsInChildren includes this object's own Image but skips inactive
                    // children, so images on hidden objects keep their material.
                    var images = GetComponentsInChildren<Image>();
                    foreach (var image in images)
                        image.material = grayScale;
                }
            }
            else
            {
                if (isGrayScale == true)
                {
                    background.material = background.defaultMaterial;
                    hideShop.SetActive(false);
                    isGrayScale = false;

                    var images = GetComponentsInChildren<Image>();
                    foreach (var image in images)
                        image.material = image.defaultMaterial;
                }

                RefreshUi();
            }
        }

        private void OnDisable()
        {
            // Only the background is reset here; isGrayScale and the child images keep their state
            // until a later OnEnable sees the store initialized.
            background.material = background.defaultMaterial;
        }

        /// <summary>
        /// Shows each price as thousands with a small spacer: a cost of 25000 becomes "25" plus a
        /// size-20 space plus "000". Every child needs a "Name" child, and any cost with fewer than
        /// three digits makes Remove throw.
        /// </summary>
        void RefreshCoinsPrices()
        {
            for (int i = 0; i < content.childCount; i++)
            {
                var child = content.GetChild(i);
                var textName = child.Find("Name").GetComponentInChildren<Text>();
                if (textName != null)
                {
                    // The product row and its cost entry are matched by the child's object name.
                    var price = InAppPurchasingManager.Costs.prices.FirstOrDefault(p => p.id == child.name);
                    if (price != null)
                    {
                        string startValue = price.cost.ToString();
                        string command = startValue.Remove(startValue.Length - 3, 3);

                        command += "<size=20> </size>000";
                        textName.text = command;
                    }
                }
            }
        }

        public void Close()
        {
            UILayout.SetLayoutActive(UILayout.Layout.CoinShop, false);
            UILayout.SetLayoutActive(UILayout.Layout.MainMenu, true);
        }

        private void Update()
        {
            // Escape closes the shop the same way as the close button.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Close();
            }
        }

        /// <summary>
        /// The checks run in order Lvl, x, Boost, Premium, so any id containing a lowercase x that
        /// is not a level is treated as a multiplier; anything else, such as a coin pack, is always
        /// purchased.
        /// </summary>
        public void Buy(string id)
        {
            SoundManager.Play(SoundType.UiClick);
            // if id contains Lvl then it is level
            if (id.Contains("Lvl"))
            {
                // "Lvl5" parses to 5; a suffix that is not an integer makes int.Parse throw.
                var level = int.Parse(id.Replace("Lvl", string.Empty));
                if (!Saver.GetCurrenetSave().buyedStartLevel.Contains(level))
                    InAppPurchasingManager.current.BuyProductId(id);
                else
                {
                    // An owned level is not bought again; clicking it makes it the start level and
                    // repaints the selection.
                    Saver.GetCurrenetSave().startLevel = level;
                    RefreshUi();
                }
            }
            else if (id.Contains("x"))
            {
                // "3x" is bought only while the saved multiplier is below 3, so equal or smaller
                // multipliers do nothing.
                if (Saver.GetCurrenetSave().starsModificator < int.Parse(id.Replace("x", string.Empty)))
                    InAppPurchasingManager.current.BuyProductId(id);
            }
            else if (id.Contains("Boost"))
            {
                var level = int.Parse(id.Replace("Boost", string.Empty));
                if (!Saver.GetCurrenetSave().buyedBoost.Contains(level))
                    InAppPurchasingManager.current.BuyProductId(id);
                else
                {
                    Saver.GetCurrenetSave().boostLevel = level;
                    RefreshUi();
                }

            }
            else if (id.Contains("Premium"))
            {
                if (!Saver.GetCurrenetSave().premium)
                    InAppPurchasingManager.current.BuyProductId(id);
            }

            else
                InAppPurchasingManager.current.BuyProductId(id);
        }

        //NoAds
        public void BuyNoAds()
        {
            SoundManager.Play(SoundType.UiClick);
            // The purchase starts only while the save has no noAds flag.
            if (!Saver.GetCurrenetSave().noAds)
                InAppPurchasingManager.current.BuyProductId("NoAds");
        }

        public void Restore()
        {
            SoundManager.Play(SoundType.UiClick);
            InAppPurchasingManager.current.RestorePurchases();
        }

        public void OnLeft()
        {
            // 0 scrolls to the left end of the product list and 1 to the right end.
            scrollView.horizontalNormalizedPosition = 0.0f;
        }
        public void OnRight()
        {
            scrollView.horizontalNormalizedPosition = 1.0f;
        }

        public void OpenSpecialOffer()
        {
            SoundManager.Play(SoundType.UiClick);
            specialOfferShop.SetActive(true);
        }

        /// <summary>
        /// Called from Start and, if the store was not ready, once more from LoadPrices with
        /// secondTime set, so click listeners are added a single time per Start.
        /// </summary>
        void RefreshPrices(bool secondTime = false)
        {
            // check if initialized
            if (InAppPurchasingManager.current.IsInitialized())
            {
                for (int i = 0; i < content.childCount; i++)
                {
                    var child = content.GetChild(i);

                    // child is declared inside the loop body, so each listener captures its own
                    // product name.
                    child.GetComponent<Button>().onClick.AddListener(() => Buy(child.name));
                    var textCost = child.Find("Cost").GetComponentInChildren<Text>();
                    if (textCost != null)
                        textCost.text = InAppPurchasingManager.current.GetPrice(child.name);

                }

                var NoAdsCost = noAds.transform.Find("Cost").GetComponentInChildren<Text>();
                if (NoAdsCost != null)
                    NoAdsCost.text = InAppPurchasingManager.current.GetPrice("NoAds");
            }
            else
            {
                if (!secondTime)
                    StartCoroutine(LoadPrices());
            }
        }

        /// <summary>
        /// Green marks the active choice (current multiplier, start level, boost, or owned
        /// premium), white marks owned or ordinary items, and the Cost label is hidden for anything
        /// owned. Exceptions are logged instead of thrown, so a malformed child name cannot break
        /// the purchase callback that calls this.
        /// </summary>
        void RefreshUi()
        {
            try
            {
                Save save = Saver.GetCurrenetSave();
                for (int i = 0; i < content.childCount; i++)
                {
                    var child = content.GetChild(i);

                    // With a saved multiplier of 2 only the child named exactly "2x" turns green;
                    // other multiplier children fall through to the final white branch.
                    if (child.name == save.starsModificator + "x")
                    {
                        child.GetComponent<Image>().color = Color.green;
                        child.Find("Cost").gameObject.SetActive(false);
                    }
                    else if (child.name.Contains("Lvl"))
                    {
                        // A level that is neither current nor owned keeps its existing color and
                        // visible price.
                        int level = int.Parse(child.name.Replace("Lvl", string.Empty));
                        if (level == save.startLevel)
                        {
                            child.GetComponent<Image>().color = Color.green;
                            child.Find("Cost").gameObject.SetActive(false);
                        }
                        else if (save.buyedStartLevel.Contains(level))
                        {
                            child.GetComponent<Image>().color = Color.white;
                            child.Find("Cost").gameObject.SetActive(false);
                        }
                    }
                    else if (child.name.Contains("Boost"))
                    {
                        int level = int.Parse(child.name.Replace("Boost", string.Empty));
                        if (level == save.boostLevel)
                        {
                            child.GetComponent<Image>().color = Color.green;
                            child.Find("Cost").gameObject.SetActive(false);
                        }
                        else if (save.buyedBoost.Contains(level))
                        {
                            child.GetComponent<Image>().color = Color.white;
                            child.Find("Cost").gameObject.SetActive(false);
                        }
                    }
                    else if (child.name == "Premium")
                    {
                        if (save.premium)
                        {
                            child.GetComponent<Image>().color = Color.green;
                            child.Find("Cost").gameObject.SetActive(false);
                        }
                        else
                            child.GetComponent<Image>().color = Color.white;
                    }
                    else
                        child.GetComponent<Image>().color = Color.white;
                }


                //NO ADSSS
                if (save.noAds || PlayerPrefs.GetInt("NoAds", 0) == 1)
                {
                    // The active sprite is set but never reverted, because either flag counts as
                    // owning NoAds.
                    noAds.sprite = noAdsActive;
                    noAds.transform.Find("Cost").gameObject.SetActive(false);
                }

                starsText.text = Saver.GetCurrenetSave().Stars.ToString();
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Waits one frame per check with no timeout; Unity stops the coroutine if this object is
        /// deactivated first.
        /// </summary>
        IEnumerator LoadPrices()
        {
            while (!InAppPurchasingManager.current.IsInitialized())
                yield return null;

            RefreshPrices(true);
        }

        void PlayBuy()
        {
            SoundManager.Play(SoundType.OnBuy);
        }

        private void OnDestroy()
        {
            InAppPurchasingManager.OnReload -= RefreshCoinsPrices;
            if (InAppPurchasingManager.current != null)
            {
                InAppPurchasingManager.current.onPurchase -= RefreshUi;
                InAppPurchasingManager.current.onPurchase -= PlayBuy;
            }
        }
    }
}
