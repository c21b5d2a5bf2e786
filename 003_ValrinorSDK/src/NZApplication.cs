using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Valrinor.Base;
using Valrinor.SDK.Editor;
using Valrinor.SDK.Internal;
using Valrinor.SDK.Internal.IDP;
using Valrinor.SDK.Mock;

namespace Valrinor.SDK
{
    /// <summary>
    /// Unity attributes keep to one NZApplication per GameObject and add NZRetain alongside it;
    /// CreateNZSdkObject additionally avoids creating a second object.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(NZRetain))]
    public sealed class NZApplication : MonoBehaviour
    {
        /// <summary>
        /// Shared by every instance: created by the first OnEnable, pumped by a coroutine started
        /// on each enable, and shut down in OnApplicationQuit.
        /// </summary>
        internal static NZAsyncManager asyncManager;
        //==============================================================================
        // Properties
        //==============================================================================
        static bool initialized { get; set; }

        /// <summary>
        /// Each read sends a blocking request with no body; the parser casts contents["sdkVersion"]
        /// without checking the result code, so a response lacking that key throws
        /// KeyNotFoundException.
        /// </summary>
        public static string sdkVersion
        {
            get
            {
                return InterfaceBroker
                    .Request(
                        uri: "Valrinor://Application.getSdkVersion",
                        request: () =>
                        {
                            return null;
                        },
                        parser: (int code, string description, Dictionary<string, object> contents) =>
                        {
                            return (string)contents["sdkVersion"];
                        })
                    .Acquire(false).content;
            }
        }

        /// <summary>
        /// Each read issues a fresh request and builds a new NZConfiguration from the
        /// "configuration" sub-dictionary; nothing is cached between reads.
        /// </summary>
        public static NZConfiguration configuration
        {
            get
            {
                return InterfaceBroker
                    .Request(
                        uri: "Valrinor://Application.getConfiguration",
                        request: () =>
                        {
                            return null;
                        },
                        parser: (int code, string description, Dictionary<string, object> contents) =>
                        {
                            var dict = (Dictionary<string, object>)contents["configuration"];
                            return new NZConfiguration(dict);
                        })
                    .Acquire(false).content;
            }
        }

        /// <summary>
        /// Assigned once, by the Awake that passes the initialized guard.
        /// </summary>
        private static NZApplication instance;

        //==============================================================================
        // Behavior
        //==============================================================================
        private void LoadPresets()
        {
            // Presets load only when shared data exists and has simulation switched on; the
            // platform check in Awake adds the editor-only condition.
            if (NZSharedData.instance == null || !NZSharedData.instance.useSimulation) return;

            NZDebug.Verbose("[Claim Lock]");
            // The path is relative to the process working directory. The file must hold a JSON
            // array of string-to-string objects, and each object needs both "uri" and "response"
            // keys, otherwise the indexer throws.
            var s = System.IO.File.ReadAllText("Assets/Valrinor/Editor/ValrinorPresets.json");
            var p = NZJson.JsonToObject<Dictionary<string, string>[]>(s);
            NZDebug.Verbose(s);
            foreach (var opt in p)
            {
                // Registers the canned response text for its URI with TestEnv, one call per array
                // entry, in file order.
                TestEnv.DefineResponse(opt["uri"], opt["response"]);
            }
            NZDebug.Verbose("[Unclaim Lock]");
        }
        
        
        void Awake()
        {
            NZDebug.Verbose("NZApplication::Awake");
            // The static flag means only the first Awake in the process does setup. Later
            // instances, and the explicit sdk.Awake() call after AddComponent, only log.
            if (!initialized) {
                initialized = true;
                instance = this;


                // Start Mock Servers.
                NZMock.Initialize();


                // The threaded callback can fire on any thread. Only LogType.Exception entries are
                // forwarded, with empty logTypeVersion and source. The stack trace is cut to 196
                // characters, so a 500-character trace sends characters 0–195.
                Application.RegisterLogCallbackThreaded((condition, stackTrace, type) =>
                {
                    if (stackTrace != null && stackTrace.Length > 196)
                        stackTrace = stackTrace.Substring(0, 196);
                    if (type == LogType.Exception) {
                        NZDebug.Debug("UnhandledException : " + condition);
                        var logType = "unityClientCrash";
                        var logTypeVersion = "";
                        var source = "";
                        var detail = new Dictionary<string, object>();
                        detail.Add("exception", condition);
                        detail.Add("trace", stackTrace);
                        NZLogBucket.WriteBasicLogForException(logType, logTypeVersion, source, detail);
                    }
                });
                // Shared data must be loaded before the switch below, which reads its configured
                // debug level.
                NZSharedData.LoadSharedData(true);

                if (NZSharedData.instance == null)  NZDebug.Error("NZSharedData -> null");
                // Maps the configured level onto NZDebug.logLevel; an unlisted value, or missing
                // shared data, leaves the current level unchanged.
                if (NZSharedData.instance != null)
                switch (NZSharedData.instance.configuration.debugLevel)
                {
                    case NZConfiguration.NZDebugLevel.Verbose:
                        NZDebug.logLevel = NZDebug.LogLevel.VERBOSE;
                        break;
                    case NZConfiguration.NZDebugLevel.Debug:
                        NZDebug.logLevel = NZDebug.LogLevel.DEBUG;
                        break;
                    case NZConfiguration.NZDebugLevel.Error:
                        NZDebug.logLevel = NZDebug.LogLevel.ERROR;
                        break;
                    case NZConfiguration.NZDebugLevel.None:
                        NZDebug.logLevel = NZDebug.LogLevel.NONE;
                        break;
                }
                NZDebug.Debug("ValrinorSDK::DebugLevel -> " + NZDebug.logLevel.ToString());

                // The broker and ID provider are initialized here. Because the static entry points
                // call CreateNZSdkObject before sending, this setup runs ahead of their first
                // request.
                InterfaceBroker.Initialize();
                IntegratedIDProvider.Initialize();

                NZDebug.Verbose("Start SDK");

                // Editor platforms only; LoadPresets still returns early unless simulation is
                // enabled.
                if (Application.platform == RuntimePlatform.WindowsEditor ||
                    Application.platform == RuntimePlatform.OSXEditor)
                {
                    NZDebug.Verbose("Simulation mode");

                    LoadPresets();
                }

            }
            
        }

        void OnEnable()
        {
            // Created once, on the main thread, because OnEnable is a Unity callback. The captured
            // thread id lets the manager tell main-thread work apart.
            if (asyncManager == null)
            {
                asyncManager = new NZAsyncManager();
                NZAsyncManager.mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            }
            // A new coroutine is started every time the component is enabled.
            StartCoroutine(asyncManager.MainThreadActionCoroutine());
            NZDebug.Verbose("NZSdk::OnEnable");
        }

        void OnDisable()
        {
            // Disabling the SDK object is reported as an error; nothing else is undone here.
            NZDebug.Error("Error - NZSdk object disabled.");
        }

        void OnApplicationQuit()
        {
            NZDebug.Verbose("OnApplicationQuit");
            asyncManager.OnDisable();
        }

        //==============================================================================
        // Static Methods
        //==============================================================================
        internal static void CreateNZSdkObject()
        {
            // Parameterless form always clears the listeners.
            CreateNZSdkObject(true);
        }
        /// <summary>
        /// The listener removal runs before the existence check, so it also happens when the object
        /// already exists. The permission calls pass false to keep registered game-server and push
        /// listeners.
        /// </summary>
        internal static void CreateNZSdkObject(bool removeHandlers = true)
        {
            if (removeHandlers) {
                NZGameServer.UnregisterGameServerMessageListeners();
                NZGameServer.UnregisterConnectionListeners();
                NZSession.UnregisterOnlinePushListeners();
            }
            // FindObjectOfType only sees active objects, so an existing but inactive NZApplication
            // does not stop a new one from being created.
            if (GameObject.FindObjectOfType<NZApplication>() != null) return;

            var o = new GameObject("NZSdk");
            var sdk = o.AddComponent<NZApplication>();
            
            // AddComponent already runs Awake on an active object; this second call hits the
            // initialized guard and only logs.
            sdk.Awake();
        }

        /// <summary>
        /// Sends the initialize request with no body and no parser; the value Request returns is
        /// not used here.
        /// </summary>
        public static void Initialize()
        {
            CreateNZSdkObject();
            InterfaceBroker.Request(
                uri: "Valrinor://Application.initialize",
                request: () =>
                {
                    return null;
                });
        }

        /// <summary>
        /// Core of every Start overload. The parser turns the response plus locally stored IdP
        /// state into a single "is authorized" bool.
        /// </summary>
        static NZResult<bool> Start()
        {


            return InterfaceBroker
                .Request(
                    uri: "Valrinor://Application.start",
                    request: () =>
                    {
                        return null;
                    },
                    parser: (int code, string description, Dictionary<string, object> contents) =>
                    {
                        // Test mode forces verbose logging whatever the configured level. It is
                        // checked before the result code, so it applies even on failure.
                        if (contents.ContainsKey("isTestMode") && (bool)contents["isTestMode"])
                        {
                            NZDebug.logLevel = NZDebug.LogLevel.VERBOSE;
                            NZDebug.Warning("isTestMode -> True");
                        }

                        if (code == NZResult.NZResultCode.Success) {
                            // On success, the exception-log percentage is refreshed before
                            // authorization is decided, and "isAuthorized" must then be present in
                            // the response.
                            NZLogBucket.UpdateExceptionLogPerc();

                            var isAuthorized = (bool)contents["isAuthorized"];

                            var idpAccount = NZAuth.idpAccount;
                            // GetString with a null default yields null when the key was never
                            // saved. That null takes the final else branch and returns the
                            // server's isAuthorized as-is.
                            var lastIdpCode = (string)PlayerPrefs.GetString("NZ_LastIdpCode", null);
                            NZDebug.Verbose("isAuthorized : " + isAuthorized.ToString() + " / idpAccountIsNull : " + (idpAccount == null ));
                            if (lastIdpCode == null)
                                NZDebug.Verbose("NZLastIdpCode -> null.");
                            else
                                NZDebug.Verbose($"NZLastIdpCode -> |{lastIdpCode}|");

                            // A stored empty code with no IdP account means "not signed in" and
                            // returns false whatever the server reported.
                            if (lastIdpCode == "" && idpAccount == null) {
                                return false;
                            } else if (lastIdpCode != null && IntegratedIDProvider.IsIntegrated(lastIdpCode)) {
                                // Trying to authorize by last known IdP.
                                NZAuth.unityAccount = IntegratedIDProvider.Create(lastIdpCode);
                                // A last IdP code that is known to the integrated provider
                                // rebuilds a Unity-side account from it. If that account is
                                // authorized, its idpCode, accessToken and userId are packed into
                                // an NZIdpAccount and passed to NZAuth.Authorize.
                                if (NZAuth.unityAccount != null && NZAuth.unityAccount.isAuthorized) {
                                    var account = new NZIdpAccount(new Dictionary<string, object>() {
                                        { "idpCode", NZAuth.unityAccount.idpCode },
                                        { "accessToken", NZAuth.unityAccount.accessToken },
                                        { "userId", NZAuth.unityAccount.userId }
                                    });
                                    var authResult = NZAuth.Authorize(account);
                                    if (authResult.isSuccess) {
                                        return true;
                                    } else {
                                        NZDebug.Verbose("NZApplication::Start - Authorize failed (" + authResult.code + ")");
                                        // Only NotAuthorized clears the stored Unity account;
                                        // other failure codes keep it for a later attempt and
                                        // still return false.
                                        if (authResult.code == NZResult.NZResultCode.NotAuthorized)
                                            NZAuth.ResetUnityAccount();
                                        return false;
                                    }
                                } else {
                                    NZDebug.Verbose("NZApplication::Start - unityAccount not authorized");
                                    // The recreated account was not authorized, so it is dropped
                                    // rather than kept.
                                    NZAuth.unityAccount = null;
                                    return false;
                                }
                            } else {
                                return isAuthorized;
                            }
                        } else {
                            return false;
                        }
                    })
                .Acquire(false);
        }

        /// <summary>
        /// Blocking form: the outcome goes back as the NZResult, and the parsed bool goes out
        /// through isAuthorized.
        /// </summary>
        public static NZResult Start(out bool isAuthorized)
        {
            CreateNZSdkObject();
            NZResult<bool> x = Start();
            isAuthorized = x.content;
            return x;
        }

        /// <summary>
        /// Runs the blocking Start on a worker through Async.RunAsync and passes the
        /// NZResult&lt;bool&gt; to the callback.
        /// </summary>
        public static void Start(Action<NZResult<bool>> callback)
        {
            CreateNZSdkObject();
            Async.RunAsync(
                worker: () =>
                {
                    return Start();
                },
                callback: callback);
        }

        /// <summary>
        /// Same as the previous overload; the only difference is the callback signature.
        /// </summary>
        public static void Start(Action<NZResult, bool> callback)
        {
            CreateNZSdkObject();
            Async.RunAsync(
                worker: () =>
                {
                    return Start();
                },
                callback: callback);
        }

        /// <summary>
        /// With a Unity account, it is refreshed first. If still authorized, its credentials go to
        /// the account-based resume; otherwise NZAuth.Unauthorize runs. Either way the result goes
        /// both into the returned future and to the callback. Without a Unity account, it falls
        /// back to a plain resume request.
        /// </summary>
        private static Future<NZResult> _Resume(Action<NZResult> callback)
        {
            if (NZAuth.unityAccount != null) {
                var ft = new Future<NZResult>();
                NZAuth.unityAccount.Refresh(isAuthorized =>
                {
                    if (isAuthorized) {
                        var idpAccount = new NZIdpAccount(new Dictionary<string, object>() {
                            { "idpCode", NZAuth.unityAccount.idpCode },
                            { "accessToken", NZAuth.unityAccount.accessToken },
                            { "userId", NZAuth.unityAccount.userId }
                        });
                        // The inner future is discarded; its result reaches ft only through this
                        // callback.
                        _Resume(idpAccount, result =>
                        {
                            // Mirrors Start: only NotAuthorized clears the Unity account.
                            if (result.code == NZResult.NZResultCode.NotAuthorized)
                                NZAuth.ResetUnityAccount();
                            ft.Produce(result);
                            if (callback != null)
                                callback(result);
                        });
                    } else {
                        NZAuth.Unauthorize(result =>
                        {
                            if (callback != null)
                                callback(result);
                            ft.Produce(result);
                        });
                    }
                });
                return ft;
            } else return InterfaceBroker.RequestAsync(
                uri: "Valrinor://Application.resume",
                request: () =>
                {
                    return null;
                },
                callback: callback);
        }

        public static NZResult Resume()
        {
            // Blocking resume: passes no callback and waits on the future.
            return _Resume(null).Acquire(false);
        }

        public static void Resume(Action<NZResult> callback)
        {
            _Resume(callback);
        }

        private static Future<NZResult> _Resume(NZIdpAccount account, Action<NZResult> callback)
        {
            return InterfaceBroker
                .RequestAsync(
                    uri: "Valrinor://Application.resume",
                    request: () =>
                    {
                        // The request body nests the account's dictionary form under "account".
                        var rsp = new Dictionary<string, object>();
                        rsp.Add("account", account.AsDictionary());
                        return rsp;
                    },
                    callback: callback);
        }

        public static NZResult Resume(NZIdpAccount account)
        {
            // Blocking form; unlike Resume(), it calls Acquire(true).
            return _Resume(account, null).Acquire(true);
        }

        public static void Resume(NZIdpAccount account, Action<NZResult> callback)
        {
            _Resume(account, callback);
        }

        private static Future<NZResult> _Pause(Action<NZResult> callback)
        {
            return InterfaceBroker
                .RequestAsync(
                    uri: "Valrinor://Application.pause",
                    request: () =>
                    {
                        return null;
                    },
                    callback: callback);
        }

        public static NZResult Pause()
        {
            // Blocking pause: waits on the pause request and returns its result.
            return _Pause(null).Acquire(true);
        }

        public static void Pause(Action<NZResult> callback)
        {
            // Any exception raised while sending the request is swallowed. The request's own
            // result goes to an empty handler.
            try {
                _Pause(_ => { });
            } catch (Exception) {}
            // The callback always receives Success, straight after sending; it does not wait on
            // the request's future or its result.
            callback(NZResult.Create(NZResult.NZResultCode.Success));
        }

        /// <summary>
        /// Sends one permission name. The result is true only when the code is Success and
        /// "granted" is true. This form does not call CreateNZSdkObject.
        /// </summary>
        public static NZResult<bool> RequestPermission(string permission)
        {
            return InterfaceBroker
                .Request(
                    uri: "Valrinor://Application.requestPermission",
                    request: () =>
                    {
                        var rsp = new Dictionary<string, object>();
                        rsp.Add("permission", permission);
                        return rsp;
                    },
                    parser: (int code, string description, Dictionary<string, object> content) =>
                    {
                        if (code == NZResult.NZResultCode.Success)
                            return (bool)content["granted"];
                        else return false;
                    })
                .Acquire(false);
        }

        public static void RequestPermission(string permission, Action<NZResult<bool>> callback)
        {
            // Unlike the list-based forms below, this callback form does not call
            // CreateNZSdkObject, so an SDK object must already exist.
            Async.RunAsync(
                worker: () =>
                {
                    return RequestPermission(permission);
                },
                callback: callback);
        }

        /// <summary>
        /// Sends the whole list under "permissions" and gets back a single "granted" bool covering
        /// all of them.
        /// </summary>
        static NZResult<bool> RequestPermissions(List<string> permissions)
        {
            return InterfaceBroker
                .Request(
                    uri: "Valrinor://Application.requestPermissions",
                    request: () =>
                    {
                        var rsp = new Dictionary<string, object>();
                        rsp.Add("permissions", permissions);
                        return rsp;
                    },
                    parser: (int code, string description, Dictionary<string, object> content) =>
                    {
                        if (code == NZResult.NZResultCode.Success)
                            return (bool)content["granted"];
                        else return false;
                    })
                .Acquire(false);
        }

        public static void RequestPermissions(List<string> permissions, Action<NZResult<bool>> callback)
        {
            // Passing false makes sure the SDK object exists while leaving existing listeners
            // registered.
            CreateNZSdkObject(false);
            Async.RunAsync(
                worker: () =>
                {
                    return RequestPermissions(permissions);
                },
                callback: callback);
        }

        /// <summary>
        /// Same request and parse shape as RequestPermissions, sent to the checkPermissions URI.
        /// </summary>
        static NZResult<bool> CheckPermissions(List<string> permissions)
        {
            return InterfaceBroker
                .Request(
                    uri: "Valrinor://Application.checkPermissions",
                    request: () =>
                    {
                        var rsp = new Dictionary<string, object>();
                        rsp.Add("permissions", permissions);
                        return rsp;
                    },
                    parser: (int code, string description, Dictionary<string, object> content) =>
                    {
                        if (code == NZResult.NZResultCode.Success)
                            return (bool)content["granted"];
                        else return false;
                    })
                .Acquire(false);
        }

        public static void CheckPermissions(List<string> permissions, Action<NZResult<bool>> callback)
        {
            // Like RequestPermissions, keeps listeners and runs the blocking check on a worker.
            CreateNZSdkObject(false);
            Async.RunAsync(
                worker: () =>
                {
                    return CheckPermissions(permissions);
                },
                callback: callback);
        }

        //==============================================================================
        // Message Delegate
        //==============================================================================
        public void OnResponse(string message)
        {
            // Both response entry points forward the raw message unchanged to
            // InterfaceBroker.NotifyResponse; they differ only in their log prefix.
            NZDebug.Verbose("NZSdk::OnResponse : " + message);
            InterfaceBroker.NotifyResponse(message);
        }
        public void OnResponseV1(string message)
        {
            NZDebug.Verbose("NZSdk::OnResponseV1 : " + message);
            InterfaceBroker.NotifyResponse(message);
        }

    }

}
