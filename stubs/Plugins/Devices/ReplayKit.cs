// Stand-in for iOS Native's ReplayKit service (ISN_Singleton, ISN_ReplayKit, ISN_Result,
// ReplayKitVideoShareResult): a plain device that answers each request on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ISN_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;

    /// <summary>Created on first use on a hidden object that survives scene loads.</summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
            return _instance;
        }
    }
}

public class ISN_Error
{
    public string Description;
    public ISN_Error(string description) { Description = description; }
}

public class ISN_Result
{
    public readonly ISN_Error Error;
    public ISN_Result(ISN_Error error) { Error = error; }
    public bool IsSucceeded { get { return Error == null; } }
}

public class ReplayKitVideoShareResult
{
    public readonly string[] Sources;
    public ReplayKitVideoShareResult(string[] sources) { Sources = sources; }
}

public class ISN_ReplayKit : ISN_Singleton<ISN_ReplayKit>
{
    /// <summary>Host: whether the device can record.</summary>
    public static bool HostAvailable = true;
    /// <summary>Host: the services the user picks in the next share dialog (empty = declined).</summary>
    public static string[] HostShareSources = new string[0];

    public static event Action<ISN_Result> ActionRecordStarted, ActionRecordStoped;
    public static event Action<ReplayKitVideoShareResult> ActionShareDialogFinished;

    readonly Queue<Action> _answers = new Queue<Action>();

    public bool IsAvailable { get { return HostAvailable; } }
    public bool IsRecording { get; private set; }

    public void StartRecording(bool microphone)
    {
        _answers.Enqueue(() =>
        {
            ISN_Result res = !HostAvailable ? new ISN_Result(new ISN_Error("Recording is not available"))
                : IsRecording ? new ISN_Result(new ISN_Error("Already recording")) : new ISN_Result(null);
            if (res.IsSucceeded) IsRecording = true;
            Debug.Log("ReplayKit: start recording (microphone=" + microphone + ") " + (res.IsSucceeded ? "ok" : res.Error.Description));
            if (ActionRecordStarted != null) ActionRecordStarted(res);
        });
    }

    public void StopRecording()
    {
        _answers.Enqueue(() =>
        {
            var res = IsRecording ? new ISN_Result(null) : new ISN_Result(new ISN_Error("Not recording"));
            IsRecording = false;
            Debug.Log("ReplayKit: stop recording " + (res.IsSucceeded ? "ok" : res.Error.Description));
            if (ActionRecordStoped != null) ActionRecordStoped(res);
        });
    }

    public void ShowVideoShareDialog()
    {
        _answers.Enqueue(() =>
        {
            Debug.Log("ReplayKit: share dialog closed, shared to " + HostShareSources.Length + " service(s)");
            if (ActionShareDialogFinished != null) ActionShareDialogFinished(new ReplayKitVideoShareResult((string[])HostShareSources.Clone()));
        });
    }

    void Update()
    {
        // Only the answers queued before this frame run now; ones queued by handlers wait a frame.
        for (int n = _answers.Count; n > 0; n--) _answers.Dequeue()();
    }
}
