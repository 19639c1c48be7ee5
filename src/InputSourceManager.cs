/*
 * Collects player input from four sources (on-screen controls, Unity's input system, the network
 * peer and an AI driver) into static dictionaries of axes and button states. Each button has a
 * held, a went-down and a went-up flag. For on-screen and AI buttons, callbacks only set a raw
 * pressed flag, and ProcessInput turns it into edge flags once per fixed step. When networking is
 * on, the same step packs the local source's buttons and axes into a message for the peer, and
 * LoadNetworkInputState unpacks incoming ones into the network dictionaries. SaveState and
 * LoadState store and restore the on-screen and network state for rollback.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class InputSourceManager : MonoBehaviour, IMessageListener, IRollback
{
    /// <summary>
    /// RegisterReceiver maps each value to one suffix. OnEnable gives a sync suffix only to
    /// KEYBOARD, JOYSTICK1, JOYSTICK2 and OSD.
    /// </summary>
    public enum InputType
    {
        KEYBOARD,
        JOYSTICK1,
        JOYSTICK2,
        OSD,
        NETWORK,
        AI
    }

    /// <summary>
    /// Keyboard and joystick suffixes are appended to button names to form dictionary keys such as
    /// "Attack_Joystick_1". The OSD, network and AI suffixes are only compared against in the
    /// string-based Get* lookups.
    /// </summary>
    static string keyboardSuffix = "_Key";
    static string joystick1Suffix = "_Joystick_1";
    static string joystick2Suffix = "_Joystick_2";
    static string onScreenButtonSuffix = "_OSD";
    static string networkSuffix = "_Network";
    static string aiSuffix = "_AI";


    /// <summary>
    /// For each registered receiver, the set of suffixes it asked for. A HashSet, so registering a
    /// type twice adds it once.
    /// </summary>
    Dictionary<InputSource, HashSet<string>> _suffixes;

    /// <summary>
    /// Static so the static Get* lookups can reach them. The Cache dictionaries hold the raw
    /// pressed state written by callbacks; Down, Up and the plain dictionary are derived from it in
    /// ProcessInput.
    /// </summary>
    public static Dictionary<string, float> OSDAxes;
    public static Dictionary<string, Boolean> OSDButtonDown;
    public static Dictionary<string, Boolean> OSDButtonUp;
    public static Dictionary<string, Boolean> OSDButton;
    public static Dictionary<string, Boolean> OSDButtonCache;

    /// <summary>
    /// Keyed by bare button names and by names with the keyboard and joystick suffixes, as seeded
    /// by InitDefaultButtons.
    /// </summary>
    public static Dictionary<string, float> UnityAxes;
    public static Dictionary<string, Boolean> UnityButtonDown;
    public static Dictionary<string, Boolean> UnityButtonUp;
    public static Dictionary<string, Boolean> UnityButton;

    /// <summary>
    /// Filled from peer packets by LoadNetworkInputState and restored from snapshots by LoadState.
    /// </summary>
    public static Dictionary<string, float> NetworkAxes;
    public static Dictionary<string, Boolean> NetworkButtonDown;
    public static Dictionary<string, Boolean> NetworkButtonUp;
    public static Dictionary<string, Boolean> NetworkButton;

    public static Dictionary<string, float> AIAxes;
    public static Dictionary<string, Boolean> AIButtonDown;
    public static Dictionary<string, Boolean> AIButtonUp;
    public static Dictionary<string, Boolean> AIButton;
    public static Dictionary<string, Boolean> AIButtonCache;

    /// <summary>
    /// The order of this array fixes the bit layout of network packets and rollback snapshots,
    /// three bits per key. Reordering or resizing it changes both formats.
    /// </summary>
    public static string[] buttonKeys = { "Attack", "AttackUp", "AttackDown", "AttackLeft", "AttackRight" };

    /// <summary>
    /// Aliases set in OnEnable to either the OSD or the Unity dictionaries, whichever local source
    /// is sent to the peer.
    /// </summary>
    Dictionary<string, Boolean> _syncSourceButtonDown;
    Dictionary<string, Boolean> _syncSourceButtonUp;
    Dictionary<string, Boolean> _syncSourceButton;
    Dictionary<string, float> _syncSourceAxes;

    /// <summary>
    /// Appended to button keys only in DebugState.
    /// </summary>
    string _syncSourceSuffix;

    /// <summary>
    /// Three bits per key (down, held, up) plus one axis flag: 5 keys give 16 bits.
    /// </summary>
    BitArray _bitNetworkInput = new BitArray(buttonKeys.Length * 3 + 1);
    ByteStream _byteNetworkInput = new ByteStream();
    /// <summary>
    /// n*3/8+1 bytes always covers n*3+1 bits. For 5 keys, 15/8+1 = 2 bytes hold the 16 bits.
    /// </summary>
    byte[] _buttonBytes = new byte[buttonKeys.Length * 3 / 8 + 1];

    /// <summary>
    /// Set in OnEnable from network availability and cleared by SetModeAI. Gates both sending and
    /// the handling of received input.
    /// </summary>
    Boolean _sendToNetwork;

    public static InputSourceManager Instance
    {
        get
        {
            return SingleInstance<InputSourceManager>.Instance;
        }
    }

    /// <summary>
    /// Each Awake replaces every static dictionary with a new one, so state from a previous
    /// instance is dropped. The closing ProcessInput sends nothing, because _sendToNetwork was just
    /// cleared.
    /// </summary>
    void Awake()
    {
        _suffixes = new Dictionary<InputSource, HashSet<string>>();
        _sendToNetwork = false;

        OSDAxes = new Dictionary<string, float>();
        OSDButtonDown = new Dictionary<string, Boolean>();
        OSDButton = new Dictionary<string, Boolean>();
        OSDButtonUp = new Dictionary<string, Boolean>();
        OSDButtonCache = new Dictionary<string, Boolean>();

        UnityAxes = new Dictionary<string, float>();
        UnityButtonDown = new Dictionary<string, Boolean>();
        UnityButton = new Dictionary<string, Boolean>();
        UnityButtonUp = new Dictionary<string, Boolean>();

        NetworkAxes = new Dictionary<string, float>();
        NetworkButtonDown = new Dictionary<string, Boolean>();
        NetworkButton = new Dictionary<string, Boolean>();
        NetworkButtonUp = new Dictionary<string, Boolean>();

        AIAxes = new Dictionary<string, float>();
        AIButtonDown = new Dictionary<string, Boolean>();
        AIButton = new Dictionary<string, Boolean>();
        AIButtonUp = new Dictionary<string, Boolean>();
        AIButtonCache = new Dictionary<string, Boolean>();

        // Only joystick keys are seeded, so CacheUnityInputButtonHack works only with the joystick
        // suffixes; any other key fails the dictionary lookup.
        PreInputButtonDown = new Dictionary<string, Boolean>();
        foreach (string buttonKey in buttonKeys)
        {
            PreInputButtonDown[buttonKey + joystick1Suffix] = false;
            PreInputButtonDown[buttonKey + joystick2Suffix] = false;
        }

        InitDefaultAxes(OSDAxes);
        InitDefaultButtons(OSDButtonDown);
        InitDefaultButtons(OSDButtonUp);
        InitDefaultButtons(OSDButton);
        InitDefaultButtons(OSDButtonCache);

        InitDefaultAxes(UnityAxes);
        InitDefaultButtons(UnityButtonDown);
        InitDefaultButtons(UnityButtonUp); 
        InitDefaultButtons(UnityButton);

        InitDefaultAxes(NetworkAxes);
        InitDefaultButtons(NetworkButtonDown);
        InitDefaultButtons(NetworkButtonUp);
        InitDefaultButtons(NetworkButton);

        InitDefaultAxes(AIAxes);
        InitDefaultButtons(AIButtonDown);
        InitDefaultButtons(AIButtonUp);
        InitDefaultButtons(AIButton);
        InitDefaultButtons(AIButtonCache);

        ProcessInput();
    }

    /// <summary>
    /// Only "Horizontal" and "Vertical" exist in the axis dictionaries. Reading any other axis name
    /// through the lookups fails.
    /// </summary>
    private void InitDefaultAxes(Dictionary<string, float> axes)
    {
        axes["Horizontal"] = 0;
        axes["Vertical"] = 0;
    }

    /// <summary>
    /// Seeds four keys per button (bare, keyboard, joystick 1, joystick 2), which is 20 entries for
    /// the five buttons, all released.
    /// </summary>
    private void InitDefaultButtons(Dictionary<string, Boolean> buttons)
    {
        foreach (string buttonKey in buttonKeys)
        {
            buttons[buttonKey] = false;
            buttons[buttonKey + keyboardSuffix] = false;
            buttons[buttonKey + joystick1Suffix] = false;
            buttons[buttonKey + joystick2Suffix] = false;
        }
    }

    /// <summary>
    /// No input is processed or sent while the global frame count is still zero.
    /// </summary>
    void FixedUpdate()
    {
        if (Global.frameCount > 0)
        {
            ProcessInput();
        }
    }

    /// <summary>
    /// Derives edge flags from the raw cache by comparing it with last step's held flag. For
    /// example, cache true and held false gives down=true. If the cache is still true on the next
    /// step, held stays true and down drops to false. Up is true only on the step the cache turns
    /// false.
    /// </summary>
    void EmulateButtons(string buttonKey, Dictionary<string, Boolean> buttonCache, Dictionary<string, Boolean> buttonUp, Dictionary<string, Boolean> buttonDown, Dictionary<string, Boolean> button)
    {
        Boolean pressed = buttonCache[buttonKey];
        Boolean wasPressed = button[buttonKey];
        button[buttonKey] = pressed;
        if (wasPressed && !pressed)
        {
            buttonUp[buttonKey] = true;
            buttonDown[buttonKey] = false;
        }
        else if (!wasPressed && pressed)
        {
            buttonDown[buttonKey] = true;
            buttonUp[buttonKey] = false;
        }
        else
        {
            buttonUp[buttonKey] = false;
            buttonDown[buttonKey] = false;
        }
    }

	/// <summary>
	/// The AI buttons get the same edge processing as the OSD ones. The OSD and AI axes are written
	/// directly by their callbacks and need no processing.
	/// </summary>
	public void ProcessInput()
    {
        // process OSD
        foreach (string buttonKey in buttonKeys)
        {
            EmulateButtons(buttonKey, OSDButtonCache, OSDButtonUp, OSDButtonDown, OSDButton);
            EmulateButtons(buttonKey, AIButtonCache, AIButtonUp, AIButtonDown, AIButton);
        }

        // Input is sent once per step while networking is on, except on steps the rollback manager
        // marks to skip.
        if (_sendToNetwork && !RollbackManager.SkipUpdate)
        {
            SendInput();
        }
    }

    public static Dictionary<string, Boolean> PreInputButtonDown;
    /// <summary>
    /// Treats an analog axis as a button, using PreInputButtonDown as last step's pressed state.
    /// Forward means pressed when the axis is above limit; otherwise pressed when it is below
    /// limit. A press only registers down when the previous state was released. Up is derived from
    /// the axis each step while previously pressed, and is never set on the step right after a
    /// release. A value exactly at limit counts as neither held nor up.
    /// </summary>
    void CacheUnityInputButtonHack(string buttonKey, string axisSuffix, Single limit, Boolean forward)
    {
        if (forward)
        {
            if (PreInputButtonDown[buttonKey + axisSuffix] == true)
            {
                UnityButtonDown[buttonKey + axisSuffix] = false;
                UnityButton[buttonKey + axisSuffix] = Input.GetAxis(buttonKey + axisSuffix) > limit;
                UnityButtonUp[buttonKey + axisSuffix] = Input.GetAxis(buttonKey + axisSuffix) < limit;
            }
            else
            {
                UnityButtonDown[buttonKey + axisSuffix] = Input.GetAxis(buttonKey + axisSuffix) > limit;
                UnityButton[buttonKey + axisSuffix] = Input.GetAxis(buttonKey + axisSuffix) > limit;
                UnityButtonUp[buttonKey + axisSuffix] = false;
            }
            PreInputButtonDown[buttonKey + axisSuffix] = Input.GetAxis(buttonKey + axisSuffix) > limit;
        }
        else
        {
            if (PreInputButtonDown[buttonKey + axisSuffix] == true)
            {
                UnityButtonDown[buttonKey + axisSuffix] = false;
                UnityButton[buttonKey + axisSuffix] = Input.GetAxis(buttonKey + axisSuffix) < limit;
                UnityButtonUp[buttonKey + axisSuffix] = Input.GetAxis(buttonKey + axisSuffix) > limit;
            }
            else
            {
                UnityButtonDown[buttonKey + axisSuffix] = Input.GetAxis(buttonKey + axisSuffix) < limit;
                UnityButton[buttonKey + axisSuffix] = Input.GetAxis(buttonKey + axisSuffix) < limit;
                UnityButtonUp[buttonKey + axisSuffix] = false;
            }
            PreInputButtonDown[buttonKey + axisSuffix] = Input.GetAxis(buttonKey + axisSuffix) < limit;
        }
    }

    /// <summary>
    /// Same edge detection as EmulateButtons, but reads the pressed state from Unity's
    /// Input.GetButton for the suffixed name. Only seeded suffixes are valid keys.
    /// </summary>
    void CacheUnityInputButton(string buttonKey, string buttonSuffix)
    {
        Boolean pressed = Input.GetButton(buttonKey + buttonSuffix);
        Boolean wasPressed = UnityButton[buttonKey + buttonSuffix];
        UnityButton[buttonKey + buttonSuffix] = pressed;
        if (wasPressed && !pressed)
        {
            UnityButtonUp[buttonKey + buttonSuffix] = true;
            UnityButtonDown[buttonKey + buttonSuffix] = false;
        }
        else if (!wasPressed && pressed)
        {
            UnityButtonDown[buttonKey + buttonSuffix] = true;
            UnityButtonUp[buttonKey + buttonSuffix] = false;
        }
        else
        {
            UnityButtonUp[buttonKey + buttonSuffix] = false;
            UnityButtonDown[buttonKey + buttonSuffix] = false;
        }
    }

    void CacheUnityInputAxis(string axisKey, string axisSuffix)
    {
        UnityAxes[axisKey + axisSuffix] = Input.GetAxis(axisKey + axisSuffix);
    }



    /// <summary>
    /// The player's first input type chooses what gets sent. OSD sends the OSD dictionaries; every
    /// other type sends the Unity ones.
    /// </summary>
    void OnEnable()
    {
        InputType inputType = Global.player.Input.inputType[0];
        // NETWORK and AI match no case, so the suffix keeps its earlier value.
        switch (inputType)
        {
            case InputType.OSD:
                _syncSourceSuffix = string.Empty;
                break;
            case InputType.JOYSTICK1:
                _syncSourceSuffix = joystick1Suffix;
                break;
            case InputType.JOYSTICK2:
                _syncSourceSuffix = joystick2Suffix;
                break;
            case InputType.KEYBOARD:
                _syncSourceSuffix = keyboardSuffix;
                break;
        }

        if (inputType == InputType.OSD)
        {
            _syncSourceAxes = OSDAxes;
            _syncSourceButtonDown = OSDButtonDown;
            _syncSourceButtonUp = OSDButtonUp;
            _syncSourceButton = OSDButton;
        }
        else
        {
            _syncSourceAxes = UnityAxes;
            _syncSourceButtonDown = UnityButtonDown;
            _syncSourceButtonUp = UnityButtonUp;
            _syncSourceButton = UnityButton;
        }

        // Registering as a listener lets NetworkManager deliver INPUT-channel messages to
        // OnMessageReceived and OnMessageLost.
        _sendToNetwork = NetworkManager.IsAvailable;
        NetworkManager.Instance.RegisterListener(this);
    }

    //If it is in network mode, but network is unavailable. Stop to send data and reset to origin state.
    public void SetModeAI()
    {
        // Network dictionaries go back to neutral, so readers of NETWORK input see no buttons and
        // zero axes from here on.
        _sendToNetwork = false;

        InitDefaultAxes(NetworkAxes);
        InitDefaultButtons(NetworkButtonDown);
        InitDefaultButtons(NetworkButtonUp);
        InitDefaultButtons(NetworkButton);
    }

    /// <summary>
    /// The cache is reset too. Otherwise the next ProcessInput would rebuild a held button from a
    /// stale pressed flag.
    /// </summary>
    public void ResetOSDButton()
    {
        InitDefaultAxes(OSDAxes);
        InitDefaultButtons(OSDButtonDown);
        InitDefaultButtons(OSDButtonUp);
        InitDefaultButtons(OSDButton);
        InitDefaultButtons(OSDButtonCache);
    }

    /// <summary>
    /// Unregisters before resetting every source, so a disabled manager holds no leftover presses
    /// when it is enabled again.
    /// </summary>
    void OnDisable()
    {
        NetworkManager.Instance.RemoveListener(this);

        InitDefaultAxes(OSDAxes);
        InitDefaultButtons(OSDButtonDown);
        InitDefaultButtons(OSDButtonUp);
        InitDefaultButtons(OSDButton);
        InitDefaultButtons(OSDButtonCache);

        InitDefaultAxes(UnityAxes);
        InitDefaultButtons(UnityButtonDown);
        InitDefaultButtons(UnityButtonUp);
        InitDefaultButtons(UnityButton);

        InitDefaultAxes(NetworkAxes);
        InitDefaultButtons(NetworkButtonDown);
        InitDefaultButtons(NetworkButtonUp);
        InitDefaultButtons(NetworkButton);

        InitDefaultAxes(AIAxes);
        InitDefaultButtons(AIButtonDown);
        InitDefaultButtons(AIButtonUp);
        InitDefaultButtons(AIButton);
        InitDefaultButtons(AIButtonCache);
    }

    void OnDestroy()
    {
        _suffixes = null;
    }

    /// <summary>
    /// The controller gets an entry even when no types are given, leaving it with an empty suffix
    /// set.
    /// </summary>
    public static void RegisterReceiver(InputSource controller, params InputType[] inputType)
    {
        HashSet<string> inputSuffixes;
        if (Instance._suffixes.TryGetValue(controller, out inputSuffixes) == false)
        {
            inputSuffixes = new HashSet<string>();
            Instance._suffixes.Add(controller, inputSuffixes);
        }

        if (inputType != null && inputType.Length > 0)
        {
            foreach (InputType type in inputType)
            {
                switch (type)
                {
                    case InputType.JOYSTICK1:
                        inputSuffixes.Add(joystick1Suffix);
                        break;

                    case InputType.JOYSTICK2:
                        inputSuffixes.Add(joystick2Suffix);
                        break;

                    case InputType.KEYBOARD:
                        inputSuffixes.Add(keyboardSuffix);
                        break;

                    case InputType.OSD:
                        inputSuffixes.Add(onScreenButtonSuffix);
                        break;

                    case InputType.NETWORK:
                        inputSuffixes.Add(networkSuffix);
                        break;

                    case InputType.AI:
                        inputSuffixes.Add(aiSuffix);
                        break;
                }
            }
        }
    }

    public static void UnregisterReceiver(InputSource controller)
    {
        Instance._suffixes.Remove(controller);
    }

    /// <summary>
    /// Returns 0 while the manager is disabled. Only the OSD, network and AI suffixes are looked
    /// up, so keyboard, joystick or unknown suffixes give 0.
    /// </summary>
    public static float GetAxis(string suffixKey, string key)
    {
        if (!Instance.enabled)
        {
            return 0;
        }

        if (suffixKey == onScreenButtonSuffix)
        {
            return OSDAxes[key];
        }
        if (suffixKey == networkSuffix)
        {
            return NetworkAxes[key];
        }
        if (suffixKey == aiSuffix)
        {
            return AIAxes[key];
        }

        return 0;
    }

    /// <summary>
    /// Goes by the receiver's first input type only. Any type other than OSD or NETWORK, keyboard
    /// and joysticks included, reads the AI axes.
    /// </summary>
    public static float GetAxis(InputSource receiver, string key)
    {
        if (receiver.inputType[0] == InputType.OSD)
        {
            return OSDAxes[key];
        }
        if (receiver.inputType[0] == InputType.NETWORK)
        {
            return NetworkAxes[key];
        }
        return AIAxes[key];
    }

    /// <summary>
    /// Unlike GetAxis, this does not check whether the manager is enabled. Unmatched suffixes
    /// return false.
    /// </summary>
    public static Boolean GetButton(string suffixKey, string key)
    {
        if (suffixKey == onScreenButtonSuffix)
        {
            return OSDButton[key];
        }
        if (suffixKey == networkSuffix)
        {
            return NetworkButton[key];
        }
        if(suffixKey == aiSuffix)
        {
            return AIButton[key];
        }

        return false;
    }

    /// <summary>
    /// As with GetAxis, any first input type other than OSD or NETWORK reads the AI dictionaries.
    /// The same fallback applies to GetButtonDown and GetButtonUp below.
    /// </summary>
    public static Boolean GetButton(InputSource receiver, string key)
    {
        if (receiver.inputType[0] == InputType.OSD)
        {
            return OSDButton[key];
        }
        else if (receiver.inputType[0] == InputType.NETWORK)
        {
            return NetworkButton[key];
        }
        return AIButton[key];
    }

    public static Boolean GetButtonDown(string suffixKey, string key)
    {
        if (suffixKey == onScreenButtonSuffix)
        {
            return OSDButtonDown[key];
        }
        if (suffixKey == networkSuffix)
        {
            return NetworkButtonDown[key];
        }
        if (suffixKey == aiSuffix)
        {
            return AIButtonDown[key];
        }

        return false;
    }

    public static Boolean GetButtonDown(InputSource receiver, string key)
    {
        if (receiver.inputType[0] == InputType.OSD)
        {
            return OSDButtonDown[key];
        }
        else if (receiver.inputType[0] == InputType.NETWORK)
        {
            return NetworkButtonDown[key];
        }
        return AIButtonDown[key];
    }

    public static Boolean GetButtonUp(string suffixKey, string key)
    {
        if (suffixKey == onScreenButtonSuffix)
        {
            return OSDButtonUp[key];
        }
        if (suffixKey == networkSuffix)
        {
            return NetworkButtonUp[key];
        }
        if (suffixKey == aiSuffix)
        {
            return AIButtonUp[key];
        }

        return false;
    }

    public static Boolean GetButtonUp(InputSource receiver, string key)
    {
        if (receiver.inputType[0] == InputType.OSD)
        {
            return OSDButtonUp[key];
        }
        else if (receiver.inputType[0] == InputType.NETWORK)
        {
            return NetworkButtonUp[key];
        }
        return AIButtonUp[key];
    }

    /// <summary>
    /// A button press only sets the raw cache, so its down flag appears on the next ProcessInput.
    /// An axis press writes the value at once.
    /// </summary>
    public void OnOSDButtonPress(InputButtonParam param)
    {
        if (param.isAxis == false)
        {
            OSDButtonCache[param.buttonName] = true;
        }
        else
        {
            OSDAxes[param.buttonName] = param.axisValue;
        }
    }

    /// <summary>
    /// Releasing an axis resets it to zero rather than leaving its last value.
    /// </summary>
    public void OnOSDButtonRelease(InputButtonParam param)
    {
        if (param.isAxis == false)
        {
            OSDButtonCache[param.buttonName] = false;
        }
        else
        {
            OSDAxes[param.buttonName] = 0;
        }
    }

    /// <summary>
    /// Takes a raw name, which must be a seeded key such as "Attack".
    /// </summary>
    public void OnOSDButtonNamePress(string buttonName)
    {
        OSDButtonCache[buttonName] = true;
    }

    public void OnOSDButtonNameRelease(string buttonName)
    {
        OSDButtonCache[buttonName] = false;
    }

    /// <summary>
    /// Sets both stick axes at once; OnOSDAxisRelease zeroes both.
    /// </summary>
    public void OnOSDAxisPress(float x, float y)
    {
        OSDAxes["Horizontal"] = x;
        OSDAxes["Vertical"] = y;
    }

    public void OnOSDAxisRelease()
    {
        OSDAxes["Horizontal"] = 0;
        OSDAxes["Vertical"] = 0;
    }

    public void OnAIButtonNamePress(string buttonName)
    {
        AIButtonCache[buttonName] = true;
    }

    public void OnAIButtonNameRelease(string buttonName)
    {
        AIButtonCache[buttonName] = false;
    }

    /// <summary>
    /// AI counterparts of the OSD callbacks, with the same cache-then-ProcessInput timing for
    /// buttons.
    /// </summary>
    public void OnAIAxisPress(float x, float y)
    {
        AIAxes["Horizontal"] = x;
        AIAxes["Vertical"] = y;
    }

    public void OnAIAxisRelease()
    {
        AIAxes["Horizontal"] = 0;
        AIAxes["Vertical"] = 0;
    }

    /// <summary>
    /// Message layout: the frame count as an Int32, the frame advantage byte, the packed button
    /// bytes, and two floats only when the axis flag is set. LoadNetworkInputState reads it in the
    /// same order.
    /// </summary>
    private void SendInput()
    {
        float axisX = _syncSourceAxes["Horizontal"];
        float axisY = _syncSourceAxes["Vertical"];

        // pack button
        Boolean axisPress = axisX != 0 || axisY != 0;
        // Bits are laid out per key in buttonKeys order: down at 3k, held at 3k+1, up at 3k+2. The
        // axis flag follows at bit 15 for five keys. Key lookups use bare names.
        Int32 index = 0;
        foreach (string key in buttonKeys)
        {
            Boolean down = _syncSourceButtonDown[key];
            Boolean press = _syncSourceButton[key];
            Boolean up = _syncSourceButtonUp[key];

            _bitNetworkInput.Set(index++, down);
            _bitNetworkInput.Set(index++, press);
            _bitNetworkInput.Set(index++, up);
        }
        _bitNetworkInput.Set(index++, axisPress);
        // BitArray.CopyTo packs bit i into byte i/8, bit position i%8.
        _bitNetworkInput.CopyTo(_buttonBytes, 0);

        // The frame number and frame advantage travel with each packet; LoadNetworkInputState
        // reads and discards them.
        Int32 frameCount = Global.frameCount;
        Byte frameAdvantage = RollbackManager.FrameAdvantage;

        // One stream and one bit buffer are reused for every send, so the bytes are taken with
        // Flush before the next call.
        _byteNetworkInput.Reset();
        _byteNetworkInput.Write(ref frameCount);
        _byteNetworkInput.Write(ref frameAdvantage);
        _byteNetworkInput.Write(ref _buttonBytes);
        // send axis if axis pressed, so we can save time and network traffic
        if (axisPress)
        {
            _byteNetworkInput.Write(ref axisX);
            _byteNetworkInput.Write(ref axisY);
        }
        Byte[] inputBytes = _byteNetworkInput.Flush();
        NetworkManager.Instance.SendMessage(this, false, inputBytes);
        inputBytes = null;
    }

    /// <summary>
    /// Once sending has stopped, for example after SetModeAI, incoming input is ignored instead of
    /// passed to the rollback manager.
    /// </summary>
    public void OnMessageReceived(Byte[] data)
    {
        if (_sendToNetwork)
        {
            RollbackManager.Instance.Rollback(data);
        }
    }

    /// <summary>
    /// A lost input message stops synchronisation with a packet-loss error.
    /// </summary>
    public void OnMessageLost()
    {
        RollbackManager.Instance.StopSync(GameErrorState.PACKET_LOSS);
    }

    /// <summary>
    /// Mirror of SendInput's layout. A null stream leaves the network state unchanged. With the
    /// axis flag clear, both network axes are set to 0.
    /// </summary>
    internal void LoadNetworkInputState(ByteStream byteStream)
    {
        float axisX = 0;
        float axisY = 0;
        Byte[] buttonBytes = null;

        if (byteStream == null)
        {
            return;
        }

        Int32 frameCount = 0;
        Byte frameAdvantage = 0;
        byteStream.Read(ref frameCount);
        byteStream.Read(ref frameAdvantage);
        byteStream.Read(ref buttonBytes);

        // The BitArray is built straight from the received bytes, so bit i is read from byte i/8,
        // bit position i%8, matching CopyTo on the sending side.
        BitArray bitButtonInput = new BitArray(buttonBytes);
        Int32 index = 0;
        foreach (string key in buttonKeys)
        {
            NetworkButtonDown[key] = bitButtonInput.Get(index++);
            NetworkButton[key] = bitButtonInput.Get(index++);
            NetworkButtonUp[key] = bitButtonInput.Get(index++);
        }
        if (bitButtonInput.Get(index++))
        {
            byteStream.Read(ref axisX);
            byteStream.Read(ref axisY);
        }
        NetworkAxes["Horizontal"] = axisX;
        NetworkAxes["Vertical"] = axisY;
        buttonBytes = null;
    }

    /// <summary>
    /// Tells NetworkManager which channel this listener's messages use.
    /// </summary>
    public NetworkMessageChannel Channel
    {
        get
        {
            return NetworkMessageChannel.INPUT;
        }
    }

    /// <summary>
    /// Packs the OSD and network button flags into 64-bit values. Each flag is ORed into bit 0 and
    /// then shifted left, so after five keys the first key's down flag sits at bit 15, the last
    /// key's up flag at bit 1, and bit 0 stays 0. Only the derived flags and axes are saved, not
    /// the OSD cache.
    /// </summary>
    public void SaveState(ByteStream writeOnlyData)
    {
        UInt64 osdButtons = 0;
        UInt64 networkButtons = 0;
        // Records whether a network message action was pending. LoadState uses this to choose
        // between restoring the saved network axes and decaying the current ones.
        Byte axisByte = (Byte)(RollbackManager.NetworkMessageAction != null ? 1 : 0);

        foreach (string key in buttonKeys)
        {
            osdButtons |= OSDButtonDown[key] ? (UInt32)1 : 0;
            osdButtons <<= 1;
            osdButtons |= OSDButton[key] ? (UInt32)1 : 0;
            osdButtons <<= 1;
            osdButtons |= OSDButtonUp[key] ? (UInt32)1 : 0;
            osdButtons <<= 1;

            networkButtons |= NetworkButtonDown[key] ? (UInt32)1 : 0;
            networkButtons <<= 1;
            networkButtons |= NetworkButton[key] ? (UInt32)1 : 0;
            networkButtons <<= 1;
            networkButtons |= NetworkButtonUp[key] ? (UInt32)1 : 0;
            networkButtons <<= 1;
        }

        float osdXAxis = OSDAxes["Horizontal"];
        float osdYAxis = OSDAxes["Vertical"];
        float networkXAxis = NetworkAxes["Horizontal"];
        float networkYAxis = NetworkAxes["Vertical"];

        // LoadState reads these fields in exactly this order.
        writeOnlyData.Write(ref osdButtons);
        writeOnlyData.Write(ref networkButtons);
        writeOnlyData.Write(ref osdXAxis);
        writeOnlyData.Write(ref osdYAxis);
        writeOnlyData.Write(ref networkXAxis);
        writeOnlyData.Write(ref networkYAxis);
        writeOnlyData.Write(ref axisByte);
    }
    
    /// <summary>
    /// Moves each network axis 5% of the way toward zero per call. A stick at 1.0 becomes 0.95,
    /// then 0.9025.
    /// </summary>
    private void PredictNetworkInput()
    {
        float networkX = NetworkAxes["Horizontal"];
        float networkY = NetworkAxes["Vertical"];
        networkX = Mathf.Lerp(networkX, 0.0f, 0.05f);
        networkY = Mathf.Lerp(networkY, 0.0f, 0.05f);
        NetworkAxes["Horizontal"] = networkX;
        NetworkAxes["Vertical"] = networkY;
    }

    /// <summary>
    /// Reads fields in SaveState's order. With axisByte 0, the saved network axes are not applied;
    /// the current ones decay through PredictNetworkInput instead.
    /// </summary>
    public void LoadState(ByteStream readOnlyData)
    {
        UInt64 osdButtons = 0;
        UInt64 networkButtons = 0;
        float osdXAxis = 0;
        float osdYAxis = 0;
        float networkXAxis = 0;
        float networkYAxis = 0;
        Byte axisByte = 0;

        readOnlyData.Read(ref osdButtons);
        readOnlyData.Read(ref networkButtons);
        readOnlyData.Read(ref osdXAxis);
        readOnlyData.Read(ref osdYAxis);
        readOnlyData.Read(ref networkXAxis);
        readOnlyData.Read(ref networkYAxis);
        readOnlyData.Read(ref axisByte);

        // Unpacks in reverse of SaveState. The first right shift drops the always-zero bit 0,
        // which leaves the last key's up flag in bit 0. Each key then yields up, held and down in
        // that order.
        for (int i = buttonKeys.Length - 1; i >= 0; i--)
        {
            string key = buttonKeys[i];
            osdButtons >>= 1;
            networkButtons >>= 1;
            OSDButtonUp[key] = (osdButtons & 0x01) == 1;
            NetworkButtonUp[key] = (networkButtons & 0x01) == 1;

            osdButtons >>= 1;
            networkButtons >>= 1;
            OSDButton[key] = (osdButtons & 0x01) == 1;
            NetworkButton[key] = (networkButtons & 0x01) == 1;

            osdButtons >>= 1;
            networkButtons >>= 1;
            OSDButtonDown[key] = (osdButtons & 0x01) == 1;
            NetworkButtonDown[key] = (networkButtons & 0x01) == 1;
        }

        OSDAxes["Horizontal"] = osdXAxis;
        OSDAxes["Vertical"] = osdYAxis;
        if ((axisByte == 0))//let axis only lerp, no activation
        {
            PredictNetworkInput();
        }
        else
        {
            NetworkAxes["Horizontal"] = networkXAxis;
            NetworkAxes["Vertical"] = networkYAxis;
        }
    }

    //for debug only
    public void DebugState(List<object> list)
    {
        // Packs bits the same way as SaveState, but reads the local sync source with its suffix in
        // place of the OSD dictionaries.
        UInt64 osdButtons = 0;
        UInt64 networkButtons = 0;
        foreach (string key in buttonKeys)
        {
            osdButtons |= _syncSourceButtonDown[key + _syncSourceSuffix] ? (UInt32)1 : 0;
            osdButtons <<= 1;
            osdButtons |= _syncSourceButton[key + _syncSourceSuffix] ? (UInt32)1 : 0;
            osdButtons <<= 1;
            osdButtons |= _syncSourceButtonUp[key + _syncSourceSuffix] ? (UInt32)1 : 0;
            osdButtons <<= 1;

            networkButtons |= NetworkButtonDown[key] ? (UInt32)1 : 0;
            networkButtons <<= 1;
            networkButtons |= NetworkButton[key] ? (UInt32)1 : 0;
            networkButtons <<= 1;
            networkButtons |= NetworkButtonUp[key] ? (UInt32)1 : 0;
            networkButtons <<= 1;
        }

        float osdXAxis = _syncSourceAxes["Horizontal"];
        float osdYAxis = _syncSourceAxes["Vertical"];
        float networkXAxis = NetworkAxes["Horizontal"];
        float networkYAxis = NetworkAxes["Vertical"];

        // The master lists its local input first; other peers list the network input first. In a
        // two-peer session, the master's input therefore leads the list on both sides.
        if (GameScene.isMaster)
        {
            // Each 64-bit value is rendered as a 64-character binary string, zero-padded on the
            // left.
            list.Add(Convert.ToString((Int64)osdButtons, 2).PadLeft(64, '0'));
            list.Add(Convert.ToString((Int64)networkButtons, 2).PadLeft(64, '0'));
            list.Add(osdXAxis);
            list.Add(osdYAxis);
            list.Add(networkXAxis);
            list.Add(networkYAxis);
        }
        else
        {
            list.Add(Convert.ToString((Int64)networkButtons, 2).PadLeft(64, '0'));
            list.Add(Convert.ToString((Int64)osdButtons, 2).PadLeft(64, '0'));
            list.Add(networkXAxis);
            list.Add(networkYAxis);
            list.Add(osdXAxis);
            list.Add(osdYAxis);
        }
    }
}
