/*
 * Drives the gas and cash stores, kept as a static singleton that listens on EventDispatcher for
 * open, format and gas item events. A tapped gas item is passed on to GasCashAlertController.
 * Store button taps run coroutines that switch one shared panel manager, reset the other store's
 * list, send open and map shield events, and fill lists only after the panel wait. The gas bar and
 * the coin and cash labels are refreshed through the static GasUpdate and CashUpdate, which do
 * nothing until an instance exists.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;

public class GasCashController : MonoBehaviour
{
    public UIInteractivePanel buttonPanel;
    public UIPanelManager gasCashPanels;
    public UIPanelManager cashPanels;
    public UIPanelManager naviCashPanels;
    public GasListController gasListController;
    public CashListController cashListController;
    public CashExpireListController cashExpireListController;
    public GasCashAlertController gasCashAlertController;
    public PackedSprite gasChara;
    public PackedSprite cashChara;
    public PackedSprite cashBuyStatus;
    public Transform gasBar;
    public SpriteText gasText;
    public SpriteText coinText;
    public SpriteText cashText;

    /// <summary>
    /// The open flags record which store panel is shown; opening one store clears the other's flag,
    /// since both stores share gasCashPanels.
    /// </summary>
    private bool gasOpenFlag = false,
    cashOpenFlag = false,
    gasCloseFlag = false,
    cashCloseFlag = false;
    /// <summary>
    /// Each flag is set while a tap coroutine runs, so taps during its wait are ignored instead of
    /// toggling the panel again.
    /// </summary>
    private bool gasStoreButtonTapFlag,
    cashStoreButtonTapFlag;

    private static GasCashController instance;

    public virtual void Awake()
    {
        // Only the first instance to wake becomes the singleton; a later one keeps running, but
        // GetInstance never returns it.
        if (instance)
            return;

        instance = this;
    }

    // Use this for initialization
    public virtual void Start()
    {
        EventDispatcher.addEventListener("GasOpenEvent", this, "GasOpenEvent");
        EventDispatcher.addEventListener("CashOpenEvent", this, "CashOpenEvent");
        EventDispatcher.addEventListener("GasCashFormatEvent", this, "GasCashFormatEvent");

        EventDispatcher.addEventListener("GasItemSelectedEvent", this, "GasItemSelectedEvent");

        // キャラクタアニメーション
        gasChara.PlayAnim("Gas");
        cashChara.PlayAnim("Cash");

        // バイステータス
        cashBuyStatus.gameObject.active = false;

        // ガソリン更新
        gasBar.transform.localScale = new Vector3(0f, 1f, 1f);
        // GasUpdate tweens the bar from the zero width just set to the current gas level.
        GasUpdate();

        // ガソリンキャッシュの個数設定
        CashUpdate();
    }


    // singleton
    public static GasCashController GetInstance()
    {
        return instance;
    }

    public virtual void OnDestroy()
    {
        // The event is sent before the listeners are removed, so this instance's own
        // GasCashFormatEvent handler is still registered when it goes out.
        EventDispatcher.dispatchEvent<bool>("GasCashFormatEvent", true);

        EventDispatcher.removeEventListener("GasOpenEvent", this, "GasOpenEvent");
        EventDispatcher.removeEventListener("CashOpenEvent", this, "CashOpenEvent");
        EventDispatcher.removeEventListener("GasCashFormatEvent", this, "GasCashFormatEvent");

        EventDispatcher.removeEventListener("GasItemSelectedEvent", this, "GasItemSelectedEvent");
    }

    // ガソリンOpen/Close
    public virtual void GasOpenEvent(bool flag)
    {
    }

    // キャッシュOpen/Close
    public virtual void CashOpenEvent(bool flag)
    {
    }

    // リストFormatイベント
    public virtual void GasCashFormatEvent(bool flag)
    {
        // This resets all three lists, both on destroy and whenever any sender raises the event.
        gasListController.ListFormat();
        cashListController.ListFormat();
        cashExpireListController.ListFormat();
    }

    // ガソリンアイテム押しイベント
    public virtual void GasItemSelectedEvent(Hashtable data)
    {
        // ガソリンアイテム購入アラート
        gasCashAlertController.BuyGas(data);
    }

    // ボタンパネルOn
    public virtual void ButtonOn()
    {
        buttonPanel.BringIn();
    }

    // ボタンパネルOff
    public virtual void ButtonOff()
    {
        buttonPanel.Dismiss();
    }

    // ガソリンスタンドボタンタップ（Opem/Close）
    public virtual void GasStoreButtonTap()
    {
        StartCoroutine(GasStoreButtonTapStart());
    }

    // ガソリンスタンドボタンタップ開始処理
    public virtual IEnumerator GasStoreButtonTapStart()
    {
        if (gasStoreButtonTapFlag == true)
            yield break;

        gasStoreButtonTapFlag = true;
        SoundManager.SE("popup_list");

        // When closing, the list is reset before the panel leaves, and the tap flag and map shield
        // are cleared only after the 0.5 s wait, once the panel is gone.
        if (gasOpenFlag == true)  // Open済の場合はClose
        {
            gasListController.ListFormat();
            gasCashPanels.Dismiss();

            gasOpenFlag = false;
            EventDispatcher.dispatchEvent<bool>("GasOpenEvent", gasOpenFlag);

            yield return new WaitForSeconds(0.5f);

            gasStoreButtonTapFlag = false;
            // マップシールドを無効化
            EventDispatcher.dispatchEvent<bool>("MapShieldActiveEvent", false);
        }
        else    // ガソリンOpen
        {
            // Opening gas takes over the shared panel from the cash store, so the cash list is
            // reset and cashOpenFlag is cleared.
            cashListController.ListFormat();

            gasCashPanels.BringIn("GasPanel");
            gasOpenFlag = true;
            cashOpenFlag = false;
            EventDispatcher.dispatchEvent<bool>("GasOpenEvent", gasOpenFlag);

            // 左右イメージ切り替え
            CommonGUIController.GasCashSwitch(true);

            yield return new WaitForSeconds(0.5f);

            // The gas list is filled only after the 0.5 s panel wait; GasListController requests
            // its items through the company model and unlocks input when the reply arrives.
            gasListController.ListSet();
            gasStoreButtonTapFlag = false;
            // マップシールドを有効化
            EventDispatcher.dispatchEvent<bool>("MapShieldActiveEvent", true);
        }
    }

    // キャッシュスタンドボタンタップ（Open/Close)
    public virtual void CashStoreButtonTap()
    {
        StartCoroutine(CashStoreButtonTapStart());
    }

    // キャッシュスタンドボタンタップ開始処理
    public virtual IEnumerator CashStoreButtonTapStart()
    {
        if (cashStoreButtonTapFlag == true)
            yield break;

        cashStoreButtonTapFlag = true;
        SoundManager.SE("popup_list");

        if (cashOpenFlag == true)   // Open済の場合はClose
        {
            cashListController.ListFormat();

            // マップシールドを無効化
            EventDispatcher.dispatchEvent<bool>("MapShieldActiveEvent", false);

            // BackButtonTap starts its own coroutine, which runs cashBuyPermissionCheckDo 0.3 s
            // later, separately from this close.
            BackButtonTap();
            gasCashPanels.Dismiss();
            cashOpenFlag = false;
            EventDispatcher.dispatchEvent<bool>("CashOpenEvent", cashOpenFlag);

            yield return new WaitForSeconds(0.3f);

            cashStoreButtonTapFlag = false;
        }
        else    // キャッシュストアOpen
        {
            gasListController.ListFormat();

            // マップシールドを有効化
            EventDispatcher.dispatchEvent<bool>("MapShieldActiveEvent", true);

            gasCashPanels.BringIn("CashPanel");
            cashOpenFlag = true;
            gasOpenFlag = false;
            EventDispatcher.dispatchEvent<bool>("CashOpenEvent", cashOpenFlag);

            // 左右イメージ切り替え
            CommonGUIController.GasCashSwitch(true);

            // After the 0.3 s wait, the list is either filled or a purchase status is shown,
            // depending on the platform's purchase state.
            yield return new WaitForSeconds(0.3f);
            
            // Cashシームレス完成後処理
            cashBuyPermissionCheckDo();

            cashStoreButtonTapFlag = false;
        }
    }

    // ガソリンストア閉じるボタンタップ
    public virtual void GasCloseButtonTap()
    {
        GasStoreButtonTap();
    }

    // キャッシュストア閉じるボタンタップ
    public virtual void CashCloseButtonTap()
    {
        CashStoreButtonTap();
    }

    // ○○日のボタンタップ
    public virtual void NaviCashExpiresButtonTap()
    {
        StartCoroutine(NaviCashExpiresButtonTapStart());
    }

    // ○○日のボタンタップ開始処理
    public virtual IEnumerator NaviCashExpiresButtonTapStart()
    {
        // サウンド再生
        SoundManager.SE("select");

        // リスト非表示
        cashListController.ListFormat();

        // There is a 0.3 s wait after the cash list is reset, before the expiration list is filled
        // in its place.
        yield return new WaitForSeconds(0.3f);

        cashExpireListController.ListSet();
    }

    // 詳細を見るボタンタップ
    public virtual void NaviMoreDetailsButtonTap()
    {
        // サウンド再生
        SoundManager.SE("select");

        // This opens the cash expiration page in a web view; the close callback only logs the
        // returned message.
        WebView.get (OpenURLManager.CASH_EXPIRES, "Terms of Service", (error, message) => Debug.Log("WebView closed with message: " + message));
    }
    
    // 戻るボタンタップ
    public virtual void BackButtonTap()
    {
        StartCoroutine(BackButtonTapStart());
    }

    // 戻るボタンタップ開始処理
    public virtual IEnumerator BackButtonTapStart()
    {
        yield return new WaitForSeconds(0.3f);
        cashBuyPermissionCheckDo();
    }

    // アプリケーションのキャッシュ購入ステータスチェック
    public virtual void cashBuyPermissionCheckDo()
    {
        // The sprite is hidden first, so the status shows only for states 0 and -1 below.
        cashBuyStatus.gameObject.active = false;

		Debug.Log (GameModels.user.PurchaseManagerStatus());

        // iPhone,Androidのみ処理する
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android)
        {
            // On iPhone and Android the result depends on the purchase manager state. State 0
            // shows status frame 0 and leaves the list as it is. State -1 resets the list and
            // shows frame 1. State 1 fills the list. Any other value shows nothing. Other
            // platforms always fill the list.
            int state = GameModels.user.PurchaseManagerStatus();

            if (state == 0)		// しろ（デフォルト）購入可能確認中
            {
                cashBuyStatus.gameObject.active = true;
                cashBuyStatus.PlayAnim("Status", 0);
            }
            else if (state == -1)	// ばつ 購入不可
            {
                cashListController.ListFormat();
                cashBuyStatus.gameObject.active = true;
                cashBuyStatus.PlayAnim("Status", 1);
            }
            else if (state == 1)	// まる 購入可能
            {
                cashListController.ListSet();
            }
        }
        else
        {
            cashListController.ListSet();
        }
    }

    // ガソリン更新
    public static void GasUpdate()
    {
        // This static entry lets other code refresh the bar, and it does nothing before Awake has
        // set the instance.
        if (instance == null)
            return;

        instance.Gas();
    }

    // ガソリン残量計算
    public virtual void Gas()
    {
        float gas = GameModels.user.Gas();
        float max = GameModels.user.MaxGas();

        // The rate is gas over max, capped at 1, and it stays 0 when max is not positive. For
        // example, gas 30 and max 100 give 0.3, gas 150 and max 100 give 1, and max 0 gives 0.
        var rate = 0f;
        if (max > 0)
            rate = Math.Min(gas, max) / max;

        if (gasBar == null)
            return;
        
        // iTween scales only the x axis to the rate over one second; the label below shows both
        // values cast to int.
        iTween.ScaleTo(gasBar.gameObject, new Hashtable() {
            { "x", rate },
            { "time", 1 }
        });

        gasText.Text = FormatterUtil.comma((int)gas) + " / " + FormatterUtil.comma((int)max);
    }

    // キャッシュ数更新
    public static void CashUpdate()
    {
        if (instance == null)
            return;

        instance.Cash();
    }

    // キャッシュ数
    public virtual void Cash()
    {
        var coin = GameModels.user.Coin();
        var cash = GameModels.user.Cash();

        // A missing coinText skips both labels; after that, each label is written only when its
        // value is not null.
        if (coinText == null)
            return;

        if (coin != null)
            coinText.Text = FormatterUtil.comma(coin);
        if (cash != null)
            cashText.Text = FormatterUtil.comma(cash);
    }

    public virtual void Main()
    {
    }
}
