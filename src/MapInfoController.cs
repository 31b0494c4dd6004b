/*
 * Shows the info panel for a tapped map spot. Open brings in the panel, waits 0.3 s, stores the
 * spot and calls SetInfo. SetInfo fills either the city panel (bonus, stars and upgrade cost) or
 * the building panel (label, caption and frames). openFlag makes a second Open while open, or a
 * Close while closed, do nothing. Upgrades go by credit through UpdateButtonTap or by cash through
 * CushButtonTap and MapInfoAlertController. Both end in "MapSpotUpgradeEvent", which this class
 * answers by closing.
 */
using System;
#pragma warning disable 219
using System.Collections;
public class MapInfoController : UnityEngine.MonoBehaviour {
    public UIInteractivePanel mapInfoPanel;
    public UIPanelManager panels;
    public UIPanel buildingPanel;
    public UIPanel cityPanel;
    public MapInfoAlertController mapInfoAlertController;
    PackedSprite image;
    SpriteText captionText;
    PackedSprite categoryIcon;
    SpriteText nameText;
    SpriteText categoryText;
    SpriteText rewardBonusText;
    SpriteText requiresText;
    SpriteText cashText;
    SpriteText trustText;
    UnityEngine.Transform stars;
    UnityEngine.Transform buttons;
    UIButton updateButton;
    UnityEngine.Transform maxRank;
    bool openFlag;
    SpotModel.Spot spot;
    SpotModel.UpgradeCost upgradeCost;
    public virtual void Awake() {
        // The panel starts hidden at zero scale until Open brings it in.
        this.mapInfoPanel.transform.localScale = new UnityEngine.Vector3(0, 0, 0);
        // Widgets that exist on only one subpanel are looked up once here. The name, category and
        // icon widgets exist on both, so SetInfo looks them up again for whichever panel it shows.
        this.image = (PackedSprite)this.buildingPanel.transform.Find("Image").GetComponent("PackedSprite");
        this.captionText = (SpriteText)this.buildingPanel.transform.Find("Text/CaptionText").GetComponent("SpriteText");
        this.rewardBonusText = (SpriteText)this.cityPanel.transform.Find("Text/RewardBonusText").GetComponent("SpriteText");
        this.requiresText = (SpriteText)this.cityPanel.transform.Find("Text/RequiresText").GetComponent("SpriteText");
        this.cashText = (SpriteText)this.cityPanel.transform.Find("Text/CashText").GetComponent("SpriteText");
        this.trustText = (SpriteText)this.cityPanel.transform.Find("Text/TrustText").GetComponent("SpriteText");
        this.stars = this.cityPanel.transform.Find("Stars");
        this.buttons = this.cityPanel.transform.Find("Buttons");
        this.updateButton = (UIButton)this.buttons.transform.Find("UpdateButton").GetComponent("UIButton");
        this.maxRank = this.cityPanel.transform.Find("MaxRank");
        // The listener is registered by method name and removed in OnDestroy, so a destroyed
        // instance is not called.
        EventDispatcher.addEventListener("MapSpotUpgradeEvent", this, "MapSpotUpgrade");
    }
    public virtual void OnDestroy() {
        EventDispatcher.removeEventListener("MapSpotUpgradeEvent", this, "MapSpotUpgrade");
    }
    public virtual void MapSpotUpgrade(object obj) {
        StartCoroutine(Close());
    }
    public virtual IEnumerator Open(SpotModel.Spot spot) {
        if (openFlag) {
            yield break;
        }
        openFlag = true;
        this.mapInfoPanel.BringIn();
        // The spot and panel contents are set only after this wait, so until then the fields still
        // hold the previous spot.
        yield return new UnityEngine.WaitForSeconds(0.3f);
        this.spot = spot;
        SetInfo();
    }
    public virtual void SetInfo() {
        var type = spot.type;
        var name = spot.name;
        var cityType = spot.cityType;
        var city_level = spot.city_level;
        switch (type) {
        case SpotModel.Type.CITY:
            categoryIcon = (PackedSprite)this.cityPanel.transform.Find("CategoryIcon").GetComponent("PackedSprite");
            nameText = (SpriteText)this.cityPanel.transform.Find("Text/NameText").GetComponent("SpriteText");
            categoryText = (SpriteText)this.cityPanel.transform.Find("Text/CategoryText").GetComponent("SpriteText");
            TutorialController.OnceState("TutorialCity");
            this.panels.BringIn("CityPanel");
            var masterSpot = GameModels.master.spots[spot.id];
            var upgradeCosts = masterSpot.upgradeCosts;
            categoryIcon.PlayAnim(cityType.ToString(), 0);
            nameText.Text = name;
            categoryText.Text = GetCategoryText(cityType);
            // rewardBonusText
            float currentMultiple = (float)(GameModels.master.city_level_bonuses[city_level - 1]);
            int currentMultipleOfOnePercent = (int)((currentMultiple - 1) * 100);
            rewardBonusText.Text = ("+" + FormatterUtil.comma(currentMultipleOfOnePercent)) + "%";
            // stars
            int rank = city_level;
            var rankStarController = new RankStarController();
            rankStarController.SetStar(stars, rank);
            // Cleared on every call so that CushButtonTap never uses a cost from a previously
            // shown spot.
            this.upgradeCost = null;
            // At rank 5 and above the cost widgets move to z 10 and the max-rank marker to z 0,
            // which puts the marker in front; below rank 5 they move back.
            if (rank >= 5) {
                ChangeZ(buttons.transform, 10);
                ChangeZ(requiresText.transform, 10);
                ChangeZ(cashText.transform, 10);
                ChangeZ(trustText.transform, 10);
                ChangeZ(maxRank.transform, 0);
            }
            else {
                ChangeZ(buttons.transform, 0);
                ChangeZ(requiresText.transform, 0);
                ChangeZ(cashText.transform, 0);
                ChangeZ(trustText.transform, 0);
                ChangeZ(maxRank.transform, 10);
                // requiresText
                int credit = 0;
                int cash = 0;
                if (upgradeCosts != null && upgradeCosts.Count > 0) {
                    // The cost of the next upgrade sits at index city_level - 1, so level 1 uses
                    // upgradeCosts[0]. With null or empty costs, credit and cash stay 0, and the
                    // button is enabled whenever the user's credit is at least 0.
                    this.upgradeCost = upgradeCosts[city_level - 1];
                    credit = upgradeCost.credit;
                    cash = upgradeCost.cash;
                }
                // the button is enabled only when the credit suffices
                this.updateButton.controlIsEnabled = credit <= GameModels.user.Credit();
                requiresText.Text = FormatterUtil.comma(credit);
                // cashText
                cashText.Text = FormatterUtil.comma(cash);
                // trustText
                trustText.Text = FormatterUtil.comma(GameModels.user.Credit());
            }
            break;
        default:
            // Any type other than CITY uses the building panel.
            categoryIcon = (PackedSprite)this.buildingPanel.transform.Find("CategoryIcon").GetComponent("PackedSprite");
            nameText = (SpriteText)this.buildingPanel.transform.Find("Text/NameText").GetComponent("SpriteText");
            categoryText = (SpriteText)this.buildingPanel.transform.Find("Text/CategoryText").GetComponent("SpriteText");
            this.panels.BringIn("BuildingPanel");
            int stampNo = 0;
            string categoryTextLabel = string.Empty;
            string buildingCaption = string.Empty;
            // Building frames are BRANCH 0, PORT 1, AIRPORT 2 and STATION 3. SPECIAL and any other
            // type keep frame 0 with an empty label and caption.
            switch (type) {
            case SpotModel.Type.BRANCH:
                categoryTextLabel = "BRANCH OFFICE";
                stampNo = 0;
                buildingCaption = (string)WordManager.W46[GameModels.user.Language()];
                break;
            case SpotModel.Type.CITY:
                break;
            case SpotModel.Type.PORT:
                categoryTextLabel = "PORT";
                stampNo = 1;
                buildingCaption = (string)WordManager.W45[GameModels.user.Language()];
                break;
            case SpotModel.Type.AIRPORT:
                categoryTextLabel = "AIRPORT";
                stampNo = 2;
                buildingCaption = (string)WordManager.W44[GameModels.user.Language()];
                break;
            case SpotModel.Type.STATION:
                categoryTextLabel = "STATION";
                stampNo = 3;
                buildingCaption = (string)WordManager.W43[GameModels.user.Language()];
                break;
            case SpotModel.Type.SPECIAL:
                break;
            default:
                break;
            }
            categoryIcon.PlayAnim("State", stampNo);
            nameText.Text = name;
            categoryText.Text = categoryTextLabel;
            captionText.Text = buildingCaption;
            image.PlayAnim("Building", stampNo);
            break;
        }
    }
    /// <summary>
    /// Maps a city type to its English label. A value not listed returns an empty string.
    /// </summary>
    public virtual string GetCategoryText(SpotModel.CityType cityType) {
        string name = string.Empty;
        switch (cityType) {
        case SpotModel.CityType.NONE:
            name = "None";
            break;
        case SpotModel.CityType.FARMING:
            name = "Farming City";
            break;
        case SpotModel.CityType.EDUCATIONAL:
            name = "Educational City";
            break;
        case SpotModel.CityType.BUSINESS:
            name = "Business City";
            break;
        case SpotModel.CityType.FISH:
            name = "Fish City";
            break;
        case SpotModel.CityType.WOOD:
            name = "Wood City";
            break;
        case SpotModel.CityType.HOUSING:
            name = "Housing City";
            break;
        case SpotModel.CityType.PLANT:
            name = "Plant City";
            break;
        case SpotModel.CityType.SUPPLIES:
            name = "Supplies City";
            break;
        case SpotModel.CityType.LEISURE:
            name = "Leisure City";
            break;
        }
        return name;
    }
    public virtual void UpdateButtonTap() {
        SoundManager.SE("select");
        // Only the enabled state set in SetInfo stands between this tap and the credit upgrade
        // call. The upgrade event dispatched on success closes this panel.
        GameModels.spot.CallUpgradeByCredit(spot.id, new HashtableCallable(delegate(Hashtable data) {
            EventDispatcher.dispatchEvent("MapSpotUpgradeEvent", spot.id);
        }));
    }
    public virtual void CushButtonTap() {
        SoundManager.SE("select");
        // This uses upgradeCost from the last SetInfo. That field is set only for cities below
        // rank 5 that have costs; for others the tap does nothing.
        if (this.upgradeCost == null) return;
        mapInfoAlertController.UseCash(this.spot, this.upgradeCost.cash);
    }
    public virtual IEnumerator Close() {
        if (!openFlag) {
            yield break;
        }
        openFlag = false;
        // The subpanels are deactivated before the outer panel is dismissed. "MapTopEvent" is
        // dispatched only after the 0.5 s wait.
        this.panels.gameObject.SetActiveRecursively(false);
        this.mapInfoPanel.Dismiss();
        yield return new UnityEngine.WaitForSeconds(0.5f);
        EventDispatcher.dispatchEvent("MapTopEvent", "INFO");
    }
    public virtual void CloseButtonTap() {
        SoundManager.SE("cancel_back");
        StartCoroutine(Close());
    }
    /// <summary>
    /// Changes only the local z and keeps x and y. SetInfo uses it to reorder the city widgets by
    /// rank.
    /// </summary>
    public virtual void ChangeZ(UnityEngine.Transform target, int z) {
        target.transform.localPosition = new UnityEngine.Vector3(target.transform.localPosition.x, target.transform.localPosition.y, z);
    }
    public virtual void Main() {}
}
