using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Assertions;
using Ionic.Zlib;

// Unity wrapper around Glow Unity SDK
// Provides access to information via Unity-style
// APIs, typed enums, structs, etc.
public class GlowAPI : MonoBehaviour {
    
    // Hardcoded value of GLOW_UNITY_SDK_API_VERSION
    // in the native API header. Used to catch some unexpected
    // SDK version mismatches.
    private const int GLOW_UNITY_SDK_API_VERSION_FIRST = 1;
    private const int GLOW_UNITY_SDK_API_VERSION_CLIENT_LIST = 2;
    private const int GLOW_UNITY_SDK_API_VERSION_MULTI_SCREEN = 3;
    /// <summary>
    /// Must equal the newest of the versions above. Start compares the reported version against
    /// these values to decide which features to enable.
    /// </summary>
    private const int GLOW_UNITY_SDK_API_VERSION = 3;
    
    // Name of SDK library we are linking to
    private const string GLOW_UNITY_SDK_LIBRARY = "GlowUnitySDK";

    // Interop methods provided by the Glow Unity SDK DLL
    
    [DllImport(GLOW_UNITY_SDK_LIBRARY)]
    private static extern int glow_unity_sdk_get_version();
    
    [DllImport(GLOW_UNITY_SDK_LIBRARY)]
    private static extern IntPtr glow_unity_sdk_begin();
    
    [DllImport(GLOW_UNITY_SDK_LIBRARY)]
    private static extern int glow_unity_sdk_get_n_touches(IntPtr ctx);
    
    [DllImport(GLOW_UNITY_SDK_LIBRARY)]
    private static extern void glow_unity_sdk_get_touch(IntPtr ctx, int index, 
        out uint clientId, out uint fingerId, out float positionX, out float positionY);

    [DllImport(GLOW_UNITY_SDK_LIBRARY)]
    private static extern int glow_unity_sdk_get_n_clients(IntPtr ctx);
    
    [DllImport(GLOW_UNITY_SDK_LIBRARY)]
    private static extern IntPtr glow_unity_sdk_get_client_id(IntPtr ctx, int index);

    [DllImport(GLOW_UNITY_SDK_LIBRARY)]
    private static extern IntPtr glow_unity_sdk_get_client_api_url(IntPtr ctx);

    [DllImport(GLOW_UNITY_SDK_LIBRARY)]
    private static extern void glow_unity_sdk_end(IntPtr ctx);

    [DllImport(GLOW_UNITY_SDK_LIBRARY)]
    private static extern void glow_unity_sdk_set_multiscreen_mask(uint mask);

    [DllImport(GLOW_UNITY_SDK_LIBRARY)]
    private static extern uint glow_unity_sdk_get_multiscreen_mask();
    
    // Initialized on creation
    private bool available;              // True if we were able to load the SDK library & it's compatible
    private bool clientListAvailable;    // True if we were able to load the Client List
    private bool multiScreenAvailable;   // True if the multiscreen API is available
    
    // Updated every Update()
    private List<Touch> touches;
    private List<Client> clients;
    private string clientName = string.Empty;
    private string clientServiceId = string.Empty;
    private string clientAPIBaseURL;
    
    
    // Queries the SDK version and the client API base URL
    private void Start() {
        
        available = false;
        clientListAvailable = false;
        touches = new List<Touch>();
        clients = new List<Client>();
        clientAPIBaseURL = string.Empty;

        // Query the Glow Unity SDK to initialize
        // itself and get back some structural information
        try {
            int ver = glow_unity_sdk_get_version();
            Debug.LogFormat ("Found Glow Unity SDK API version: {0}", ver);
            if (ver == GLOW_UNITY_SDK_API_VERSION) {
                available = true;
                clientListAvailable = true;
                multiScreenAvailable = true;
            } else if (ver == GLOW_UNITY_SDK_API_VERSION_CLIENT_LIST) {
                available = true;
                clientListAvailable = true;
                multiScreenAvailable = false;
            } else if (ver == GLOW_UNITY_SDK_API_VERSION_FIRST) {
                available = true;
                clientListAvailable = false;
                multiScreenAvailable = false;
            } else {
                // Newer version where we don't know what's supported. Be optimistic.
                Debug.LogWarningFormat("Glow Unity SDK API version mismatch: {0} (expected {1})", ver, GLOW_UNITY_SDK_API_VERSION);
                // Any reported version other than 1, 2 or 3, lower ones included, enables every
                // feature.
                available = true;
                clientListAvailable = true;
                multiScreenAvailable = true;
            }
            IntPtr ctx = IntPtr.Zero;
            try {

                ctx = glow_unity_sdk_begin();
                try {
                    IntPtr client_api_base_url = glow_unity_sdk_get_client_api_url(ctx);
                    // If the URL lookup throws, the error is swallowed and ClientAPIBaseURL stays
                    // empty.
                    clientAPIBaseURL = Marshal.PtrToStringAuto(client_api_base_url);
                } catch (Exception) {}
            
            } finally {
                // Runs on every path so each begin is paired with an end, even when begin threw
                // and ctx is still IntPtr.Zero.
                glow_unity_sdk_end(ctx);
            }
        } catch (DllNotFoundException e) {
            // Only a missing library is caught. All feature flags then stay false, so Update does
            // nothing.
            Debug.LogWarningFormat("Could not find SDK library: {0}", e);
        }
    }
    
    // True if API is available, useful for making the API
    // no-op in standalone builds
    public bool Available {
        get { return available; }
    }

    // Is the client list sdk feature available natively?
    public bool ClientListAvailable {
        get { return clientListAvailable; }
    }

    public bool MultiScreenAvailable {
        get { return multiScreenAvailable; }
    }

    // Expose version to C# level
	public int Version {
		// Returns the version this wrapper was built against, not the one the library reported in
		// Start.
		get { return GLOW_UNITY_SDK_API_VERSION; }
	}
	
    // Setup by the calls at boot
    public string ClientAPIBaseURL {
        get { return clientAPIBaseURL; }
    }

    public uint MultiscreenMask {
        get {
            // Without the multiscreen API this reports every bit set, and the setter does nothing.
            return multiScreenAvailable ? glow_unity_sdk_get_multiscreen_mask() : UInt32.MaxValue;
        }
        set {
            if (multiScreenAvailable) {
                glow_unity_sdk_set_multiscreen_mask(value);
            }
        }
    }

    // Touches that have occurred since the last frame
    // Events are updated once per frame
    public ReadOnlyCollection<Touch> Touches {
        // The wrapper shows the list as it was when read. Update swaps in a new list rather than
        // editing it, so a collection fetched earlier keeps that frame's touches.
        get { return touches.AsReadOnly(); }
    }

    public class Touch {
        public readonly uint clientId;
        public readonly uint fingerId;
        public readonly Vector2 position;
        
        public Touch(uint clientId, uint fingerId, Vector2 position) {
            this.clientId = clientId;
            this.fingerId = fingerId;
            this.position = position;
        }
    }
    
    private void Update() {
        if (Available) {
            IntPtr ctx = IntPtr.Zero;
            try {
                
                // Create new list of touches
                List<Touch> new_touches = new List<Touch>();
                
                // Touches are gathered into a fresh list and published only once complete, so
                // readers never see a partial frame.
                ctx = glow_unity_sdk_begin();
                
                int n_touches = glow_unity_sdk_get_n_touches(ctx);
                for (int i = 0; i < n_touches; ++i) {
                    uint clientId;
                    uint fingerId;
                    float visionOffsetX, visionOffsetY;
                    glow_unity_sdk_get_touch(ctx, i, out clientId, out fingerId, out visionOffsetX, out visionOffsetY);
                    new_touches.Add(new Touch(clientId, fingerId, new Vector2(visionOffsetX, visionOffsetY)));
                }
                
                // Publish Touches
                touches = new_touches;
                
                if (clientListAvailable) {
                    // Create new list of clients
                    List<Client> new_clients = new List<Client>();

                    // Process clients
                    int n_clients = glow_unity_sdk_get_n_clients(ctx);
                    // The client list is rebuilt every frame, and its order comes from the
                    // library's index order.
                    for (int i = 0; i < n_clients; ++i) {
                        IntPtr id = glow_unity_sdk_get_client_id(ctx, i);
                        new_clients.Add(new Client(Marshal.PtrToStringAuto(id)));
                        // Only a change in the first client's id starts a profile lookup. If the
                        // list becomes empty, the old id and name are kept.
                        if (i == 0 && clientServiceId != new_clients[0].clientServiceId) {
                            clientServiceId = new_clients[0].clientServiceId;
                            // Lookups are not cancelled, so a quick id change can leave two
                            // requests running, and whichever finishes last sets the name.
                            StartCoroutine(UpdateClientName());
                        }
                    }

                    // Publish
                    clients = new_clients;
                }

            } finally {
                glow_unity_sdk_end(ctx);
            }
        }
    }
    
    // The name of the first client, if any
    public string ClientName {
        get { return GetFirstClientName(); }
    }

    private System.Collections.IEnumerator UpdateClientName() {
        // An empty id sends no request.
        if (clientServiceId != string.Empty) {
            string url = (Environment.GetEnvironmentVariable("GLOW_PROFILES_URL") ?? "https://api.prod.hatch.live/client-api/1/public/profiles/") + clientServiceId;
            WWW www = new WWW(url);
            yield return www;
            // On a network error nothing is logged, and the previous name is kept.
            if (string.IsNullOrEmpty(www.error)) {
                var result = ZSimpleJson.DeserializeObject<Dictionary<string, object>>(www.text);
                if (result != null && result.ContainsKey("nickname")) {
                    clientName = (string)result["nickname"];
                    // An empty nickname is stored but does not rename the user.
                    if (!string.IsNullOrEmpty(clientName)) {
                        GameManager.Instance.Settings.RenameUser(clientName);
                    }
                } else {
                    Debug.Log("Unable to find nickname in result: "+www.text);
                }
            }
        }
        yield return null;
    }

    public class Client {
        public readonly string clientServiceId;

        public Client(string clientServiceId) {
            this.clientServiceId = clientServiceId;
        }
    }

    public ReadOnlyCollection<Client> Clients {
        get { return clients.AsReadOnly(); }
    }

    private string GetFirstClientName() {
        return clientName;
    }
    
    // Combines two URL pieces, making sure the first doesn't end in a / and the second one doesn't start with one
    public static string CombineURL(string uri1, string uri2)
    {
        uri1 = uri1.TrimEnd('/');
        uri2 = uri2.TrimStart('/');
        return string.Format("{0}/{1}", uri1, uri2);
    }
    
}
