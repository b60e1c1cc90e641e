/*
 * Client side of a line-based sync protocol sent by HTTP POST. Upload payloads are stacks of
 * records separated by CRLF. Each record is a pipe-separated list of fields, and its data field
 * can itself hold hash-separated values. The three Split helpers undo these levels on responses.
 * WebPost sends form-encoded parameters with HTTP Basic authentication and returns the raw
 * response body. The module overload fills in the module, mode and version parameters that the
 * caller did not already supply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace AlnoRo.Tools
{
    public class Cloud
    {
        public class NotOnlineException : Exception
        {
            public NotOnlineException() { }
        }

        public class LoginNotFoundException : Exception
        {
            public LoginNotFoundException() { }
        }

        /// <summary>
        /// All WebPost overloads that take no URL post to this endpoint: the environment variable
        /// PIA_URL, else the sync server's address.
        /// </summary>
        private static readonly String PIA_URL = Environment.GetEnvironmentVariable("PIA_URL") ?? "https://sync.example/pia/app/app.php";

        public const String STACK_DELIMITER = "\r\n";
        public const String STACKITEM_DELIMITER = "|";
        public const String ITEMDATA_DELIMITER = "#";

        /// <summary>
        /// Each value is mapped to the word sent to the server by RequestModeToString; rmUnknown
        /// and any unlisted value become UNKNOWN.
        /// </summary>
        public enum RequestMode
        {
            rmUnknown = 0,
            rmChange = 1,
            rmDelete = 2,
            rmRefuse = 3,
            rmConfirm = 4
        };

        public enum ResponseStatus
        {
            rsUnknown = 0,
            rsOK = 1,
            rsError = 2
        };

        public static String RequestModeToString(RequestMode AMode)
        {
            switch (AMode) {
                case RequestMode.rmChange: return "CHANGE";
                case RequestMode.rmDelete: return "DELETE";
                case RequestMode.rmConfirm: return "CONFIRM";
                case RequestMode.rmRefuse: return "REFUSE";
                default: return "UNKNOWN";
            }
        }

        public static ResponseStatus StringToResponseStatus(String AStatus) {
            // The input is lower-cased, so OK and ok both give rsOK. Any other text, including an
            // empty string, gives rsUnknown. A null AStatus throws.
            switch (AStatus.ToLower()) {
                case "ok": return ResponseStatus.rsOK;
                case "error": return ResponseStatus.rsError;
                default: return ResponseStatus.rsUnknown;
            }
        }

        public static String[] SplitStack(String AStack) {
            // Split treats each character of the CRLF delimiter on its own, so a CRLF-joined stack
            // yields an empty entry between every CR and LF. Callers skip blank entries.
            return AStack.Split(STACK_DELIMITER.ToCharArray());
        }

        public static String[] SplitStackItem(String AItem)
        {
            return AItem.Split(STACKITEM_DELIMITER.ToCharArray());
        }

        public static String[] SplitItemData(String AData)
        {
            return AData.Split(ITEMDATA_DELIMITER.ToCharArray());
        }

        public static String BuildUploadRequestParam(String AStack, int AID, RequestMode AMode, DateTime ATimeStamp, String AData)
        {
            // Appends one record to AStack and returns the whole stack. The record is
            // ID|MODE|timestamp||data followed by CRLF, with an empty fourth field. The timestamp
            // is formatted without UTC conversion and is empty when its Ticks are zero. Example:
            // AID 42, rmDelete, a zero time and empty data append 42|DELETE||| and then CRLF.
            return (AStack + Convert.ToString(AID) + STACKITEM_DELIMITER + RequestModeToString(AMode) + STACKITEM_DELIMITER + DateTimeConverter.DateTimeToSync(ATimeStamp, false) + STACKITEM_DELIMITER + STACKITEM_DELIMITER + AData + STACK_DELIMITER);
        }

        public static async Task<String> WebPost(String AModule, String AMode, String AVersion, List<String> AParams, String InAuth_User, String InAuth_Pass) {
            if(AParams==null) AParams = new List<string>();
            // Module, mode or version values the caller supplies take precedence. A default is
            // appended only when no entry already starts with that key, and the default is added
            // to the caller's list itself.
            if(AParams.FindIndex(p => p.StartsWith("module="))<0) AParams.Add("module=" + AModule);
            if (AParams.FindIndex(p => p.StartsWith("mode=")) < 0) AParams.Add("mode=" + AMode);
            if (AParams.FindIndex(p => p.StartsWith("version=")) < 0) AParams.Add("version=" + AVersion);
            return await WebPost(Cloud.PIA_URL, AParams, InAuth_User, InAuth_Pass);
        }

        public static async Task<String> WebPost(List<String> AParams, String InAuth_User, String InAuth_Pass) {
            return await WebPost(Cloud.PIA_URL, AParams, InAuth_User, InAuth_Pass);
        }

        public static async Task<String> WebPost(String AURL, List<String> AParams, String AUTH_USER, String AUTH_PASS) {
            var request = (HttpWebRequest)WebRequest.Create(AURL);

            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";

            var credentials = AUTH_USER + ":" + AUTH_PASS;
            var encodedCredentials = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
            var auth = "Basic " + encodedCredentials;
            // The HTTP Basic header holds user and password joined by a colon, UTF-8 encoded and
            // then Base64 encoded.
            request.Headers["Authorization"] = auth;

            var requestStream = await Task.Factory.FromAsync(request.BeginGetRequestStream, asyncResult => request.EndGetRequestStream(asyncResult), null);

            // Every body starts with these fixed fields. The caller's parameters follow, joined by
            // ampersands, with no further encoding. An empty parameter list leaves the body ending
            // in an ampersand.
            String request_parameters = "command=1&syncname=planbapp&";

            for (int i = 0; i < AParams.Count; i++)
            {
                if (i > 0) request_parameters += "&";
                request_parameters += AParams[i];
            }

            // Disposing the writer closes the request stream, which has to happen before the
            // response is requested.
            using (var streamWriter = new StreamWriter(requestStream))
            {
                await streamWriter.WriteAsync(request_parameters);
                await streamWriter.FlushAsync();
            }

            // A non-success HTTP status makes EndGetResponse throw a WebException, so such
            // failures reach the caller as exceptions and not as a response body.
            var response = (HttpWebResponse)await Task.Factory.FromAsync(request.BeginGetResponse, request.EndGetResponse, null);
            using (var streamReader = new StreamReader(response.GetResponseStream()))
            {
                return await streamReader.ReadToEndAsync();
            }
        }
    }
}
