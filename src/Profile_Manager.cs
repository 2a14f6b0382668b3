/*
 * Drives the player profile screen. Each time it is enabled it copies the current player's stats,
 * color, skin and settings from Globals.Player.Myself into the labels, the rank timeline and the
 * avatar. Color and skin choices are only previewed locally while the screen is open. Hide
 * compares them with the saved values and sends a multi_setSkin request if either changed, and the
 * multi_setSkin_res reply, handled by ColorChangedResults, writes the result back to the player
 * and the saved fields. The component registers for server responses in Awake and unregisters in
 * OnDestroy. The avatar loops a queued idle animation sequence, and Spine "voice" events on win
 * animations play sound clips.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Assets.Code.Auxiliary;
using Assets.Code.Games.Trivia;
using Assets.Code.Managers;
using Code.Managers.Lobby_Managers;
using Assets.Code.Network;
using Assets.Code.Player;
using Assets.Code.UI;
using Assets.Code.UI.Disconnections;
using Assets.Code.UI.Prompts;
using Assets.Code.UI.Profile;
using LitJson;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Event = Spine.Event;

public class Profile_Manager : MonoBehaviour, UI_Behaviour, IResponse_Handler
{
    /// <summary>
    /// One timeline entry per rank threshold; SetProgress indexes it with the indices of _ranksKm,
    /// so it needs at least as many entries as _ranksKm has.
    /// </summary>
    [SerializeField] private Timeline_Entry[] _milestones;

    [SerializeField] private RTLTMPro.RTLTextMeshPro _username;
    [SerializeField] private TextMeshProUGUI _kmAccumilated;
    [SerializeField] private TextMeshProUGUI _coinsAccumilated;
    [SerializeField] private Image _disconnectButton;
    [SerializeField] private Image _muteInvites;
    [SerializeField] private Image _muteSound;
    [SerializeField] private Image _rank;
    [SerializeField] private TextMeshProUGUI _rankText;
    [SerializeField] private Avatar_Equipp _avatar;
    [SerializeField] private ScrollRect _scroll;
    [SerializeField] private RTLTMPro.RTLTextMeshPro _connectText;
    [SerializeField] private Items_Dresser _itemsDresser;
    [SerializeField] private GameObject[] _glows;
    [SerializeField] private Tooltip_Profile _tooltipProfile;
    [SerializeField] private Skin_Explanation_View _skinExplanationView;

    [SerializeField] private Sprite _soundOff;
    [SerializeField] private Sprite _soundOn;
    [SerializeField] private Sprite _inviteOff;
    [SerializeField] private Sprite _inviteOn;
    [SerializeField] private Image _circleColor;
    [SerializeField] private HorizontalLayoutGroup _hl;
    [SerializeField] private Profile_Buttons_Manager _buttonsManager;

    [SerializeField] private AssetReference _instructionsScreenReference;
    [SerializeField] private Transform _content;

    /// <summary>
    /// Color code currently previewed on the avatar; OnEnable copies the player's code in, or sets
    /// 99 when that code is outside the ranges IsAppColor accepts.
    /// </summary>
    private int _color = 100;
    /// <summary>
    /// Position in the player's colors list that ChangeMyColor last applied; ChangeMyColor may set
    /// it to -1 so that its increment lands on entry 0.
    /// </summary>
    private int _colorIndex = 0;

    /// <summary>
    /// Ascending thresholds for the ten ranks, compared against the player's accumulated stars;
    /// PositionScroll and SetProgress both rely on this order.
    /// </summary>
    private readonly int[] _ranksKm = {400, 750, 3000, 7500, 18000, 30000, 37500, 45000, 55000, 75000};

    /// <summary>
    /// _skin is the skin being previewed and _savedSkin the one last confirmed; Hide sends a change
    /// only when they differ.
    /// </summary>
    private int _skin = 0;
    private int _savedSkin;
    private int _savedColor;
    /// <summary>
    /// True when the player's color code is outside the app ranges; ChangeMyColor then cycles back
    /// to that code instead of wrapping to the first list entry.
    /// </summary>
    private bool _notAppColor;
    /// <summary>
    /// Index into the player's skins list of the skin ChangeSkin equips next; Hide resets it to 0.
    /// </summary>
    private int _inventoryIndex = 0;
    private const string PATH_ITEMS = "Assets/Prefabs/UI/Items/";

    /// <summary>
    /// Tracks whether the options panel is treated as open; OpenOptions flips it on each accepted
    /// call.
    /// </summary>
    private bool _optionsOpened;
    /// <summary>
    /// Set by OpenOptions and cleared one second later by ReleaseProcess, or by Hide, to block
    /// repeated toggles.
    /// </summary>
    private bool _optionsProcess = false;

    private const string SOUNDS_MUTED = "צלילי המשחק הושתקו";
    private const string SOUNDS_UNMUTED = "צלילי המשחק הופעלו";
    private const string INVITATIONS_MUTED = "הזמנות פרטיות למשחק נחסמו";
    private const string INVITATIONS_UNMUTED = "הזמנות פרטיות למשחק הופעלו";

    /// <summary>
    /// Handle of the last loaded skin prefab, released before each new load so only one stays
    /// loaded.
    /// </summary>
    private UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<GameObject> handler;

    private Dictionary<string, System.Action<object>> _responseHandlers;

    public Dictionary<string, System.Action<object>> ResponseHandlers
    {
        get { return _responseHandlers; }
        set { _responseHandlers = value; }
    }

    /// <summary>
    /// Routes the multi_setSkin_res response to ColorChangedResults; Awake builds this dictionary
    /// before subscribing.
    /// </summary>
    public void InitializeHandlers()
    {
        ResponseHandlers = new Dictionary<string, System.Action<object>>()
        {
            {"multi_setSkin_res", ColorChangedResults},
        };
    }

    public void SubscribeToResponses()
    {
        Extension_Responder.Instance.Subscribe(this);
    }

    public void UnsubscribeFromResponses()
    {
        Extension_Responder.Instance.Unsubscribe(this);
    }

    private void Awake()
    {
        InitializeHandlers();
        SubscribeToResponses();
        // The avatar is dressed once, when it first reports ready; DressMyAvatar then unsubscribes
        // itself.
        _avatar.OnAvatarReadyEvent += DressMyAvatar;
    }

    private void OnDestroy()
    {
        UnsubscribeFromResponses();
    }

    private void OnEnable()
    {
        _buttonsManager.SetInitialButtonsState(Globals.Player.Myself._guest);
        // Guests start with options flagged as open, so their first OpenOptions call closes rather
        // than opens.
        _optionsOpened = Globals.Player.Myself._guest;
        
        _username.text = Globals.Player.Myself.User.GetName();
        // The "#,#" format turns 0 into an empty string, hence the explicit "0"; 12345 becomes
        // "12,345".
        _kmAccumilated.text = Globals.Player.Myself._starsAccumilated != 0 ? Globals.Player.Myself._starsAccumilated.ToString("#,#", CultureInfo.InvariantCulture) : "0";
        _coinsAccumilated.text = Globals.Player.Myself._coinsAccumilated != 0 ? Globals.Player.Myself._coinsAccumilated.ToString("#,#", CultureInfo.InvariantCulture) : "0";
        _disconnectButton.gameObject.SetActive(!Globals.Player.Myself._guest);
        _savedColor = Globals.Player.Myself._colorCode;
        _color = Globals.Player.Myself._colorCode;
        _savedSkin = Globals.Player.Myself._equipped;
        _skin =  Globals.Player.Myself._equipped;
        _notAppColor = !IsAppColor();
        foreach (GameObject g in _glows)
        {
            // The glows show for any cab status other than Normal.
            g.SetActive( Globals.Player.Myself._cabStatus != Me.CabType.Normal);
        }
        // A non-app color is tracked as 99 in both the preview and the saved value, so Hide sends
        // nothing unless the player picks another color.
        if(_notAppColor)
        {
            _color = 99;
            _savedColor = 99;
        }
        _rank.SetSpriteToImage(Globals.Player.Myself._rank, Globals.Player.Myself._cabStatus == Me.CabType.Normal,"_big");
        _rankText.text = Globals.Player.Myself._rank.ToString();
        _circleColor.color = Globals.Player.Myself._color;
        CheckbuttonsStatus();
        // The milestones are built only once; DisconnectFromUser clears _loaded so they are built
        // again on the next enable.
        StartCoroutine(InitMilestones());
        PositionScroll();
        if (Globals.Player.Myself._guest)
        {
            _avatar.RemoveItems();
            _avatar.SetupAvatarColor(Util.Colors.ChangeSolmevikColor(_color.ToString()));
        }

        MuteInvitationsButtonVisibility();
        StartCoroutine(RefreshCanvas());
        
        // If the first listed skin is the one already equipped, the cursor skips past it so the
        // first ChangeSkin shows a different skin.
        if (Globals.Player.Myself._skinsList != null && Globals.Player.Myself._skinsList.Count > 0 && Globals.Player.Myself._skinsList[_inventoryIndex] == _skin)
        {
            SwitchToNextSkin();
        }
    }

    public void CreateInstructions()
    {
        // Spawns the instructions screen under this object's parent; once it exists, it is tagged
        // for release on destroy and the profile hides.
        _instructionsScreenReference.InstantiateAsync(transform.parent).Completed +=  handle =>
        {
            NotifyOnDestroy(_instructionsScreenReference, handle);
            Hide();
        };
    }

    private void NotifyOnDestroy(AssetReference reference, UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<GameObject> handle)
    {
        // The notifier carries the reference so the Addressables instance is released when the
        // instructions screen is destroyed.
        Code.Auxiliary.Notify_On_Destroy notify = handle.Result.AddComponent<Code.Auxiliary.Notify_On_Destroy>();
        notify.Reference = reference;
        notify.Destroyed += OnAssetReferenceDestroy;
    }

    private void OnAssetReferenceDestroy(AssetReference handle, Code.Auxiliary.Notify_On_Destroy notify)
    {
        Addressables.ReleaseInstance(notify.gameObject);
    }

    private bool IsAppColor()
    {
        // App colors are codes 100–111 and 238–241 inclusive; && binds tighter than ||, so the two
        // ranges are checked separately. For example, 105 and 240 pass, while 112 and 99 fail.
        return  Globals.Player.Myself._colorCode <= 111 &&  Globals.Player.Myself._colorCode >= 100 ||  Globals.Player.Myself._colorCode <= 241 &&  Globals.Player.Myself._colorCode >= 238;
    }

    private void PositionScroll()
    {
        // Counts the thresholds the player has reached. For example, 5000 stars passes 400, 750
        // and 3000 and stops at 7500, giving index 3 and a horizontal position of 1 - 3/10 = 0.7.
        int index = 0;
        foreach (int i in _ranksKm)
        {
            if ( Globals.Player.Myself._starsAccumilated < i)
                break;
            index++;
        }
        _scroll.normalizedPosition = new Vector2(1f - ((float)(index)/ (float)(_ranksKm.Length)), 1f);
    }

    public void OpenOptions()
    {
        // Ignores clicks while the one-second lock set below is active.
        if (_optionsProcess)
            return;
        
        if (_optionsOpened)
        {
            _buttonsManager.CloseOptions();
        }
        else
        {
            _buttonsManager.OpenOptions();
        }

        _optionsOpened = !_optionsOpened;
        _optionsProcess = true;
        StartCoroutine(ReleaseProcess());
    }

    IEnumerator RefreshCanvas()
    {
        // Waits until the frame ends, then enables the layout group only for one forced rebuild
        // and disables it again.
        yield return new WaitForEndOfFrame();
        _hl.enabled = true;
        _hl.SetLayoutVertical();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_hl.transform as RectTransform);
        _hl.enabled = false;
    }

    IEnumerator ReleaseProcess()
    {
        yield return new WaitForSeconds(1);
        _optionsProcess = false;
    }

    private bool _loaded = false;

    IEnumerator InitMilestones()
    {
        if (_loaded)
            yield break;

        // SetProgress runs a quarter second after the screen is enabled.
        yield return  new WaitForSeconds(0.25f);
        
        SetProgress();
        _loaded = true;

    }

    private void DressMyAvatar()
    {
        _avatar.SetAvatar(Globals.Player.Myself.User, false);
        _avatar.OnAvatarReadyEvent -= DressMyAvatar;
    }

    [SerializeField]
    private AudioClip _equipSound;

    private void Start()
    {
        // Listens for animation events and completions, then queues the first idle cycle.
        _avatar.Avatar.AnimationState.Event += HandleEvent;
        _avatar.Avatar.AnimationState.Complete += OnAnimationCompleteFirst;
        SetAnimationLoop();
    }
    
    private void OnAnimationCompleteFirst(TrackEntry trackEntry)
    {
        // When idle_buffer or animation_to_idle completes, the whole idle cycle is queued again,
        // which keeps the avatar looping.
        if(LoopAnimationSequence(trackEntry))
            SetAnimationLoop();
    }

    private bool LoopAnimationSequence(TrackEntry trackEntry)
    {
        switch (trackEntry.Animation.Name)
        {
            case "idle_buffer":
                return true;
            case "animation_to_idle":
                return true;
        }

        return false;
    }
    private void HandleEvent(TrackEntry trackEntry, Event e)
    {
        // Only Spine events named "voice" play sounds; the animation name picks the clip.
        if (e.Data.Name != "voice")
            return;

        switch (trackEntry.Animation.Name)
        {
            case "win_1":
                Solmevik_Sound_Player.Instance.Wee();
                return;
            case "win_2":
                Solmevik_Sound_Player.Instance.Wee();
                return;
            case "win_3":
                Solmevik_Sound_Player.Instance.Woohoo();
                return;
            case "win_loop_1":
                Solmevik_Sound_Player.Instance.Yay();
                return;
            case "win_loop_2":
                // The integer Random.Range excludes its maximum, so this picks 0 or 1 with equal
                // chance.
                if (Random.Range(0,2) == 0)
                    Solmevik_Sound_Player.Instance.Wow();
                else
                    Solmevik_Sound_Player.Instance.WoahYeah();
 
                return;
            case "win_loop_blink":
                Solmevik_Sound_Player.Instance.Yupi();
                return;
        }
    }

    public void ResetPrefs()
    {
        // Deletes every PlayerPrefs key, not only profile settings.
        PlayerPrefs.DeleteAll();
    }

    public void DisconnectUser()
    {
        string message = null;
        
        message = Util.IsGameHebrewLanguage()
            ? $"להתנתק מ {Globals.Player.Myself.User.GetName()}?"
            : $"Disconnect from {Globals.Player.Myself.User.GetName()}?";

        message = Util.Text.ChangeQuestionMarkPosition(message);

        // On confirmation, DisconnectFromUser is sent through the request mediator with retry
        // enabled.
        UI_Manager.Instance.GetPrompt<Prompt_User_Exit>(n => n.Setup(message, () => { Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(DisconnectFromUser, true); }));
    }

    private void ColorChangedResults(object jsonDataObject)
    {
        // Expects "res" as "color" or "color,skin"; for example, "105,42" sets color code 105 and
        // equipped skin 42. The saved fields are updated so a later Hide does not resend the same
        // values.
        var jsonData = jsonDataObject as JsonData;

        if (jsonData == null) 
            return;

        if (jsonData["res"] != null)
        {
            string[] split = ((string) jsonData["res"]).Split(',');
            _color = int.Parse(split[0]);
            Globals.Player.Myself._colorCode = _color;
            Globals.Player.Myself._color = Util.Colors.ChangeSolmevikColor(_color.ToString());
            
            if (split.Length > 1)
            {
                Globals.Player.Myself._equipped = int.Parse(split[1]);
                _savedSkin = _skin;
            }

            _savedColor = _color;
        }

        // Non-guests also refresh the cached user's equipped data.
        if(Globals.Player.Myself._guest == false)
            Object_Mapper.FindObjectOfType<Code.solnonia.Code.Cache.Users.Cached_User_Manager>().UpdateUserEquipped();
    }

    private void MuteInvitationsButtonVisibility()
    {
        // Guests get no invitation-mute button.
        _muteInvites.transform.parent.gameObject.SetActive(!Globals.Player.Myself._guest);
        _buttonsManager.MuteInvitationsButtonVisibility(Globals.Player.Myself._guest);
    }

    private void DisconnectFromUser(params object[] args)
    {
        // Clearing _loaded lets the milestones be rebuilt on the next open. The player object is
        // replaced before the logoff request is sent.
        _loaded = false;
        Globals.Player.Myself = new Me();
        
        // Players who own in-app purchases send logoff with an owner parameter; others send no
        // parameters.
        if (Globals.General.OwnsIAP)
        {
            Hashtable parObj = new Hashtable();
            parObj["owner"] = "3";
            Comm.Get.SendExtension("multi_logoff", parObj);
        }
        else
        {
            Comm.Get.SendExtension("multi_logoff", null);    
        }

        Object_Mapper.FindObjectOfType<Toggle_Mode>().ClosePrivate();

        // The timer may not exist in the scene, so it is hidden only when found.
        if (Object_Mapper.FindObjectOfType<Code.Managers.Mikcash_Timer>() != null)
        {
            Object_Mapper.FindObjectOfType<Code.Managers.Mikcash_Timer>().ToggleTimerVisibility(false);
        }
        RemoveAutoLogin();
        Hide();
    }

    private void RemoveAutoLogin()
    {
    }
    
    public void Login()
    {
        string message = null;
        
        message = Util.IsGameHebrewLanguage()
            ? $"להתנתק מ {Globals.Player.Myself.User.GetName()}?"
            : $"Disconnect from {Globals.Player.Myself.User.GetName()}?";
        
        message = Util.Text.ChangeQuestionMarkPosition(message);
        
        // Registered players confirm through a prompt first; guests disconnect at once.
        if (!Globals.Player.Myself._guest)
            UI_Manager.Instance.GetPrompt<Prompt_User_Exit>(n => n.Setup(message, Object_Mapper.FindObjectOfType<Disconnection_Handler>().InitiateDisconnection));
        else
            Object_Mapper.FindObjectOfType<Disconnection_Handler>().InitiateDisconnection();

    }

    public void MuteSound()
    {
        // Muting stops current effects and pauses the theme; unmuting resumes only the theme.
        Globals.General.MUTE = !Globals.General.MUTE;
        _tooltipProfile.ShowMessage(Globals.General.MUTE ? SOUNDS_MUTED : SOUNDS_UNMUTED);
        if (Globals.General.MUTE)
        {
            Sound_Manager.Instance.StopAllSoundsEffects();
            Sound_Manager.Instance.PauseTheme();
        }
        else
        {
            Sound_Manager.Instance.ResumeTheme();
        }
        ChangeSoundAsset();
    }

    public void MuteInvites()
    {
        // Guests cannot toggle invitations.
        if (Globals.Player.Myself._guest) return;
        Globals.Player.Myself._blockInvites = !Globals.Player.Myself._blockInvites;
        _tooltipProfile.ShowMessage(Globals.Player.Myself._blockInvites ? INVITATIONS_MUTED : INVITATIONS_UNMUTED);
        // The server receives the new state as "block" or "unblock".
        Hashtable parObj = new Hashtable()
        {
            {"status", Globals.Player.Myself._blockInvites ? "block" : "unblock"}
        };
        
        Comm.Get.SendExtension("multi_setRequest", parObj);
        ChangeInviteAsset();
    }

    public void CreateAccountMessage()
    {
        Application.OpenURL("http://www.game-portal.example/");
    }

    public void ToggleProfile()
    {
        if (gameObject.activeInHierarchy)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    public void ChangeSkin()
    {
        // With no owned skins, an explanation view is shown instead.
        if (Globals.Player.Myself._skinsList == null || Globals.Player.Myself._skinsList.Count == 0)
        {
            _skinExplanationView.Show();
            return;
        }

        try
        {
            ReleaseLastEquippedAssets();
            
            // Loads the prefab named by the skin id from the items folder. Dressing, reapplying
            // the current color and the equip sound wait for the load to complete, while _skin and
            // the cursor advance immediately.
            handler = Addressables.LoadAssetAsync<GameObject>(PATH_ITEMS + Globals.Player.Myself._skinsList[_inventoryIndex] + ".prefab");
            handler.Completed +=  handle =>
            {
                _itemsDresser.ClearAndDress(handle.Result.GetComponent<Avatar_Item>(), true, false);
                _avatar.SetupAvatarAnimation("animation_to_idle");

                Color color = Util.Colors.GetSolmevikColor(_color);
                _avatar.SetupAvatarColor(color);
                Sound_Manager.Instance.PlaySound(_equipSound,1f);
            };

            _skin = Globals.Player.Myself._skinsList[_inventoryIndex];
            SwitchToNextSkin();
        }
        catch (System.Exception e)
        {
            // Any exception here is reported and not rethrown.
            Exceptions_Handler.Instance.SendInitiatedReportForObservation(nameof(Profile_Manager), nameof(ChangeSkin), "inventoryIndex: \" + _inventoryIndex+ \";  Globals.Player.Myself._inventory count \" +  Globals.Player.Myself._inventory.Count", this);
        }

    }

    private void ReleaseLastEquippedAssets()
    {
        // The handle is not valid before the first load, so nothing is released then.
        if (handler.IsValid() ) Addressables.Release(handler);
    }

    private void SwitchToNextSkin()
    {
        // Advances cyclically; with 3 skins the index goes 0, 1, 2, 0.
        _inventoryIndex++;
        if (Globals.Player.Myself._skinsList.Count == _inventoryIndex) _inventoryIndex = 0;
    }

    private void PlayIdleRegular(SkeletonGraphic avatar, int times)
    {
        for (int i = 0; i < times; i++)
        {
            // Each "idle" is appended to track 0 after whatever is already queued.
            avatar.AnimationState.AddAnimation(0, "idle",false, 0);
        }
    }

    public void SetAnimationLoop()
    {
        // Queues one idle cycle of 18 plain idles with five accent animations between them. The
        // cycle ends on idle_buffer, whose completion queues the cycle again.
        PlayIdleRegular(_avatar.Avatar,4);
        _avatar.Avatar.AnimationState.AddAnimation(0, "look_left",false, 0);
        PlayIdleRegular(_avatar.Avatar,3);
        _avatar.Avatar.AnimationState.AddAnimation(0, "idle_blink",false, 0);
        PlayIdleRegular(_avatar.Avatar,2);
        _avatar.Avatar.AnimationState.AddAnimation(0, "idle_blink",false, 0);
        PlayIdleRegular(_avatar.Avatar,3);
        _avatar.Avatar.AnimationState.AddAnimation(0, "idle_look_left",false, 0);
        PlayIdleRegular(_avatar.Avatar,2);
        _avatar.Avatar.AnimationState.AddAnimation(0, "idle_blink",false, 0);
        PlayIdleRegular(_avatar.Avatar,4);
        _avatar.Avatar.AnimationState.AddAnimation(0, "idle_buffer",false, 0);
        
    }

    private void SetProgress()
    {
        // All entries are reset before any is set up.
        for (int i = 0; i < _ranksKm.Length; i++)
        {
            _milestones[i].Reset();
        }

        for (int i = 0; i < _ranksKm.Length; i++)
        {
            // Entry i spans from the previous threshold, or 0 for the first, to its own; for
            // example, entry 2 spans 750 to 3000.
            _milestones[i].SetupMilestone(i == 0 ? 0 :  _ranksKm[i - 1], _ranksKm[i]);
        }
    }

    private void CheckbuttonsStatus()
    {
        // The connect label differs for guests and registered players; the sound and invite icons
        // are then synced with the current settings.
        _connectText.text = Globals.Player.Myself._guest ? "כניסה עם מיקמק" : "כניסה עם מיקמק אחר";
        ChangeSoundAsset();
        ChangeInviteAsset();
    }

    private void ChangeSoundAsset()
    {
        _muteSound.sprite = Globals.General.MUTE ? _soundOff : _soundOn;
    }

    public void ChangeMyColor()
    {

        // Shows the avatar's transition animation; its completion restarts the idle cycle.
        _avatar.SetupAvatarAnimation("animation_to_idle");

        // When cycling has returned to a non-app player code, the index is set to -1 so that the
        // step below starts at entry 0. For example, with three listed colors and player code 50,
        // the call after entry 2 shows 50, and the next one shows entry 0.
        if (_notAppColor)
            if(_color == Globals.Player.Myself._colorCode)
                _colorIndex = -1;
        
        // Wrapping happens only for app colours; at the end of the list with a non-app colour,
        // the player's own colour is used instead of a list entry.
        _colorIndex++;

        if (_colorIndex == Globals.Player.Myself._colorsList.Count)
        {
            if (_notAppColor)
            {
                _color = Globals.Player.Myself._colorCode;
            }
            else
                _colorIndex = 0;
        }

        // Skipped when the index equals the list length, so the player's own code set above stays.
        if (_colorIndex < Globals.Player.Myself._colorsList.Count)
            _color = Globals.Player.Myself._colorsList[_colorIndex];
        Color color = Util.Colors.GetSolmevikColor(_color);
        _avatar.SetupAvatarColor(color);
        Sound_Manager.Instance.PlaySound(_equipSound,1f);
        // The circle swatch follows the previewed color, which is only sent to the server on Hide.
        _circleColor.color = color;
    }

    private void ChangeEquipped()
    {
        Hashtable parObj = new Hashtable();
        // The payload is the color, followed by ",skin" using the previewed skin, else the saved
        // skin, else nothing. For example, color 105 with skin 42 gives "105,42", and with both
        // skins 0 it gives just "105".
        parObj["e"] = _color + (_skin != 0 ? "," + _skin : _savedSkin != 0 ? "," + _savedSkin : string.Empty);
        Comm.Get.SendExtension("multi_setSkin", parObj);

    }

    private void ChangeInviteAsset()
    {
        _muteInvites.sprite = Globals.Player.Myself._blockInvites ? _inviteOff : _inviteOn;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {

        // Sends the equip request only if the previewed color or skin differs from the saved one;
        // the skin cursor and the options lock are reset before the object is deactivated.
        if (_savedColor != _color || _skin != _savedSkin)
        {
            ChangeEquipped();
        }

        _inventoryIndex = 0;
        _optionsProcess = false;

        gameObject.SetActive(false);
    }
}
