/*
 * Connects the game to a game server over a TcpConnect, with a second connection for ratings. Most
 * public methods build one Cmd object, fill it with PersonToken and _deviceId, and send it through
 * TcpServer. If a send throws, MySingleton.isMultiplayer is set to false, and from then on Update
 * does none of its network work. Update polls the public ready flags every frame. Each handler
 * clears its flag before acting, so one setting of a flag leads to one action, passed on to the
 * craft, inventory, shop or rating code. Every UPDATE_MOVEMENT_TIME seconds the class sends the
 * moving object's transform and animator state, and each frame it moves or places the scene
 * objects listed in _environmentList.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using Networking;
using GALMEZA.Patterns;

/// <summary>
/// Lives as one scene component through SingletonMonoBehaviour. Its state is reset in OnAwake and
/// its per-frame work runs in Update.
/// </summary>
public class NetworkController : SingletonMonoBehaviour<NetworkController>
{
    public static string IP = "203.0.113.10";
    public static int PORT = 8090;
    public static int R_PORT = 8090;
    /// <summary>
    /// Interval in seconds between location sends in UpdateLocation. At 0.1 that is roughly ten
    /// sends per second, and each one is paired with a GetLocationList request.
    /// </summary>
    public static float UPDATE_MOVEMENT_TIME = 0.1f;
    private GameObject characterPrefab; //prefab of player
    private GameObject opponentPrefab; //prefab of opponent
    /// <summary>
    /// The transform of this object, not characterPrefab, is what UpdateLocation reports as the
    /// player's position, rotation and forward direction.
    /// </summary>
    private GameObject movingCharacter; //prefab of object which moving
    /// <summary>
    /// Used by UpdateOpponentsMovement for type 1 items that are not found in the scene. The same
    /// GameObject is assigned, not a new copy, so every such item points at this one object.
    /// </summary>
    [SerializeField] private GameObject testTree;
    private GameObject _myPlayer;
    private TcpConnect _TcpServer;
    private TcpConnect _RatingServer;
    public Vector3 _position;        //current player position
    public Quaternion _rotation;
    /// <summary>
    /// Set only in CreateNewAccount. Commands sent before that carry null here, which is the
    /// default for a string field.
    /// </summary>
    private string _deviceId;
    private float _rotationAngle;

    /// <summary>
    /// Scaled by Time.deltaTime to give a Lerp fraction. At 60 fps, 70 × 0.0167 ≈ 1.17, which
    /// Vector3.Lerp clamps to 1, so the first lerp reaches the target outright.
    /// </summary>
    private const float FIRST_LERP_TIME = 70.0f;
    /// <summary>
    /// At 60 fps, 30 × 0.0167 ≈ 0.5, so each frame the opponent covers about half of the remaining
    /// distance and rotation. At 30 fps the fraction reaches 1 and the opponent snaps to the
    /// target.
    /// </summary>
    private const float SECOND_LERP_TIME = 30.0f;
    /// <summary>
    /// Fraction for smoothing received float animator parameters. At 60 fps it is about 0.05, so
    /// each frame closes about 5% of the gap.
    /// </summary>
    private const float ANIM_LERP_COEF = 3.0f;
    private const float LAYER_LERP_COEF = 5.0f;

    /// <summary>
    /// Passed unchanged as the only argument of the command sent by DeleteAllData.
    /// </summary>
    private const string ADMINISTRATIVE_TOKEN = "ADMINISTRATIVE_TOKEN_PLACEHOLDER";

    public bool isCircle = false;

    private AccountInfo _accountInfo = new AccountInfo (); //current account info
    private PersonInfo _personInfo = new PersonInfo (); //current person info
    private string _accountToken;
    private List<LocationListItem> _environmentList = new List<LocationListItem>(); //environment information
    /// <summary>
    /// Maps a server objectId to its scene object. A null value means the id came in a location
    /// list but no object has been placed for it yet. Entries are added, never removed.
    /// </summary>
    private Dictionary<long, GameObject> _opponents = new Dictionary<long, GameObject>();
    /// <summary>
    /// Counts down by Time.deltaTime in UpdateLocation and is refilled to UPDATE_MOVEMENT_TIME each
    /// time it reaches zero.
    /// </summary>
    private float _movementTimer;
    private List<GameItems.CraftRecord> _craftRecords = new List<GameItems.CraftRecord>();
    private List<GameItems.ItemData> _changedCraftItems = new List<GameItems.ItemData>();
    private List<ItemDataInfo> _breakCraftItems = new List<ItemDataInfo>();
    /// <summary>
    /// One-shot guards used by UpdateCraftRecord. Only OnAwake resets them, so their requests are
    /// sent once per component lifetime after PersonTokenReady.
    /// </summary>
    private bool _checkLastCraft = false;
    private bool _craftRecordUpdated = false;

    private List<BalanceManager.Resource> _shopList = new List<BalanceManager.Resource>();
    private List<BalanceManager.Resource> _sourceList = new List<BalanceManager.Resource>();

    /// <summary>
    /// One-shot guard: shop and source lists are requested a single time once the person token is
    /// ready.
    /// </summary>
    private bool _shopItemsUpdated = false;

    private bool _charactersInitialized = false;

    private bool _treeCreated = false;

    /// <summary>
    /// TcpServer and RatingSever both receive this same key and IV pair when they are created.
    /// </summary>
    private const string CRYPT_KEY = "KEY_PLACEHOLDER_";
    private const string INITIALIZATION_VECTOR = "IV_PLACEHOLDER__";

    private Animator _playerAnimator;
    private int _slotFilter;

    public AccountInfo AccountInfo
    {
        get { return _accountInfo; }
        set { _accountInfo = value; }
    }

    public PersonInfo PersonInfo
    {
        get { return _personInfo; }
        set { _personInfo = value; }
    }

    public TcpConnect TcpServer
    {
        get { return _TcpServer; }
    }

    public TcpConnect RatingSever
    {
        get { return _RatingServer; }
    }

    public List<LocationListItem> EnvironmentList
    {
        get { return _environmentList; }
        set { _environmentList = value; }
    }

    /// <summary>
    /// A plain flag, not a lock. PopulateEnvironmentList and UpdateOpponentsMovement each set it
    /// for the length of their loop, and whichever finds it already set does nothing. An incoming
    /// list that arrives while it is set is dropped.
    /// </summary>
    private bool _environmentListLocked = false;

    /// <summary>
    /// Objects that placement searches by position. While the list is empty,
    /// UpdateOpponentsMovement places no new objects at all.
    /// </summary>
    private List<GameObject> _sceneObjects = new List<GameObject>();

    /// <summary>
    /// Clears the reply flags so that no Update handler acts on stale state. Flags not listed here,
    /// such as CraftRecordReady, CraftItemSkipped and WorkbenchesVerified, start at the default
    /// false.
    /// </summary>
    protected override void OnAwake()
    {
        AccountTokenReady = false;
        PersonTokenReady = false;
        RatingSaved = false;
        _treeCreated = false;
        _environmentListLocked = false;
        ReadyToStartCraft = false;
        ReadyToContinueLastCraft = false;
        _checkLastCraft = false;
        _craftRecordUpdated = false;
        ReadyToBreakCraft = false;
        ItemCrafted = false;
        ShopListReady = false;
        _shopItemsUpdated = false;
        SourceListReady = false;
        _charactersInitialized = false;
    }

    /// <summary>
    /// Keeps the caller's list reference, so later changes the caller makes to that list are seen
    /// by FindSceneObjectByPos.
    /// </summary>
    public void LoadObjectsFromScene(List<GameObject> objects) {
        _sceneObjects = objects;
    }

    public void SetMovingObjectPrefab(GameObject movingObj)
    {
        movingCharacter = movingObj;
    }

    public void SetOpponentPrefab(GameObject opponentObj)
    {
        opponentPrefab = opponentObj;
    }

    public void SetCharacterPrefab(GameObject characterObj)
    {
        characterPrefab = characterObj;
    }

    /// <summary>
    /// Must run before any method that sends through TcpServer. Until it does, TcpServer is null,
    /// the SendCommand call throws inside the try, and the catch switches multiplayer off.
    /// </summary>
    public void Connect()
    {
        _TcpServer = new TcpConnect(CRYPT_KEY, INITIALIZATION_VECTOR);
        _TcpServer.Connect(false);
    }

    /// <summary>
    /// SaveRating and GetRating send through this connection. Their failures only log a warning and
    /// leave multiplayer on.
    /// </summary>
    public void RatingConnect()
    {
        Debug.Log("Connecting Rating server...");
        _RatingServer = new TcpConnect(CRYPT_KEY, INITIALIZATION_VECTOR);
        _RatingServer.Connect(true);
    }

    public static string DeviceIdentifier
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    //*******************************************
    //*************STORAGE TOKENS****************
    //*******************************************
    public string AccountToken
    {
        get { return _accountToken; }
        set { _accountToken = value; }
    }

    //*******************************************
    //***************ACCOUNT FLAGS***************
    //*******************************************
    public bool AccountTokenReady { get; set; }
    /// <summary>
    /// Gates UpdateLocation and UpdateCraftRecord. Both stay idle until this flag is true, and
    /// neither one clears it.
    /// </summary>
    public bool PersonTokenReady { get; set; }
    /// <summary>
    /// When true, GetRatingExample clears it and sends a GetRating request.
    /// </summary>
    public bool RatingSaved { get; set; }
    public bool AccountsDroped { get; set; }

    //*******************************************
    //*****************CRAFT FLAGS***************
    //*******************************************
    public bool ReadyToStartCraft { get; set; }
    /// <summary>
    /// ReadyToStartCraft, ReadyToBreakCraft, ItemCrafted, ShopListReady and SourceListReady are
    /// each consumed by one Update handler. That handler clears the flag and then passes the
    /// matching data property on.
    /// </summary>
    public bool ReadyToContinueLastCraft { get; set; }
    public bool ReadyToBreakCraft { get; set; }
    public bool ItemCrafted { get; set; }
    public bool ShopListReady { get; set; }
    public bool SourceListReady { get; set; }
    /// <summary>
    /// Consumed by UpdateCraftRecord, which clears it and loads _craftRecords into InventoryDB.
    /// </summary>
    public bool CraftRecordReady { get; set; }

    public bool CraftItemSkipped { get; set; }

    //*******************************************
    //*****************CRAFT DATA****************
    //*******************************************
    public long ItemDataId { get; set; }
    /// <summary>
    /// CraftItem passes CraftItemId, CraftMultipier and CraftTime to CraftManager, together with
    /// whether ItemDataId is greater than zero.
    /// </summary>
    public int CraftTime { get; set; }
    public int CraftMultipier { get; set; }
    public int CraftItemId { get; set; }

    public float CurrentCraftTime { get; set; }

    public int SkippedCraftItemId { get; set; }

    public long AccountId { get; set; }
    public string PersonToken { get; set; }
    public long PersonId { get; set; }

    public List<GameItems.CraftRecord> CraftRecords {
        get { return _craftRecords; }
        set { _craftRecords = value; }
    }
    public List<GameItems.ItemData> ChangedCraftItems {
        get { return _changedCraftItems; }
        set { _changedCraftItems = value; }
    }
    public List<ItemDataInfo> BreakCraftItems {
        get { return _breakCraftItems; }
        set { _breakCraftItems = value; }
    }

    public ItemDataInfo CraftedItem { get; set; }

    //*******************************************
    //*****************CRAFT DATA****************
    //*******************************************
    public bool WorkbenchesVerified { get; set; }

    public int EnableWorkbenches { get; set; }

    //*******************************************
    //*****************SHOP DATA****************
    //*******************************************

    public List<BalanceManager.Resource> ShopList
    {
        get { return _shopList; }
        set { _shopList = value; }
    }

    public List<BalanceManager.Resource> SourceList
    {
        get { return _sourceList; }
        set { _sourceList = value; }
    }

    /// <summary>
    /// Each sender follows the same pattern. A true result means only that SendCommand did not
    /// throw, not that the server accepted the request. On an exception, multiplayer is switched
    /// off and false is returned.
    /// </summary>
    public bool ChangePerson (int userId, int gender, string skinColor, int isBan, int accountId, int roomId, string userName)
    {
        CmdChangePerson cmd = new CmdChangePerson ();
        // Reads the local address through Unity's legacy Network API. The argument order in
        // cmd.Data differs from this method's parameter order, with accountId placed before isBan.
        string ipAddress = Network.player.ipAddress;
        string deviceId = SystemInfo.deviceUniqueIdentifier;
        cmd.Data (userId, gender, skinColor, accountId, isBan, deviceId, ipAddress, roomId, userName);
        try {
            TcpServer.SendCommand (cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reports a non-person object, identified by objectType and objectId, while
    /// ChangePersonLocation below reports the player. Both use the stored PersonToken and
    /// _deviceId.
    /// </summary>
    public bool ChangeLocation(Vector3 position, Quaternion rotation, Vector3 direction,
        string animationId, Int16 objectType, int nativeLocationId, Int64 objectId) {
        CmdChangeLocation cmd = new CmdChangeLocation();
        cmd.Data(PersonToken, _deviceId, position, rotation, direction, animationId, objectType, nativeLocationId, objectId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
            return false;
        }

        return true;
    }

    public bool ChangePersonLocation(Vector3 position, Quaternion rotation, Vector3 direction,
        string animationId) {
        CmdChangePersonLocation cmd = new CmdChangePersonLocation();
        cmd.Data(PersonToken, _deviceId, position, rotation, direction, animationId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Request only; nothing here waits for or reads a reply.
    /// </summary>
    public void GetLocationByUserId(int userId) {
        CmdGetLocationByUserId cmd = new CmdGetLocationByUserId();
        cmd.Data(userId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void GetLocationByUserIdAndTime(int userId, string fromDate) {
        CmdGetLocationByUserIdAndTime cmd = new CmdGetLocationByUserIdAndTime();
        cmd.Data(userId, fromDate);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    //*******************************************
    //************ACCOUNT FUNCTIONS**************
    //*******************************************
    public bool ChangeAccount(string accountName, string externalID)
    {
        // Identifies the account by the Unity device identifier read at the time of the call, not
        // by the cached _deviceId.
        CmdChangeAccount cmd = new CmdChangeAccount();
        cmd.Data(DeviceIdentifier, accountName, externalID);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
            return false;
        }

        return true;
    }

    public void ChangeAccountInfo(string accountToken, string accountDeviceId)
    {
        CmdChangeAccountInfo cmd = new CmdChangeAccountInfo();
        // Only the token and device id carry data; the remaining fields are sent as empty strings
        // and 0.
        cmd.Data(accountToken, accountDeviceId, string.Empty, string.Empty, string.Empty, string.Empty, 0.0f);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void ChangeAccountBan(string accountToken, string accountDeviceId)
    {
        CmdChangeAccountBan cmd = new CmdChangeAccountBan();
        cmd.Data(accountToken, accountDeviceId, false, 0, 0);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void GetAccount(string accountToken, string accountDeviceId)
    {
        CmdGetAccount cmd = new CmdGetAccount();
        cmd.Data(accountToken, accountDeviceId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void GetAccountAdm(string accountToken)
    {
        CmdGetAccountAdm cmd = new CmdGetAccountAdm();
        cmd.Data(accountToken, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    /// <summary>
    /// Both token lookups use CmdGetAccountToken: this one with a device id, the next one with a
    /// login and password overload of Data.
    /// </summary>
    public void GetAccountTokenByDeviceId(string accountToken, string accountDeviceId)
    {
        CmdGetAccountToken cmd = new CmdGetAccountToken();
        cmd.Data(accountToken, accountDeviceId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void GetAccountTokenByLoginPassword(string accountToken, string accountLogin, string accountPassword)
    {
        CmdGetAccountToken cmd = new CmdGetAccountToken();
        cmd.Data(accountToken, accountLogin, accountPassword);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    //*******************************************
    //*************PERSON FUNCTIONS**************
    //*******************************************
    public void GetPersonByExternalId(string externalId)
    {
        CmdGetPersonByExternalId cmd = new CmdGetPersonByExternalId();
        cmd.Data(externalId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void GetPersonByAccountId(string accountId)
    {
        CmdGetPersonByAccountId cmd = new CmdGetPersonByAccountId();
        cmd.Data(accountId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    /// <summary>
    /// Unity calls Start before the first Update. Starting the timer full delays the first location
    /// send by UPDATE_MOVEMENT_TIME.
    /// </summary>
    public void Start() {
        _movementTimer = UPDATE_MOVEMENT_TIME;
    }

    //Create new account
    public void CreateNewAccount(string userName, string login, string password)
    {
        CmdCreateNewAccount cmd = new CmdCreateNewAccount();
        // The only place _deviceId is filled, so any command sent earlier carries null for the
        // device id.
        _deviceId = DeviceIdentifier;
        // Unlike most senders, this one serializes the payload into a MemoryStream and uses the
        // two-argument SendCommand overload.
        MemoryStream data = cmd.MemoryData(userName, login, password, string.Empty, string.Empty, string.Empty, 0.0f, _deviceId);
        try {
            TcpServer.SendCommand(cmd, data);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public bool GetLocationList(string personToken)
    {
        CmdGetLocationList cmd = new CmdGetLocationList();
        cmd.Data(personToken, _deviceId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Called only from UpdateCreationPerson. Like CreateNewAccount, it sends a MemoryStream
    /// payload.
    /// </summary>
    private bool CreateNewPerson(string personName, byte personGender, byte skinColor, byte face, long accountId) {
        CmdCreateNewPerson cmd = new CmdCreateNewPerson();

        MemoryStream data = cmd.MemoryData(personName, personGender, skinColor, face, accountId);
        try {
            TcpServer.SendCommand(cmd, data);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
            return false;
        }

        return true;
    }

    public void GetPerson(string personDeviceId)
    {
        CmdGetPerson cmd = new CmdGetPerson();
        // Asks by device id; the trailing 0 is passed as is.
        cmd.Data(PersonToken, personDeviceId, 0);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void ChangePersonInfo(string personDeviceId)
    {
        CmdChangePersonInfo cmd = new CmdChangePersonInfo();
        cmd.Data(PersonToken, personDeviceId, string.Empty, 1, string.Empty, string.Empty, string.Empty);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void GetPersonToken(string personDeviceId, string personName)
    {
        CmdGetPersonToken cmd = new CmdGetPersonToken();
        cmd.Data(PersonToken, personDeviceId, personName);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void GetPersonAdm(string accountId)
    {
        CmdGetPersonAdm cmd = new CmdGetPersonAdm();
        cmd.Data(accountId, AccountToken);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    /// <summary>
    /// Closes whichever connections were created. Either one may still be null if Connect or
    /// RatingConnect never ran.
    /// </summary>
    void OnApplicationQuit()
    {
        if (_TcpServer != null)
            _TcpServer.CloseSocket();

        if (_RatingServer != null)
            _RatingServer.CloseSocket();
    }

    /// <summary>
    /// Depends on SetCharacterPrefab having run first. If InitializeCharacters has already put a
    /// sphere primitive in characterPrefab, no Animator is found, and GetSerializedAnimatorString
    /// then returns an empty string.
    /// </summary>
    public void SetPlayerAnimator() {
        _myPlayer = characterPrefab;
        if (_myPlayer != null) {
            _playerAnimator = _myPlayer.GetComponentInChildren<Animator>();
        }
    }

    /// <summary>
    /// Flattens every animator parameter into a float for JSON. For example, a true Bool becomes
    /// 1.0 and an Int 3 becomes 3.0, while Triggers are kept with value 0.
    /// </summary>
    private string GetSerializedAnimatorString() {
        string animString = string.Empty;
        if (_playerAnimator != null) {
            PersonAnimationItem animItem = new PersonAnimationItem ();
            foreach (var param in _playerAnimator.parameters) {
                String parName = param.name;
                float parValue = 0.0f;
                switch(param.type) {
                    case AnimatorControllerParameterType.Bool:
                        parValue = _playerAnimator.GetBool(parName) ? 1 : 0;
                        break;
                    case AnimatorControllerParameterType.Float:
                        parValue = _playerAnimator.GetFloat(parName);
                        break;
                    case AnimatorControllerParameterType.Int:
                        parValue = _playerAnimator.GetInteger(parName);
                        break;
                    case AnimatorControllerParameterType.Trigger:
                        break;
                }

                animItem.animParams.Add(new AnimatorParametrsItem { paramName = parName, paramType = param.type, paramValue = parValue });
            }
            // Crouch and run weights come straight from this client's keyboard state, not from the
            // animator.
            animItem.crouchWeight = (Input.GetKey(KeyCode.C) || Input.GetKey(KeyCode.LeftControl)) ? 1.0f : 0.0f;
            animItem.runWeight = Input.GetKey(KeyCode.LeftShift) ? 1.0f : 0.0f;

            animString = JsonUtility.ToJson(animItem);
        }

        return animString;
    }

    /// <summary>
    /// Applies a received JSON snapshot to the opponent's Animator. Bools are set when the value is
    /// above 0, Ints are truncated (2.9 becomes 2), Floats are smoothed over frames, and Triggers
    /// are ignored. The crouch and run weights in the snapshot are not applied here.
    /// </summary>
    private void DeserializeAnimator(GameObject opponent, string animItemStr) {
        var animItem = JsonUtility.FromJson<PersonAnimationItem>(animItemStr);
        if (animItem != null) {
            Animator opAnimator = opponent.GetComponentInChildren<Animator>();
            if (opAnimator != null) {
                foreach (var param in animItem.animParams) {
                    switch (param.paramType) {
                        case AnimatorControllerParameterType.Bool:
                            opAnimator.SetBool(param.paramName, param.paramValue > 0.0f);
                            break;
                        case AnimatorControllerParameterType.Float:
                            // Unity's Animator drives curve-controlled parameters itself, so
                            // writing them is skipped.
                            if (!opAnimator.IsParameterControlledByCurve(param.paramName))
                                opAnimator.SetFloat(param.paramName, Mathf.Lerp(opAnimator.GetFloat(param.paramName), param.paramValue, Time.deltaTime * ANIM_LERP_COEF));
                            break;
                        case AnimatorControllerParameterType.Int:
                            opAnimator.SetInteger(param.paramName, (int)param.paramValue);
                            break;
                        case AnimatorControllerParameterType.Trigger:
                            break;
                    }
                }
            }
        }
    }

    public void SaveRatingExamle()
    {
        SaveRating();
    }

    /// <summary>
    /// Only requests the list. The reply is expected to arrive through PopulateEnvironmentList.
    /// </summary>
    public void InitializeEnvironment()
    {
        if (MySingleton.isMultiplayer)
        {
            GetLocationList(PersonToken);

        }
    }

    // Вызывется из TCPConnect. Добавляем в локальный список объектов информацию с сервера.
    public void PopulateEnvironmentList(LocationListItem[] sourceArray)
    {
        // A null array leaves the current list and _opponents as they were.
        if (sourceArray == null)
            return;

        if (!_environmentListLocked) {
            _environmentListLocked = true;

            // Replaces the whole list, so objects missing from the new array stop being updated.
            // Their _opponents entries and scene objects stay as they are.
            _environmentList.Clear();
            foreach (var item in sourceArray) {
                _environmentList.Add(item);

                // New ids go in with a null value, which tells UpdateOpponentsMovement to find or
                // create an object for them.
                if (!_opponents.ContainsKey(item.objectId))
                    _opponents.Add(item.objectId, null); // добавляем в словарь объектов
            }

            _environmentListLocked = false;
        }
    }

    //*******************************************
    //*************AUTHENTIFICATION**************
    //*******************************************
    public static event Action OnSuccessAuth;

    /// <summary>
    /// Turns multiplayer on before the sign-in result is known. The handler removes itself on the
    /// first result, so each call gets exactly one callback.
    /// </summary>
    public void Authorization()
    {
        MySingleton.isMultiplayer = true;
        GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
        GooglePlayConnection.Instance.Connect();
    }

    void ActionConnectionResultReceived(GooglePlayConnectionResult result)
    {
        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
        if (result.IsSuccess)
        {
            SuccessAuth();
            Debug.Log("Connected!");
        }
        else
        {
            Debug.Log("Connection failed with code: " + result.code.ToString());
        }
    }

    /// <summary>
    /// A failed sign-in here ends the application instead of falling back to offline play.
    /// </summary>
    public void ProcessAuthentication(bool success) {
        if (success ) {
            SuccessAuth();
        }
        else {
            Application.Quit();
        }
    }

    /// <summary>
    /// Copies the signed-in player's id and name into _accountInfo, requests account creation, and
    /// then raises OnSuccessAuth right away, without waiting for a server reply.
    /// </summary>
    private void SuccessAuth()
    {
        GooglePlayerTemplate player = GooglePlayManager.Instance.player;
        _accountInfo.accountUid = player.playerId;
        _accountInfo.accountName = player.name;

        String login = GooglePlayManager.Instance.currentAccount;
        String password = "qwerty";

        CreateNewAccount(_accountInfo.accountName, login, password);
        // Logs whatever accountId _accountInfo holds at this moment; nothing in this method sets
        // it.
        Debug.Log("getaccount: " + AccountInfo.accountId);

        if (OnSuccessAuth!=null)
            OnSuccessAuth();
    }

    void Update () {
        // The flag is checked once per frame, so if a send fails partway through, the remaining
        // handlers still run in that frame.
        if (MySingleton.isMultiplayer) {
            // Runs before UpdateLocation so that movingCharacter already exists when its transform
            // is read.
            InitializeCharacters();
            UpdateLocation();
            UpdateCreationPerson();
            UpdateOpponentsMovement();
            UpdateCraftRecord();
            CraftItem();
            BreakCraftItem();
            SkipCraftItem();
            FinishCraftItem();
            PopulateShopList();
            PopulateSourceList();
            GetRatingExample();
        }
    }

    private void InitializeCharacters() {
        // Only when characterPrefab is missing does this also fill in testTree and
        // movingCharacter. CreatePrimitive adds each sphere to the open scene.
        if (characterPrefab == null) {

// Инициализируем примитивы для объекта игрока пока его не создадим.
            if (characterPrefab == null) {
                characterPrefab = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            }
            if (testTree == null) {
                testTree = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            }
            if (movingCharacter == null) {
                movingCharacter = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            }
        }
    }

    private void UpdateCraftRecord() {
        // After the person token is ready, this requests craft records, uploads the inventory,
        // checks the last craft and requests the shop and source lists, each guarded so it happens
        // once. Craft records that arrive are loaded every time CraftRecordReady is set.
        if (PersonTokenReady) {
            if (!_craftRecordUpdated) {
                _craftRecordUpdated = true;
                GetCraftRecord();
                PutItemsToServer();
            }

            if (CraftRecordReady) {
                CraftRecordReady = false;
                InventoryDB.Instance.PopulateNewCraftDBFromServer(_craftRecords);
            }

            if (!_checkLastCraft) {
                _checkLastCraft = true;
                LastCraft();
            }

            if (!_shopItemsUpdated) {
                _shopItemsUpdated = true;
                GetShopItems();
                GetSource();
            }
        }
    }

    private void CraftItem() {
        if (ReadyToStartCraft) {
            ReadyToStartCraft = false;
            // ItemDataId > 0 becomes a bool argument; an id of 0 or less passes false.
            GameItems.CraftManager.instance.CraftItemOnServer(CraftItemId, CraftMultipier, CraftTime, ItemDataId > 0, ChangedCraftItems);
        }
    }

    private void BreakCraftItem() {
        if (ReadyToBreakCraft) {
            ReadyToBreakCraft = false;
            GameItems.CraftManager.instance.CancelCraft(BreakCraftItems);
        }
    }

    private void SkipCraftItem() {
        if (CraftItemSkipped) {
            CraftItemSkipped = false;
            GameItems.CraftManager.instance.SkipCraft(SkippedCraftItemId);
        }
    }

    private void FinishCraftItem() {
        if (ItemCrafted) {
            ItemCrafted = false;
            GameItems.CraftManager.instance.FinishCraftFromServer(CraftedItem);
        }
    }

    //Shop functions
    private void PopulateShopList() {
        if (ShopListReady) {
            ShopListReady = false;
            // Hands over the list reference itself, then raises the shop-ready event so listeners
            // read the new balance.
            BalanceManager.ShopBalance = ShopList;
            GameEvents.EventManager.Instance.OnShopListReady();
        }
    }

    private void PopulateSourceList() {
        if (SourceListReady) {
            SourceListReady = false;
            BalanceManager.SourceBalance = SourceList;
        }
    }
    
    private void UpdateLocation() {
        // Example at 60 fps: 0.1 shrinks by about 0.0167 per frame, so a send happens roughly
        // every 6 to 7 frames. The timer keeps cycling even while PersonTokenReady is false; in
        // that case nothing is sent.
        if (_movementTimer <= 0) {
            _movementTimer = UPDATE_MOVEMENT_TIME;
            if (PersonTokenReady) {
                ChangePersonLocation(movingCharacter.transform.position, movingCharacter.transform.rotation, movingCharacter.transform.forward, GetSerializedAnimatorString());
                // Each movement send is followed by a fresh location-list request, so the
                // environment list is refreshed at the same rate.
                GetLocationList(PersonToken);

            }
        }
        _movementTimer -= Time.deltaTime;

    }

    private void UpdateCreationPerson() {
        // Fires once per setting of AccountTokenReady and creates a person with fixed name and
        // look for AccountId. AccountId must already hold the new account's id when the flag is
        // set.
        if (AccountTokenReady) {
            AccountTokenReady = false;
            string personName = "Dragon";
            byte skinColor = 1, face = 0, gender = 0;
            CreateNewPerson(personName, gender, skinColor, face, AccountId);
        }
    }

    public LocationListItem GetItemByObjectId(long objectId) {
        // Returns the first entry with that id, or null when none matches.
        return _environmentList.FirstOrDefault(item => item.objectId == objectId);
    }

    /// <summary>
    /// For each entry whose object is already placed, this moves it toward the received transform.
    /// An entry with no object yet is placed instead.
    /// </summary>
    private void UpdateOpponentsMovement() {
        if (!_environmentListLocked) {
            _environmentListLocked = true;
            foreach (var item in _environmentList) {
                if (_opponents.ContainsKey(item.objectId)) {
                    GameObject opponentObj = _opponents[item.objectId];
                    Vector3 itemPos = new Vector3(item.posX, item.posY, item.posZ);
                    Quaternion itemRotation = new Quaternion(item.quaternionX, item.quaternionY, item.quaternionZ, item.quaternionW);

                    if (opponentObj != null) {
                        // Type 1 entries are not moved here; every other type gets position,
                        // rotation and animator updates.
                        if (item.objectType != 1) {

                            PlayerStats st = opponentObj.GetComponentInChildren<PlayerStats>();
                            if (st != null) {
                                Vector3 lerpVector = Vector3.Lerp(st.transform.position, itemPos, Time.deltaTime * FIRST_LERP_TIME);
                                // Two-stage smoothing. At 60 fps the first Lerp already equals
                                // itemPos, and the second moves about half of the way from the
                                // current position toward it.
                                Vector3 lerpVector2 = Vector3.Lerp(st.transform.position, lerpVector, Time.deltaTime * SECOND_LERP_TIME);


                                float epsilon = 0.0001f;
                                // When both the current and the received rotation have x, y and z
                                // near zero, the received value is assigned directly; otherwise
                                // rotation is interpolated with the same fraction as position.
                                bool zeroQ = ((Mathf.Abs(st.transform.rotation.x) < epsilon) && (Mathf.Abs(st.transform.rotation.y) < epsilon) && (Mathf.Abs(st.transform.rotation.z) < epsilon));
                                bool zeroReceiveQ = ((Mathf.Abs(itemRotation.x) < epsilon) && (Mathf.Abs(itemRotation.y) < epsilon) && (Mathf.Abs(itemRotation.z) < epsilon));
                                st.transform.position= lerpVector2;
                                st.transform.rotation =(zeroReceiveQ && zeroQ) ?  itemRotation : Quaternion.Lerp(st.transform.rotation, itemRotation, Time.deltaTime * SECOND_LERP_TIME);
                            }
                            DeserializeAnimator(opponentObj, item.animationId);
                        } else {
                            var resScript = opponentObj.GetComponentInChildren<EnvironmentItemSource>();
                            if (resScript!=null) {
                            }
                        }
                    } else {
                        // Placement: first look for a scene object at the same x and z. If none is
                        // found, type 1 reuses testTree and type 5 instantiates opponentPrefab.
                        // Other types stay null and are tried again every frame.
                        if (_sceneObjects.Count > 0) {
                            GameObject targetObj = FindSceneObjectByPos(itemPos); // ищем в окружении
                            if (targetObj == null) { // не нашли в сцене
                                switch (item.objectType) {
                                    case 1: // создаем дерево-задачу
                                        targetObj = testTree;
                                        break;

                                    case 5: // создаем другого игрока
                                        targetObj = Instantiate<GameObject>(opponentPrefab);
                                        break;
                                }
                            }

                            if (targetObj != null) { // нашли объект в сцене
                                // A newly placed object is set to the received transform at once,
                                // without smoothing. From the next frame on, the movement branch
                                // handles it.
                                targetObj.transform.position = itemPos;
                                targetObj.transform.rotation = itemRotation;
                                _opponents[item.objectId] = targetObj;
                            }
                        }
                    }
                }
            }
            _environmentListLocked = false;
        }
    }

    /// <summary>
    /// Returns the first scene object whose x and z both lie within 0.001 of position; height is
    /// ignored. For example, a target of (10, 0, 5) matches an object at (10.0005, 3, 5), and
    /// objects stacked vertically resolve to whichever comes first in the list.
    /// </summary>
    private GameObject FindSceneObjectByPos(Vector3 position) {
        foreach (GameObject obj in _sceneObjects) { // ищем в окружении
            Vector3 objPos = obj.transform.position;
            if ((Math.Abs(objPos.x - position.x) < 0.001f) && (Math.Abs(objPos.z - position.z) < 0.001f)) { // нашли объект
                return obj;
            }
        }

        return null;
    }

    private void GetRatingExample()
    {
        if (RatingSaved)
        {
            RatingSaved = false;
            GetRating();
        }
    }

    private void SaveRating()
    {
        CmdSaveRating cmd = new CmdSaveRating(null);
        // Fills the three identity fields with the device id; the region and score values are
        // fixed.
        cmd.Data(DeviceIdentifier, DeviceIdentifier, DeviceIdentifier, "Russia", 100, 1, 1, 1, 1);
        try {
            RatingSever.SendCommand(cmd);
        } catch (Exception) {
            Debug.LogWarning("Error save rating");
        }
    }

    private void GetRating()
    {
        CmdGetRating cmd = new CmdGetRating();
        cmd.Data(1);
        try {
            RatingSever.SendCommand(cmd);
        } catch (Exception) {
            Debug.LogWarning("Error get rating");
        }
    }

    public void DropAllAccounts()
    {
        CmdDropAllAccounts cmd = new CmdDropAllAccounts();
        cmd.Data();
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    //*******************************************
    //*******************DEBUG*******************
    //*******************************************

    public void ChangeHP(float hp, GameObject hitObject)
    {
        // Looks up the server id by reversing _opponents. When nothing matches, the default pair
        // has a null Value and nothing is sent. A null hitObject also sends nothing, because the
        // only possible matches are unplaced entries whose Value is null.
        var targetKV = _opponents.FirstOrDefault(kv => kv.Value == hitObject);
        if (targetKV.Value != null) {
            var locListItem = _environmentList.FirstOrDefault(item => item.objectId == targetKV.Key);
            if (locListItem != null) {
                CmdChangeHP cmd = new CmdChangeHP();
                // The server receives the objectType and objectId from the current environment
                // list entry, not from _opponents.
                cmd.Data(PersonToken, _deviceId, hp, (short)locListItem.objectType, locListItem.objectId);
                try {
                    TcpServer.SendCommand(cmd);
                } catch (Exception) {
                    MySingleton.isMultiplayer = false;
                }
            }
        }
    }

    public void DoHit(GameObject hitObject)
    {
        // Same reverse lookup as ChangeHP. When several ids share one object, as with testTree,
        // only the first match is used.
        var targetKV = _opponents.FirstOrDefault(kv => kv.Value == hitObject);
        if (targetKV.Value != null) {
            var locListItem = _environmentList.FirstOrDefault(item => item.objectId == targetKV.Key);
            if (locListItem != null) {
                CmdDoHit cmd = new CmdDoHit();
                cmd.Data(PersonToken, _deviceId, locListItem.objectId);
                try {
                    TcpServer.SendCommand(cmd);
                } catch (Exception) {
                    MySingleton.isMultiplayer = false;
                }
            }
        }
    }

    public void DeleteAllData()
    {
        CmdDeleteAll cmd = new CmdDeleteAll();
        cmd.Data(ADMINISTRATIVE_TOKEN);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }


    public void VerifyWorkbenches(int enableWorkbenches, int slotFilter) {
        CmdVerifyWorkbenches cmd = new CmdVerifyWorkbenches();
        cmd.Data(PersonToken, _deviceId, enableWorkbenches);
        // Stored before the send, so the value is kept even when sending fails.
        _slotFilter = slotFilter;
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void VerifyCraftIngridients(int craftId, int multi, int enableWorkbenches) {
        CmdVerifyCraftIngridients cmd = new CmdVerifyCraftIngridients();
        cmd.Data(PersonToken, _deviceId, craftId, multi, enableWorkbenches);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void GetCraftRecord() {
        CmdGetCraftRecord cmd = new CmdGetCraftRecord();
        cmd.Data(PersonToken, _deviceId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    /// <summary>
    /// Uploads every inventory record with a positive count as an ItemDataInfo with placeId 1 and
    /// all other ids zero. When there are no such records, an empty array is still sent.
    /// </summary>
    public void PutItemsToServer() {

        List<ItemDataInfo> itemDataInfoList = new List<ItemDataInfo>();

        List<GameItems.InventoryDB_Record> dbRecords = InventoryDB.inventoryDB.GetTableData();
        ItemDataInfo itemInfo;
        foreach (var item in dbRecords) {
            if (item.count<=0)
                continue;

            GameItems.ItemData data = BalanceManager.GetItemData(item.id);

            itemInfo = new ItemDataInfo {
                itemDataId = 0,
                count = item.count,
                durability = 0,
                placeId = 1,
                slot = 0,
                itemId = item.id,
                chestId =0,
                chestExtId =0
            };

            itemDataInfoList.Add(itemInfo);
        }

        CmdChangeItemsData cmd = new CmdChangeItemsData();
        cmd.Data(PersonToken, _deviceId, itemDataInfoList.ToArray());
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
            return;
        }
    }

    public void ChangeItemData(GameItems.ItemData item) {
        CmdChangeItemData cmd = new CmdChangeItemData ();
        cmd.Data(PersonToken, _deviceId,item);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void GetItemData(long itemId) {
        CmdGetItemData cmd = new CmdGetItemData();
        cmd.Data(PersonToken, _deviceId, itemId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void DeleteLocation(long objectId) {
        CmdDeleteLocation cmd = new CmdDeleteLocation();
        cmd.Data(PersonToken, _deviceId, objectId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void DeleteItemData(long itemDataId) {
        CmdDeleteItemData cmd = new CmdDeleteItemData();
        cmd.Data(PersonToken, _deviceId, itemDataId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void MoveItemData(int itemId, int count, int fromPlaceId, int toPlaceId, int chestExtId) {
        CmdMoveItemData cmd = new CmdMoveItemData();
        cmd.Data(PersonToken, _deviceId, itemId, count, fromPlaceId, toPlaceId, chestExtId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void GetItemParam() {
        CmdGetItemParam cmd = new CmdGetItemParam();
        cmd.Data(PersonToken, _deviceId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void ChangeStats() {
        CmdChangeStats cmd = new CmdChangeStats();
        cmd.Data(PersonToken, _deviceId, PlayerStats.instance);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void GetStats() {
        CmdGetStats cmd = new CmdGetStats();
        cmd.Data(PersonToken, _deviceId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void DoCraft(int craftId, int multiplier) {
        CmdDoCraft cmd = new CmdDoCraft();
        cmd.Data(PersonToken, _deviceId, craftId, multiplier);
        try {
            // The end-of-craft handler is registered only after SendCommand returns; if the send
            // throws, nothing is registered.
            TcpServer.SendCommand(cmd);
            CmdEndCraft cmdEnd = new CmdEndCraft();
            cmdEnd.Data();
            TcpServer.RegisterCommand(cmdEnd); // Обработчик события об окончании крафта
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void LastCraft() {
        CmdLastCraft cmd = new CmdLastCraft();
        cmd.Data(PersonToken, _deviceId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void BreakCraft() {
        CmdBreakCraft cmd = new CmdBreakCraft();
        cmd.Data(PersonToken, _deviceId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void FinishCraft() {
        CmdFinishCraft cmd = new CmdFinishCraft();
        cmd.Data(PersonToken, _deviceId);
        try {
            // Registers the same end-of-craft handler as DoCraft, again only after a send that did
            // not throw.
            TcpServer.SendCommand(cmd);
            CmdEndCraft cmdEnd = new CmdEndCraft();
            cmdEnd.Data();
            TcpServer.RegisterCommand(cmdEnd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void GetShopItems() {
        CmdGetShopItem cmd = new CmdGetShopItem();
        cmd.Data(PersonToken, _deviceId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void GetSource() {
        CmdGetSource cmd = new CmdGetSource();
        cmd.Data(PersonToken, _deviceId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    public void GetAnimalData() {
        CmdGetAnimalData cmd = new CmdGetAnimalData();
        cmd.Data(PersonToken, _deviceId);
        try {
            TcpServer.SendCommand(cmd);
        } catch (Exception) {
            MySingleton.isMultiplayer = false;
        }
    }

    /// <summary>
    /// Writes str to the Unity log.
    /// </summary>
    private void DoAct(string str, TcpConnect.GetCommand act)
    {
        Debug.Log(str);
    }
}
