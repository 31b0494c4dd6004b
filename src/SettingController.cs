/*
 * Drives the settings screen: connecting Twitter and Facebook, showing a leaderboard, and changing
 * the account email. Start registers for the two service events, shifts some z depths on Android,
 * restores each toggle from PlayerPrefs, and brings in the setting panels after a short wait.
 * Tapping a connected service opens a caution alert, and its Yes or No comes back as
 * ServiceLogOutEvent or ServiceCancelEvent, which Toggle turns into a logout and a saved state.
 * Tapping a disconnected one starts a login that switches it to On on success. The email panel
 * validates the address, sends it to the server, and swaps two groups' z depths to show the
 * result.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;

[System.Serializable]
public class SettingController : MonoBehaviour
{
    public UIPanelManager panels;
    public UIPanelManager naviPanels;
    public SettingAlertController settingAlertController;
    public UIStateToggleBtn twitterButton;
    public UIStateToggleBtn facebookButton;
    public UIButton openfeintButton;
    public UIButton leaderBoardButton;
    public UIButton changeEmailAddressButton;
    public PackedSprite serviceBack;
    public PackedSprite serviceBackAndroid;
    public UITextField email;
    public Transform emailBeforeGroup;
    public Transform emailCompleteGroup;
    public SpriteText completeText;
    /// <summary>
    /// These strings are both PlayerPrefs key prefixes and the item values that travel through the
    /// caution alert back into Toggle's switch.
    /// </summary>
    public const string TWITTER = "ConnectTwitter";
    public const string FACEBOOK = "ConnectFacebook";
    public const string OPENFEINT = "ConnectOpenFeint";
    /// <summary>
    /// Holds "On" or "Off" and decides which branch the tap handlers take.
    /// </summary>
    private string twitterStateName;
    private string facebookStateName;

    public virtual IEnumerator Start()
    {
        // Listeners are registered by method name, and OnDestroy removes the same pairs.
        EventDispatcher.addEventListener("ServiceLogOutEvent", this, "ServiceLogOutEvent");
        EventDispatcher.addEventListener("ServiceCancelEvent", this, "ServiceCancelEvent");
        Vector3 serviceBackAndroidV3 = serviceBackAndroid.transform.localPosition;

        Vector3 serviceBackV3 = serviceBack.transform.localPosition;

        Vector3 leaderBoardButtonV3 = leaderBoardButton.transform.localPosition;

        Vector3 changeEmailAddressButtonV3 = changeEmailAddressButton.transform.localPosition;

        // On Android, serviceBack goes back to z 30 and serviceBackAndroid forward to z 5. The
        // leaderboard button takes the Android background's original z, and the email button takes
        // the leaderboard button's full original position. All of these use positions captured
        // before any change.
        if (Application.platform == RuntimePlatform.Android)
        {
            serviceBack.transform.localPosition = new Vector3(serviceBackV3.x, serviceBackV3.y, 30);
            serviceBackAndroid.transform.localPosition = new Vector3(serviceBackAndroidV3.x, serviceBackAndroidV3.y, 5);

            leaderBoardButton.transform.localPosition = new Vector3(leaderBoardButtonV3.x, leaderBoardButtonV3.y, serviceBackAndroidV3.z);

            changeEmailAddressButton.transform.localPosition = new Vector3(leaderBoardButtonV3.x, leaderBoardButtonV3.y, leaderBoardButtonV3.z);
        }

        // A missing key reads as 0, so on a first visit the toggle shows index 0 and the state
        // name "Off". Any nonzero index maps to "On".
        int twitterStateIndex = PlayerPrefs.GetInt(TWITTER + GameModels.user.UserId());
        twitterButton.SetToggleState(twitterStateIndex);
        if (twitterStateIndex == 0)
        {
            twitterStateName = "Off";
        }
        else
        {
            twitterStateName = "On";
        }

        int facebookStateIndex = PlayerPrefs.GetInt(FACEBOOK + GameModels.user.UserId());
        facebookButton.SetToggleState(facebookStateIndex);
        if (facebookStateIndex == 0)
        {
            facebookStateName = "Off";
        }
        else
        {
            facebookStateName = "On";
        }
        
        // Hidden here and shown again in OnDisable.
        CommonGUIController.GasCashSwitch(false);

        // Start is a coroutine, so the panels come in 0.1 s after setup.
        yield return new WaitForSeconds(0.1f);
        GoToSetting();
    }

    public virtual void OnDestroy()
    {
        EventDispatcher.removeEventListener("ServiceLogOutEvent", this, "ServiceLogOutEvent");
        EventDispatcher.removeEventListener("ServiceCancelEvent", this, "ServiceCancelEvent");
    }
    public virtual void OnEnable()
    {
 
    }
    public virtual void OnDisable() 
    {
        CommonGUIController.GasCashSwitch(true);
    }

    /// <summary>
    /// Clears the field and puts the input group at z 0 and the completion group at z 10; changeOK
    /// does the reverse.
    /// </summary>
    public virtual void EmailBeforeFormat()
    {
		email.Text = string.Empty;		
        Vector3 beforePos = emailBeforeGroup.transform.localPosition;
        beforePos.z = 0;
        emailBeforeGroup.transform.localPosition = beforePos;
        Vector3 completePos = emailCompleteGroup.transform.localPosition;
        completePos.z = 10;
        emailCompleteGroup.transform.localPosition = completePos;
    }
    /// <summary>
    /// Yes on the caution alert disconnects the service.
    /// </summary>
    public virtual void ServiceLogOutEvent(string itemData)
    {
        Toggle(itemData, "Off");
    }
    /// <summary>
    /// No on the caution alert re-applies On, so a service that was connected stays connected.
    /// </summary>
    public virtual void ServiceCancelEvent(string itemData)
    {
        Toggle(itemData, "On");
    }

    /// <summary>
    /// Any onoff value other than "On" logs the service out first. The state name is turned into
    /// the button's own index, saved per user for Start to read back, and applied to the button. An
    /// itemData matching neither constant changes nothing.
    /// </summary>
    public virtual void Toggle(string itemData, string onoff)
    { 
        int n = 0;
        switch (itemData)
        {
            case TWITTER:
                if (onoff != "On")
                {
					Twitter.logout();
                }

                this.twitterStateName = onoff;
                n = this.twitterButton.GetStateIndex(this.twitterStateName);
                PlayerPrefs.SetInt(TWITTER + GameModels.user.UserId(), n);
                this.twitterButton.SetToggleState(n);
                break;
            case FACEBOOK:
                if (onoff != "On")
                {
					Facebook.logout();
                }
                    
                this.facebookStateName = onoff;
                n = this.facebookButton.GetStateIndex(this.facebookStateName);
                PlayerPrefs.SetInt(FACEBOOK + GameModels.user.UserId(), n);
                this.facebookButton.SetToggleState(n);
                break;
        }
    }

    public virtual void GoToSetting()
    {
        panels.BringIn("SettingPanel");
        naviPanels.BringIn("NaviSettingPanel");
    }
    public virtual void GoToEmail()
    {
        EmailBeforeFormat();
        panels.BringIn("EmailPanel");
        naviPanels.BringIn("NaviEmailPanel");
    }
    public virtual void BackToSetting()
    {
        panels.BringIn("SettingPanel", UIPanelManager.MENU_DIRECTION.LEFT);
        naviPanels.BringIn("NaviSettingPanel", UIPanelManager.MENU_DIRECTION.LEFT);
    }
    
    public virtual void TwitterButtonTap()
    {
        SoundManager.SE("select");
        
        switch (this.twitterStateName)
        {
            case "On":                
                this.settingAlertController.Caution(TWITTER);
                break;
            case "Off":
                // This re-applies the Off index before login starts, so the button still shows Off
                // until the success callback calls Toggle.
                int n = this.twitterButton.GetStateIndex(this.twitterStateName);
                this.twitterButton.SetToggleState(n);
                
                // On a login error the state is only logged and stays Off. On success it is stored
                // as On, and then the profile image is requested.
                Twitter.login(delegate(object err)
                {
                    if (err != null)
                    {
                        Debug.LogError("Twitter login error:" + err);
                    }
                    else
                    {
                        this.Toggle(TWITTER, "On");
                        
                        Twitter.getProfileImage(delegate(Hashtable data) { 
                            // The image is uploaded only when the request reports status "ok"; the
                            // upload's result is ignored.
                            if (object.Equals(data["status"], "ok"))
                            {
                                string image = (string)data["image"];
                                
                                // HashtableCallback adapts the lambda to the ICallable that
                                // CallSetImage takes.
                                GameModels.user_setting.CallSetImage(image, new HashtableCallback(delegate(Hashtable _data) { 
                                }));
                            }
                        });
                    }
                });
                break;
        }
    }
    
    public virtual void FacebookButtonTap()
    {
        SoundManager.SE("select");
        
        switch (this.facebookStateName)
        {
            case "On":
                this.settingAlertController.Caution(FACEBOOK);
                break;
            case "Off":
                int n = this.facebookButton.GetStateIndex(this.facebookStateName);
                this.facebookButton.SetToggleState(n);
                
                // This mirrors the Twitter flow, but the callback gets an error string plus data,
                // and a non-null string counts as a failure.
                Facebook.login(delegate(string err, object data)
                {
                    if (err != null)
                    {
                        Debug.LogError("Facebook login error:" + err);
                    }
                    else
                    {
                        this.Toggle(FACEBOOK, "On");
                        
                        Facebook.getProfileImage(delegate(Hashtable data) { 
                            if (object.Equals(data["status"], "ok"))
                            {
                                string image = (string)data["image"];
                                
                                GameModels.user_setting.CallSetImage(image, new HashtableCallback(delegate(Hashtable _data) { 
                                }));
                            }
                        });
                    }
                });
                break;
        }
    }
    public virtual void LeaderBoardButtonTap()
    {
        SoundManager.SE("select");
        
        // When GameCenter is unavailable the tap does nothing. Otherwise, leaderboard "01" opens
        // only after the login callback runs.
        if (GameCenter.isAvailable())
        {
            GameCenter.login(delegate
            {
                GameCenter.showLeaderboard("01");
            });
        }
    }
    public virtual void OpenFeintButtonTap()
    {
        // Unlike the other taps, this one plays no sound effect.
        Debug.Log("Showing OpenFeint dashboard...");
        OpenFeint.showDashboard();   
    }

	public virtual void GameCenterButtonTap()
	{
		
	}

    public virtual void BackButtonTap()
    {
        SoundManager.SE("cancel_back");
        BackToSetting();
    }
    public virtual void BackToOfficeButtonTap()
    {
        SoundManager.SE("cancel_back");
        SceneController.SettingToOffice();
    } 
    public virtual void ChangeEmailAddressButtonTap()
    {
        SoundManager.SE("select");
         
        GoToEmail();
    }
    public virtual void OkButtonTap()
    {
        SoundManager.SE("select");
        
        // On failure the error text is already set on the field inside Validate.
        if (Validate())
        {
            changeEmail();
        }
        else
        {
            ShowMiss(true);
        }
    }


    protected virtual void changeEmail()
    {
        // Status "ok" switches to the completion view. Any other reply goes whole to Error, which
        // stays silent for RequestTimeout.
        GameModels.user_setting.CallChangeEmail(email.Text, new HashtableCallback(delegate(Hashtable data) {
            if (object.Equals(data["status"], "ok"))
            {
                this.changeOK();                
            }
            else
            {
                settingAlertController.Error( data );
            }
        }));
    }
    
    public virtual void changeOK()
    {
        // The completion message comes from W67 in the user's language.
        completeText.Text = (string)WordManager.W67[GameModels.user.Language()];    
        Vector3 beforePos = emailBeforeGroup.transform.localPosition;
        beforePos.z = 10;
        emailBeforeGroup.transform.localPosition = beforePos;
        Vector3 completePos = emailCompleteGroup.transform.localPosition;
        completePos.z = 0;
        emailCompleteGroup.transform.localPosition = completePos;
	}
    
    
    protected virtual bool Validate()
    {
        bool rtn = true;
        
        // An invalid address is logged, shown through the field's TextFieldUtil, and makes
        // Validate return false.
        if (!TextVaridateUtil.IsMailAddress(this.email.Text))
        {
            Debug.Log("Invalid Email address.");
            TextFieldUtil tfu = GetTFUtil(this.email);
            tfu.ShowError("Invalid email address");
            rtn = false;
        }
        return rtn;
    }
    
    protected virtual void ShowMiss(bool b)
    {
        
    }
    
    private TextFieldUtil GetTFUtil(UITextField tf)
    {
        // Finds the TextFieldUtil component on the same GameObject as the field.
        return tf.GetComponent<TextFieldUtil>();
    }

    public virtual void Main() { }

    /// <summary>
    /// Wraps an Action&lt;Hashtable&gt; as an ICallable. Call casts the first argument to
    /// Hashtable, runs the action, and returns null.
    /// </summary>
    private sealed class HashtableCallback : ICallable
    {
        private readonly System.Action<Hashtable> action;

        public HashtableCallback(System.Action<Hashtable> action)
        {
            this.action = action;
        }

        public object Call(object[] args)
        {
            action((Hashtable)args[0]);
            return null;
        }
    }
}
