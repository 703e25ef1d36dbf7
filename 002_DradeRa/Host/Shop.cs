// Part of the host example: the paywall and shop, the companion's notifications tab and the custom setups of
// the training section. The paywall's offer rows come from the operator's prices (PricesTable_v2.0); the plans and
// the checkout from the billing functions named in SoftwareURLs/Stripe, which the host serves on this machine with the
// billing stand-in (stubs/Billing: every checkout answers unpaid). The game runs as the Windows player it is built for, so
// that its companion handshake runs; the companion is started beside it as its README says, with the same data folder.
using System;
using System.Linq;
using Billing;
using Firebase.Firestore;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static DradeRaHost.Flow;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Shop
    {
        /// <summary>The billing stand-in the host serves (null when the operator's billing URLs are elsewhere).</summary>
        public static BillingServer Billing { get; private set; }

        public static void DefinePrefabs()
        {
            // The player the game is built for: its companion handshake runs only there.
            Application.platform = RuntimePlatform.WindowsPlayer;
            StartBilling();
            DefinePrefab("GetPremiumPopUp", () => Offers("GetPremiumPopUp"));
            // The popup by type PopUpType.Premium and the footer's shop (MainManager.OnGetPremiumPressed) list the plans too.
            DefinePrefab("PremiumPopUpType", () => Offers("PremiumPopUpType"));
            DefinePrefab("ShopPopUp", () => Offers("ShopPopUp"));
            DefinePrefab("FreeTrialPopUp", FreeTrial);
            DefinePrefab("SubscriptionOffer", Offer);
            DefinePrefab("CustomSaveStateListItem", SavedSetupRow);
            DefinePrefab("NotificationsPanel", NotificationsPanel);
            Flow.Visits["paywall"] = VisitPaywall;
            Flow.Visits["shop"] = VisitShop;
            Flow.Visits["companion"] = VisitCompanion;
            Flow.Visits["custom"] = VisitCustom;
        }

        /// <summary>The main scene's parts of these sections: the free-trial paywall beside the premium one, the shop's
        /// button, and the training detail panel's custom setups.</summary>
        public static void AddToMainScene(GameObject canvas)
        {
            Set(canvas.GetComponentInChildren<GetPremiumPopUpGenerator>(true), "_freeTrialPopUpPrefab", Prefab("FreeTrialPopUp"));
            var main = canvas.GetComponent<MainManager>();
            OnClick(Node<Button>("ShopButton", main.header.transform, typeof(Image)), main.OnGetPremiumPressed);
            GameObject body = Prefab("TrainingBody");
            var detail = body.GetComponentInChildren<TrainingDetailPanel>(true);
            if (!detail.transform.Find("CustomButtonHolder")) FrameLoop.BuildAsset(() => CustomSetups(detail));
        }

        // ---------------- billing ----------------

        /// <summary>Serves the billing functions when the operator points SoftwareURLs/Stripe at this machine: the plans are
        /// the operator's prices, each with its trial length.</summary>
        static void StartBilling()
        {
            var stripe = FirebaseFirestore.DefaultInstance.Document("SoftwareURLs/Stripe").GetSnapshotAsync().Result;
            if (!stripe.Exists || !(stripe.ToDictionary()["subscriptionPlansUrl"] is string plans) ||
                !Uri.TryCreate(plans, UriKind.Absolute, out Uri url) || !url.IsLoopback) return;
            var prices = FirebaseFirestore.DefaultInstance.Collection("PricesTable_v2.0").GetSnapshotAsync().Result.Documents
                .Select(d => d.ToDictionary()).Select(p => new BillingServer.Plan
                {
                    priceKey = (string)p["priceKey"], interval = (string)p["interval"], intervalAmount = Convert.ToInt32(p["intervalAmount"]),
                    amount = Convert.ToSingle(p["totalPrice"]), trialDays = p.TryGetValue("trialDays", out object t) ? Convert.ToInt32(t) : 0,
                }).ToList();
            // The coaching offers are one-time products with price keys of their own.
            var products = FirebaseFirestore.DefaultInstance.Collection("Ecommerce").Document("Ecommerce").Collection("Products").GetSnapshotAsync().Result.Documents
                .Select(d => (string)d.ToDictionary()["PriceKey"]).ToList();
            try
            {
                Billing = new BillingServer(url.GetLeftPart(UriPartial.Authority), prices, products);
                Console.WriteLine($"[host] billing stand-in at {Billing.Url}: plans {string.Join(", ", prices.Select(p => p.priceKey + (p.trialDays > 0 ? $" ({p.trialDays}-day trial)" : "")))}; products {string.Join(", ", products)}");
            }
            catch (System.Net.HttpListenerException e)
            {
                Console.WriteLine($"[host] billing stand-in not started at {url.Authority}: {e.Message}");
            }
        }

        // ---------------- prefabs ----------------

        /// <summary>A paywall listing one offer row per enabled plan.</summary>
        static GameObject Offers(string name)
        {
            var popUp = Node<GetPremiumPopUp>(name, null);
            Set(popUp, "_layoutToRebuild", (RectTransform)popUp.transform);
            Set(popUp, "_offersLayoutParent", (RectTransform)Node("Offers", popUp.transform).transform);
            Set(popUp, "_subscriptionUIElementPrefab", Prefab("SubscriptionOffer"));
            Set(popUp, "_processingStateParent", Node("Processing", popUp.transform));
            Close(popUp);
            return popUp.gameObject;
        }

        static GameObject Offer()
        {
            var offer = Node<SubscriptionOfferUI>("SubscriptionOffer", null);
            Set(offer, "_title", Text("Title", offer.transform));
            Set(offer, "_pricePerMonth", Text("PricePerMonth", offer.transform));
            Set(offer, "_totalPrice", Text("TotalPrice", offer.transform));
            GameObject discount = Node("Discount", offer.transform);
            Set(offer, "_discountParent", discount);
            Set(offer, "_discount", Text("Value", discount.transform));
            var buy = Node<Button>("BuyButton", offer.transform, typeof(Image));
            Set(offer, "_button", buy);
            Set(offer, "_ctaText", Text("Label", buy.transform));
            Set(offer, "_bestValueObject", Node("BestValue", offer.transform));
            GameObject loading = Node("Loading", offer.transform);
            loading.SetActive(false);
            Set(offer, "_loadingGameObject", loading);
            GameObject badge = Node("TrialBadge", offer.transform);
            Set(offer, "_trialBadgeParent", badge);
            Set(offer, "_trialBadgeText", Text("Text", badge.transform));
            Set(offer, "_trialDisclosureText", Text("TrialDisclosure", offer.transform));
            return offer.gameObject;
        }

        static GameObject FreeTrial()
        {
            var popUp = Node<FreeTrialPopUp>("FreeTrialPopUp", null);
            Set(popUp, "_previousPriceText", Text("PreviousPrice", popUp.transform));
            Set(popUp, "_currentPriceText", Text("CurrentPrice", popUp.transform));
            Set(popUp, "_savePercentText", Text("Value", Node("SaveBadge", popUp.transform).transform));
            Set(popUp, "_tryForFreeButton", Node<Button>("TryForFreeButton", popUp.transform, typeof(Image)));
            Set(popUp, "_seeAllPlansButton", Node<Button>("SeeAllPlansButton", popUp.transform, typeof(Image)));
            Set(popUp, "_layoutToRebuild", (RectTransform)popUp.transform);
            Set(popUp, "_processingStateParent", Node("Processing", popUp.transform));
            // One step of the trial timeline, with its default keys.
            var step = Node<FreeTrialStepUI>("Step", popUp.transform);
            foreach (string text in new[] { "_title", "_subtitle", "_description" }) Set(step, text, Text(text.TrimStart('_'), step.transform));
            Close(popUp);
            return popUp.gameObject;
        }

        static void Close(PopupParent popUp)
        {
            var close = Node<Button>("CloseButton", popUp.transform, typeof(Image));
            OnClick(close, popUp.OnClosePopUp);
            Set(popUp, "_buttons", new[] { close });
        }

        /// <summary>The settings popup's notifications tab: the companion's catalog as sections of option rows.</summary>
        static GameObject NotificationsPanel()
        {
            var panel = Node<NotificationSettingsPanel>("NotificationsPanel", null);
            GameObject section = Node("Section", panel.transform, typeof(Toggle), typeof(Image));
            var sectionRow = section.AddComponent<NotificationSectionRow>();
            Set(sectionRow, "_foldout", section.GetComponent<Toggle>());
            Set(sectionRow, "_label", Label(section.transform));
            Set(panel, "_sectionTemplate", sectionRow);
            Set(panel, "_sectionBodyTemplate", (RectTransform)Node("SectionBody", panel.transform).transform);
            GameObject option = Node("Option", panel.transform, typeof(Toggle), typeof(Image));
            var optionRow = option.AddComponent<NotificationOptionRow>();
            Set(optionRow, "_label", Label(option.transform));
            Set(optionRow, "_toggle", option.GetComponent<Toggle>());
            Set(panel, "_optionTemplate", optionRow);
            Set(panel, "_layout", (RectTransform)Node("Layout", panel.transform).transform);
            GameObject empty = Node("EmptyState", panel.transform);
            empty.SetActive(false);
            Set(panel, "_emptyState", empty);
            return panel.gameObject;

            static LocalizedTMP Label(Transform row) => Node("Label", row, typeof(TextMeshProUGUI), typeof(LocalizedTMP)).GetComponent<LocalizedTMP>();
        }

        /// <summary>The detail panel's custom view: the Custom button, the saved list with its new-save footer, the create
        /// view with the setup's name.</summary>
        static GameObject CustomSetups(TrainingDetailPanel detail)
        {
            Transform t = detail.transform;
            // The panel shows or hides the button's wrapper.
            var custom = Node<Button>("CustomButton", Node("CustomButtonHolder", t).transform, typeof(Image));
            Set(detail, "_customButton", custom);
            Set(detail, "_customButtonImage", custom.GetComponent<Image>());
            Set(detail, "_normalView", Node("NormalView", t));
            GameObject list = Node("CustomView", t);
            list.SetActive(false);
            Set(detail, "_customView", list);
            Set(detail, "_savedTab", Node<Button>("SavedTab", list.transform, typeof(Image)));
            Set(detail, "_communityTab", Node<Button>("CommunityTab", list.transform, typeof(Image)));
            Set(detail, "_backButton", Node<Button>("BackButton", list.transform, typeof(Image)));
            var populator = Node<CustomSaveStatePopulator>("SavedList", list.transform);
            Set(populator, "_itemPrefab", Prefab("CustomSaveStateListItem").GetComponent<CustomSaveStateListItem>());
            Set(populator, "_container", Node("Rows", populator.transform).transform);
            GameObject footer = Node("Footer", populator.transform);
            Set(populator, "_footer", footer.transform);
            Set(detail, "_newSaveButton", Node<Button>("NewSaveButton", footer.transform, typeof(Image)));
            Set(detail, "_customPopulator", populator);

            GameObject create = Node("CustomCreateView", t);
            create.SetActive(false);
            Set(detail, "_customCreateView", create);
            var createPanel = Node<CustomSaveCreatePanel>("CreatePanel", create.transform);
            Set(createPanel, "_nameInput", Node<TMP_InputField>("Name", createPanel.transform, typeof(Image)));
            Set(createPanel, "_backButton", Node<Button>("BackButton", createPanel.transform, typeof(Image)));
            GameObject nameError = Node("NameError", createPanel.transform);
            nameError.SetActive(false);
            Set(createPanel, "_nameError", nameError);
            Set(detail, "_customCreatePanel", createPanel);
            Set(detail, "_createButton", Node<Button>("CreateButton", create.transform, typeof(Image)));
            Set(detail, "_customConfigItemsParent", Node("ConfigItems", create.transform).transform);
            Set(detail, "_customLayoutRoot", (RectTransform)create.transform);
            Fill(detail.gameObject);
            return detail.gameObject;
        }

        static GameObject SavedSetupRow()
        {
            var row = Node<CustomSaveStateListItem>("CustomSaveStateListItem", null);
            Set(row, "_title", Text("Title", row.transform));
            Set(row, "_author", Text("Author", row.transform));
            foreach (string button in new[] { "_playButton", "_settingsButton", "_deleteButton" })
                Set(row, button, Node<Button>(button.TrimStart('_'), row.transform, typeof(Image)));
            return row.gameObject;
        }

        static TextMeshProUGUI Text(string name, Transform parent) => Node<TextMeshProUGUI>(name, parent);

        // ---------------- visits ----------------

        /// <summary>The footer's premium button: the free-trial paywall for a trial-eligible player, its plan comparison
        /// with the operator's offers, a plan's checkout (answered unpaid), and the premium trainings still locked.</summary>
        static bool VisitPaywall()
        {
            Console.WriteLine($"[host] subscription valid: {SubscriptionHandler.HasValidSubscription()}, trial-eligible: {BillingService.IsTrialEligibleCached}");
            Click(Child(MainManager.instance.footer.gameObject, "PremiumButton"));
            if (!(Shown() is PaywallPopup first)) return Fail("the premium button opened no paywall");
            Console.WriteLine($"[host] paywall: {first.name}");
            if (first is FreeTrialPopUp trial)
            {
                Player.Wait(0.5f);
                Console.WriteLine($"[host] free trial: {Texts(trial, "_tokenizedTexts")}{Texts(trial.GetComponentInChildren<FreeTrialStepUI>(), "_title", "_subtitle")}, " +
                                  $"price {Texts(trial, "_currentPriceText")} (was {Texts(trial, "_previousPriceText")})");
                Click(((Button)Get(trial, "_seeAllPlansButton")).gameObject);
            }
            if (!(Shown() is GetPremiumPopUp plans)) return Fail("no plan comparison");
            SubscriptionOfferUI[] offers = ShowOffers(plans);
            if (offers.Length == 0) return Fail("no offers");

            SubscriptionOfferUI chosen = offers.Last();
            int opened = Application.OpenedUrls.Count;
            Click(((Button)Get(chosen, "_button")).gameObject);
            if (!Player.Until(() => Application.OpenedUrls.Count > opened, 20f)) return Fail("no checkout opened");
            string checkout = Application.OpenedUrls.Last();
            Console.WriteLine($"[host] checkout for {chosen.PriceKey}: {checkout}");
            var session = Billing?.Sessions.LastOrDefault(s => checkout.EndsWith(s.id));
            Console.WriteLine($"[host] billing answers the checkout: {(session == null ? "no session" : session.paid ? "paid" : "unpaid")}");
            Player.Wait(1f);
            Console.WriteLine($"[host] after checkout: subscription {SubscriptionHandler.SubscriptionState}, valid {SubscriptionHandler.HasValidSubscription()}");
            PopupsManager.instance.Clear();
            Player.Until(() => Shown() == null, 5f);

            // A premium training's Play still opens the paywall.
            if (!OpenTrainings()) return false;
            TrainingCard locked = Cards().FirstOrDefault(c => !TrainingStatus.IsTrainingFree(c.training));
            if (locked == null) return Fail("no premium training");
            Select(locked);
            Click(((Button)Get(Object.FindObjectOfType<TrainingDetailPanel>(), "_playButton")).gameObject);
            Player.Wait(1f);
            Console.WriteLine($"[host] {locked.training} after checkout: locked {Get(Object.FindObjectOfType<TrainingDetailPanel>(), "_isPremiumLocked")}, " +
                              $"training started: {Active("LoadingTrainingScene")}, popup: {Shown()?.name ?? "none"}");
            PopupsManager.instance.Clear();
            Player.Until(() => Shown() == null, 5f);
            return !Active("LoadingTrainingScene");
        }

        /// <summary>The header's shop button (MainManager.OnGetPremiumPressed): the shop popup lists the plans.</summary>
        static bool VisitShop()
        {
            Click(Child(MainManager.instance.header, "ShopButton"));
            if (!(Shown() is GetPremiumPopUp shop)) return Fail("no shop popup");
            Console.WriteLine($"[host] shop: {shop.name}");
            bool any = ShowOffers(shop).Length > 0;
            Click(Child(shop.gameObject, "CloseButton"));
            Console.WriteLine($"[host] shop closed: {Player.Until(() => Shown() == null, 5f)}");
            return any || Fail("the shop lists no plans");
        }

        static SubscriptionOfferUI[] ShowOffers(GetPremiumPopUp popUp)
        {
            Player.Wait(0.5f);
            SubscriptionOfferUI[] offers = popUp.GetComponentsInChildren<SubscriptionOfferUI>();
            foreach (SubscriptionOfferUI offer in offers)
                Console.WriteLine($"[host] offer {offer.PriceKey}: {Texts(offer, "_title", "_pricePerMonth")}/month, {Texts(offer, "_totalPrice")}" +
                                  $"{(((GameObject)Get(offer, "_bestValueObject")).activeSelf ? ", best value" : "")}" +
                                  $"{(((GameObject)Get(offer, "_trialBadgeParent")).activeSelf ? ", " + Texts(offer, "_trialBadgeText") : "")}");
            return offers;
        }

        /// <summary>SHOOTVIVAL_V2's Custom button: for an unpaid player the paywall; with a valid subscription the saved
        /// list, a new setup named and created (saved, then launched by the game).</summary>
        static bool VisitCustom()
        {
            if (!OpenTrainings()) return false;
            TrainingCard card = Cards().FirstOrDefault(c => c.training == TrainingKey.SHOOTVIVAL_V2);
            if (card == null) return Fail("no SHOOTVIVAL_V2 card");
            Select(card);
            var detail = Object.FindObjectOfType<TrainingDetailPanel>();
            Console.WriteLine($"[host] subscription valid: {SubscriptionHandler.HasValidSubscription()}");
            Click(Child(detail.gameObject, "CustomButton"));
            Player.Wait(0.5f);
            if (!SubscriptionHandler.HasValidSubscription())
            {
                Console.WriteLine($"[host] Custom opens the paywall: {Shown()?.name ?? "none"}");
                bool paywall = Shown() is PaywallPopup;
                PopupsManager.instance.Clear();
                Player.Until(() => Shown() == null, 5f);
                return paywall || Fail("no paywall");
            }
            var list = (CustomSaveStatePopulator)Get(detail, "_customPopulator");
            Console.WriteLine($"[host] saved setups: [{string.Join(", ", Rows(list))}]");
            Click(Child(detail.gameObject, "NewSaveButton"));
            var create = (CustomSaveCreatePanel)Get(detail, "_customCreatePanel");
            Flow.Type((TMP_InputField)Get(create, "_nameInput"), "My setup");
            Click(Child(detail.gameObject, "CreateButton"));
            if (!Player.Until(() => Active("LoadingTrainingScene"), 20f)) return Fail("the setup was not launched");
            var launched = TrainingConfig.GetCurrentTrainingData();
            Console.WriteLine($"[host] launched {launched?.trainingTitle?.DefinitionSO?.name ?? launched?.ToString()} as {launched?.trainingSource}, setup {launched?.customSaveStateId}");
            var saved = CustomDB.GetSaveStates("SHOOTVIVAL_V2");
            Player.Until(() => saved.IsCompleted, 10f);
            Console.WriteLine($"[host] saved setups now: [{string.Join(", ", saved.Result.Select(s => $"{s.name} ({s.id})"))}]");
            return true;
        }

        static string[] Rows(CustomSaveStatePopulator list) =>
            list.GetComponentsInChildren<CustomSaveStateListItem>().Select(r => r.State.name).ToArray();

        // ---------------- companion ----------------

        /// <summary>The settings' notifications tab, read from the running companion's files: the autostart row, the
        /// catalog's groups and notifications; one toggle switched, written to the preferences the companion watches.</summary>
        static bool VisitCompanion()
        {
            Console.WriteLine($"[host] platform {Application.platform}; companion folder {Companion.CompanionPaths.DataDirectory}");
            var state = Companion.CompanionState.Load();
            Console.WriteLine($"[host] companion state: {(state == null ? "none" : $"version {state.CompanionVersion}, autostart {state.AutostartEnabled}, exe {state.ExecutablePath}")}");
            Click(Child(MainManager.instance.footer.gameObject, "SettingsButton"));
            var settings = Object.FindObjectOfType<SettingsPopUp>();
            if (settings == null) return Fail("no settings popup");
            settings.OnSelectNotifications();
            Player.Wait(0.5f);
            var panel = settings.notificationsPanel.GetComponentInChildren<NotificationSettingsPanel>(true);
            if (panel == null || !panel.isActiveAndEnabled) return Fail("no notifications tab");
            var layout = (RectTransform)Get(panel, "_layout");
            NotificationOptionRow[] rows = layout.GetComponentsInChildren<NotificationOptionRow>(true);
            foreach (Transform child in layout)
            {
                if (child.GetComponent<NotificationSectionRow>() is NotificationSectionRow section)
                    Console.WriteLine($"[host] section {((LocalizedTMP)Get(section, "_label")).key}");
                else if (child.GetComponent<NotificationOptionRow>() is NotificationOptionRow row) Show(row, "");
                else foreach (NotificationOptionRow inner in child.GetComponentsInChildren<NotificationOptionRow>(true)) Show(inner, "  ");
            }
            NotificationOptionRow target = rows.Where(r => r.transform.parent != layout).Skip(1).FirstOrDefault();
            if (target == null) return Fail("the tab lists no notifications (is the companion running with this data folder?)");
            // The group's section opens its body, then the notification's switch is clicked.
            NotificationSectionRow group = layout.GetComponentsInChildren<NotificationSectionRow>(true).First(r => (GameObject)Get(r, "_body") == target.transform.parent.gameObject);
            if (!target.gameObject.activeInHierarchy) Click(((Toggle)Get(group, "_foldout")).gameObject);
            string log = System.IO.Path.Combine(Companion.CompanionPaths.DataDirectory, "companion.log");
            int logged = Tail(log).Length;
            Toggle toggle = target.GetComponent<Toggle>();
            Click(toggle.gameObject);
            string prefs = System.IO.File.Exists(Companion.CompanionPaths.PreferencesPath) ? System.IO.File.ReadAllText(Companion.CompanionPaths.PreferencesPath) : "(no preferences file)";
            Console.WriteLine($"[host] switched {Key(target)} {(toggle.isOn ? "on" : "off")}: {string.Join(" ", prefs.Split('\n').Select(l => l.Trim()))}");
            // The companion watches the preferences file; its log says when it reloads them.
            string Since() { string all = Tail(log); return all.Substring(Math.Min(logged, all.Length)); }
            if (Player.Until(() => Since().Contains("reloaded"), 10f))
                Console.WriteLine("[host] companion log: " + Since().Split('\n').First(l => l.Contains("reloaded")).Trim());
            else Console.WriteLine("[host] the companion's log does not show the reload");
            settings.Close();
            return true;

            static void Show(NotificationOptionRow row, string indent) =>
                Console.WriteLine($"[host] {indent}row {Key(row)}: {(row.GetComponent<Toggle>().isOn ? "on" : "off")}");
        }

        static string Key(NotificationOptionRow row) => ((LocalizedTMP)Get(row, "_label")).key;

        static string Tail(string file)
        {
            try
            {
                using var stream = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                return new System.IO.StreamReader(stream).ReadToEnd();
            }
            catch (System.IO.IOException) { return ""; }
        }

        // ---------------- helpers ----------------

        static PopupParent Shown() => PopupsManager.instance.currentPopup;

        static bool OpenTrainings()
        {
            static bool Built() => Object.FindObjectOfType<TrainingBodyManager>() is TrainingBodyManager b && (bool)Get(b, "_buildComplete");
            // The menu comes back from a training on the training section.
            if (!Built()) Click(Child(MainManager.instance.header, "TrainingsButton"));
            return Player.Until(Built, 10f) || Fail("no training cards");
        }

        /// <summary>The texts of a component's TMP_Text or LocalizedTMP fields, joined.</summary>
        static string Texts(Component owner, params string[] fields) => owner == null ? "" : string.Join(" ", fields.SelectMany(f => Get(owner, f) switch
        {
            TMP_Text text => new[] { text.text },
            LocalizedTMP[] texts => texts.Select(l => l.GetComponent<TMP_Text>().text),
            _ => new string[0],
        }).Where(s => !string.IsNullOrEmpty(s)));
    }
}
