/*
 * Builds and runs the special-offer bundle panel. InitializePacks creates one hidden holder of
 * purchase buttons per allowed pack under initializedContent. ShowPack moves one holder's buttons
 * into the visible content area, fills the name, new price, summed old price and discount, and
 * collects the "Plus" objects that Update pulses. Start drives this for the normal shop and
 * rebuilds when PackCollector reports a reload, while ShowOneOffer builds or reuses a single
 * static instance that shows just one pack. The static currentPack is the index that ShowPack,
 * Next, Prev and BuyPack share, and it must match the holder whose buttons are in content.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Facebook.Unity;
using Io.Ads;
using Io.Ads.Packages;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using Io.Sounds;
using Io.UI;
using Io.UI.Rent;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Io.UI.CoinShop
{
    public class SpecialOfferPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject inAppUniversalButtonPrefab;
        [SerializeField]
        private GameObject noAdsPrefab;
        [Space(10)]
        [SerializeField]
        private Text offerName;
        [SerializeField]
        private Text percentSale;
        [SerializeField]
        private Text oldPrice;
        [SerializeField]
        private Text newPrice;
        [SerializeField]
        private Image oldPriceCrossLine;
        [Space(10)]
        [SerializeField]
        private GameObject noAdsStationar;

        [Space(10)]
        //контэйнер текущего предложения
        [SerializeField]
        private Transform content;
        //контэйнер с перетавлениями предложениями
        [SerializeField]
        private Transform initializedContent;

        /// <summary>
        /// Objects shown only when more than one pack is listed; in one-offer mode they are
        /// destroyed and the array emptied, so the loops in InitializePacks then do nothing.
        /// </summary>
        [SerializeField]
        private GameObject[] oneOfferDelete;
        
        [SerializeField]
        private RectTransform buyButton;

        /// <summary>
        /// The "Plus" transforms of the shown pack, plus the one on noAdsStationar when it is
        /// active; rebuilt by each ShowPack and scaled in Update.
        /// </summary>
        private RectTransform[] animObj;

        /// <summary>
        /// Static, so all instances share one index; InitializePacks resets it to 0 and ShowPack
        /// changes it only after the old buttons have been moved back.
        /// </summary>
        private static int currentPack;

        private Pack[] allowedPacks;

        /// <summary>
        /// Seconds since the last ShowPack; the reset there makes the pulse restart from scale 1.
        /// </summary>
        private float currentAnimState = 0f;
        
        /// <summary>
        /// Set by ShowOneOffer before Start runs, so Start then skips subscribing to reloads and
        /// rebuilding the list from the save.
        /// </summary>
        private bool oneOffer = false;

        private const string specialOfferPath = "UIPrefabs/SpecialOfferShop";   
        
        /// <summary>
        /// The one-offer instance reused by later ShowOneOffer calls; once it is destroyed, Unity's
        /// null comparison reads it as null and a new one is created.
        /// </summary>
        private static SpecialOfferPanel panel;
        
        public static void ShowOneOffer(Pack pack, RectTransform parent)
        {
            if (panel != null)
            {
                panel.oneOffer = true;
                panel.allowedPacks = new []{ pack };
                for (int i = 0; i < panel.oneOfferDelete.Length; i++)
                {
                    Destroy(panel.oneOfferDelete[i]);
                }

                panel.oneOfferDelete = new GameObject[0];
                panel.InitializePacks(false);
                panel.ShowPack(0, false);

                return;
            }
            // Only the path that creates a new panel records the pack as opened, which adds it to
            // the list InitializePacks builds for the normal shop.
            if (!Saver.GetCurrenetSave().openPacks.Contains(pack.inAppId))
            {
                Saver.GetCurrenetSave().openPacks.Add(pack.inAppId);
                Saver.SaveSave();
            }

            GameObject packObj = Object.Instantiate(Resources.Load<GameObject>(specialOfferPath));
            RectTransform packRect = packObj.GetComponent<RectTransform>();
            
            packRect.SetParent(parent);
            // Zero offsets make the panel fill parent when its anchors stretch; its first child is
            // then shrunk to three quarters.
            packRect.anchoredPosition = new Vector2(0f, 0f);
            packRect.offsetMin = new Vector2(0f, 0f);
            packRect.offsetMax = new Vector2(0f, 0f);
            packRect.localScale = new Vector3(1f, 1f, 1f);
            packRect.transform.GetChild(0).localScale = new Vector3(0.75f, 0.75f, 0.75f);

            panel = packObj.GetComponent<SpecialOfferPanel>();
            panel.oneOffer = true;
            panel.allowedPacks = new []{pack};
            for (int i = 0; i < panel.oneOfferDelete.Length; i++)
            {
                Destroy(panel.oneOfferDelete[i]);
            }

            panel.oneOfferDelete = new GameObject[0];
            
            // allowedPacks is already set, and passing false makes InitializePacks keep it instead
            // of reading the save.
            panel.InitializePacks(false);
            panel.ShowPack(0, false);
            
            SoundManager.Play(SoundType.OnOpenDayly);
        }
        
        private void Start()
        {
            if (!oneOffer)
            {
                PackCollector.OnPacksReload += PackCollectorOnOnPacksReload;
                InitializePacks();
                ShowPack(currentPack, false);
            }
        }

        /// <summary>
        /// Swaps the visible buttons to pack i and refreshes the labels; an index outside
        /// allowedPacks is ignored, so Next and Prev stop at the ends instead of wrapping.
        /// </summary>
        private void ShowPack(int i,  bool removeOld = true)
        {
            if(i >= allowedPacks.Length)
                return;
            if (i < 0)
                return;

            List<RectTransform> anims = new List<RectTransform>();
            
            //удаляем старое
            if (removeOld)
            {
                // The holder index equals the pack index because InitializePacks creates holders
                // in allowedPacks order; this has to run before currentPack changes.
                var parent = initializedContent.GetChild(currentPack);
                int cCount = content.childCount;
                
                // Each SetParent removes the first child, so the count is read once and child 0 is
                // taken every time.
                for (int c = 0; c < cCount; c++)
                {
                    content.GetChild(0).SetParent(parent, false);
                }
            }

            //показываем новое
            {
                var content = initializedContent.GetChild(i);
                int cCount = content.childCount;
                
                for (int c = 0; c < cCount; c++)
                {
                    Transform child = content.GetChild(0);
                    child.SetParent(this.content, false);
                    
                    // Only a direct child named Plus is collected for the pulse.
                    Transform pl = child.Find("Plus");                    
                    if(pl != null)
                        anims.Add(pl as RectTransform);
                }

                currentPack = i;
            }

            Pack packInst = allowedPacks[currentPack];
            
            offerName.text = packInst.name;
            string price;
            // The returned number is the price and the out string its display text; commas become
            // dots so the number can be found inside the text below, e.g. "4,99 €" becomes "4.99
            // €".
            float decPrice = InAppPurchasingManager.current.GetPriceDec(packInst.inAppId, out price);
            price = price.Replace(',', '.');
            
            newPrice.text = price;   

            // The old price is the sum of the priceFrom product prices of the pack's elements.
            float baseSumm = 0f;
            for (var k = 0; k < packInst.elements.Length; k++)
            {
                string oldPrice;

                baseSumm += InAppPurchasingManager.current.GetPriceDec(packInst.elements[k].priceFrom, out oldPrice);
            }

            // Replaces the formatted pack price inside the display text with the sum, so any
            // currency symbol stays: "$4.99" with decPrice 4.99 and baseSumm 9.98 gives "$9.98";
            // if the two-decimal text isn't found, the text is left as it is.
            this.oldPrice.text = price.Replace(decPrice.ToString("F", CultureInfo.CurrentCulture).Replace(',', '.'), baseSumm.ToString("F", CultureInfo.CurrentCulture).Replace(',', '.'));
            // The guard avoids dividing by zero; with the same numbers, 100 - 4.99 * 100 / 9.98 =
            // 50, shown as "50%".
            if(baseSumm > 0.001f) 
                percentSale.text = (100f - decPrice * 100f / baseSumm).ToString("F0") + "%";
            else
                percentSale.text = "%";

            // Packs with three or more elements use the fixed noAdsStationar object; smaller noAds
            // packs get a noAds button inside their holder in InitializePacks instead.
            if (packInst.noAds && packInst.elements.Length >= 3)
            {
                noAdsStationar.SetActive(true);
                anims.Add(noAdsStationar.transform.Find("Plus") as RectTransform);
            }
            else
            {
                noAdsStationar.SetActive(false);
            }

            currentAnimState = 0f;
            animObj = anims.ToArray();
            
            gameObject.SetActive(true);
        }
        

        /// <summary>
        /// Rebuilds after a reload, then waits half a second before showing pack 0, by which time
        /// the holders destroyed in InitializePacks are gone and child 0 is a new one; Invoke finds
        /// ResetFirst by name, so renaming it breaks this.
        /// </summary>
        private void PackCollectorOnOnPacksReload()
        {
            Debug.Log("Reload pack");
            InitializePacks();
            Invoke("ResetFirst", 0.5f);
        }
        
        private void ResetFirst()
        {
            ShowPack(0, false);
        }

        /// <summary>
        /// Destroys every built button and builds one holder per allowed pack; with setAlowPacks
        /// false the allowedPacks set by the caller is kept.
        /// </summary>
        private void InitializePacks(bool setAlowPacks = true)
        {
            //очищаем старые
            for (int i = 0; i < initializedContent.childCount; i++)
            {
                // Destroy takes effect at the end of the frame, so childCount stays the same
                // during the loop and every child is reached.
                Destroy(initializedContent.GetChild(i).gameObject);
            }

            for (int i = 0; i < content.childCount; i++)
            {
                Destroy(content.GetChild(i).gameObject);
            }
            currentPack = 0;
            
            //подгружаем все нужное
            Save save = Saver.GetCurrenetSave();
            
            if (setAlowPacks)
            {
                // A pack is listed when its inAppId is in the save's openPacks or it is open by
                // default.
                allowedPacks = PackCollector.AllPacks.Where(p => save.openPacks.Contains(p.inAppId) || p.openByDef).ToArray();
            }

            // Exactly one pack hides the oneOfferDelete objects; any other count shows them.
            if (allowedPacks.Length == 1)
            {
                for (int i = 0; i < oneOfferDelete.Length; i++)
                {
                    oneOfferDelete[i].SetActive(false);
                }
            }
            else
            {
                for (int i = 0; i < oneOfferDelete.Length; i++)
                {
                    oneOfferDelete[i].SetActive(true);
                }
            }
            
            //заполняем их
            Vector3 uiScale = new Vector3(1f, 1f, 1f);
            foreach (var pack in allowedPacks)
            {
                GameObject parentOb = new GameObject(pack.name);
                Transform parent = parentOb.transform;
                // Setting parent keeps the world transform, so the local scale is set back to 1
                // right after.
                parent.parent = initializedContent;
                parent.transform.localScale = uiScale;
                
                bool noAds = false;
                // noAds packs with at most two elements get an extra noAds button after their
                // elements.
                if (pack.elements.Length <= 2 && pack.noAds)
                {
                    noAds = true;
                }
                
                for (int a = 0; a < pack.elements.Length; a++)
                {
                    GameObject button = Instantiate(inAppUniversalButtonPrefab, parent);
                    button.transform.localScale = uiScale;
                    InAppUniversalButton script = button.GetComponent<InAppUniversalButton>();
                    // The second argument is true only for the last element, and only when no
                    // noAds button follows it.
                    script.Init(pack.elements[a], !noAds && a == pack.elements.Length - 1);
                }

                if (noAds)
                {
                    GameObject button = Instantiate(noAdsPrefab, parent);
                    button.transform.localScale = uiScale;
                }
            }
        }
        
        /// <summary>
        /// Always hides the panel; outside build index 1 it is also destroyed and a MiniGameBanner
        /// is created in its parent, which is still reachable because Destroy takes effect later.
        /// </summary>
        public void Close()
        {
            SoundManager.Play(SoundType.UiClick);
            gameObject.SetActive(false);
            //start menu
            if (SceneManager.GetActiveScene().buildIndex != 1)
            {
                Destroy(gameObject);
                MiniGameBanner.CreateBanner(transform.parent.gameObject.GetComponent<RectTransform>(), true, true);
            }
        }

        public void Next()
        {
            SoundManager.Play(SoundType.UiClick);
            ShowPack(currentPack + 1);
        }

        public void Prev()
        {
            SoundManager.Play(SoundType.UiClick);
            ShowPack(currentPack - 1);
        }

        public void BuyPack()
        {
            SoundManager.Play(SoundType.UiClick);
            InAppPurchasingManager.current.BuyProductWithAppStoreId(allowedPacks[currentPack].inAppId);
        }

        /// <summary>
        /// Both pulses use |sin(1.5 t)|, which repeats about every 2.1 seconds: the buy button
        /// grows by up to 1/8 on global time, the Plus objects by up to 1/2 on time since the last
        /// ShowPack.
        /// </summary>
        private void Update()
        {
            Vector3 scale = new Vector3(1f, 1f, 1f);
            currentAnimState += Time.deltaTime;


            if (buyButton != null)
            {
                buyButton.localScale = scale + (scale * Mathf.Abs(Mathf.Sin(Time.time * 1.5f)) / 8);
            }

            if (animObj != null)
            {
                for (int i = 0; i < animObj.Length; i++)
                {
                    animObj[i].localScale = scale + (scale * Mathf.Abs(Mathf.Sin(currentAnimState * 1.5f)) / 2);
                }
            }
        }


        /// <summary>
        /// Removing the handler does no harm even for a one-offer panel that never subscribed.
        /// </summary>
        private void OnDestroy()
        {
            PackCollector.OnPacksReload -= PackCollectorOnOnPacksReload;
        }
    }
}
