// The builders of the objects that several kinds of test need, each built one way: prefabs the game loads by
// path (players and bots, weapon, end panel, pop-ups, banners, store, sound manager, pack offer) and the parts
// that scenes and prefabs share (loading overlay, character cell, end panel fields).
using System;
using System.Reflection;
using Io.Ads;
using Io.Ads.Packages;
using Io.Helpers;
using Io.Player;
using Io.Player.Bot;
using Io.Player.Bot.Ai;
using Io.Player.Properies;
using Io.Props;
using Io.Sounds;
using Io.UI;
using Io.UI.CharacterUnlock;
using Io.UI.CoinShop;
using Io.UI.EndGame;
using Io.UI.Rent;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
    public abstract partial class GameTest
    {
        /// <summary>An inactive root with a RectTransform, registered as a prefab once fill has built it.</summary>
        protected static GameObject UiPrefab(string path, Action<GameObject> fill)
        {
            GameObject root = Ui<RectTransform>(path.Substring(path.LastIndexOf('/') + 1)).gameObject;
            root.SetActive(false);
            fill(root);
            return Host.RegisterPrefab(path, root);
        }

        /// <summary>The loading overlay as the scenes hold it, hidden: its lobby counter, team hint text and the Pro and Duel hints.</summary>
        protected static LoadingPanel LoadingOverlay()
        {
            return Build<LoadingPanel>("LoadingPanel", panel =>
            {
                panel.mainObject = Ui<RectTransform>("Overlay", panel.transform).gameObject;
                panel.playerCount = Ui<Text>("Count", Ui<RectTransform>("Lobby", panel.transform));
                panel.hints = Ui<Text>("TeamHint", panel.transform).gameObject;
                panel.simpleArenaHint = Ui<RectTransform>("ProHint", panel.transform).gameObject;
                panel.duelArenaHint = Ui<RectTransform>("DuelHint", panel.transform).gameObject;
                foreach (GameObject part in new[] { panel.mainObject, panel.hints, panel.simpleArenaHint, panel.duelArenaHint })
                {
                    part.SetActive(false);
                }
            });
        }

        /// <summary>The store, from the "Prefabs/InApp" prefab: the manager and its hidden purchase overlay.</summary>
        protected static InAppPurchasingManager Store()
        {
            if (Resources.Load<GameObject>("Prefabs/InApp") == null)
            {
                UiPrefab("Prefabs/InApp", root =>
                {
                    root.AddComponent<InAppPurchasingManager>();
                    Ui<RectTransform>("PurchaseOverlay", root.transform).gameObject.SetActive(false);
                });
            }

            return InAppPurchasingManager.current;
        }

        /// <summary>The bonus-game banner and its pop-up, which end-of-round screens fall back to.</summary>
        protected static void MiniGamePrefabs()
        {
            UiPrefab("UIPrefabs/MiniGame/MiniGameBanner", root => BannerParts(root.AddComponent<MiniGameBanner>()));
            UiPrefab("UIPrefabs/MiniGame/MiniGamePopUp", root => Set(root.AddComponent<MiniGamePopUp>(), "animation", root.AddComponent<Animation>()));
        }

        /// <summary>The bonus-game banner's countdown, start button and its two states.</summary>
        protected static void BannerParts(MiniGameBanner banner)
        {
            Set(banner, "timer", Ui<Text>("Timer", banner.transform));
            Set(banner, "start", Ui<Button>("Start", banner.transform));
            Set(banner, "blow", Ui<RectTransform>("Blow", banner.transform).gameObject);
            Set(banner, "hide", Ui<RectTransform>("Hide", banner.transform).gameObject);
        }

        /// <summary>The rent offer pop-up and the banner of a rented character.</summary>
        protected static void RentPrefabs()
        {
            UiPrefab("UIPrefabs/Rent/RentPopUp", root => Set(root.AddComponent<RentPopUp>(), "characterCell", CharCell(Ui<RectTransform>("Character", root.transform).gameObject)));
            UiPrefab("UIPrefabs/Rent/RentBanner", root =>
            {
                var banner = root.AddComponent<RentBanner>();
                Set(banner, "characterCell", CharCell(Ui<RectTransform>("Character", root.transform).gameObject));
                Set(banner, "timer", Ui<Text>("Timer", root.transform));
            });
        }

        /// <summary>The "WeaponNew" prefab a sword is copied from: a trigger circle and its mesh.</summary>
        protected static void WeaponPrefab()
        {
            var weapon = new GameObject("WeaponNew");
            weapon.SetActive(false);
            weapon.AddComponent<CircleCollider2D>().isTrigger = true;
            Child("Mesh", weapon.transform).AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
            Host.RegisterPrefab("WeaponNew", weapon);
        }

        /// <summary>The SoundManager prefab: one clip per sound type, on its layer with its priority; split layers pool their sources.</summary>
        protected static void SoundManagerPrefab(int[] layerSplit, params (SoundType type, AudioClip clip, int layer, int priority)[] rows)
        {
            var prefab = new GameObject("SoundManager");
            prefab.SetActive(false);
            SoundManager manager = prefab.AddComponent<SoundManager>();
            Type containerType = typeof(SoundManager).GetNestedType("AudioContainer", BindingFlags.NonPublic);
            Array containers = Array.CreateInstance(containerType, rows.Length);
            for (int i = 0; i < rows.Length; i++)
            {
                object container = Activator.CreateInstance(containerType);
                Set(container, "type", rows[i].type);
                Set(container, "clips", new[] { rows[i].clip });
                Set(container, "layer", rows[i].layer);
                Set(container, "priority", rows[i].priority);
                containers.SetValue(container, i);
            }

            Set(manager, "containers", containers);
            Set(manager, "layerSplit", layerSplit);
            Host.RegisterPrefab("SoundManager", prefab);
        }

        /// <summary>The message pop-up on the object given: title, message (size 24), spinner and close button.</summary>
        protected static MessagePanel MessagePanelParts(GameObject go)
        {
            go.AddComponent<RectTransform>();
            MessagePanel panel = go.AddComponent<MessagePanel>();
            Set(panel, "title", Ui<Text>("Title", go.transform));
            Text message = Ui<Text>("Message", go.transform);
            message.fontSize = 24;
            Set(panel, "message", message);
            Set(panel, "loading", Ui<RectTransform>("Loading", go.transform).transform);
            Set(panel, "closeButton", Ui<Button>("Close", go.transform));
            return panel;
        }

        /// <summary>The rate prompt prefab: title, message, Later and Rate buttons and the window it shows and hides.</summary>
        protected static GameObject RatePanelPrefab()
        {
            return UiPrefab("UIPrefabs/RatePanel", root =>
            {
                var rate = root.AddComponent<RatePanel>();
                Set(rate, "title", Ui<Text>("Title", root.transform));
                Set(rate, "message", Ui<Text>("Message", root.transform));
                Set(rate, "middleButton", Ui<Button>("Later", root.transform));
                Set(rate, "rightButton", Ui<Button>("Rate", root.transform));
                Set(rate, "targetGameObject", Ui<RectTransform>("Window", root.transform).gameObject);
            });
        }

        /// <summary>The featured-character banner prefab: its animation and the character cell.</summary>
        protected static void FeaturedBannerPrefab()
        {
            UiPrefab("UIPrefabs/BestCharBaner", root =>
            {
                root.AddComponent<Animation>();
                root.AddComponent<CharacterUnlockPanel>().characterCell = CharCell(Ui<RectTransform>("Character", root.transform).gameObject);
            });
        }

        /// <summary>The one-pack offer prefab that end-of-round screens open.</summary>
        protected static void OfferShopPrefab()
        {
            UiPrefab("UIPrefabs/SpecialOfferShop", root => OfferPanelParts(root.AddComponent<SpecialOfferPanel>()));
        }

        /// <summary>
        /// The pack offer window's fields as the shop screen and the "UIPrefabs/SpecialOfferShop" prefab hold them: its
        /// labels, and the button, character and no-ads prefabs it copies for the pack's elements.
        /// </summary>
        protected static void OfferPanelParts(SpecialOfferPanel panel)
        {
            Transform window = Ui<RectTransform>("Window", panel.transform);
            GameObject Part(string name, Transform parent) => Ui<RectTransform>(name, parent).gameObject;
            GameObject button = UiPrefab("Shop/InAppButton", root =>
            {
                InAppUniversalButton script = root.AddComponent<InAppUniversalButton>();
                Set(script, "backImage", Ui<Image>("Image", root.transform));
                Set(script, "text", Ui<Text>("Name", root.transform));
                Set(script, "plus", Part("Plus", root.transform));
                Set(script, "newCharCell", UiPrefab("Shop/Character", character => CharCell(character)));
                Set(script, "buttons", new[]
                {
                    new InAppUniversalButton.InAppButton { reward = ElementReward.Coins, value = 6000 },
                    new InAppUniversalButton.InAppButton { reward = ElementReward.Modificator, value = 2 },
                    new InAppUniversalButton.InAppButton { reward = ElementReward.Level, value = 5 },
                    new InAppUniversalButton.InAppButton { reward = ElementReward.Premium }
                });
            });
            Set(panel, "inAppUniversalButtonPrefab", button);
            Set(panel, "noAdsPrefab", UiPrefab("Shop/NoAds", noAds => Part("Plus", noAds.transform)));
            Set(panel, "offerName", Ui<Text>("Name", window));
            Set(panel, "percentSale", Ui<Text>("Percent", window));
            Set(panel, "oldPrice", Ui<Text>("OldPrice", window));
            Set(panel, "newPrice", Ui<Text>("NewPrice", window));
            Set(panel, "oldPriceCrossLine", Ui<Image>("Cross", window));
            GameObject stationar = Part("NoAds", window);
            Part("Plus", stationar.transform);
            Set(panel, "noAdsStationar", stationar);
            Set(panel, "content", Part("Content", window).transform);
            Set(panel, "initializedContent", Part("Offers", window).transform);
            Set(panel, "oneOfferDelete", new[] { Part("Arrows", window) });
            Set(panel, "buyButton", Ui<RectTransform>("Buy", window));
        }

        /// <summary>
        /// A character preview as the UI prefabs hold it, on the object given: a head, a tail of nine pieces and the
        /// material its unlock animation fades.
        /// </summary>
        protected static NewCharacterCell CharCell(GameObject on)
        {
            NewCharacterCell cell = on.GetComponent<NewCharacterCell>() ?? on.AddComponent<NewCharacterCell>();
            cell.head = Ui<Image>("Head", on.transform).gameObject;
            cell.tailCore = Ui<RectTransform>("Tail", on.transform).gameObject;
            for (int i = 0; i < 9; i++)
            {
                Ui<Image>("Tail" + i, cell.tailCore.transform);
            }

            cell.animMaterial = new Material(Shader.Find("Sprites/Default"));
            return cell;
        }

        /// <summary>The parts every end panel carries (totals, the respawn timer with its cost, the buttons), and the Classic panel's own labels.</summary>
        protected static void EndPanelFields(BaseEndGame panel)
        {
            Transform root = panel.transform;
            Set(panel, "addStarsAnimationTime", 1f);
            Set(panel, "starsCount", Ui<Text>("Stars", root));
            Set(panel, "trophyCount", Ui<Text>("Trophy", root));
            Transform restart = Ui<RectTransform>("RestartTime", root);
            Ui<RectTransform>("Time", restart);
            Ui<RectTransform>("Money", restart);
            Set(panel, "timerText", Ui<Text>("Timer", restart));
            Set(panel, "restartCost", Ui<Text>("Cost", restart));
            Set(panel, "restartStar", Ui<RectTransform>("Star", restart).gameObject);
            Set(panel, "timerImage", Ui<Image>("TimerFill", root));
            Set(panel, "playButton", Ui<Button>("Play", root));
            GameObject buy = Ui<RectTransform>("BuyNoTimer", root).gameObject;
            Ui<Text>("Price", buy.transform);
            Set(panel, "buyButton", buy);
            Type rewardButton = typeof(BaseEndGame).GetNestedType("AdditionalButton", BindingFlags.NonPublic);
            foreach (string name in new[] { "video", "invite", "share" })
            {
                object button = Activator.CreateInstance(rewardButton);
                GameObject go = Ui<RectTransform>(name, root).gameObject;
                Set(button, "button", go);
                Set(button, "text", Ui<Text>("Reward", go.transform));
                Set(panel, name + "Button", button);
            }

            if (panel is EndGamePanel)
            {
                foreach (string field in new[] { "newScoreText", "bestScoreText", "battleStarsCount", "battleTrophyCount", "betterThat" })
                {
                    Set(panel, field, Ui<Text>(field, root));
                }

                Set(panel, "killerText", Ui<Text>("KillerText", Ui<RectTransform>("Killer", root)));
            }
        }

        /// <summary>
        /// A creature prefab: the root script; a head body with its sprite, box and circle colliders, visibility
        /// watcher, hidden crown and light; six tail bodies; the name; the revenge and team flags (hidden); every
        /// body relaying its trigger contacts to the script. A bot gets the brain and recorders given.
        /// </summary>
        protected static GameObject PlayerPrefab<T>(string path, PlayerProperties properties, NetworkPlayerProperties network, BotProperties brain = null, RecorderDirection[] recorders = null) where T : BasePlayer
        {
            var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            root.SetActive(false);
            T player = root.AddComponent<T>();
            var material = new Material(Shader.Find("Sprites/Default"));
            SpriteRenderer Sprite(GameObject go)
            {
                var renderer = go.AddComponent<SpriteRenderer>();
                renderer.sharedMaterial = material;
                return renderer;
            }

            GameObject head = Child("Head", root.transform);
            var headBody = head.AddComponent<Rigidbody2D>();
            Sprite(head);
            head.AddComponent<CircleCollider2D>().radius = 0.4f;
            head.AddComponent<BoxCollider2D>();
            head.AddComponent<Trigger2DBridge>();
            var visual = head.AddComponent<VisualStatus>();
            SpriteRenderer crown = Sprite(Child("Crown", head.transform));
            crown.gameObject.SetActive(false);
            var lightCollider = Child("Light", head.transform).AddComponent<CircleCollider2D>();
            lightCollider.radius = 3;

            GameObject chain = Child("Tails", root.transform);
            var tails = new Rigidbody2D[6];
            for (int i = 0; i < tails.Length; i++)
            {
                GameObject tail = Child("Tail" + i, chain.transform);
                tails[i] = tail.AddComponent<Rigidbody2D>();
                Sprite(tail);
                tail.AddComponent<CircleCollider2D>().radius = 0.3f;
                tail.AddComponent<Trigger2DBridge>();
            }

            GameObject nameObject = Child("Name", root.transform);
            nameObject.AddComponent<MeshRenderer>();
            var nameText = nameObject.AddComponent<TextMesh>();

            GameObject revenge = Child("RevengeFlag", root.transform);
            Sprite(revenge);
            player.revengeFlag = revenge.AddComponent<RevengeFlag>();
            GameObject team = Child("TeamFlag", root.transform);
            Sprite(team);
            player.teamFlag = team.AddComponent<TeamFlag>();
            foreach (MonoBehaviour flag in new MonoBehaviour[] { player.revengeFlag, player.teamFlag })
            {
                Set(flag, "playerProperties", properties);
                Set(flag, "networkProperties", network);
                Set(flag, "self", player);
                Set(flag, "visualStatus", visual);
                flag.gameObject.SetActive(false);
            }

            Set(player, "staticWeaponMaterial", material);
            Set(player, "staticWeaponMaterialFade", material);
            Set(player, "fadeMaterial", material);
            Set(player, "rigidbody2D", headBody);
            Set(player, "nameText", nameText);
            Set(player, "crown", crown);
            Set(player, "tails", tails);
            Set(player, "playerProperties", properties);
            Set(player, "networkProperties", network);
            Set(player, "lightCollider", lightCollider);
            if (player is BotController)
            {
                Set(player, "botProperties", brain ?? ScriptableObject.CreateInstance<BotProperties>());
                Set(player, "recorders", recorders ?? new RecorderDirection[0]);
            }

            return Host.RegisterPrefab(path, root);
        }

        private static GameObject Child(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }
    }
}
