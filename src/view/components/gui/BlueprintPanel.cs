/*
 * Drives an NGUI blueprint browser: Awake finds the panel's child widgets and buttons by name and
 * hides the window, SetBlueprints opens it in a tabbed mode or a single-category mode and sets its
 * colours, and ShowPrints rebuilds a scrollable grid of cloned blueprint buttons for one category.
 * Each blueprint's sku pulls in every model of that sku in the game, stacked as variants in one
 * column, and each variant's look and clickability depend on the brick count, on whether it is in
 * the current list and on the unlocked list. Taps become OnStartBuild or OnPlaceMicroBuild events,
 * and the code input raises OnUnlockCodeEnter and OnUnlockCode. ShowModel shows a reward, and its
 * accept button reopens the grid on that model's category. currentBluePrints, currentBricks and
 * allModelsInGame persist between calls, so SetBlueprints must run before tabs, rewards or
 * rebuilds are used.
 */
using model.vo.legomodel;
using UnityEngine;
using view.components.build;

namespace view.components.gui
{
    using model.vo.island;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine.UI;
    using utils;

    public class BlueprintPanel : MonoBehaviour
    {
        /// <summary>
        /// Carries the model id of the blueprint button that was released.
        /// </summary>
        public delegate void BlueprintEvent(string id);

        public event MainGuiMediator.GuiEventId OnUnlockCodeEnter;
        public event MainGuiMediator.GuiEventId OnUnlockCode;
        public event BlueprintEvent OnPlaceMicroBuild;
        public event BlueprintEvent OnStartBuild;
        public event MainGuiMediator.GuiEvent OnClose;

        /// <summary>
        /// Panel tint for micro-build lists; it is applied to the background, the scrollbar and the
        /// template button background.
        /// </summary>
        public static Color modelColorMicroBuild = new Color(79f/255f, 205f/255f, 203f/255f);
        public static Color modelColorBase = new Color(77f/255f, 186f/255f, 216f/255f);
        /// <summary>
        /// Background tint of a blueprint button the player cannot afford; affordable buttons take
        /// blueprintBg's current colour instead.
        /// </summary>
        public static Color modelColorDisabled = new Color(148f / 255f, 217f / 255f, 236f / 255f);
        /// <summary>
        /// Base height of a cloned blueprint button, reduced by 15 per extra variant in ShowPrints.
        /// </summary>
        private const int BLUEPRINT_BUTTON_HEIGHT = 204;

        /// <summary>
        /// Set from outside; when false, no blueprint button gets a release handler, whatever the
        /// bricks or list membership.
        /// </summary>
        public bool modelsSelectable;
        public string selectedBuildId {get;set;}
        public BuildslotData currentBuildslotData { get; set; }
        /// <summary>
        /// Clones made by ShowPrints; Clear destroys each of them and empties the list before the
        /// next rebuild.
        /// </summary>
        private List<GameObject> blueprintButtons = new List<GameObject>();
        /// <summary>
        /// The list given to SetBlueprints, which ShowModel can add to; ShowPrints filters it by
        /// category on every rebuild.
        /// </summary>
        private List<ModelGameData> currentBluePrints;
        private Dictionary<string, LegoModelVO> legomodelVO;
        private ModelEnum.CATEGORY currentCategory;
        /// <summary>
        /// Filled in Awake with one tab GameObject per category, and used by SetSelectedTab to
        /// highlight exactly one of them.
        /// </summary>
        private Dictionary<ModelEnum.CATEGORY, GameObject> tabButtons = new Dictionary<ModelEnum.CATEGORY, GameObject>();
        private int currentBricks;
        private bool isClickable;

        // originals
        private GameObject blueprintOriginal;

        private UIWidget blueprintBg;

        // window things
        private UIWidget window;

        private UIWidget winBtnClose;
        private UIWidget winMainBg;
        private UIWidget winMicrobuildLogo;
        private UIWidget winBlueprintLogo;
        private UIWidget winScrollbarFront;
        [SerializeField] private UIScrollBar winScrollbar;

        private UIScrollView scrollView;
        private UIDragScrollView dragScrollView;
        private UIWidget tabButtonContainer;
        private GameObject tabButtonBuilding;
        private GameObject tabButtonVehicle;
        private GameObject tabButtonCreature;
        private UIInput input;
        private BuildButton unlockButton;
        private UIWidget lockIcon;
        private UIWidget unlockReadyIcon;
        private UIWidget codeWindow;

        private UIWidget rewardWindow;
        private UIWidget rewardBlueprint;
        private UITexture rewardImage;
        private BuildButton acceptRewardButton;
        private DepthSort windowDepthSort;

        public void Awake()
        {
            // Collected once and reused below to find the unlock and accept-reward buttons by
            // name.
            List<BuildButton> buttons = GetComponentsInChildren<BuildButton>().ToList();
            foreach (BuildButton button in buttons)
            {
                switch (button.name)
                {
                    case "BlueprintButton":
                        blueprintOriginal = button.gameObject;
                        // First() throws if no child is named BlueprintBg, so the prefab must keep
                        // these names; the same holds for every name lookup in Awake.
                        blueprintBg = blueprintOriginal.GetComponentsInChildren<UIWidget>().Where(w => w.name == "BlueprintBg").First();
                        // The template stays inactive, and NGUI clones of it are switched on
                        // individually in ShowPrints.
                        blueprintOriginal.SetActive(false);
                        break;
                }
            }
            
            UIWidget[] widgets = GetComponentsInChildren<UIWidget>();            
            foreach (UIWidget widget in widgets){
                switch(widget.name){
                    case "Window":
                        window = widget;
                        windowDepthSort = window.GetComponent<DepthSort>();
                        // The window sits at depth 400; SetBlueprints reapplies this on every
                        // open, and the reward window uses 1100 to draw above it.
                        windowDepthSort.UpdateDepth(400);
                        UIWidget[] subWidgets = window.GetComponentsInChildren<UIWidget>();
                        winBtnClose = subWidgets.Where(w => w.name == "ButtonClose").First();
                        winMainBg = subWidgets.Where(w => w.name == "BgMain").First();
                        winMicrobuildLogo = subWidgets.Where(w => w.name == "MicrobuildLogo").First();
                        winBlueprintLogo = subWidgets.Where(w => w.name == "BlueprintLogo").First();
                        winScrollbarFront = subWidgets.Where(w => w.name == "ScrollForeground").First();
                        tabButtonContainer = subWidgets.Where(w => w.name == "Tabs").First();
                        tabButtonBuilding = subWidgets.Where(w => w.name == "ButtonBuilding").First().gameObject;
                        tabButtons.Add(ModelEnum.CATEGORY.BUILDING, tabButtonBuilding);
                        tabButtonCreature = subWidgets.Where(w => w.name == "ButtonCreature").First().gameObject;
                        tabButtons.Add(ModelEnum.CATEGORY.CREATURE, tabButtonCreature);
                        tabButtonVehicle = subWidgets.Where(w => w.name == "ButtonVehicle").First().gameObject;
                        tabButtons.Add(ModelEnum.CATEGORY.VEHICLE, tabButtonVehicle);
                        // Each tab learns its category and reports it back through
                        // HandleOnTabButtonRelease, which selects the tab and rebuilds the grid.
                        foreach (KeyValuePair<ModelEnum.CATEGORY, GameObject> kv in tabButtons)
                        {
                            BlueprintTab tab = kv.Value.gameObject.GetComponent<BlueprintTab>();
                            tab.category = kv.Key;
                            tab.OnRelease += HandleOnTabButtonRelease;
                        }
                        scrollView = window.GetComponentInChildren<UIScrollView>();
                        dragScrollView = window.GetComponentInChildren<UIDragScrollView>();
                        // This collider is resized in ShowPrints so that dragging works across the
                        // full width of the generated columns.
                        dragScrollViewHitarea = dragScrollView.GetComponentInChildren<BoxCollider>();
                        break;
                }
            }

            unlockButton = buttons.Where(g => g.name == "UnlockButton").First();
            unlockButton.OnRelease += HandleOnRelease;
            unlockButton.gameObject.SetActive(false);

            lockIcon = widgets.Where(g => g.name == "LockIcon").First();
            unlockReadyIcon = widgets.Where(g => g.name == "UnlockReadyIcon").First();
         
            input = GetComponentInChildren<UIInput>();

            codeWindow = widgets.Where(g => g.name == "CodeWindow").First();
            rewardWindow = widgets.Where(g => g.name == "AwardWindow").First();
            rewardBlueprint = widgets.Where(g => g.name == "Blueprint").First();

            // The reward icon is created in code with its own material, whose texture ShowModel
            // swaps for each reward.
            rewardImage = NGUITools.AddWidget<UITexture>(rewardBlueprint.gameObject);
            rewardImage.material = new Material(Shader.Find("Unlit/Transparent Colored"));
            rewardImage.width = 313;
            rewardImage.height = 181;
            rewardImage.transform.localPosition = new Vector3(5, 30, 0);
            rewardImage.MakePixelPerfect();

            acceptRewardButton = buttons.Where(g => g.name == "AcceptRewardButton").First();
            acceptRewardButton.OnRelease += HandleOnAcceptPress;

            DepthSort rewardWindowDepthSort = rewardWindow.GetComponent<DepthSort>();            
            // The reward icon is registered with the reward window's DepthSort so it moves with
            // that window's depth when UpdateDepth(1100) is called.
            rewardWindowDepthSort.AddChild(rewardImage);

            // Everything starts hidden; SetBlueprints and ShowModel switch the parts on again.
            rewardWindow.gameObject.SetActive(false);
            window.gameObject.SetActive(false);
            scrollView.gameObject.SetActive(false);
        }

        private void Clear()
        {
            // Clear also empties the code input and restores the lock icon, so each rebuild starts
            // with no code accepted.
            ResetUnlockCode();
            foreach (GameObject button in blueprintButtons)
            {
                // The icon ShowPrints added last has a material made for it alone.
                Destroy(button.GetComponentsInChildren<UITexture>().Last().material);
                Destroy(button);
            }
            blueprintButtons.Clear();
        }

        private void HandleOnTabButtonRelease(ModelEnum.CATEGORY category)
        {
            SetSelectedTab(category);
            ShowPrints(category);
        }

        private void SetSelectedTab(ModelEnum.CATEGORY category)
        {
            foreach (KeyValuePair<ModelEnum.CATEGORY, GameObject> kv in tabButtons)
            {
                if (kv.Key == category)
                {
                    kv.Value.GetComponent<BlueprintTab>().setSelected(true);
                }else{
                    kv.Value.GetComponent<BlueprintTab>().setSelected(false);
                }
            }
        }

        private void ForceColorUpdate(UIButton button)
        {
			// Puts the button's default colour straight onto its tween target widget instead of
			// waiting for a state tween.
			button.tweenTarget.GetComponent<UIWidget>().color = button.defaultColor;
		}

        
        public void SetModelVOs(Dictionary<string,LegoModelVO> modelVo){
            legomodelVO = modelVo;
        }

        List<ModelGameData> allModelsInGame;
        List<ModelGameData> allUnlocked;
        private BoxCollider dragScrollViewHitarea;
        
        /// <summary>
        /// Orders by sku as a string, then by price, which puts empty-sku models ahead of numbered
        /// ones.
        /// </summary>
        private void SortListBySKU(ref List<ModelGameData> prints)
        {
            prints = prints.OrderBy(c => c.sku).ThenBy(c => c.price).ToList();
        }

        public void SetBlueprints(List<ModelGameData> prints, int bricks, bool clickable, List<ModelGameData> allUnlocked)
        {
            // The convenience overload always prefers the vehicle tab.
            SetBlueprints(prints, bricks, clickable, ModelEnum.CATEGORY.VEHICLE, allUnlocked);
        }

        public void SetBlueprints(List<ModelGameData> prints, int bricks, bool clickable, ModelEnum.CATEGORY preferred, List<ModelGameData> _allUnlocked)
        {
            // Every model in the game is loaded and sorted only on the first call, then reused by
            // GetAllModelDataOfSku.
            if (allModelsInGame == null)
            {
                allModelsInGame = ModelResources.Instance.GetAllModelGameData().Values.ToList();
                SortListBySKU(ref allModelsInGame);
            }
            this.allUnlocked = _allUnlocked;
            gameObject.SetActive(true);
            window.gameObject.SetActive(true);
            scrollView.gameObject.SetActive(true);
            winScrollbar.alpha = 1.0f;
            windowDepthSort = window.GetComponent<DepthSort>();
            windowDepthSort.UpdateDepth(400);

            currentBluePrints       = prints;
            currentBricks           = bricks;
            // isClickable is set to true here whatever clickable says; the clickable argument only
            // chooses between the two layouts below.
            isClickable             = true;

            ModelEnum.CATEGORY category;

            // With clickable false the panel shows category tabs, opens on preferred (NONE falls
            // back to VEHICLE), is 640 high and is always tinted with the base colour.
            if(clickable == false){ // show tabs        
                codeWindow.gameObject.SetActive(true); // unlock code is active in this mode too

                category = preferred;
                if(category == ModelEnum.CATEGORY.NONE){
                    category = ModelEnum.CATEGORY.VEHICLE;
                }

                window.height = 640;
                winMainBg.color = modelColorBase;
                winScrollbarFront.color = modelColorBase;
                blueprintBg.color = modelColorBase;
                tabButtonContainer.gameObject.SetActive(true);
                winMicrobuildLogo.gameObject.SetActive(false);
                winBlueprintLogo.gameObject.SetActive(true);

				dragScrollView.transform.localPosition = new Vector3(-310.0f, -150f, 0f);
                SetSelectedTab(category);
            }else{ // no tabs, browse from blueprint buildslot or base
                codeWindow.gameObject.SetActive(true);

                // In this mode prints must hold at least one entry; its first element decides the
                // category, the tint and whether the micro-build logo shows.
                category = prints[0].category;
                window.height = 590;

                // Micro-build lists get the teal tint and logo, and other categories get the base
                // tint and blueprint logo; both hide the code window and tabs.
                if (category == ModelEnum.CATEGORY.MICROBUILD)
                {
                    codeWindow.gameObject.SetActive(false);
                    dragScrollView.transform.localPosition = new Vector3(-310.0f, -100f, 0f);
                    winMainBg.color = modelColorMicroBuild;
                    winScrollbarFront.color = modelColorMicroBuild;
                    blueprintBg.color = modelColorMicroBuild;
                    winMicrobuildLogo.gameObject.SetActive(true);
                    winBlueprintLogo.gameObject.SetActive(false);
                }else{
                    codeWindow.gameObject.SetActive(false);
                    dragScrollView.transform.localPosition = new Vector3(-310.0f, -100f, 0f);
                    
                    winMainBg.color = modelColorBase;
                    winScrollbarFront.color = modelColorBase;
                    blueprintBg.color = modelColorBase;
                    winMicrobuildLogo.gameObject.SetActive(false);
                    winBlueprintLogo.gameObject.SetActive(true);
                }
                tabButtonContainer.gameObject.SetActive(false);
            }

            // The grid is built only after colours are set, because each button reads
            // blueprintBg.color when it is created.
            ShowPrints(category);
        }

        List<ModelGameData> GetAllModelDataOfSku(int sku)
        {
            // Returns every model in the game whose sku matches the number's text, cheapest first;
            // allModelsInGame must already be loaded by SetBlueprints.
            return allModelsInGame.Where(n => n.sku == sku.ToString()).OrderBy(n => n.price).ToList<ModelGameData>();
        }

        /// <summary>
        /// Rebuilds the grid: old clones are destroyed, prints of the category are sorted by sku
        /// then price, and each sku fills one column with all its in-game variants. Example: two
        /// affordable variants of sku 12 in the list give one column of three buttons, each 174
        /// high, stepping down 121.8 units.
        /// </summary>
        private void ShowPrints(ModelEnum.CATEGORY showCategory)
        {
            Clear();
            currentCategory = showCategory;

            List<ModelGameData> prints;
            // NONE shows the whole current list without filtering by category.
            if (showCategory == ModelEnum.CATEGORY.NONE)
            {
                prints = currentBluePrints;
            }
            else
            {
                prints = currentBluePrints.Where(m => m.category == showCategory).ToList();
            }

            prints = prints.OrderBy(m => m.sku).ThenBy(m => m.price).ToList();

            int prevSku = -1;
            Vector2 buttonPosition = new Vector2(20f, 0f);
            int variantCount = 0;
            float columnOffset = 0f;
            float[] offsets = new float[3];
            // rowScale is 0.7 until an empty-sku print is met; after that it stays 1.1 for the
            // rest of this pass.
            float rowScale = 0.7f;

            int index = 0;
            while (index < prints.Count)
            {
                ModelGameData print = prints[index];
                List<ModelGameData> variants;
                int sku = -1;

                // Empty-sku prints sort first and are laid out two per column. Example: after the
                // first, index is 1 and no shift happens; after the second, index is 2 (even) and
                // it stacks below; after the third, index is 3, so x moves one column right and y
                // resets to 0.
                if (print.sku == string.Empty)
                {
                    variants = new List<ModelGameData>();
                    variants.Add(print);
                    rowScale = 1.1f;
                    index++;
                    if (index % 2 == 1 && index != 1)
                    {
                        buttonPosition.x += 234f + columnOffset;
                        buttonPosition.y = 0f;
                    }
                }
                else
                {
                    // Throws FormatException if a non-empty sku is not an integer.
                    sku = int.Parse(print.sku);
                    variants = GetAllModelDataOfSku(sku);

                    // Skips every print that shares this sku, because the variants list already
                    // covers them all.
                    int next = index;
                    while (next < prints.Count && prints[next].sku == print.sku)
                    {
                        next++;
                    }
                    index = next;

                    // A new column starts only after an earlier sku group; the first sku group
                    // keeps the current x.
                    if (prevSku > -1)
                    {
                        buttonPosition.x += 234f + columnOffset;
                        buttonPosition.y = 0f;
                    }

                    // Three variant slots are assumed, so every button height becomes 204 - 2 * 15
                    // = 174 from here on.
                    variantCount = 3;
                    offsets[0] = 0f;
                    columnOffset = offsets[1] = UnityEngine.Random.Range(0, 0);
                    offsets[2] = offsets[1] / 2f;

                    // Ten random swaps shuffle the three horizontal offsets, so variants in a
                    // column take their offsets in random order.
                    for (int t = 0; t < 10; t++)
                    {
                        int first = UnityEngine.Random.Range(0, variantCount);
                        int second = UnityEngine.Random.Range(0, variantCount);
                        float swap = offsets[first];
                        offsets[first] = offsets[second];
                        offsets[second] = swap;
                    }
                    prevSku = sku;
                }

                for (int x = 0; x < variants.Count; x++)
                {
                    print = variants[x];

                    // index already points past the group, so this checks up to the last three
                    // prints before it, i.e. whether this variant is in the island's own list; an
                    // empty-sku print always finds itself there.
                    bool usedInIsland = false;
                    for (int i = Mathf.Max(0, index - 3); i < index; i++)
                    {
                        if (print.id == prints[i].id)
                        {
                            usedInIsland = true;
                            break;
                        }
                    }

                    bool usedInGame = false;
                    // Without an unlocked list every variant counts as unlocked in the game.
                    if (allUnlocked != null)
                    {
                        for (int i = 0; i < allUnlocked.Count; i++)
                        {
                            if (print.id == allUnlocked[i].id)
                            {
                                usedInGame = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        usedInGame = true;
                    }

                    GameObject go = NGUITools.AddChild(dragScrollView.gameObject, blueprintOriginal);
                    go.gameObject.SetActive(true);
                    // The id and index in the name tell clones apart in the scene hierarchy.
                    go.name = "BuildButton_" + print.id + "_" + index;
                    UIWidget buildButtonWidget = go.GetComponent<UIWidget>();
                    // Example: before any sku group variantCount is 0, so the height is 204; after
                    // one it is 3 and the height is 174.
                    buildButtonWidget.height = BLUEPRINT_BUTTON_HEIGHT - Mathf.Max(0, variantCount - 1) * 15;
                    buildButtonWidget.MarkAsChanged();
                    go.transform.localPosition = buttonPosition + new Vector2(offsets[x], 0f);

                    blueprintButtons.Add(go);

                    UILabel[] labels = go.GetComponentsInChildren<UILabel>();
                    // A price equal to the brick count still counts as affordable.
                    bool enoughBricks = print.price <= currentBricks;

                    foreach (UILabel label in labels)
                    {
                        if (label.name == "ModelName")
                        {
                            // The name label shows the parsed sku number, not the model's name.
                            label.text = sku.ToString();
                        }
                        else if (label.name == "Cost")
                        {
                            label.text = print.price.ToString();
                        }

                        label.color = enoughBricks ? Color.black : new Color(0.3f, 0.3f, 0.3f);
                    }

                    UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
                    foreach (UIWidget widget in widgets)
                    {
                        if (widget.name == "Unlocked")
                        {
                            widget.gameObject.SetActive(print.unlockable);
                        }
                        if (widget.name == "Insufficient")
                        {
                            widget.gameObject.SetActive(!enoughBricks);
                        }
                        if (widget.name == "BlueprintBg")
                        {
                            widget.color = enoughBricks ? blueprintBg.color : modelColorDisabled;
                            // Affordable buttons raise their background by one depth step.
                            widget.depth += enoughBricks ? 1 : 0;
                        }
                        if (widget.name == "costPos1")
                        {
                            // costPos1 is shown only for variants that are in the island's list.
                            widget.gameObject.SetActive(usedInIsland);
                        }
                    }

                    UITexture postexture = NGUITools.AddWidget<UITexture>(go);
                    // Models in the island's list use the full-colour shader, models unlocked
                    // elsewhere use black-and-white at half alpha, and all others use a
                    // flat-colour silhouette at half alpha.
                    if (!usedInIsland)
                    {
                        if (usedInGame)
                        {
                            postexture.material = new Material(Shader.Find("Unlit/Transparent Colored BW"));
                            postexture.color = new Color(postexture.color.r, postexture.color.g, postexture.color.b, 0.5f);
                        }
                        else
                        {
                            postexture.material = new Material(Shader.Find("Unlit/Transparent Flatcolor"));
                            postexture.color = new Color(postexture.color.r, postexture.color.g, postexture.color.b, 0.5f);
                        }
                    }
                    else
                    {
                        postexture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
                    }

                    // The icon is loaded by model id from Resources; a missing file leaves the
                    // texture null.
                    Texture2D tex = Resources.Load<Texture>("Images/ModelIconsLarge/" + print.id) as Texture2D;
                    postexture.material.mainTexture = tex;

                    float shrink = 0.6f;
                    // Example: 331 * 0.6 = 198.6 and 181 * 0.6 = 108.6, truncated to 198 by 108.
                    postexture.width = (int)(331f * shrink);
                    postexture.height = (int)(181f * shrink);

                    // Integer halving centres the icon vertically: for a 174-high button, (174 -
                    // 108) / 2 = 33; the third variant drops 9 units more.
                    float yoffset = (buildButtonWidget.height - postexture.height) / 2;
                    
                    postexture.depth = 11;
                    postexture.rawPivot = UIWidget.Pivot.TopLeft;
                    postexture.transform.localPosition = new Vector3(8f, -yoffset + (x == 2 ? -9f : 0f), 0f);
                    postexture.MakePixelPerfect();

                    BuildButton button = go.GetComponent<BuildButton>();
                    button.id = print.id;
                    // Only affordable models in the island's list are wired, and only when
                    // modelsSelectable is set.
                    if (enoughBricks == true && usedInIsland == true && modelsSelectable)
                    {
                        button.OnRelease += OnBlueprintButton;
                    }
                    else
                    {
                        // Destroy takes effect at the end of the frame, so button.gameObject is
                        // still usable on the next line; removing the event trigger as well leaves
                        // the clone inert.
                        Destroy(button);
                        UIEventTrigger ev = button.gameObject.GetComponent<UIEventTrigger>();
                        if (ev != null)
                        {
                            Destroy(ev);
                        }
                    }

                    // Each variant steps down by its height times rowScale; the next sku group
                    // resets y to 0.
                    buttonPosition.y -= buildButtonWidget.height * rowScale;
                }
            }
            blueprintOriginal.SetActive(false);
            // Integer width grows with the print count. Example: 6 prints give 214 * 6 / 2 = 642;
            // the centre is half the size, raised by 30.
            dragScrollViewHitarea.size = new Vector3(214 * prints.Count / 2, -468f, 0f);
            dragScrollViewHitarea.center = dragScrollViewHitarea.size / 2.0f + new Vector3(0f, 30f, 0f);

            // Scrolling goes back to the start after every rebuild.
            scrollView.ResetPosition();
        }

        public void Hide()
        {
			// The panel is deactivated before OnClose runs, so listeners already see it hidden.
			this.gameObject.SetActive(false);
            if (OnClose != null)
            {
                OnClose();
            }
		}

        private void Update()
        {
            // While a ModelBuilder instance exists, the panel switches itself off every frame once
            // 12 seconds have passed since the level loaded.
            if (ModelBuilder.instance != null)
            {
                if (Time.timeSinceLevelLoad > 12.0f)
                {
                    gameObject.SetActive(false);
                }
            }
        }

        private void OnMicroBuildToggle()
        {}

        private void OnBlueprintButton(string id)
        {
 
            // A release at the end of a scroll drag is ignored, so dragging the list does not
            // start a build.
            if(scrollView.isDragging || isClickable == false)
            {
                return;
            }

            // The id is stored even when no event follows, as for the NONE category.
            selectedBuildId = id;
            // The category of the last rebuild picks the event: micro-builds are placed, NONE does
            // nothing, and every other category starts a build.
            switch (currentCategory)
            {
                case ModelEnum.CATEGORY.MICROBUILD:
                    if (OnPlaceMicroBuild != null)
                    {
                            OnPlaceMicroBuild(id);
                    }
                    break;
                case ModelEnum.CATEGORY.NONE:
                    break;
                default:
                    if (OnStartBuild != null)
                    {
                        OnStartBuild(id);
                    }
                    break;
            }    
        }

        public void ResetUnlockCode()
        {
            ShowUnlockCodeAccepted(false, string.Empty);
            this.input.value = string.Empty;
        }

        /// <summary>
        /// true hides the lock icon and shows the unlock button tagged with id; false does the
        /// reverse, which ResetUnlockCode uses with an empty id.
        /// </summary>
        public void ShowUnlockCodeAccepted(bool value, string id)
        {
            lockIcon.gameObject.SetActive(!value);
            unlockButton.gameObject.SetActive(value);
            unlockButton.id = id;
        }


        public void ShowModel(LegoModelVO legomodel)
        {
            // Depth 1100 puts the reward above the main window at 400.
            rewardWindow.GetComponent<DepthSort>().UpdateDepth(1100);
            rewardWindow.gameObject.SetActive(true);
            rewardImage.gameObject.SetActive(true);
            rewardImage.material.mainTexture = Resources.Load<Texture>("Images/ModelIconsLarge/"+legomodel.id) as Texture2D;
            // The reward joins the current list, so the next ShowPrints includes it, such as the
            // one run by the accept button.
            currentBluePrints.Add(legomodel.modelGameData);
            // The accept handler reads this id back to look up the model's category.
            acceptRewardButton.id = legomodel.id;
        }

        private void HandleOnRelease(string id)
        {
            // The button hides itself and passes the typed code, not its own id.
            unlockButton.gameObject.SetActive(false);
            if (OnUnlockCode != null)
            {
                OnUnlockCode(this.input.value);
            }
        }

        public void HandleOnInputChange()
        {
            // Typed text is upper-cased in place before listeners get it.
            input.value = input.value.ToUpper();
            string placemet = input.value;
            if (OnUnlockCodeEnter != null)
            {
                OnUnlockCodeEnter(input.value.ToUpper());
            }
        }

        private void HandleOnAcceptPress(string id)
        {
            // legomodelVO must be set by SetModelVOs and contain this id, or the lookup throws
            // KeyNotFoundException; the grid then rebuilds on the reward's category with its tab
            // selected.
            HandleOnTabButtonRelease(legomodelVO[id].modelGameData.category);
            rewardWindow.gameObject.SetActive(false);
        }
    }
}
