/*
 * Connects the game client to its server and turns each game action into a signed HTTP GET
 * request. Public entry points such as AutoLogin or BuyItem create a nested handler and pass it to
 * StartHandler. Each ObsavoCoroutineHandler then logs in through ConnectInternal when no session
 * key is held, builds its URL with GetRequestUrl, sends it via ObsavoRequestHandler and branches
 * on the returned ObsavoStatus. Successful responses carry either a full "data" snapshot or a
 * "patch" that ParseClientData merges into the cached ClientData. That cache's revision and a
 * per-session counter go out with later requests. The same singleton also holds the shared header
 * dictionary with the server cookie, the retry and force-update popups, analytics, push
 * registration, and the settings database download that runs when versions differ.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;


using SimpleJSON;
using Random = UnityEngine.Random; 
using Newtonsoft.Json.Linq;
using Connection;

using CymeVik.Net;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;

namespace ConnectionLayer.Obsavo
{
	/// <summary>
	/// Nested handlers reach this class through the static Obsavo property, so session key, player
	/// id, counter and cached client data are shared by every request that runs on it.
	/// </summary>
	public class ObsavoConnection : ConnectionManager
	{
		/// <summary>
		/// Sent as the os parameter of every login URL; the value does not depend on the platform
		/// the build runs on.
		/// </summary>
		public const string ClientOs = "android";
		
		private const string GoogleAPIProjectID = "YOUR_GCM_PROJECT_ID";
		private const string FacebookLoginScopeString = "user_about_me";
		/// <summary>
		/// PlayerPrefs key: OnPlayerIdChanged writes the current player id here, and
		/// InitAnalyticsIfNot reads it back on the next launch to seed LastPlayerId and the
		/// analytics user id.
		/// </summary>
		private const string PlayerPrefsLastUsedPlayerIDKey = "last_player_id";
		private const string PlayerPrefsLastServerHttpsUrl = "last_server_url";
		
		/// <summary>
		/// InitAnalyticsIfNot always gives this code to other platforms, and also to Android and
		/// iOS whenever ClientEnvironment is not Production.
		/// </summary>
		private const string GATrackingCodeSanbox = "YOUR_GA_TRACKING_CODE_SANDBOX";
		private const string GATrackingCodeAndroid = "YOUR_GA_TRACKING_CODE_ANDROID";
		private const string GATrackingCodeIOS = "YOUR_GA_TRACKING_CODE_IOS";
		
		private const string FlurryApiKeyAndroid = "YOUR_FLURRY_API_KEY";
		
		public bool ShowDebugLogs = false;
		
		public enum ServerPreset
		{
			Prod,
			Stage,
			Dev,
			Custom
		}
		
		public ServerPreset DebugServerPreset = ServerPreset.Dev;
		
		public const string DEV_HOST_HTTPS 	= "HTTP://dev.server.example";
		public const string DEV_HOST_HTTP 	= "HTTP://dev.server.example";
		
		public const string PROD_HOST_HTTPS 	= "HTTPS://prod.server.example:443";
		public const string PROD_HOST_HTTP 		= "HTTP://prod.server.example:80";
		
		public const string STAGE_HOST_HTTPS 	= "HTTP://stage.server.example";
		public const string STAGE_HOST_HTTP 	= "HTTP://stage.server.example";
		
		/// <summary>
		/// Static and shared: login endpoints (guest, reg, auth, fb_auth) are built on
		/// HTTPS_HOST_URL, while every signed game request, including the refresh after login, goes
		/// to HTTP_HOST_URL.
		/// </summary>
		public static string HTTPS_HOST_URL 	= PROD_HOST_HTTPS;
		public static string HTTP_HOST_URL 		= PROD_HOST_HTTP;
		
		public string DebugCustomServerHttpsUrl = DEV_HOST_HTTPS;
		public string DebugCustomServerHttpUrl = DEV_HOST_HTTP;
		
		/// <summary>
		/// ProcessObsavoResponseHeaders lowercases response header names and values before
		/// comparing, so these constants must stay lowercase to match.
		/// </summary>
		public const string ObsavoCookieSetString 		= "set-cookie";
		/// <summary>
		/// Key under which SetCookie stores the received cookie in CurrentWwwHeaders for outgoing
		/// requests.
		/// </summary>
		private const string ObsavoCookieSendString	= "cookie";
		
		public const string ObsavoGZipEncodingHeader	= "content-encoding";
		public const string ObsavoGZipEncodingValue	= "gzip";
		
		public const string ObsavoContentTypeHeader 	= "content-type";
		/// <summary>
		/// Compared as a whole string, so a response typed "application/json" without the charset
		/// part does not count as JSON.
		/// </summary>
		public const string ObsavoContentTypeJsonValue	= "application/json; charset=utf-8";
		
		/// <summary>
		/// -1 means no client data is held. The login refresh then omits the revision parameter so
		/// the server sends a full snapshot; the other handlers send the value as is, e.g.
		/// revision=-1.
		/// </summary>
		private int ClientDataRevision = -1;
		/// <summary>
		/// Server clock minus local clock, updated on every ParseClientData call; it is a zero
		/// TimeSpan until the first server response is parsed.
		/// </summary>
		private TimeSpan LastServerDateTimeDiff;
		/// <summary>
		/// Last known client state. A "data" token replaces it and a "patch" token modifies it, and
		/// it survives DropConnection(false) so a reconnect can go on patching.
		/// </summary>
		private JToken ClientData = null;
		
		/// <summary>
		/// GetWwwHeaders returns this by reference and SetCookie changes it, so a cookie received
		/// on one response is present on the next request that uses the dictionary. The
		/// Accept-Encoding entry lets the server answer with gzip, which
		/// ProcessObsavoResponseHeaders unpacks.
		/// </summary>
		private Dictionary<string, string> CurrentWwwHeaders = new Dictionary<string, string>() {
			{ "Accept-Encoding", "gzip,deflate" }
		};
		
		
		
		public bool ResetAccount = false;
		
		/// <summary>
		/// ShowRetryPopup toggles this object, and OnRetryButtonClick is the method that ends the
		/// wait it starts.
		/// </summary>
		public GameObject RetryPopup;
		public GameObject ForceUpdatePopup;
		
		/// <summary>
		/// Hidden at start and shown only while LoadSettingsDb downloads the settings archive.
		/// </summary>
		public ConnectionDownloadingIndicator DownoadingInProgress;
		
		public GoogleAnalyticsV3 GATracker;
		
		public FacebookManager FBManager;
		
		
		/// <summary>
		/// Casts the base singleton, so it throws InvalidCastException if
		/// ConnectionManager.Instance holds another subclass. Nested handlers go through it for all
		/// shared state.
		/// </summary>
		public static ObsavoConnection Obsavo
		{
			get
			{
				return (ObsavoConnection)ConnectionManager.Instance;
			}
		}
		
		/// <summary>
		/// InitAnalyticsIfNot runs before the start event, so LastPlayerId already holds the id
		/// saved in PlayerPrefs when it becomes that event's label.
		/// </summary>
		protected override void OnStart()
		{
			base.OnStart ();
			
			// Routes uncaught exceptions from anywhere to LogCallback. The matching unsubscribe in
			// OnDestroy keeps the static event from holding a destroyed instance.
			Application.logMessageReceived += LogCallback;
			
			InitAnalyticsIfNot();
			
			DownoadingInProgress.ShowProgress(false, 0f, string.Empty);
			LocalNotification.Initialize();
			
			SetupGCM();

			Analytics.FlurryAndroid.Init(FlurryApiKeyAndroid);
			Analytics.FlurryAndroid.OnStartSession();
			
			DebugLog(false, "Application did start.");
			LogEvent("Application", "Start", LastPlayerId, 0);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Application.logMessageReceived -= LogCallback;
		}
		
		/// <summary>
		/// Non-null exactly while a session exists (see Connected). Holds the UTF-8 bytes of the
		/// server's session_key and serves as the HMAC key in GetSignature.
		/// </summary>
		public byte[] SessionKey {
			get;
			private set;
		}
		
		public string PlayerId {
			get;
			private set;
		}
		
		/// <summary>
		/// Reset to 0 by SetConnectionInfo and DropConnection.
		/// </summary>
		private int requestsCounter = 0;

		/// <summary>
		/// Pre-increments on every read, so each read consumes a number: after login the first URL
		/// carries key=1 and the next key=2. Reading it anywhere else, even for logging, shifts the
		/// sequence the requests send.
		/// </summary>
		public int RequestsCounter {
			get { return ++requestsCounter; }
		}

		/// <summary>
		/// Set only at the end of a successful LoadSettingsDb; it keeps its default when the
		/// server's version already matched.
		/// </summary>
		public int CurrentDBVersion {
			get;
			private set;
		}
		
		public bool Connected {
			get {
				return SessionKey != null;
			}
		}
		
		/// <summary>
		/// Starts a fresh session. The key bytes and player id are stored and the counter restarts
		/// so the next URL sends key=1. OnPlayerIdChanged then updates the analytics user id and
		/// the saved last player id.
		/// </summary>
		public void SetConnectionInfo(string sessionKeyString, string playerId)
		{
			SessionKey = System.Text.Encoding.UTF8.GetBytes(sessionKeyString);
			PlayerId = playerId;
			requestsCounter = 0;

			OnPlayerIdChanged();
		}
		
		/// <summary>
		/// Ends the session. With dropClientData false the cached ClientData and its revision
		/// survive, so a reconnect during a request resumes patching; true forces the next refresh
		/// to ask for a full snapshot. Both paths call OnPlayerIdChanged with a null id.
		/// </summary>
		public void DropConnection(bool dropClientData)
		{
			SessionKey = null;
			PlayerId = null;
			requestsCounter = 0;
			
			if (dropClientData)
			{
				ClientDataRevision = -1;
				ClientData = null;
			}

			OnPlayerIdChanged();
		}
		
		/// <summary>
		/// Returns false when the response has neither data nor a base to patch, when a patch
		/// fails, or when the player cannot be deserialized. Returns true when data was applied or
		/// when the response carried nothing to change.
		/// </summary>
		public bool ParseClientData(JToken serverResponse)
		{
			// Runs before any other check, so the clock offset is refreshed even when the rest
			// fails. A missing or unparsable "time" throws here, outside the try block below.
			DateTime serverTime = DateTime.Parse(serverResponse["time"].Value<string>());
			// Example: server time 12:00:05 and local time 12:00:00 give +5 s, and GetServerTime
			// then reports local time plus 5 s.
			LastServerDateTimeDiff = serverTime - DateTime.Now;
			
			// The false argument makes SelectToken return null for a missing token instead of
			// throwing.
			JToken data = serverResponse.SelectToken("data", false);
			if (data != null)
			{
				// A full snapshot replaces the cache without any check of its revision.
				ClientData = data;
			}
			else
			{
				// A patch needs an earlier snapshot to apply to; without one the response cannot
				// be used.
				if (ClientData == null)
				{
					DebugLog(true, "Where is no 'data' token in server's response!");
					return false;
				}
				
				JToken patch = serverResponse.SelectToken("patch", false);
				if (patch == null)
				{
					// Nothing to merge: the cache, the revision and the player stay as they were,
					// and the call counts as success.
					return true;
				}
				
				// Passed by ref, so ApplyPatch can replace the root token as well as change it in
				// place.
				if (!ObsavoJsonPatch.ApplyPatch(ref ClientData, patch))
				{
					DebugLog(true, "Failed to patch ClientData!");
					return false;
				}
			}
			
			try
			{				
				// Read first, so a missing or non-integer revision throws before the player is
				// touched.
				int ReceivedClientDataRevision = ClientData["revision"].Value<int>();
				
				JToken playerData = ClientData["player"];
				PlayerInfo.DeserializePlayer(playerData);
				
				// Committed only after the player deserialized, so later requests send the
				// revision of data the game actually loaded. If deserializing throws, ClientData
				// already holds the new tokens but the old revision is kept.
				ClientDataRevision = ReceivedClientDataRevision;
			}
			catch (Exception e)
			{
				Debug.LogError("Failed to deserialize player from json! Exception: " + e + "\nStackTrace: " + e.StackTrace);
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Returns the live dictionary rather than a copy, so later SetCookie calls change headers
		/// the caller already holds.
		/// </summary>
		public Dictionary<string, string> GetWwwHeaders()
		{
			if (CurrentWwwHeaders != null && CurrentWwwHeaders.ContainsKey(ObsavoCookieSendString))
			{
				DebugLog(false, "Cookies: <set>");
			}
			else
			{
				DebugLog(false, "Cookies: <empty>");
			}
			
			return CurrentWwwHeaders;
		}
		
		/// <summary>
		/// Keeps only the latest cookie value, overwriting any earlier one. If the dictionary was
		/// null it is recreated with just the cookie, without the Accept-Encoding entry.
		/// </summary>
		public void SetCookie(string value)
		{
			DebugLog(false, "Set Cookies");
			if (CurrentWwwHeaders == null)
			{
				CurrentWwwHeaders = new Dictionary<string, string>() {
					{ ObsavoCookieSendString, value }
				};
			}
			else
			{
				CurrentWwwHeaders[ObsavoCookieSendString] = value;
			}
		}
		

		
		#region Retry Mechanism
		/// <summary>
		/// The retry button sets this flag, showing or hiding the popup clears it, and
		/// WaitForRetryInternal polls it.
		/// </summary>
		bool DoRetry = false;
		
		public void OnRetryButtonClick()
		{
			DoRetry = true;
		}
		
		public void ShowRetryPopup(bool show)
		{
			// Clearing the flag here means a click made before the popup appears cannot end the
			// next wait early.
			DoRetry = false;
			RetryPopup.SetActive(show);
		}
		
		/// <summary>
		/// Hides the loader, shows the popup and checks DoRetry every 0.1 s with no time limit.
		/// After the click it restores the loader and waits 0.5 s more before the caller resends.
		/// </summary>
		private IEnumerator WaitForRetryInternal()
		{
			HideLoader();
			ShowRetryPopup(true);
			while (!DoRetry)
			{
				yield return new WaitForSeconds(0.1f);
			}
			ShowRetryPopup(false);
			ShowLoader();
			yield return new WaitForSeconds(0.5f);
		}
		
		/// <summary>
		/// Returned as a Coroutine so callers can yield return it inside their own coroutine and
		/// continue only once the user has chosen to retry.
		/// </summary>
		public Coroutine WaitForRetry()
		{
			return StartCoroutine(WaitForRetryInternal());
		}
		#endregion
		
		#region Force Update
		
		/// <summary>
		/// Holds the store link from a WRONG_VERSION reply until the user presses the update
		/// button.
		/// </summary>
		private class ForceUpdateInfo
		{
			public readonly string StoreUrl;
			public ForceUpdateInfo(string storeUrl)
			{
				StoreUrl = storeUrl;
			}
		}
		ForceUpdateInfo ReceivedForceUpdateInfo;
		
		private void ShowForceUpdatePopup()
		{
			ForceUpdatePopup.SetActive(true);
		}
		
		public void OnForceUpdateButtonClick()
		{
			// ReceivedForceUpdateInfo is set before the popup becomes active, so the popup's
			// button finds a link.
			Application.OpenURL(ReceivedForceUpdateInfo.StoreUrl);
		}
		
		/// <summary>
		/// Expects {"info": {"storeUrl": ...}}. Any missing token throws inside the try, is logged
		/// and leaves the popup hidden, while ConnectInternal still fails the connect with
		/// InternalError.
		/// </summary>
		private void ProcessForceUpdate(JToken serverResponse)
		{
			try
			{
				JToken info = serverResponse["info"];
				
				ReceivedForceUpdateInfo = new ForceUpdateInfo(info["storeUrl"].Value<string>());
				
				ShowForceUpdatePopup();
			}
			catch (Exception e)
			{
				Debug.LogError("Failed to parse Force Update message.\nException: " + e);
			}
		}
		
		#endregion // Force Update
		
		#region Google Analytics
		/// <summary>
		/// Last id given to analytics. It is seeded from PlayerPrefs, so a relaunch restores the
		/// previous user id before any login.
		/// </summary>
		private string LastPlayerId;
		
		/// <summary>
		/// Acts only when the id differs from LastPlayerId. Example: moving from "41" to "42" sets
		/// the analytics override to "42" and saves it. Dropping the connection passes a null id,
		/// which clears the override and is written to PlayerPrefs as well.
		/// </summary>
		protected void OnPlayerIdChanged()
		{
			if (PlayerId != LastPlayerId)
			{
				InitAnalyticsIfNot();
			
				if (string.IsNullOrEmpty(PlayerId))
				{
					GATracker.ClearUserIDOverride();
				}
				else
				{
					GATracker.SetUserIDOverride(PlayerId);
				}
				
				LastPlayerId = PlayerId;
				
				PlayerPrefs.SetString(PlayerPrefsLastUsedPlayerIDKey, PlayerId);
				PlayerPrefs.Save();
			}
		}
		
		private void LogCallback(string condition, string stackTrace, LogType type)
		{
			// Only exceptions are forwarded. The Debug.LogError below comes back through this
			// callback as LogType.Error, so it does not loop.
			if (type == LogType.Exception)
			{
				Debug.LogError("Uncaught exception: " + condition + " (type = " + type + ")\nStack trace: " + stackTrace); // Log it as an error so it's recorded
				// An exception can be logged before OnStart has set up analytics, so setup is done
				// on demand here.
				InitAnalyticsIfNot();
				GATracker.LogException(condition, true);
			}
		}
		
		private bool IsAnalyticsInitialized;
		
		/// <summary>
		/// Runs its body once per instance. Every analytics entry point calls it first, so
		/// whichever comes earliest does the setup. The flag is set at the top, so a call made
		/// during setup does not start it again.
		/// </summary>
		protected void InitAnalyticsIfNot()
		{
			if (!IsAnalyticsInitialized)
			{
				IsAnalyticsInitialized = true;
				
				// The stored id from the previous run becomes the analytics user id before any
				// login completes.
				LastPlayerId = PlayerPrefs.GetString(PlayerPrefsLastUsedPlayerIDKey, null);
				
				FBManager.ActivateApp();
				
				DebugLog(false, "Initializing GoogleAnalytics...");
				GATracker.otherTrackingCode = GATrackingCodeSanbox;
				// Production builds get per-platform codes; every other environment reports to the
				// sandbox code.
				GATracker.androidTrackingCode = ClientEnvironment == Enviroment.Production ? GATrackingCodeAndroid : GATrackingCodeSanbox;
				GATracker.IOSTrackingCode = ClientEnvironment == Enviroment.Production ? GATrackingCodeIOS : GATrackingCodeSanbox;
				GATracker.IOSTrackingCode = ClientEnvironment == Enviroment.Production ? GATrackingCodeIOS : GATrackingCodeSanbox;
				
				if (!string.IsNullOrEmpty(LastPlayerId))
				{
					GATracker.SetUserIDOverride(LastPlayerId);
				}
				GATracker.bundleVersion = ClientFullVersion;
				GATracker.StartSession();
			}
		}
		
		/// <summary>
		/// Skipped when analytics never started. Otherwise the stop event is queued, pending hits
		/// are sent, and then the session closes.
		/// </summary>
		protected void OnApplicationQuit()
		{
			if (IsAnalyticsInitialized)
			{
				GATracker.LogEvent("Application", "Stop", "AppQuit", 0);
				GATracker.DispatchHits();
				GATracker.StopSession();
			}
		}
		
		/// <summary>
		/// Unity calls this on both pause and resume, and the same event is logged for either value
		/// of pauseStatus.
		/// </summary>
		protected void OnApplicationPause(bool pauseStatus)
		{
			LogEvent("Application", "Pause", "AppPause", 0);
		}
		
		public override void LogScreen(string screenName)
		{
			InitAnalyticsIfNot();
			GATracker.LogScreen(screenName);
		}
		
		public override void LogEvent(string category, string action, string label = "", long value = 0)
		{
			InitAnalyticsIfNot();
			GATracker.LogEvent(category, action, label, value);
		}
		
		public override void LogPurchase(string transactionId, string productId, string category, float price, long quantity, string currencyCode)
		{
			InitAnalyticsIfNot();
            // productId fills both the SKU and the name arguments of LogItem.
            GATracker.LogItem(transactionId, productId, productId, category, price, quantity, currencyCode);
		}
		
		
		
		#endregion
		
		#region GCM Mechanism
		
		/// <summary>
		/// Appended as google_reg_id to each login URL built while it is set.
		/// </summary>
		private string GcmRegistrationId;
		
		/// <summary>
		/// A new non-empty id drops the session but keeps client data, so the next request logs in
		/// again and sends the new id. Clearing the id leaves the session alone.
		/// </summary>
		private void SetGCMRegistrationId(string registrationId)
		{
			if (GcmRegistrationId != registrationId)
			{
				if (!string.IsNullOrEmpty(registrationId))
				{
					DropConnection(false);
				}
				
				GcmRegistrationId = registrationId;
			}
		}
		
		/// <summary>
		/// Registration starts before the callbacks are set. Incoming messages and deletions are
		/// only logged.
		/// </summary>
		private void SetupGCM()
		{
			GCM.Initialize();

			// Set GCM Project ID
			GCM.Register(GoogleAPIProjectID);

			// Set callback handlers
			GCM.SetErrorCallback((errorId) => DebugLog(true, "GCM error: " + errorId));
			GCM.SetRegisteredCallback((registrationId) => { DebugLog(false, "Registered!!! " + registrationId); SetGCMRegistrationId(registrationId); });
			GCM.SetUnregisteredCallback((registrationId) => { DebugLog(false, "Unregistered!!! " + registrationId); SetGCMRegistrationId(null); });
			GCM.SetMessageCallback((table) => DebugLog(false, "GCM: message received: " + table));
			GCM.SetDeleteMessagesCallback((total) => DebugLog(false, "DeleteMessages!!! " + total));
		}
		
		#endregion // GCM Mechanism
		
		/// <summary>
		/// Builds the login URL for the current auth type on the HTTPS host. Example: a guest with
		/// a stored guest id yields
		/// "/guest?ver=...&amp;os=android&amp;abgroup=...&amp;locale=...&amp;guest_id=...",
		/// followed by google_reg_id when one is known.
		/// </summary>
		private string GetConnectRequestUrl(bool forceLinkThisGuest)
		{
			string url = null;
			
			switch (CurrentAuthType)
			{
				case ConnectionManager.AuthType.Guest:
					url = HTTPS_HOST_URL + string.Format("/guest?ver={0}&os={1}&abgroup={2}&locale={3}", ClientVersion, ClientOs, ABValues, CymeVik.Localization.LOCALE);
					if (!string.IsNullOrEmpty(CurrentGuestId))
					{
						url += "&guest_id=" + CurrentGuestId;
					}
					break;
					
				case ConnectionManager.AuthType.Email:
					// A user without an email account yet goes through /reg, which also carries
					// the guest id when one exists; an existing account goes through /auth.
					if (!CurrentHasEmailAccount)
					{
						// Email and password are URL-escaped before they are placed in the query.
						url = HTTPS_HOST_URL + string.Format("/reg?ver={0}&os={1}&abgroup={2}&locale={3}&email={4}&password={5}", ClientVersion, ClientOs, ABValues, CymeVik.Localization.LOCALE, WWW.EscapeURL(CurrentAccountName), WWW.EscapeURL(CurrentAccountPassword));
						if (!string.IsNullOrEmpty(CurrentGuestId))
						{
							url += "&guest_id=" + CurrentGuestId;
						}
					}
					else
					{
						url = HTTPS_HOST_URL + string.Format("/auth?ver={0}&os={1}&abgroup={2}&locale={3}&email={4}&password={5}", ClientVersion, ClientOs, ABValues, CymeVik.Localization.LOCALE, WWW.EscapeURL(CurrentAccountName), WWW.EscapeURL(CurrentAccountPassword));
					}
					break;
				
				case ConnectionManager.AuthType.Facebook:
					DebugLog(false, "fb login token received");
					url = HTTPS_HOST_URL + string.Format("/fb_auth?ver={0}&os={1}&abgroup={2}&locale={3}&access_token={4}", ClientVersion, ClientOs, ABValues, CymeVik.Localization.LOCALE, WWW.EscapeURL(CurrentFbToken));
					if (!string.IsNullOrEmpty(CurrentGuestId))
					{
						url += "&guest_id=" + CurrentGuestId;
						// force=1 is sent only together with a guest id; without a guest id,
						// forceLinkThisGuest has no effect.
						if (forceLinkThisGuest)
						{
							url += "&force=1";
						}
					}
					DebugLog(false, "fb login url prepared");
					break;
				
				default:
					// No URL is built for other types, so url stays null here.
					DebugLog(true, "Wrong auth type: " + CurrentAuthType);
					break;
			}
			
			
			// The push registration id is added for every auth type once it is known.
			if (!string.IsNullOrEmpty(GcmRegistrationId))
			{
				DebugLog(false, "Send registration id: " + GcmRegistrationId);
				url += "&google_reg_id=" + GcmRegistrationId;
			}
			
			return url;
		}
		
		
		#region Handling coroutines
		/// <summary>
		/// The last handler passed to StartHandler. OnHandlerFinished clears it only when the
		/// finishing handler is the same instance. Starting a second handler before the first ends
		/// overwrites it, and the first handler's finish report then only logs.
		/// </summary>
		private CoroutineHandlerBase CurrentHandler;
		
		/// <summary>
		/// Base for every signed game request. Subclasses supply GetRequestUrl and may override how
		/// a success or error response is read, while the sealed Process keeps one connect, send
		/// and retry loop for all of them.
		/// </summary>
		private abstract class ObsavoCoroutineHandler<T> : CoroutineHandler<T> where T : ConnectionHandlerContext
		{
			protected ObsavoCoroutineHandler()
			{
			}
			
			/// <summary>
			/// Called once per send attempt, after Process has made sure a session exists, so
			/// PlayerId, SessionKey and the counter are current. Every call consumes one counter
			/// value.
			/// </summary>
			protected abstract string GetRequestUrl(T context); 

			protected void DebugLog(bool asError, string message)
			{
				Obsavo.DebugLog(asError, message);
			}

			/// <summary>
			/// Pumps ConnectInternal by hand so each of its yields passes through this coroutine.
			/// The login handlers override it to set the auth state first.
			/// </summary>
			protected virtual IEnumerator DoConnect(T context, bool forceLinkThisGuest)
			{
				IEnumerator connectEnumerator = Obsavo.ConnectInternal(context, forceLinkThisGuest);
				while (connectEnumerator.MoveNext())
				{
					yield return connectEnumerator.Current;
				}
			}
			
			/// <summary>
			/// Returning true ends the request; false makes Process show the retry popup and send
			/// again. Overrides read their extra fields first and then call this to merge client
			/// data.
			/// </summary>
			protected virtual bool ProcessServerResponse(JToken ServerResponse, T context)
			{
				return ParseClientData(ServerResponse, context);
			}
			
			/// <summary>
			/// Fallback for statuses no subclass handles: it logs the response and fails the
			/// request with InternalError.
			/// </summary>
			protected virtual void ProcessServerError(JToken ServerResponse, ObsavoStatus ObsavoResult, T context)
			{
				string ServerResponseString = ServerResponse != null ? ServerResponse.ToString() : "null";
				DebugLog(true, "Unhandled obsavo error: " + ObsavoResult.ToString() + "!\nResponse: " + ServerResponseString);
				context.ErrorCode = ErrorCode.InternalError;
			}
			
			/// <summary>
			/// Each pass connects if needed, stops on a failed connect, sends, then branches on the
			/// status. Example: the server answers NO_SESSION, so the session is dropped with
			/// client data kept. The next pass logs in again (counter back to 0) and resends with a
			/// fresh URL, key=1 and a new signature.
			/// </summary>
			protected sealed override IEnumerator Process(T context)
			{
				while (true)
				{
					// Connecting...
					if (!Obsavo.Connected)
					{
						IEnumerator connectEnumerator = DoConnect(context, false);
						while (connectEnumerator.MoveNext())
						{
							yield return connectEnumerator.Current;
						}
					}
					
					// A connect can end without a session yet leave NoError; forcing InternalError
					// makes sure the caller sees the failure.
					if (!Obsavo.Connected)
					{
						Obsavo.DebugLog(false, "Connection failed!");
						if (context.ErrorCode == ErrorCode.NoError)
						{
							Debug.LogError("Internal Error: connection failed, but no errors set in context.ErrorCode!");
							context.ErrorCode = ErrorCode.InternalError;
						}
						yield break;
					}
					// A session can exist while the connect reported an error, e.g. when the
					// settings download failed after the login itself succeeded.
					if (context.ErrorCode != ErrorCode.NoError)
					{
						yield break;
					}

					// Sending request...
					ObsavoRequestHandler handler = new ObsavoRequestHandler();
					IEnumerator requestEnumerator = handler.ProcessRequest(GetRequestUrl(context));
					while (requestEnumerator.MoveNext())
					{
						yield return requestEnumerator.Current;
					}
					
					bool done = false;
					
					switch (handler.ObsavoResult)
					{
						case ObsavoStatus.CONNECTION_ERROR:	// Показать popup для повторного запроса,
							DebugLog(false, "Connection failed, wait for user reply and try again...");
							// After the user taps retry the loop restarts and the URL is rebuilt,
							// so the resend carries a new counter value and signature.
							yield return Obsavo.WaitForRetry();
							continue; // repeat from begining of while cycle
							
						case ObsavoStatus.NO_SESSION:
							// Client data is kept so the reconnect can go on patching the same
							// cache.
							Obsavo.DropConnection(false);
							continue; // repeat from begining of while cycle
						
						case ObsavoStatus.PLAYER_NOT_SYNC:
							// Any state the server sent is merged, then ClientNotSync overrides
							// the code ParseClientData set, and the request ends without a retry.
							ParseClientData(handler.ServerResponse, context);
							context.ErrorCode = ErrorCode.ClientNotSync;
							yield break;
						
						case ObsavoStatus.SUCCEED:
							try
							{
								// An override that reads a missing token throws here; the catch
								// below ends the request with InternalError.
								done = ProcessServerResponse(handler.ServerResponse, context);
								if (done)
								{
									// Success also requires that processing left no error code; an
									// override that sets one ends the request as failed.
									context.Success = (context.ErrorCode == ErrorCode.NoError);
									yield break; // успешно!
								}
							}
							catch (Exception exc)
							{
								DebugLog(true, "Parse clientdata failed!\nException: " + exc + "\nStack Trace: " + exc.StackTrace);
								context.ErrorCode = ErrorCode.InternalError;
								yield break;
							}
							
							// A false result, e.g. a patch that could not be applied, brings up
							// the retry popup; the error code is reset so the resend starts clean.
							if (!done)
							{
								Obsavo.DebugLog(true, "Internal Error: connection failed, but no errors set in context.ErrorCode!");
							
								// Ошибка отпарвки запроса -- попробовать его еще раз,
								yield return Obsavo.WaitForRetry();
								context.ErrorCode = ErrorCode.NoError;
								continue;
							}
							
							break;
						
						default:
							// Every other status ends here with whatever error code
							// ProcessServerError sets.
							ProcessServerError(handler.ServerResponse, handler.ObsavoResult, context);

							yield break; // ошибка запроса -- возвращаемся из корутины с ошибкой в контексте);
					}
				}
			}
			
			/// <summary>
			/// Calls the shared parser only when the response has "data" or "patch"; a reply with
			/// neither counts as success. On success it overwrites any earlier error code with
			/// NoError.
			/// </summary>
			private bool ParseClientData(JToken ServerResponse, T context)
			{
				if (ServerResponse["data"] != null || ServerResponse["patch"] != null)
				{
					bool parseResult = Obsavo.ParseClientData(ServerResponse);
					if (!parseResult)
					{
						context.ErrorCode = ErrorCode.InternalError;
						return false;
					}
				}
				
				context.ErrorCode = ErrorCode.NoError;
				return true;
			}
			
		}
		
		/// <summary>
		/// Logs in and fills SessionKey and PlayerId. The session is dropped first (client data
		/// kept) so no old key signs anything. The loop allows retries after network errors or an
		/// expired session during the settings download.
		/// </summary>
		IEnumerator ConnectInternal(ConnectionHandlerContext context, bool forceLinkThisGuest)
		{
			DropConnection(false);

			while (true)
			{
				// Reset on each pass so the error from a previous attempt does not carry into this
				// one.
				context.ErrorCode = ErrorCode.NoError;
				string loginRequestUrl = GetConnectRequestUrl(forceLinkThisGuest);
				// A null or empty URL means no usable auth settings, which is reported as needing
				// authentication.
				if (string.IsNullOrEmpty(loginRequestUrl))
				{
					context.ErrorCode = ErrorCode.LoginFailedNeedAuth;
					yield break;
				}
				
				ObsavoRequestHandler handler = new ObsavoRequestHandler();
				IEnumerator requestEnumerator = handler.ProcessRequest(loginRequestUrl);
				while (requestEnumerator.MoveNext())
				{
					yield return requestEnumerator.Current;
				}
				
				switch (handler.ObsavoResult)
				{
					// On a network failure the user is asked to retry, then the login URL is
					// rebuilt and sent again.
					case ObsavoStatus.CONNECTION_ERROR:	// Показать popup для повторного запроса,
						DebugLog(false, "Connection failed, wait for user reply and try again...");
						yield return WaitForRetry();
						continue; // repeat from begining of while cycle
					
					case ObsavoStatus.FAILED:
						DebugLog(false, "Connection failed, authorization error.");
						context.ErrorCode = ErrorCode.LoginEmailFailed;
						yield break;
						
					case ObsavoStatus.USER_EXISTS:
						DebugLog(false, "Connection failed, email is busy.");
						context.ErrorCode = ErrorCode.RegisterFailedUserExists;
						yield break;
						
					case ObsavoStatus.WRONG_VERSION:
						DebugLog(false, "Connection failed, client version was rejected by server!");
						// The store link goes to the force-update popup, and the connect still
						// fails.
						ProcessForceUpdate(handler.ServerResponse);
						context.ErrorCode = ErrorCode.InternalError;
						yield break;
					
					case ObsavoStatus.SUCCEED:
						// парсим ответ, выставляем коннекшн инфо
						try
						{
							// guest_id is optional and is stored only when the server sends it.
							if (handler.ServerResponse["guest_id"] != null)
							{
								string guest_id = handler.ServerResponse["guest_id"].Value<string>();
								SetGuestId(guest_id);
							}
							
							// Both tokens are required; a missing one throws into the catch below.
							string sessionKey = handler.ServerResponse["session_key"].Value<string>();
							string playerId = handler.ServerResponse["player_id"].Value<string>();
							
							SetConnectionInfo(sessionKey, playerId);
							DebugLog(false, "CONNECTED!");
						}
						catch (Exception parseException)
						{
							DebugLog(true, "Connection failed, parse server response error!\nError: " + parseException.Message + "\nStack Trace: " + parseException.StackTrace);
							context.ErrorCode = ErrorCode.InternalError;
							// break leaves the switch and then the loop through the final break,
							// with InternalError set and, if SetConnectionInfo did not run, no
							// session.
							break;
						}
						
						// Проверяем версию БД с сервера
						int currentDBVersion = handler.ServerResponse["gamedb_ver"].Value<int>();

						// Example: server version 7 and client version 6 start a download; equal
						// versions skip it and the connect finishes at once.
						if (currentDBVersion != StatsDB.SettingsDBVersion)
						{
							// Обновляем БД
							DebugLog(false, string.Format("Server DB version differs from client ({0}, {1}). Updateing it", currentDBVersion, StatsDB.SettingsDBVersion));
							DownoadingInProgress.ShowProgress(true, 0f, string.Empty);

							IEnumerator loadEnumerator = LoadSettingsDb(context);
							while (loadEnumerator.MoveNext())
							{
								yield return loadEnumerator.Current;
							}

							DownoadingInProgress.ShowProgress(false, 0f, string.Empty);
							// A SessionExpired code drops the new session and repeats the login;
							// any other code ends the connect with that code while the session
							// stays set.
							if (context.ErrorCode != ErrorCode.NoError)
							{
								if (context.ErrorCode == ErrorCode.SessionExpired)
								{
									// Session expired, do re-connect
									DropConnection(false);
									continue;
								}
								else
								{
									yield break;
								}
							}
						}
						
						// Clears errors before reporting a finished connect.
						context.ErrorCode = ErrorCode.NoError;
						break;
						
					default:
						// Other statuses fail the connect with InternalError.
						DebugLog(true, "Connection failed, unhandled obsavo error: " + handler.ObsavoResult.ToString() + "!\nResponse: " + handler.ServerResponse.ToString());
						context.ErrorCode = ErrorCode.InternalError;
						yield break;
				}
				
				// Only the continue statements above repeat the loop; every outcome that reaches
				// here ends it.
				break;
			}
		}
		
		/// <summary>
		/// Downloads the settings archive, stores each known entry's text in its StatsDB field,
		/// then saves to the cache and reloads the databases. An unknown entry aborts with
		/// InternalError before the save, though entries read before it already sit in their
		/// StatsDB fields.
		/// </summary>
		IEnumerator LoadSettingsDb(ConnectionHandlerContext context)
		{
			using (var wwwGameDBArchieve = new WWW(ObsavoStaticData.DB_LINK))
			{
				// Wait for the download to complete
				while (wwwGameDBArchieve.isDone == false)
				{
					yield return new WaitForSeconds(0.2f);
					DownoadingInProgress.ShowProgress(true, wwwGameDBArchieve.progress, "Downloading Data");
				}
				// A non-null error means the download failed; nothing in StatsDB has been changed
				// at this point.
				if (wwwGameDBArchieve.error != null)
				{
					DebugLog(true, "Failed to download GameDB from " + ObsavoStaticData.DB_LINK + ".\nwww.error = " + wwwGameDBArchieve.error);
					context.ErrorCode = ErrorCode.InternalError;
					yield break;
				}

				// The archive is read entry by entry from the downloaded bytes in memory.
				var stream = new MemoryStream(wwwGameDBArchieve.bytes, false);
				var zipStream = new ZipInputStream(stream);
				
				ZipEntry entry;
				// GetNextEntry returns null after the last entry, which ends the loop.
				while ((entry = zipStream.GetNextEntry()) != null)
				{
					var entryName = entry.Name;
					
					DebugLog(false, "Processing zip entry " + entryName);
					
					// Each entry is matched by its exact name against the StatsDB constants, so a
					// folder prefix inside the archive makes an entry unknown.
					switch (entryName)
					{
					case StatsDB.UpdatesDatabaseName:
						StatsDB.UpdatesFileContents = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.UpdatesFileContents.Length + " characters.");
						break;
						
					case StatsDB.EffectsDatabaseName:
						StatsDB.EffectsFileContents = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.EffectsFileContents.Length + " characters.");
						break;
						
					case StatsDB.ItemsDatabaseName:
						StatsDB.ItemsFileContents = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.ItemsFileContents.Length + " characters.");
						break;
						
					case StatsDB.DungeonsDatabaseName:
						StatsDB.DungeonsFileContents = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.DungeonsFileContents.Length + " characters.");
						break;
						
					case StatsDB.HeroesDatabaseName:
						StatsDB.HeroesFileContents = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.HeroesFileContents.Length + " characters.");
						break;
						
					case StatsDB.MissionsDatabaseName:
						StatsDB.MissionsFileContents = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.MissionsFileContents.Length + " characters.");
						break;
					
					case StatsDB.EnemiesDatabaseName:
						StatsDB.EnemiesFileContents = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.EnemiesFileContents.Length + " characters.");
						break;
						
					case StatsDB.QuestsDatabaseName:
						StatsDB.QuestsFileContents = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.QuestsFileContents.Length + " characters.");
						break;
						
					case StatsDB.HeroRanksDatabaseName:
						StatsDB.HeroRanksFileContents = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.HeroRanksFileContents.Length + " characters.");
						break;
						
					case StatsDB.ReadersDatabaseName:
						StatsDB.ReadersFileContents = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.ReadersFileContents.Length + " characters.");
						break;
						
					case StatsDB.TalantsDatabaseName:
						StatsDB.TalantsFileContents = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.TalantsFileContents.Length + " characters.");
						break;
					
					case StatsDB.QuestRewardsDatabaseName:
						StatsDB.QuestRewardsFileContents = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.QuestRewardsFileContents.Length + " characters.");
						break;
						
					case StatsDB.HeroSpecDatabaseName:
						StatsDB.HeroSpecFileContents = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.HeroSpecFileContents.Length + " characters.");
						break;
						
					case StatsDB.TutorialMissionsSettingsDBName:
						StatsDB.TutorialMissionsFileContent = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.TutorialMissionsFileContent.Length + " characters.");
						break;
						
					case StatsDB.GlobalConstantsSettingsDBName:
						StatsDB.GlobalConstantsFileContent = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.GlobalConstantsFileContent.Length + " characters.");
						break;

					case StatsDB.AchivmentsSetingsDBName:
						StatsDB.AchivmentsFileContent = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.AchivmentsFileContent.Length + " characters.");
						break;
								
					case StatsDB.MapSettingsDBName:
						StatsDB.MapSettingsFileContent = zipStream.ReadString();
						DebugLog(false, "Processed " + entryName + " -- got " + StatsDB.MapSettingsFileContent.Length + " characters.");
						break;

					default:
						// One unexpected entry rejects the whole archive.
						Debug.LogError("Unknown file in settings db: " + entryName);
						context.ErrorCode = ErrorCode.InternalError;
						yield break;
					}
				}

				// Runs only when every entry was recognized. The cache is written before the
				// reloads.
				StatsDB.SaveDbToCache();
				StatsDB.ReloadAll();
				MissionsDB.Instance.Reload();
				DungeonsDB.Reload();
				CymeVik.Localization.ReloadAll();
				
				// Records StatsDB.SettingsDBVersion as it stands after the reloads.
				CurrentDBVersion = StatsDB.SettingsDBVersion;

				context.ErrorCode = ErrorCode.NoError;
			}
		}
		
		public void DebugLog(bool error, string message)
		{
		}
		
		/// <summary>
		/// HMAC-MD5 keyed with the session key over the UTF-8 request path and query, returned as
		/// lowercase hex: 16 bytes become 32 characters, two digits per byte, e.g. 0x0a gives "0a".
		/// Callers append the result after "&amp;secret=", so it becomes that parameter's value
		/// while the signed text ends with an empty secret.
		/// </summary>
		public string GetSignature(string strRequest)
		{
			var bytesRequest = Encoding.UTF8.GetBytes(strRequest);
			// A null SessionKey throws here; Process reaches GetRequestUrl only once Connected is
			// true.
			var hmac = new HMACMD5(SessionKey);
			byte[] hash = hmac.ComputeHash(bytesRequest);

			var strBuilder = new StringBuilder();
			for (int i = 0; i < hash.Length; i++) {
				strBuilder.Append(hash[i].ToString("x2"));
			}
			
			return strBuilder.ToString();
		}
		
		/// <summary>
		/// Reads response headers without regard to case. set-cookie goes to SetCookie,
		/// content-encoding gzip selects decompression, and content-type must equal the JSON value.
		/// Gzip bodies are unpacked as UTF-8; plain bodies are returned as text only if marked
		/// JSON, otherwise strResponse is null. Every path returns true.
		/// </summary>
		public static bool ProcessObsavoResponseHeaders(WWW wwwRequest, out string strResponse, out bool isJson)
		{
			bool gzip = false;
			isJson = false;
			foreach (var header in wwwRequest.responseHeaders)
			{
				if (header.Key.ToLowerInvariant().CompareTo(ObsavoCookieSetString) == 0)
				{
					// set cookie
					ObsavoConnection.Obsavo.SetCookie(header.Value);
				}
				else if (header.Key.ToLowerInvariant().CompareTo(ObsavoGZipEncodingHeader) == 0)
				{
					// When a header repeats, its last occurrence decides.
					gzip = header.Value.ToLowerInvariant().CompareTo(ObsavoGZipEncodingValue) == 0;
				}
				else if (header.Key.ToLowerInvariant().CompareTo(ObsavoContentTypeHeader) == 0)
				{
					isJson = header.Value.ToLowerInvariant().CompareTo(ObsavoContentTypeJsonValue) == 0;
				}
			}
			
			if (gzip)
			{
				if (!isJson)
				{
					Obsavo.DebugLog(false, "Obsavo's response is compressed but CONTENT-TYPE is not 'JSON'! (warning)");
				}
				try
				{
					using (Stream memStream = new MemoryStream(wwwRequest.bytes))
		            {
						using (var gzipStream = new GZipInputStream(memStream))
			            {
							using (StreamReader sr = new StreamReader(gzipStream, Encoding.UTF8))
							{
								strResponse = sr.ReadToEnd();
							}
			            }
		            }
				}
				catch (Exception decExc)
				{
					Obsavo.DebugLog(false, "Failed to decompress Obsavo's response!\nException: " + decExc);
					strResponse = wwwRequest.text; // copupt data is better than no data
					return true;
				}
			}
			else
			{
				// Example: an uncompressed reply typed "text/html" yields a null response string.
				strResponse = isJson ? wwwRequest.text : null;
			}
			
			return true;
		}

		/// <summary>
		/// Called when a handler ends; only the handler recorded by StartHandler clears
		/// CurrentHandler.
		/// </summary>
		public override void OnHandlerFinished(CoroutineHandlerBase handler)
		{
			if (CurrentHandler != handler)
			{
				DebugLog(true, "Internal Error!");
			}
			else
			{
				CurrentHandler = null;
			}
		}
		
		private void StartHandler<T>(CoroutineHandler<T> handler, T context) where T : ConnectionHandlerContext
		{
			// The handler is recorded before it starts, so OnHandlerFinished can match it even if
			// it finishes right away.
			CurrentHandler = handler;
			handler.StartCoroutineHandler(this, context);
		}
		
		/// <summary>
		/// Adds the offset saved by ParseClientData. Before any response that offset is a zero
		/// TimeSpan, so local time is returned.
		/// </summary>
		public override DateTime GetServerTime()
		{
			return DateTime.Now + LastServerDateTimeDiff;
		}
		
		public override string GetPlayerId()
		{
			// Null whenever no session key is held.
			return (Connected ? PlayerId : null);
		}
		
		public override bool IsConnected()
		{
			return Connected;
		}
		
		public override bool IsProductionServer()
		{
			return true;
		}

		public override string GetServerVersionString()
		{
			return "gr_1.0";
		}

		#region Authentication
		/// <summary>
		/// DoConnect performs the login, and the request sent after it is /refresh, which loads the
		/// player's client data. AutoLogin and RegisterGuest use this handler directly; email and
		/// Facebook logins use it through subclasses.
		/// </summary>
		private class ObsavoLoginHandler<T> : ObsavoCoroutineHandler<T> where T : LoginContext
		{
			public ObsavoLoginHandler()
			{
			}
			
			protected override string GetRequestUrl(T context)
			{
				// The revision is included only when data is cached. Example: player 42 after
				// DropConnection(true) sends "/refresh?player_id=42&key=1&secret=" plus the
				// signature, asking for a full snapshot.
				string requestUrl = Obsavo.ClientDataRevision >= 0 ?
											string.Format("/refresh?player_id={0}&key={1}&revision={2}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision)
										: string.Format("/refresh?player_id={0}&key={1}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}

			protected string FacebookAuthToken;
			
			/// <summary>
			/// Pumps the Facebook login and copies its error code into the context; the token is
			/// stored only when that login succeeded.
			/// </summary>
			protected IEnumerator DoLoginFacebook(LoginContext context)
			{
				IEnumerator loginEnumerator = Obsavo.FBManager.Login();
				while (loginEnumerator.MoveNext())
				{
					yield return loginEnumerator.Current;
				}
				
				if (Obsavo.FBManager.ErrorCode != ErrorCode.NoError)
				{
					context.ErrorCode = Obsavo.FBManager.ErrorCode;
					yield break;
				}
				
				FacebookAuthToken = Obsavo.FBManager.AuthToken;
			}

			/// <summary>
			/// Process calls this on every reconnect, not only the first, so BeforeLogin and the
			/// Facebook step repeat after NO_SESSION. The link flag comes from
			/// context.ForceLinkThisGuest.
			/// </summary>
			protected sealed override IEnumerator DoConnect(T context, bool forceLinkThisGuest)
			{
				BeforeLogin(context);
				
				if (Obsavo.CurrentAuthType == ConnectionManager.AuthType.Facebook)
				{
					IEnumerator facebookEnumerator = DoLoginFacebook(context);
					while (facebookEnumerator.MoveNext())
					{
						yield return facebookEnumerator.Current;
					}
					
					if (context.ErrorCode != ErrorCode.NoError)
					{
						DebugLog(false, "Login with Facebook failed!");
						
						// On failure ReloadAuthSettings is called instead of SaveAuthSettings, so
						// only a login that fully connects reaches AfterLogin's save.
						Obsavo.ReloadAuthSettings();
						
						yield break;
					}
					
					// SetFacebookAuth receives the fresh token before the login URL is built.
					Obsavo.SetFacebookAuth(FacebookAuthToken);
				}
				
				IEnumerator connectEnumerator = base.DoConnect(context, context.ForceLinkThisGuest);
				while (connectEnumerator.MoveNext())
				{
					yield return connectEnumerator.Current;
				}
				
				if (context.ErrorCode != ErrorCode.NoError)
				{
					Obsavo.ReloadAuthSettings();
					yield break;
				}

				AfterLogin(context);
			}
			
			/// <summary>
			/// Does nothing by default; AutoLogin and RegisterGuest set the auth state before they
			/// start this handler.
			/// </summary>
			protected virtual void BeforeLogin(T context)
			{
			}
			
			/// <summary>
			/// Runs once the connect succeeded, before the /refresh request is sent, so the auth
			/// settings are saved even if the refresh later fails.
			/// </summary>
			protected virtual void AfterLogin(T context)
			{
				Obsavo.SaveAuthSettings();
			}
		}
		
		private class ObsavoLoginEmailHandler : ObsavoLoginHandler<LoginEmailContext>
		{
			public ObsavoLoginEmailHandler()
			{
			}
			
			protected override void BeforeLogin(LoginEmailContext context)
			{
				base.BeforeLogin(context);
				// Passes true, where the registration handler passes false.
				Obsavo.SetEmailAuth(context.Email, context.Password, true);
			}
		}
		
		private class ObsavoRegisterEmailHandler : ObsavoLoginHandler<LoginEmailContext>
		{
			public ObsavoRegisterEmailHandler()
			{
			}
			
			protected override void BeforeLogin(LoginEmailContext context)
			{
				base.BeforeLogin(context);
				Obsavo.SetEmailAuth(context.Email, context.Password, false);
			}
			
			protected override void AfterLogin(LoginEmailContext context)
			{
				// The guest id is cleared before the auth settings are saved.
				Obsavo.SetGuestId(string.Empty);
				base.AfterLogin(context);
			}
		}
		
		private class ObsavoLoginFacebookHandler : ObsavoLoginHandler<LoginFacebookContext>
		{
			public ObsavoLoginFacebookHandler()
			{
			}
			
			protected override void BeforeLogin(LoginFacebookContext context)
			{
				base.BeforeLogin(context);
				// Clears any earlier token so the one from DoLoginFacebook is used.
				Obsavo.SetFacebookAuth(null);
			}
			
			protected override void AfterLogin(LoginFacebookContext context)
			{
				Obsavo.SetGuestId(string.Empty);
				base.AfterLogin(context);
			}
		}

		/// <summary>
		/// Logs out without contacting the server. After one frame it drops the session and client
		/// data, logs out of Facebook when that was the auth type, clears saved auth and unloads
		/// the player. It always reports success.
		/// </summary>
		private class ObsavoLogoutHandler : CoroutineHandler<ConnectionHandlerContext>
		{
			public ObsavoLogoutHandler()
			{
			}
			
			protected override IEnumerator Process(ConnectionHandlerContext context)
			{
				// Dirty Hack #1
				yield return new WaitForEndOfFrame();
				
				Obsavo.DropConnection(true);
				
				// CurrentAuthType is read before ClearAuthSettings runs.
				if (Obsavo.CurrentAuthType == ConnectionManager.AuthType.Facebook)
				{
					LogoutFromFacebook();
				}
				
				Obsavo.ClearAuthSettings();
				
				// Dirty Hack #2
				PlayerInfo.HACK_Unload();
				
				
				context.Success = true;
			}
			
			private void LogoutFromFacebook()
			{
				Obsavo.FBManager.Logout();
			}
		}

		#endregion // Authentication
		
		#region Hero Mechanics
		private class ObsavoCreateHeroHandler : ObsavoCoroutineHandler<CreateHeroContext>
		{
			public ObsavoCreateHeroHandler()
			{
			}
			
			protected override string GetRequestUrl(CreateHeroContext context)
			{
				// Layout shared by the game requests: player_id, key (next counter value),
				// revision, action parameters, and "&secret=" last so the appended signature
				// becomes its value. The hero name is URL-escaped, so the signature covers the
				// escaped text.
				string requestUrl = string.Format("/create_hero?player_id={0}&key={1}&revision={2}&hero_name={3}&hero_id={4}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, WWW.EscapeURL(context.HeroName), context.HeroId.ToString());
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
			
			/// <summary>
			/// Maps the two name errors to specific error codes; other statuses fall back to
			/// InternalError.
			/// </summary>
			protected override void ProcessServerError(JToken ServerResponse, ObsavoStatus ObsavoResult, CreateHeroContext context)
			{
				if (ObsavoResult == ObsavoStatus.HERO_NAME_BUSY)
				{
					context.ErrorCode = ErrorCode.HeroNameBusy;
				}
				else if (ObsavoResult == ObsavoStatus.HERO_NAME_TOO_SHORT)
				{
					context.ErrorCode = ErrorCode.HeroNameInvalid;
				}
				else
				{
					base.ProcessServerError(ServerResponse, ObsavoResult, context);
				}
			}
		}

		private class ObsavoSetActiveHeroHandler : ObsavoCoroutineHandler<SetActiveHeroContext>
		{
			public ObsavoSetActiveHeroHandler()
			{
			}
			
			protected override string GetRequestUrl(SetActiveHeroContext context)
			{
				string requestUrl = string.Format("/set_active_hero?player_id={0}&key={1}&revision={2}&hero_guid={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.HeroGuid);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoRemoveHeroHandler : ObsavoCoroutineHandler<RemoveHeroContext>
		{
			public ObsavoRemoveHeroHandler()
			{
			}
			
			protected override string GetRequestUrl(RemoveHeroContext context)
			{
				string requestUrl = string.Format("/remove_hero?player_id={0}&key={1}&revision={2}&hero_guid={3}&secret=",
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.HeroGuid);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoCheckHeroNameHandler : ObsavoCoroutineHandler<CheckHeroNameContext>
		{
			public ObsavoCheckHeroNameHandler()
			{
			}
			
			protected override string GetRequestUrl(CheckHeroNameContext context)
			{
				string requestUrl = string.Format("/check_hero_name?player_id={0}&key={1}&revision={2}&hero_name={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, WWW.EscapeURL(context.HeroName));
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}

		private class ObsavoSetTutorialPassedHandler : ObsavoCoroutineHandler<SetTutorialPassedContext>
		{
			public ObsavoSetTutorialPassedHandler()
			{
			}
			
			protected override string GetRequestUrl(SetTutorialPassedContext context)
			{
				string requestUrl = string.Format("/set_tutorial_passed?player_id={0}&key={1}&revision={2}&tutorial_type={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.TutorialType.ToString());
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		#endregion // Hero Mechanics
		
		#region Store Mechanics
		private class ObsavoUsePromocodedHandler : ObsavoCoroutineHandler<UsePromocodeContext>
		{
			public ObsavoUsePromocodedHandler()
			{
			}
			
			protected override string GetRequestUrl(UsePromocodeContext context)
			{
				// The promo code is escaped before signing, so the signature covers the escaped
				// form.
				string requestUrl = string.Format("/promo_code?player_id={0}&key={1}&revision={2}&promo_code={3}&secret=",
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, WWW.EscapeURL(context.PromocodeString));
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoBuyInventorySlotsHandler : ObsavoCoroutineHandler<ConnectionHandlerContext>
		{
			public ObsavoBuyInventorySlotsHandler()
			{
			}
			
			protected override string GetRequestUrl(ConnectionHandlerContext context)
			{
				// Only the common parameters are sent.
				string requestUrl = string.Format("/buy_inventory_slots?player_id={0}&key={1}&revision={2}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoBuyItemHandler : ObsavoCoroutineHandler<BuyItemContext>
		{
			public ObsavoBuyItemHandler()
			{
			}
			
			protected override string GetRequestUrl(BuyItemContext context)
			{
				string requestUrl = string.Format("/buy_item?player_id={0}&key={1}&revision={2}&shop_item_id={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, WWW.EscapeURL(context.ShopItemId));
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoBuyBoostsHandler : ObsavoCoroutineHandler<BuyBoostsContext>
		{
			public ObsavoBuyBoostsHandler()
			{
			}
			
			protected override string GetRequestUrl(BuyBoostsContext context)
			{
				// Each boost becomes its own repeated boosts parameter, e.g. boosts A and B give
				// "&boosts=A&boosts=B". With a henchman, the mate's player id and hero guid come
				// before them.
				string extraParamsStr = string.Empty;
				foreach (var b in context.Boosts)
				{
					extraParamsStr += "&boosts=" + WWW.EscapeURL(b.ToString());
				}
				
				string requestUrl = null;
				if (context.Henchman != null)
				{
					requestUrl = string.Format("/buy_boosts?player_id={0}&key={1}&revision={2}&mate_player_id={3}&mate_hero_guid={4}{5}&secret=",
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.Henchman.player_id, context.Henchman.hero_guid, extraParamsStr);
				}
				else
				{
					requestUrl = string.Format("/buy_boosts?player_id={0}&key={1}&revision={2}{3}&secret=",
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, extraParamsStr);
				}
				
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoReviveHandler : ObsavoCoroutineHandler<ConnectionHandlerContext>
		{
			public ObsavoReviveHandler()
			{
			}
			
			protected override string GetRequestUrl(ConnectionHandlerContext context)
			{
				string requestUrl = string.Format("/revive?player_id={0}&key={1}&revision={2}&secret=",
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoCheatBuyItemHandler : ObsavoCoroutineHandler<BuyItemContext>
		{
			public ObsavoCheatBuyItemHandler()
			{
			}
			
			protected override string GetRequestUrl(BuyItemContext context)
			{
				// Same parameters as buy_item, sent to the cheat shop endpoint.
				string requestUrl = string.Format("/cheat_shop?player_id={0}&key={1}&revision={2}&shop_item_id={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, WWW.EscapeURL(context.ShopItemId));
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoPurchaseGooglePlayHandler : ObsavoCoroutineHandler<PurchaseGooglePlayContext>
		{
			public ObsavoPurchaseGooglePlayHandler()
			{
			}
			
			protected override string GetRequestUrl(PurchaseGooglePlayContext context)
			{
				// Sku, token and order id from the purchase are each URL-escaped before signing.
				string requestUrl = string.Format("/purchasegoogle?player_id={0}&key={1}&revision={2}&product={3}&token={4}&order_id={5}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, 
													WWW.EscapeURL(context._purchase.Sku), 
													WWW.EscapeURL(context._purchase.Token),
													WWW.EscapeURL(context._purchase.OrderId));
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoPurchaseAmazonHandler : ObsavoCoroutineHandler<PurchaseAmazonContext>
		{
			public ObsavoPurchaseAmazonHandler()
			{
			}
			
			protected override string GetRequestUrl(PurchaseAmazonContext context)
			{
				// The user id is taken from the userId field of the purchase's original JSON
				// receipt.
				OnePF.JSON receiptJson = new OnePF.JSON(context._purchase.OriginalJson);
				string userId = receiptJson.ToString("userId");
				string requestUrl = string.Format("/purchaseamazon?player_id={0}&key={1}&revision={2}&token={3}&user_id={4}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision,
													WWW.EscapeURL(context._purchase.Token), 
													WWW.EscapeURL(userId));
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoPurchaseAppStoreHandler : ObsavoCoroutineHandler<PurchaseAppStoreContext>
		{
			public ObsavoPurchaseAppStoreHandler()
			{
			}
			
			protected override string GetRequestUrl(PurchaseAppStoreContext context)
			{
				// The whole receipt goes in one escaped query parameter.
				string requestUrl = string.Format("/purchaseappstore?player_id={0}&key={1}&revision={2}&receipt={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision,
													WWW.EscapeURL(context._purchase.Receipt));
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoSellItemHandler : ObsavoCoroutineHandler<SellItemContext>
		{
			public ObsavoSellItemHandler()
			{
			}
			
			protected override string GetRequestUrl(SellItemContext context)
			{
				string requestUrl = string.Format("/sell_item?player_id={0}&key={1}&revision={2}&item_guid={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.ItemGuid.ToString());
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		#endregion // Store Mechanics
		
		#region Equipment Mechanics
		private class ObsavoEquipItemHandler : ObsavoCoroutineHandler<EquipItemContext>
		{
			public ObsavoEquipItemHandler()
			{
			}
			
			protected override string GetRequestUrl(EquipItemContext context)
			{
				string requestUrl = string.Format("/equip_item?player_id={0}&key={1}&revision={2}&item_guid={3}&slot_name={4}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.ItemGuid.ToString(), context.TargetSlot.ToString());
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoUnequipItemHandler : ObsavoCoroutineHandler<UnequipItemContext>
		{
			public ObsavoUnequipItemHandler()
			{
			}
			
			protected override string GetRequestUrl(UnequipItemContext context)
			{
				string requestUrl = string.Format("/unequip_item?player_id={0}&key={1}&revision={2}&item_guid={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.ItemGuid.ToString());
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}

		private class ObsavoEquipPotionHandler : ObsavoCoroutineHandler<EquipPotionContext>
		{
			public ObsavoEquipPotionHandler()
			{
			}
			
			protected override string GetRequestUrl(EquipPotionContext context)
			{
				string requestUrl = string.Format("/equip_potion?player_id={0}&key={1}&revision={2}&item_id={3}&slot_name={4}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.PotionItemId, context.TargetSlot.ToString());
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoUpgradeItemHandler : ObsavoCoroutineHandler<UpgradeItemContext>
		{
			public ObsavoUpgradeItemHandler()
			{
			}
			
			protected override string GetRequestUrl(UpgradeItemContext context)
			{
				// Flags go as "1" or "0", and the scroll type goes as its integer value.
				string requestUrl = string.Format("/upgrade_item?player_id={0}&key={1}&revision={2}&item_guid={3}&with_crystals={4}&scroll_type={5}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.ItemGuid.ToString(), context.WithCristalls ? "1" : "0", ((int)context.UsedScroll).ToString());
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
			
			protected override bool ProcessServerResponse(JToken ServerResponse, UpgradeItemContext context)
			{
				// Read before client data merges; if it is missing, the exception ends the request
				// with InternalError in Process.
				context.UpgradeSuccess = ServerResponse["UpgradeSuccess"].Value<bool>();
				
				return base.ProcessServerResponse(ServerResponse, context);
			}
		}
		
		private class ObsavoDisassembleItemHandler : ObsavoCoroutineHandler<DisassembleItemContext>
		{
			public ObsavoDisassembleItemHandler()
			{
			}
			
			protected override string GetRequestUrl(DisassembleItemContext context)
			{
				string requestUrl = string.Format("/disassemble_item?player_id={0}&key={1}&revision={2}&item_guid={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.ItemGuid.ToString());
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
			
			protected override bool ProcessServerResponse(JToken ServerResponse, DisassembleItemContext context)
			{
				// Stored in the context under the same field name that the extra-sack request
				// later sends as disassemble_id.
				context.DisassembleGuid = ServerResponse["DisassembleGuid"].Value<string>();
				
				// A missing or non-array RewardsSacks makes the cast yield null and Count throw,
				// which Process turns into InternalError.
				JArray rewardsSacks = ServerResponse["RewardsSacks"] as JArray;
				context.RewardsSacks = new List<ItemsDB.RewardItemInfo>(rewardsSacks.Count);
				foreach (var sackItem in rewardsSacks)
				{
					string itemId = sackItem["ItemId"].Value<string>();
					int count = sackItem["Count"].Value<int>();
					ItemsDB.Rarity rarity = (ItemsDB.Rarity)sackItem["Rarity"].Value<int>();
					context.RewardsSacks.Add(new ItemsDB.RewardItemInfo() { ItemId = itemId, Count = count, Rarity = rarity });
				}
				
				return base.ProcessServerResponse(ServerResponse, context);
			}
		}

		private class ObsavoDissassembleItemExtraSuckHandler : ObsavoCoroutineHandler<DissassembleItemExtraSuckContext>
		{
			public ObsavoDissassembleItemExtraSuckHandler()
			{
			}
			
			protected override string GetRequestUrl(DissassembleItemExtraSuckContext context)
			{
				string requestUrl = string.Format("/disassemble_item_extra_suck?player_id={0}&key={1}&revision={2}&disassemble_id={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.DisassembleGuid);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoMergeResourcesHandler : ObsavoCoroutineHandler<MergeResourcesContext>
		{
			public ObsavoMergeResourcesHandler()
			{
			}
			
			protected override string GetRequestUrl(MergeResourcesContext context)
			{
				// Rarity goes as its integer value.
				string requestUrl = string.Format("/merge_resources?player_id={0}&key={1}&revision={2}&rarity={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, (int)context.Rarity);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoInheritItemsHandler : ObsavoCoroutineHandler<InheritItemsContext>
		{
			public ObsavoInheritItemsHandler()
			{
			}
			
			protected override string GetRequestUrl(InheritItemsContext context)
			{
				string requestUrl = string.Format("/inherit_items?player_id={0}&key={1}&revision={2}&source_item={3}&target_item={4}&with_crystals={5}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.ItemGuid, context.TargetItemGuid, context.WithCristalls ? "1" : "0");
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoOpenChestHandler : ObsavoCoroutineHandler<OpenChestContext>
		{
			public ObsavoOpenChestHandler()
			{
			}
			
		 	protected override string GetRequestUrl(OpenChestContext context)
			{
				string requestUrl = string.Format("/open_chest?player_id={0}&key={1}&revision={2}&item_guid={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.ItemGuid.ToString());
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
			
			protected override bool ProcessServerResponse(JToken ServerResponse, OpenChestContext context)
			{
				// Each reward is read from ItemId, Count and Rarity, with the rarity cast from its
				// integer.
				JArray rewardItems = ServerResponse["RewardItems"] as JArray;
				context.RewardItems = new List<ItemsDB.RewardItemInfo>(rewardItems.Count);
				foreach (var chestItem in rewardItems)
				{
					string itemId = chestItem["ItemId"].Value<string>();
					int count = chestItem["Count"].Value<int>();
					ItemsDB.Rarity rarity = (ItemsDB.Rarity)chestItem["Rarity"].Value<int>();
					context.RewardItems.Add(new ItemsDB.RewardItemInfo() { ItemId = itemId, Count = count, Rarity = rarity });
				}
				
				return base.ProcessServerResponse(ServerResponse, context);
			}
		}
		#endregion // Equipment Mechanics
		
		#region Mission Mechanics
		private class ObsavoStartMissionHandler : ObsavoCoroutineHandler<StartMissionContext>
		{
			public ObsavoStartMissionHandler()
			{
			}
			
			protected override string GetRequestUrl(StartMissionContext context)
			{
				string requestUrl = string.Format("/start_mission?player_id={0}&key={1}&revision={2}&mission_id={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.MissionId);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
			
			/// <summary>
			/// Builds the mission setup from the StartMissionData token; any missing field throws
			/// and ends the request with InternalError.
			/// </summary>
			protected override bool ProcessServerResponse(JToken ServerResponse, StartMissionContext context)
			{
				string runId = ServerResponse["run_id"].Value<string>();
				
				JToken jsonData = ServerResponse["StartMissionData"];
				
				JArray rewardItems = jsonData["RewardItems"] as JArray;
				JArray packs = jsonData["EnemiesPacks"] as JArray;
				JObject boosts = jsonData["Boosts"] as JObject;

				context.StartMissionData = new GameLoader.StartMissionData()
				{			
					GameGuid 			= runId,
					MissionId 			= jsonData["MissionId"].Value<string>(),
					DifficultyLevel 	= 0, // mission no longer have difficuty level
					RewardExperience 	= jsonData["RewardExperience"].Value<int>(),
					RewardGold 			= jsonData["RewardGold"].Value<int>()
				};
				
				context.StartMissionData.RewardItems = new List<KeyValuePair<int, ItemsDB.RewardItemInfo>>(rewardItems.Count);
				foreach (var rewardItem in rewardItems)
				{
					// Each reward entry is a two-element array with the kill index at 0 and the
					// item at 1. Example: [3, {"ItemId": ..., "Count": 2, "Rarity": 1}] adds key 3
					// with count 2.
					var rewardInfo = rewardItem[1];
					
					int dropKillIndex = rewardItem[0].Value<int>();
					string itemId = rewardInfo["ItemId"].Value<string>();
					int count = rewardInfo["Count"].Value<int>();
					ItemsDB.Rarity rarity = (ItemsDB.Rarity)rewardInfo["Rarity"].Value<int>();
					
					context.StartMissionData.RewardItems.Add(new KeyValuePair<int, ItemsDB.RewardItemInfo>(dropKillIndex, new ItemsDB.RewardItemInfo() { ItemId = itemId, Count = count, Rarity = rarity }));
				}
				
				context.StartMissionData.EnemiesPacks = new List<EnemySpawnController.PackInfo>();
				// Each pack element must be a JSON object, since the foreach casts it.
				foreach (JObject pack in packs)
				{
					EnemySpawnController.PackInfo newPack = new EnemySpawnController.PackInfo()
					{
						MaxTime = pack["MaxTime"].Value<float>(),
						MinEnemies = pack["MinEnemies"].Value<int>(),
						Room = pack["Room"].Value<int>()
					};
					
					
					JArray members = pack["Members"] as JArray;
					newPack.Members = new List<MissionsDB.PackMember>(members.Count);
					foreach (var member in members)
					{
						MissionsDB.PackMember newMember = new MissionsDB.PackMember()
						{
							EnemyId = member["EnemyId"].Value<string>(),
							Level = member["Level"].Value<int>(),
							SkinName = member["SkinName"].Value<string>(),
							SpawnDelaySeconds = member["SpawnDelaySeconds"].Value<float>(),
							MinibossId = member["MinibossId"].Value<string>()
						};
						
						JArray spawners = member["SpawnersIds"] as JArray;
						newMember.SpawnersIds = new string[spawners.Count];
						// Spawner ids are copied in array order.
						for (int i=0, l=spawners.Count; i<l; i++)
						{
							newMember.SpawnersIds[i] = spawners[i].Value<string>();
						}
						
						
						newPack.Members.Add(newMember);
					}
					
					context.StartMissionData.EnemiesPacks.Add(newPack);
				}
				
				context.StartMissionData.Boosts = new Dictionary<HeroStats.ScrollType, int>(boosts.Count);
				foreach (var boost in boosts)
				{
					// Keys become ScrollType values, with ScrollTypeNone passed as the fallback.
					// If two keys resolve to the same value, Dictionary.Add throws and the request
					// fails with InternalError.
					var boostType = Utility.EnumFromString<HeroStats.ScrollType>(boost.Key, HeroStats.ScrollTypeNone);
					var boostCount = boost.Value.Value<int>();
					context.StartMissionData.Boosts.Add(boostType, boostCount);
				}
				
				return base.ProcessServerResponse(ServerResponse, context);
			}
		}
		
		private class ObsavoClaimMissionResultsHandler : ObsavoCoroutineHandler<ClaimMissionRewardsContext>
		{
			public ObsavoClaimMissionResultsHandler()
			{
			}
			
			protected override string GetRequestUrl(ClaimMissionRewardsContext context)
			{
				string extraParamsStr = string.Empty;
				// Potions and kill stats become repeated "key,value" parameters, e.g. a potion
				// entry with key hp and value 2 gives "&potions=hp,2".
				foreach (var p in context.UsedPotions)
				{
					extraParamsStr += "&potions=" + p.Key + "," + p.Value.ToString();
				}
				
				string killsStr = string.Empty;
				foreach (var k in context.KillStats)
				{
					killsStr += "&kills=" + k.Key + "," + k.Value.ToString();
				}	
				
				// The run id from the mission start goes back as run_id, together with the
				// result's enum name and the kill count. Both lists follow, potions first.
				string requestUrl = string.Format("/claim_mission_results?player_id={0}&key={1}&revision={2}&run_id={3}&mission_id={4}&run_result={5}&kills_count={6}{7}{8}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.GameGuid, context.MissionId, context.Result.ToString(), context.KilledEnemies,
				                                 	extraParamsStr, killsStr);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
			
			protected override bool ProcessServerResponse(JToken ServerResponse, ClaimMissionRewardsContext context)
			{
				// The server's run_id replaces the context's GameGuid once the rewards are read.
				string runId = ServerResponse["run_id"].Value<string>();
				JObject Rewards = ServerResponse["Rewards"] as JObject;
				JArray RewardItems = Rewards["Items"] as JArray;
				
				int experienceReward = Rewards["Experience"].Value<int>();
				int goldReward = Rewards["Gold"].Value<int>();
				int survivalPoints = Rewards["SurvivalPoints"].Value<int>();
				List<ItemsDB.RewardItemInfo> rewardItems = new List<ItemsDB.RewardItemInfo>(RewardItems.Count);
				
				foreach (var rewardItem in RewardItems)
				{
					string itemId = rewardItem["ItemId"].Value<string>();
					int count = rewardItem["Count"].Value<int>();
					ItemsDB.Rarity rarity = (ItemsDB.Rarity)rewardItem["Rarity"].Value<int>();
					rewardItems.Add(new ItemsDB.RewardItemInfo() { ItemId = itemId, Count = count, Rarity = rarity });
				}
				
				context.Rewards = new GameLoader.MissionRewards(experienceReward, goldReward, survivalPoints, rewardItems);
				context.GameGuid = runId;
			
				return base.ProcessServerResponse(ServerResponse, context);
			}
		}
		
		private class ClaimUnityAdsRewardHandler : ObsavoCoroutineHandler<ClaimUnityAdsRewardContext>
		{
			public ClaimUnityAdsRewardHandler()
			{
			}
			
			protected override string GetRequestUrl(ClaimUnityAdsRewardContext context)
			{
				// reward_type is the enum's name.
				string requestUrl = string.Format("/claim_unityads_reward?player_id={0}&key={1}&revision={2}&reward_type={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.RewardType.ToString());
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}

		private class ClaimChartBoostRewardHandler : ObsavoCoroutineHandler<ClaimChartBoostRewardContext>
		{
			public ClaimChartBoostRewardHandler()
			{
			}
			
			protected override string GetRequestUrl(ClaimChartBoostRewardContext context)
			{
				string requestUrl = string.Format("/claim_chartboost_reward?player_id={0}&key={1}&revision={2}&reward_type={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.RewardType.ToString());
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		#endregion
		#region Quests
		private class FinishQuestHandler : ObsavoCoroutineHandler<FinishQuestContext>
		{
			public FinishQuestHandler()
			{
			}
			
			protected override string GetRequestUrl(FinishQuestContext context)
			{
				string requestUrl = string.Format("/finish_quest?player_id={0}&key={1}&revision={2}&quest_id={3}&secret=",
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.QuestId);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		#endregion // Quests
		
		#region Dungeons
		private class ResetDungeonHandler : ObsavoCoroutineHandler<ResetDungeonContext>
		{
			public ResetDungeonHandler()
			{
			}
			
			protected override string GetRequestUrl(ResetDungeonContext context)
			{
				// instant is sent as "1" or "0".
				string requestUrl = string.Format("/reset_dungeon?player_id={0}&key={1}&revision={2}&dungeon_id={3}&instant={4}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.DungeonId, context.InstantReset ? "1" : "0");
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class UpgradeDungeonHandler : ObsavoCoroutineHandler<DungeonOperationContext>
		{
			public UpgradeDungeonHandler()
			{
			}
			
			protected override string GetRequestUrl(DungeonOperationContext context)
			{
                string requestUrl = string.Format("/upgrade_dungeon?player_id={0}&key={1}&revision={2}&dungeon_id={3}&secret=", 
                                                    Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.DungeonId);
                string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
                return url;
			}
		}
		
		private class FinishUpgradingDungeonHandler : ObsavoCoroutineHandler<DungeonOperationContext>
		{
			public FinishUpgradingDungeonHandler()
			{
			}
			
			protected override string GetRequestUrl(DungeonOperationContext context)
			{
                string requestUrl = string.Format("/finish_upgrading_dungeon?player_id={0}&key={1}&revision={2}&dungeon_id={3}&secret=", 
                                                    Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.DungeonId);
                string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
                return url;
			}
		}

		private class StartDungeonBranchHandler : ObsavoCoroutineHandler<DungeonOperationContext>
		{
			public StartDungeonBranchHandler()
			{
			}
			
			protected override string GetRequestUrl(DungeonOperationContext context)
			{
				string requestUrl = string.Format("/start_branch?player_id={0}&key={1}&revision={2}&dungeon_id={3}&secret=",
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.DungeonId);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
			
			protected override bool ProcessServerResponse(JToken ServerResponse, DungeonOperationContext context)
			{
				Debug.LogError("NOT IMPLEMENTED!");
				return false;
			}
		}
		
		private class ClaimDungeonRoomResultsHandler : ObsavoCoroutineHandler<DungeonOperationContext>
		{
			public ClaimDungeonRoomResultsHandler()
			{
			}
			
			protected override string GetRequestUrl(DungeonOperationContext context)
			{
				string requestUrl = string.Format("/claim_dungeon_room?player_id={0}&key={1}&revision={2}&dungeon_id={3}&secret=",
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.DungeonId);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
			
			protected override bool ProcessServerResponse(JToken ServerResponse, DungeonOperationContext context)
			{
				Debug.LogError("NOT IMPLEMENTED!");
				return false;
			}
		}
		#endregion // Dungeons
		
		#region Talants
		private class ObsavoUpgradeTalantHandler : ObsavoCoroutineHandler<UpgradeTalantContext>
		{
			public ObsavoUpgradeTalantHandler()
			{
			}
			
			protected override string GetRequestUrl(UpgradeTalantContext context)
			{
				// The talent goes as its integer id, and instant as "1" or "0".
				string requestUrl = string.Format("/upgrade_talent?player_id={0}&key={1}&revision={2}&talent_id={3}&instant={4}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, 
												    (int)context.TalantId, context.InstantUpgrade ? "1" : "0");
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoFinishUpgradingTalantHandler : ObsavoCoroutineHandler<FinishUpgradingTalantContext>
		{
			public ObsavoFinishUpgradingTalantHandler()
			{
			}
			
			protected override string GetRequestUrl(FinishUpgradingTalantContext context)
			{
				string requestUrl = string.Format("/finish_upgrading_talent?player_id={0}&key={1}&revision={2}&talent_id={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, 
												    ((int)context.TalantId).ToString());
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoRefreshUpgradingTalantHandler : ObsavoCoroutineHandler<ConnectionHandlerContext>
		{
			public ObsavoRefreshUpgradingTalantHandler()
			{
			}
			
			protected override string GetRequestUrl(ConnectionHandlerContext context)
			{
				// Same /refresh endpoint as the login request, but here the revision is always
				// sent.
				string requestUrl = string.Format("/refresh?player_id={0}&key={1}&revision={2}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		#endregion // Talants
		
		#region Cheats

		private class ObsavoCheatAddGoldHandler : ObsavoCoroutineHandler<CheatAddGoldContext>
		{
			public ObsavoCheatAddGoldHandler()
			{
			}
			
			protected override string GetRequestUrl(CheatAddGoldContext context)
			{
				string requestUrl = string.Format("/cheat_add_gold?player_id={0}&key={1}&revision={2}&amount={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.GoldAmount);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}

		private class ObsavoCheatAddCrystalsHandler : ObsavoCoroutineHandler<CheatAddCrystalsContext>
		{
			public ObsavoCheatAddCrystalsHandler()
			{
			}
			
			protected override string GetRequestUrl(CheatAddCrystalsContext context)
			{
				string requestUrl = string.Format("/cheat_add_crystals?player_id={0}&key={1}&revision={2}&amount={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.CrystalsAmount);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}

		private class ObsavoCheatAddExperienceHandler : ObsavoCoroutineHandler<CheatAddExperienceContext>
		{
			public ObsavoCheatAddExperienceHandler()
			{
			}
			
			protected override string GetRequestUrl(CheatAddExperienceContext context)
			{
				string requestUrl = string.Format("/cheat_add_experience?player_id={0}&key={1}&revision={2}&amount={3}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.ExperienceAmount);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}

		private class ObsavoBuyHeroSlotHandler : ObsavoCoroutineHandler<BuyHeroSlotContext>
		{
			public ObsavoBuyHeroSlotHandler()
			{
			}
			
			protected override string GetRequestUrl(BuyHeroSlotContext context)
			{
				string requestUrl = string.Format("/buy_hero_slot?player_id={0}&key={1}&revision={2}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class ObsavoCheatQuestHandler : ObsavoCoroutineHandler<CheatQuestContext>
		{
			public ObsavoCheatQuestHandler()
			{
			}
			
			protected override string GetRequestUrl(CheatQuestContext context)
			{
				string requestUrl = string.Format("/cheat_quest?player_id={0}&key={1}&revision={2}&quest_id={3}&arg={4}&secret=", 
							              			Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, 
				                                    WWW.EscapeURL(context.QuestId), WWW.EscapeURL(context.Arg));
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		#endregion // Cheats
		
		#region Social

		private class FriendsHandler : ObsavoCoroutineHandler<FriendsContext>
		{
			public FriendsHandler()
			{
			}
			
			protected override string GetRequestUrl(FriendsContext context)
			{
				string requestUrl = string.Format("/friends?player_id={0}&key={1}&revision={2}&secret=",
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
			
			protected override bool ProcessServerResponse(JToken ServerResponse, FriendsContext context)
			{
				// The list is rebuilt on each response, one FriendProfile per array element; a
				// missing array throws and ends the request with InternalError.
				context.friends = new List<FriendProfile>();
				
				var friendsList = ServerResponse["friends"] as JArray;
				foreach (var friendJson in friendsList)
				{
					context.friends.Add(new FriendProfile(friendJson));
				}
				
				return base.ProcessServerResponse(ServerResponse, context);
			}
		}
		
		private class RemoveFriendHandler : ObsavoCoroutineHandler<RemoveFriendContext>
		{
			public RemoveFriendHandler()
			{
			}
			
			protected override string GetRequestUrl(RemoveFriendContext context)
			{
				// The other side is identified by player id plus hero guid, as in the add, stats
				// and energy requests.
				string requestUrl = string.Format("/remove_friend?player_id={0}&key={1}&revision={2}&other_player={3}&other_hero={4}&secret=", 
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.profile.player_id, context.profile.hero_guid);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				
                return url;
			}
		}
		
		private class RemoveManyFriendsHandler : ObsavoCoroutineHandler<RemoveManyFriendsContext>
		{
			public RemoveManyFriendsHandler()
			{
			}
			
			protected override string GetRequestUrl(RemoveManyFriendsContext context)
			{
				// The state goes as its enum name.
				string requestUrl = string.Format("/remove_many_friends?player_id={0}&key={1}&revision={2}&state={3}&secret=", 
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.State.ToString());
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				
                return url;
			}
		}
		
		private class AddFriendHandler : ObsavoCoroutineHandler<AddFriendContext>
		{
			public AddFriendHandler()
			{
			}
			
			protected override string GetRequestUrl(AddFriendContext context)
			{
				string requestUrl = string.Format("/add_friend?player_id={0}&key={1}&revision={2}&other_player={3}&other_hero={4}&secret=", 
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.profile.player_id, context.profile.hero_guid);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				
                return url;
			}
			
			/// <summary>
			/// Maps the friend-slot and invitation limits to specific error codes; other statuses
			/// use the fallback.
			/// </summary>
			protected override void ProcessServerError(JToken ServerResponse, ObsavoStatus ObsavoResult, AddFriendContext context)
			{
				if (ObsavoResult == ObsavoStatus.NOT_ENOUGH_FRIEND_SLOTS)
				{
					context.ErrorCode = ErrorCode.NotEnoughFriendSlots;
				}
				else if (ObsavoResult == ObsavoStatus.HERO_HAS_TOO_MANY_INVITIONS)
				{
					context.ErrorCode = ErrorCode.HeroHasTooManyInvitions;
				}
				else
				{
					base.ProcessServerError(ServerResponse, ObsavoResult, context);
				}
			}
		}

		private class FriendStatsHandler : ObsavoCoroutineHandler<FriendStatsContext>
		{
			public FriendStatsHandler()
			{
			}
			
			protected override string GetRequestUrl(FriendStatsContext context)
			{
				string requestUrl = string.Format("/friend_stats?player_id={0}&key={1}&revision={2}&other_player={3}&other_hero={4}&secret=", 
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.profile.player_id, context.profile.hero_guid);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				
                return url;
			}
		}

		private class SendEnergyHandler : ObsavoCoroutineHandler<SendEnergyContext>
		{
			public SendEnergyHandler()
			{
			}
			
			protected override string GetRequestUrl(SendEnergyContext context)
			{
				string requestUrl = string.Format("/send_energy?player_id={0}&key={1}&revision={2}&other_player={3}&other_hero={4}&secret=", 
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.profile.player_id, context.profile.hero_guid);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				
                return url;
			}
		}

		private class SendEnergyAllHandler : ObsavoCoroutineHandler<SendEnergyAllContext>
		{
			public SendEnergyAllHandler()
			{
			}

			protected override string GetRequestUrl(SendEnergyAllContext context)
			{
				string requestUrl = string.Format("/send_energy_all?player_id={0}&key={1}&revision={2}&secret=", 
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				
                return url;
			}
		}
		#endregion // Social
		
		#region Sharing
		private class FindFriendsHandler : ObsavoCoroutineHandler<FindFriendsContext>
		{
			public FindFriendsHandler()
			{
			}
			
			protected override string GetRequestUrl(FindFriendsContext context)
			{
				// The search text is escaped before signing.
				string requestUrl = string.Format("/find_friends?player_id={0}&key={1}&revision={2}&value={3}&secret=",
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, WWW.EscapeURL(context.value));
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
			
			protected override bool ProcessServerResponse(JToken ServerResponse, FindFriendsContext context)
			{
				// Same list parsing as FriendsHandler.
				context.friends = new List<FriendProfile>();
				
				var friendsList = ServerResponse["friends"] as JArray;
				foreach (var friendJson in friendsList)
				{
					context.friends.Add(new FriendProfile(friendJson));
				}
				
				return base.ProcessServerResponse(ServerResponse, context);
			}
		}
		#endregion // Sharing
		
		#region Henchmans
		private class GetMatesHandler : ObsavoCoroutineHandler<MatesContext>
		{
			public GetMatesHandler()
			{
			}
			
			protected override string GetRequestUrl(MatesContext context)
			{
				string requestUrl = string.Format("/mates?player_id={0}&key={1}&revision={2}&secret=", 
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
			
			protected override bool ProcessServerResponse(JToken ServerResponse, MatesContext context)
			{
				// Same list parsing as the friends and search handlers.
				context.friends = new List<FriendProfile>();
				
				var friendsList = ServerResponse["friends"] as JArray;
				foreach (var friendJson in friendsList)
				{
					context.friends.Add(new FriendProfile(friendJson));
				}
				
				return base.ProcessServerResponse(ServerResponse, context);
			}
		}
		#endregion // Henchmans
		
		#region Profile
		private class PlayerRenameHandler : ObsavoCoroutineHandler<PlayerRenameContext>
		{
			public PlayerRenameHandler()
			{
			}
			
			protected override string GetRequestUrl(PlayerRenameContext context)
			{
				// The name is escaped before signing.
				string requestUrl = string.Format("/player_rename?player_id={0}&key={1}&revision={2}&name={3}&secret=", 
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, WWW.EscapeURL(context.Name));
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}

		private class HeroRenameHandler : ObsavoCoroutineHandler<HeroRenameContext>
		{
			public HeroRenameHandler()
			{
			}
			
			protected override string GetRequestUrl(HeroRenameContext context)
			{
				string requestUrl = string.Format("/hero_rename?player_id={0}&key={1}&revision={2}&name={3}&secret=",
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, WWW.EscapeURL(context.Name));
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		#endregion // Profile
		
		#region Postbox
		private class ClaimMailHandler : ObsavoCoroutineHandler<ClaimMailContext>
		{
			public ClaimMailHandler()
			{
			}
			
			protected override string GetRequestUrl(ClaimMailContext context)
			{
				// Claiming a mail uses the consume_mail endpoint.
				string requestUrl = string.Format("/consume_mail?player_id={0}&key={1}&revision={2}&mail_id={3}&secret=", 
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.MailId);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		
		private class DeleteMailHandler : ObsavoCoroutineHandler<DeleteMailContext>
		{
			public DeleteMailHandler()
			{
			}
			
			protected override string GetRequestUrl(DeleteMailContext context)
			{
				string requestUrl = string.Format("/delete_mail?player_id={0}&key={1}&revision={2}&mail_id={3}&secret=", 
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.MailId);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		#endregion // Postbox
		
		#region Selecting hero icon
		private class SetHeroIconHandler : ObsavoCoroutineHandler<SetHeroIconContext>
		{
			public SetHeroIconHandler()
			{
			}
			
			protected override string GetRequestUrl(SetHeroIconContext context)
			{
				string requestUrl = string.Format("/set_hero_icon?player_id={0}&key={1}&revision={2}&icon={3}&secret=", 
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision, context.IconId);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		#endregion // Selecting hero icon
		
		#region Daily Reward
		private class ClaimDailyRewardHandler : ObsavoCoroutineHandler<ClaimDailyRewardContext>
		{
			public ClaimDailyRewardHandler()
			{
			}
			
			protected override string GetRequestUrl(ClaimDailyRewardContext context)
			{
				string requestUrl = string.Format("/claim_daily_reward?player_id={0}&key={1}&revision={2}&secret=", 
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		#endregion // Daily Reward
		
		#region Daily Rewards Reset
		private class CheatResetDailyRewardsTimerHandler : ObsavoCoroutineHandler<CheatResetDailyRewardsTimerContext>
		{
			public CheatResetDailyRewardsTimerHandler()
			{
			}
			
			protected override string GetRequestUrl(CheatResetDailyRewardsTimerContext context)
			{
				string requestUrl = string.Format("/cheat_reset_daily_reward_time?player_id={0}&key={1}&revision={2}&secret=", 
				                                  Obsavo.PlayerId, Obsavo.RequestsCounter, Obsavo.ClientDataRevision);
				string url = HTTP_HOST_URL + requestUrl + Obsavo.GetSignature(requestUrl);
				return url;
			}
		}
		#endregion // Daily Reward Reset

		#endregion
		
		/// <summary>
		/// Clears the session and client data, reloads the saved auth settings, then logs in with
		/// the base login handler, whose BeforeLogin does nothing.
		/// </summary>
		public override void AutoLogin(AutoLoginContext context)
		{
			DropConnection(true);
			Obsavo.ReloadAuthSettings();
			StartHandler(new ObsavoLoginHandler<LoginContext>(), context);
		}
		
		public override void RegisterGuest(RegisterGuestContext context)
		{
			DropConnection(true);
			// Switches auth to guest before the same base login handler runs.
			Obsavo.SetGuestAuth();
			StartHandler(new ObsavoLoginHandler<LoginContext>(), context);
		}
		
		public override void LoginEmail(LoginEmailContext context)
		{
			// Email and Facebook logins clear everything first; their handlers set the auth state
			// in BeforeLogin.
			DropConnection(true);
			StartHandler(new ObsavoLoginEmailHandler(), context);
		}
		
		public override void RegisterEmail(LoginEmailContext context)
		{
			DropConnection(true);
			StartHandler(new ObsavoRegisterEmailHandler(), context);
		}
		
		public override void LoginFacebook(LoginFacebookContext context)
		{
			DropConnection(true);
			StartHandler(new ObsavoLoginFacebookHandler(), context);
		}
		
		public override void Logout(ConnectionHandlerContext context)
		{
			// The handler drops the session one frame later, not this method.
			StartHandler(new ObsavoLogoutHandler(), context);
		}
		
		public override void CreateHero(CreateHeroContext context)
		{
			// Game actions start without checking the session; each handler logs in on its own
			// when none is held.
			StartHandler(new ObsavoCreateHeroHandler(), context);
		}

		public override void SetActiveHero(SetActiveHeroContext context)
		{
			StartHandler(new ObsavoSetActiveHeroHandler(), context);
		}
		
		public override void RemoveHero(RemoveHeroContext context)
		{
			StartHandler(new ObsavoRemoveHeroHandler(), context);
		}
		
		public override void CheckHeroName(CheckHeroNameContext context)
		{
			StartHandler(new ObsavoCheckHeroNameHandler(), context);
		}
		
		public override void SetTutorialPassed(SetTutorialPassedContext context)
		{
			StartHandler(new ObsavoSetTutorialPassedHandler(), context);
		}
		
		public override void UsePromocode(UsePromocodeContext context)
		{
			StartHandler(new ObsavoUsePromocodedHandler(), context);
		}
		
		public override void BuyInventorySlots(ConnectionHandlerContext context)
		{
			StartHandler(new ObsavoBuyInventorySlotsHandler(), context);
		}
		
		public override void BuyItem(BuyItemContext context)
		{
			StartHandler(new ObsavoBuyItemHandler(), context);
		}
		
		public override void CheatBuyItem(BuyItemContext context)
		{
			StartHandler(new ObsavoCheatBuyItemHandler(), context);
		}
		
		public override void PurchaseGooglePlay(PurchaseGooglePlayContext context)
		{
			StartHandler(new ObsavoPurchaseGooglePlayHandler(), context);
		}
		
		public override void PurchaseAmazon(PurchaseAmazonContext context)
		{
			StartHandler(new ObsavoPurchaseAmazonHandler(), context);
		}
		
		public override void PurchaseAppStore(PurchaseAppStoreContext context)
		{
			StartHandler(new ObsavoPurchaseAppStoreHandler(), context);
		}

		public override void SellItem(SellItemContext context)
		{
			StartHandler(new ObsavoSellItemHandler(), context);
		}

		public override void EquipItem(EquipItemContext context)
		{
			StartHandler(new ObsavoEquipItemHandler(), context);
		}
		
		public override void UnequipItem(UnequipItemContext context)
		{
			StartHandler(new ObsavoUnequipItemHandler(), context);
		}
		
		public override void EquipPotion(EquipPotionContext context)
		{
			StartHandler(new ObsavoEquipPotionHandler(), context);
		}
		
		public override void BuyBoosts(BuyBoostsContext context)
		{
			StartHandler(new ObsavoBuyBoostsHandler(), context);
		}
		
		public override void Revive(ConnectionHandlerContext context)
		{
			StartHandler(new ObsavoReviveHandler(), context);
		}

		public override void UpgradeItem(UpgradeItemContext context)
		{
			StartHandler(new ObsavoUpgradeItemHandler(), context);
		}

		public override void DisassembleItem(DisassembleItemContext context)
		{
			StartHandler(new ObsavoDisassembleItemHandler(), context);
		}

		public override void DissassembleItemExtraSuck(DissassembleItemExtraSuckContext context)
		{
			StartHandler(new ObsavoDissassembleItemExtraSuckHandler(), context);
		}

		public override void MergeResources(MergeResourcesContext context)
		{
			StartHandler(new ObsavoMergeResourcesHandler(), context);
		}
		
		public override void InheritItems(InheritItemsContext context)
		{
			StartHandler(new ObsavoInheritItemsHandler(), context);
		}
		
		public override void OpenChest(OpenChestContext context)
		{
			StartHandler(new ObsavoOpenChestHandler(), context);
		}

		public override void StartMission(StartMissionContext context)
		{
			StartHandler(new ObsavoStartMissionHandler(), context);
		}
		
		public override void ClaimMissionResults(ClaimMissionRewardsContext context)
		{
			StartHandler<ClaimMissionRewardsContext>(new ObsavoClaimMissionResultsHandler(), context);
		}
		
		public override void ClaimUnityAdsReward(ClaimUnityAdsRewardContext context)
		{
			StartHandler(new ClaimUnityAdsRewardHandler(), context);
		}

		public override void ClaimChartBoostReward(ClaimChartBoostRewardContext context)
		{
			StartHandler(new ClaimChartBoostRewardHandler(), context);
		}

		public override void FinishQuest(FinishQuestContext context)
		{
			StartHandler(new FinishQuestHandler(), context);
		}
		
		public override void ResetDungeon(ResetDungeonContext context)
		{
			StartHandler(new ResetDungeonHandler(), context);
		}
		
		public override void UpgradeDungeon(DungeonOperationContext context)
		{
			StartHandler(new UpgradeDungeonHandler(), context);
		}

		public override void FinishUpgradingDungeon(DungeonOperationContext context)
		{
			StartHandler(new FinishUpgradingDungeonHandler(), context);
		}
		
		public override void StartDungeonBranch(StartDungeonBranchContext context)
		{
			// T is fixed to DungeonOperationContext, so the branch context is passed as its base
			// type to a handler declared for that base.
			StartHandler<DungeonOperationContext>(new StartDungeonBranchHandler(), context);
		}

		public override void ClaimDungeonRoomResults(ClaimDungeonRoomResultsContext context)
		{
			StartHandler<DungeonOperationContext>(new ClaimDungeonRoomResultsHandler(), context);
		}

		public override void UpgradeTalant(UpgradeTalantContext context)
		{
			StartHandler(new ObsavoUpgradeTalantHandler(), context);
		}

		public override void FinishUpgradingTalant(FinishUpgradingTalantContext context)
		{
			StartHandler(new ObsavoFinishUpgradingTalantHandler(), context);
		}
		
		public override void RefreshUpgradingTalant(ConnectionHandlerContext context)
		{
			StartHandler(new ObsavoRefreshUpgradingTalantHandler(), context);
		}

		public override void CheatAddGold(CheatAddGoldContext context)
		{
			StartHandler(new ObsavoCheatAddGoldHandler(), context);
		}

		public override void CheatAddCristalls(CheatAddCrystalsContext context)
		{
			StartHandler(new ObsavoCheatAddCrystalsHandler(), context);
		}

		public override void CheatAddExperience(CheatAddExperienceContext context)
		{
			StartHandler(new ObsavoCheatAddExperienceHandler(), context);
		}

		public override void BuyHeroSlot(BuyHeroSlotContext context)
		{
			StartHandler(new ObsavoBuyHeroSlotHandler(), context);
		}
		
		public override void CheatQuest(CheatQuestContext context)
		{
			StartHandler(new ObsavoCheatQuestHandler(), context);
		}

		public override void Friends(FriendsContext context)
		{
			StartHandler(new FriendsHandler(), context);
		}
		
		public override void RemoveFriend(RemoveFriendContext context)
		{
			StartHandler(new RemoveFriendHandler(), context);
		}
		
		public override void RemoveManyFriends(RemoveManyFriendsContext context)
		{
			StartHandler(new RemoveManyFriendsHandler(), context);
		}
		
		public override void AddFriend(AddFriendContext context)
		{
			StartHandler(new AddFriendHandler(), context);
		}

		public override void SendEnergy(SendEnergyContext context)
		{
			StartHandler(new SendEnergyHandler(), context);
		}

		public override void SendEnergyAll(SendEnergyAllContext context)
		{
			StartHandler(new SendEnergyAllHandler(), context);
		}

		public override void FriendStats(FriendStatsContext context)
		{
			StartHandler(new FriendStatsHandler(), context);
		}
		
		public override void FindFriends(FindFriendsContext context)
		{
			StartHandler(new FindFriendsHandler(), context);
		}
		
		public override void GetMates(MatesContext context)
		{
			StartHandler(new GetMatesHandler(), context);
		}
		
		public override void PlayerRename(PlayerRenameContext context)
		{
			StartHandler(new PlayerRenameHandler(), context);
		}
		
		public override void HeroRename(HeroRenameContext context)
		{
			StartHandler(new HeroRenameHandler(), context);
		}
		
		public override void ClaimMail(ClaimMailContext context)
		{
			StartHandler(new ClaimMailHandler(), context);
		}
		
		public override void DeleteMail(DeleteMailContext context)
		{
			StartHandler(new DeleteMailHandler(), context);
		}
		
		public override void SetHeroIcon(SetHeroIconContext context)
		{
			StartHandler(new SetHeroIconHandler(), context);
		}
		
		public override void ClaimDailyReward(ClaimDailyRewardContext context)
		{
			StartHandler(new ClaimDailyRewardHandler(), context);
		}

		public override void CheatResetDailyRewardsTimer(CheatResetDailyRewardsTimerContext context)
		{
			StartHandler(new CheatResetDailyRewardsTimerHandler(), context);
		}
	}
}
