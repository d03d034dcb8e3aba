using System;
using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ConnectionLayer.Obsavo
{
    /// <summary>
    /// ObsavoRequestHandler is a handler object that performs some Obsavo-level data processing.
    /// Typically this handler is used by the ObsavoConnection to deal with lower-level Obsavo
    /// specifics in a single place.
    /// ObsavoRequestHandler.ProcessRequest coroutine should be called until it completes.
    /// Sample usage:
    /// var handler = new ObsavoRequestHandler();
    /// yield return handler.ProcessRequest( targetUrl );
    /// if (handler.ObsavoResult != ObsavoStatus.OK) {...}
    /// </summary>
    class ObsavoRequestHandler
    {
        /// <summary>
        /// Reset at the start of every ProcessRequest, so it only reflects the latest call.
        /// </summary>
        public ObsavoStatus ObsavoResult = ObsavoStatus.UNKNOWN_STATUS;
        public Connection.ErrorCode ErrorCode = Connection.ErrorCode.NoError;

        public JToken ServerResponse = null;

        /// <summary>
        /// Performs outgoing and incoming data processing.
        /// </summary>
        /// <param name="requestUrl">Target URL.</param>
        public IEnumerator ProcessRequest(string requestUrl)
        {
            // Clear results from any earlier call on this handler before anything can fail.
            ObsavoResult = ObsavoStatus.UNKNOWN_STATUS;
            ErrorCode = Connection.ErrorCode.NoError;
            ServerResponse = null;

            DebugLog(false, "REQUEST: " + requestUrl);

            ///////////////////////////////////////////////////////////////////////////////////////////////
            // Send request
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                DebugLog(true, "No connection to the Internet!");
                ErrorCode = Connection.ErrorCode.ConnectionError;
                ObsavoResult = ObsavoStatus.CONNECTION_ERROR;
                yield break;
            }
            var wwwRequest = new WWW(requestUrl, null, ObsavoConnection.Obsavo.GetWwwHeaders());
            // Yielding the WWW object lets Unity resume the coroutine once the download has
            // finished.
            while (!wwwRequest.isDone)
            {
                yield return wwwRequest;
            }

            ///////////////////////////////////////////////////////////////////////////////////////////////
            // Process response
            if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                DebugLog(true, "WWW error!\nError: '" + wwwRequest.error + "'.");
                ErrorCode = Connection.ErrorCode.ConnectionError;
                ObsavoResult = ObsavoStatus.CONNECTION_ERROR;
                yield break;
            }

            string strResponse;
            bool isJson;
            // A response that is not JSON counts as a connection failure, even if the headers were
            // processed.
            if (!ObsavoConnection.ProcessObsavoResponseHeaders(wwwRequest, out strResponse, out isJson) || !isJson)
            {
                DebugLog(true, "Process Obsavo's response failed! (isJson="+isJson+")");
                ErrorCode = Connection.ErrorCode.ConnectionError;
                ObsavoResult = ObsavoStatus.CONNECTION_ERROR;
                yield break;
            }

            DebugLog(false, "RESPONSE: " + strResponse);

			try {
				ServerResponse = JObject.Parse(strResponse);
				if (ServerResponse == null) {
					DebugLog(true, "Bad json in server's responce!\nResponce: '" + strResponse + "'.");
					ErrorCode = Connection.ErrorCode.InternalError;
					ObsavoResult = ObsavoStatus.UNKNOWN_STATUS;
					yield break;
				}

				// Parse Obsavo's status
				if (ServerResponse["status"].Value<string> () == "0") {
					ObsavoResult = ObsavoStatus.OK;
				} else {
					ObsavoResult = Utility.EnumFromString (ServerResponse ["status"].Value<string> (), ObsavoStatus.UNKNOWN_STATUS);
				}
				if (ObsavoResult == ObsavoStatus.UNKNOWN_STATUS) {
					DebugLog (true, "Unknown obsavo's status '" + ServerResponse ["status"].Value<string> () + "'!\nResponse: '" + strResponse + "'.");
					ErrorCode = Connection.ErrorCode.InternalError;
					yield break;
				}
				if (ObsavoResult == ObsavoStatus.BAD || ObsavoResult == ObsavoStatus.ERROR) {
					DebugLog (true, "Internal obsavo error!");
					ErrorCode = Connection.ErrorCode.InternalError;
					yield break;
				}
				// NO_SESSION is reported as a connection error, not an internal one, so the caller
				// can reconnect.
				if (ObsavoResult == ObsavoStatus.NO_SESSION) {
					DebugLog (false, "Session was expired, reconnecting...");
					ErrorCode = Connection.ErrorCode.ConnectionError;
					yield break;
				}

			} catch (Exception e) {
				// Exceptions, including a missing "status" field, are only logged; ObsavoResult
				// and ErrorCode keep whatever was set before the throw.
				DebugLog (true, "Process obsavo's response error!\nException: " + e.ToString() + "\nLocation: " + e.StackTrace);
			}
        }
        
        
        private void DebugLog(bool asError, string message)
        {
            ObsavoConnection.Obsavo.DebugLog(asError, message);
        }
    }
}
