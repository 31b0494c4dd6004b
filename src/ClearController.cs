/*
 * Shows a popup for a cleared title, a new spot area stamp, a special decoration, a level-up or a
 * new vehicle. Each Open method plays a sound and picks one subpanel through GoToPanel. It shrinks
 * that subpanel's "Anime" child to zero scale and then plays the shared "ClearPanelAnime" on it.
 * The outer clear object counts as hidden while its scale is zero: Format forces that state, and
 * BringIn and Dismiss test it so the outer panel is only brought in when hidden and only dismissed
 * when shown. The Open methods other than OpenVehicle call FormatPanel first because it fills
 * clearPanel, which BringIn needs.
 */
using System;
#pragma warning disable 219
public class ClearController : UnityEngine.MonoBehaviour {
    public UnityEngine.GameObject clear;
    public UIPanelManager panels;
    public PackedSprite chara;
    public UIPanel titlePanel;
    public UIPanel spotAreaPanel;
    public UIPanel specialDecoPanel;
    public UIPanel levelUpPanel;
    public UIPanel vehiclePanel;
    public PackedSprite spotAreaImage;
    public PackedSprite specialDecoImage;
    public SpriteText beforeLevelText;
    public SpriteText afterLevelText;
    public SpriteText spotAreaText;
    public SpriteText specialDecoText;
    public SpriteText vehicleText;
    public UnityEngine.Transform vehicleBox;
    /// <summary>
    /// Set by FormatPanel. It stays null until FormatPanel has run once, so OpenVehicle depends on
    /// an earlier Format or Open call having set it.
    /// </summary>
    UIInteractivePanel clearPanel;
    string type;
    /// <summary>
    /// Fills the static captions from WordManager tables, indexed by the user's current language.
    /// </summary>
    public virtual void Start() {
        spotAreaText.Text = (string)WordManager.W35[GameModels.user.Language()];
        specialDecoText.Text = (string)WordManager.W36[GameModels.user.Language()];
        vehicleText.Text = (string)WordManager.W37[GameModels.user.Language()];
    }
    /// <summary>
    /// Puts the popup back to its hidden state. Zero scale is what BringIn treats as closed, and
    /// vehicle sprites left by OpenVehicle are destroyed.
    /// </summary>
    public virtual void Format() {
        this.clear.transform.localScale = new UnityEngine.Vector3(0, 0, 0);
        foreach (UnityEngine.Transform obj in this.vehicleBox.transform) {
            UnityEngine.Object.Destroy(obj.gameObject);
        }
        FormatPanel();
    }
    /// <summary>
    /// Dismisses every subpanel of panels so that only the one chosen next by GoToPanel is shown,
    /// and resets the character animation.
    /// </summary>
    public virtual void FormatPanel() {
        clearPanel = this.clear.GetComponent<UIInteractivePanel>();
        chara.PlayAnim("Secretary");
        panels.Dismiss();
    }
    public virtual void OpenTitle() {
        SoundManager.SE("popup_get_score");
        FormatPanel();
        var anim = titlePanel.transform.Find("Anime");
        anim.transform.localScale = new UnityEngine.Vector3(0, 0, 0);
        GoToPanel("Title");
        AnimeUtil.Play(anim.gameObject, "ClearPanelAnime");
    }
    public virtual void OpenSpotArea(int spot_id) {
        SoundManager.SE("popup_get_score");
        FormatPanel();
        int stampNo = 0;
        var masterSpot = GameModels.master.spots[spot_id];
        // Maps the spot type to a stamp frame: CITY 0, BRANCH 1, AIRPORT 2, PORT 3, STATION 4.
        // SPECIAL and any other type keep 0, the same frame as CITY.
        switch (masterSpot.type) {
        case SpotModel.Type.BRANCH:
            stampNo = 1;
            break;
        case SpotModel.Type.CITY:
            stampNo = 0;
            break;
        case SpotModel.Type.PORT:
            stampNo = 3;
            break;
        case SpotModel.Type.AIRPORT:
            stampNo = 2;
            break;
        case SpotModel.Type.STATION:
            stampNo = 4;
            break;
        case SpotModel.Type.SPECIAL:
            break;
        default:
            break;
        }
        this.spotAreaImage.PlayAnim("ApotAreaAnim", stampNo);
        var anim = spotAreaPanel.transform.Find("Anime");
        // The child is reset to zero scale before the panel switch, so ClearPanelAnime starts from
        // the same state on every open.
        anim.transform.localScale = new UnityEngine.Vector3(0, 0, 0);
        GoToPanel("SpotArea");
        AnimeUtil.Play(anim.gameObject, "ClearPanelAnime");
    }
    public virtual void OpenSpecialDeco(int deco_id) {
        SoundManager.SE("popup_get_score");
        FormatPanel();
        var masterSpecialDeco = GameModels.master.special_decos[deco_id];
        // Secret decorations use frame 1 and all others use frame 0.
        if (masterSpecialDeco.is_secret) {
            this.specialDecoImage.PlayAnim("SpecialDecoAnim", 1);
        }
        else {
            this.specialDecoImage.PlayAnim("SpecialDecoAnim", 0);
        }
        var anim = specialDecoPanel.transform.Find("Anime");
        anim.transform.localScale = new UnityEngine.Vector3(0, 0, 0);
        GoToPanel("SpecialDeco");
        AnimeUtil.Play(anim.gameObject, "ClearPanelAnime");
    }
    public virtual void OpenLevelUp(int level) {
        SoundManager.SE("popup_get_score");
        FormatPanel();
        // The previous level is derived as level - 1, so OpenLevelUp(10) shows 9 and then 10.
        this.beforeLevelText.Text = FormatterUtil.comma(level - 1);
        this.afterLevelText.Text = FormatterUtil.comma(level);
        var anim = this.levelUpPanel.transform.Find("Anime");
        anim.transform.localScale = new UnityEngine.Vector3(0, 0, 0);
        GoToPanel("LevelUp");
        AnimeUtil.Play(anim.gameObject, "ClearPanelAnime");
    }
    public virtual void OpenVehicle(int master_id) {
        SoundManager.SE("popup_get_score");
        // Old vehicle sprites are removed first so a repeated call does not stack them. The sprite
        // path is built from the id, so 12 gives "Images/Vehicles/Track/12", and the result is
        // scaled to 0.6.
        foreach (UnityEngine.Transform obj in this.vehicleBox.transform) {
            UnityEngine.Object.Destroy(obj.gameObject);
        }
        var vehicle = GameObjectUtil.InstantiateSpriteFromPath("Images/Vehicles/Track/" + master_id, new UnityEngine.Vector3(0, 0, 0), this.vehicleBox.transform, "GUI");
        vehicle.transform.localScale = new UnityEngine.Vector3(0.6f, 0.6f, 0.6f);
        var anime = this.vehiclePanel.transform.Find("Anime");
        anime.transform.localScale = new UnityEngine.Vector3(0, 0, 0);
        GoToPanel("Vehicle");
        AnimeUtil.Play(anime.gameObject, "ClearPanelAnime");
    }
    /// <summary>
    /// Subpanel names are the type plus "Panel", so "LevelUp" brings in "LevelUpPanel". The outer
    /// popup is then opened if it is hidden.
    /// </summary>
    public virtual void GoToPanel(string type) {
        this.panels.BringIn(type + "Panel");
        BringIn();
    }
    public virtual void BringIn() {
        // Zero scale means hidden. If the popup is already open, only the subpanel changes and the
        // outer panel is not brought in again.
        if (this.clear.transform.localScale == new UnityEngine.Vector3(0, 0, 0)) {
            this.clearPanel.BringIn();
        }
    }
    public virtual void Dismiss() {
        // The mirror of BringIn: the outer panel is dismissed only when it is not at zero scale.
        if (this.clear.transform.localScale != new UnityEngine.Vector3(0, 0, 0)) {
            this.clearPanel.Dismiss();
        }
    }
    public virtual void Main() {}
}
