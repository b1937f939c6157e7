// Stand-in for the Facebook SDK for Unity 7.x (Facebook.Unity: FB facade, AccessToken, result types);
// it talks to no one. Written for this project. Login signs in one local identity; "/me/friends" answers the
// friends listed in the Resources text asset Data/Friend, and "/me/apprequests" the requests they sent, listed
// beside them in the same asset; sending requests and shares succeed locally; payments are answered as
// cancelled (nothing is ever paid). Callbacks are called synchronously.
// The delegates/interfaces that src/Facebook/Unity/FacebookResult.cs already defines are not repeated here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SimpleJSON;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public interface IPayResult : IResult
    {
        long ErrorCode { get; }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions == null ? new List<string>() : new List<string>(permissions);
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    // One result class serves every result interface.
    internal class FacebookLocalResult : IResult, ILoginResult, IGraphResult, IShareResult, IPayResult, IAppRequestResult
    {
        public FacebookLocalResult(JSONNode json, bool cancelled, string error)
        {
            RawResult = json == null ? "" : json.ToString();
            Cancelled = cancelled;
            Error = error;
            ResultDictionary = new Dictionary<string, object>();
            JSONClass obj = json as JSONClass;
            if (obj != null)
            {
                foreach (string k in obj.Keys) ResultDictionary[k] = ToObject(obj[k]);
            }
            ResultList = new List<object>();
            To = new List<string>();
        }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public AccessToken AccessToken { get; internal set; }
        public IList<object> ResultList { get; internal set; }
        public string PostId { get; internal set; }
        public long ErrorCode { get; internal set; }
        public string RequestID { get; internal set; }
        public IEnumerable<string> To { get; internal set; }

        private static object ToObject(JSONNode n)
        {
            if (n is JSONArray)
            {
                List<object> l = new List<object>();
                for (int i = 0; i < n.Count; i++) l.Add(ToObject(n[i]));
                return l;
            }
            if (n is JSONClass)
            {
                Dictionary<string, object> d = new Dictionary<string, object>();
                foreach (string k in n.Keys) d[k] = ToObject(n[k]);
                return d;
            }
            return n.Value;
        }
    }

    public sealed class FB
    {
        public const string LocalUserId = "10000000000001";
        public const string LocalUserName = "Local Player";

        private static bool s_Initialized;
        private static int s_Counter;

        // Requests that friends sent to the local player ({id, data, from: {id, name}}): the
        // "apprequests" list of Resources/Data/Friend, read at login. DELETE /<id> removes one.
        public static JSONArray ReceivedRequests = new JSONArray();

        public static bool IsInitialized { get { return s_Initialized; } }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// Here onHideUnity is never called and authResponse is ignored. The Facebook SDK calls
        /// onHideUnity when its own UI takes over the screen.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            s_Initialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>
        /// Does nothing here, while the Facebook SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }

        /// <summary>
        /// Grants every permission asked for at once, with no dialog, and never comes back
        /// cancelled. In the Facebook SDK the player may decline or cancel. Each login also reloads
        /// ReceivedRequests from the asset, so requests deleted earlier come back.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            AccessToken token = new AccessToken("local-token-" + LocalUserId, LocalUserId,
                DateTime.UtcNow.AddDays(60), permissions);
            AccessToken.CurrentAccessToken = token;
            ReceivedRequests = FriendData("apprequests");
            JSONClass json = new JSONClass();
            json["user_id"] = token.UserId;
            json["access_token"] = token.TokenString;
            json["permissions"] = string.Join(",", token.Permissions.ToArray());
            json["expiration_timestamp"] = ((long)(token.ExpirationTime - new DateTime(1970, 1, 1)).TotalSeconds).ToString(CultureInfo.InvariantCulture);
            FacebookLocalResult result = new FacebookLocalResult(json, false, null);
            result.AccessToken = token;
            if (callback != null) callback(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        // Graph paths: "me", "/me/friends", "/me/invitable_friends", "/me/apprequests", DELETE "/<id>".
        // Anything needs a login, as the Graph API does.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            FacebookLocalResult result;
            if (!IsLoggedIn)
            {
                result = Error("An active access token must be used to query information about the current user.");
            }
            else
            {
                string path = (query ?? "").Split('?')[0].Trim('/');
                JSONNode json;
                // formData is ignored. A DELETE answers success even when no request has that id,
                // where the Graph API reports an error.
                if (method == HttpMethod.DELETE)
                {
                    for (int i = ReceivedRequests.Count - 1; i >= 0; i--)
                        if (ReceivedRequests[i]["id"].Value == path) ReceivedRequests.Remove(i);
                    json = new JSONClass();
                    json["success"] = "true";
                }
                else if (path == "me")
                {
                    json = Person(LocalUserId, LocalUserName, "");
                }
                else if (path == "me/friends")
                {
                    json = Friends();
                }
                else if (path == "me/invitable_friends")
                {
                    // Invitable friends are always an empty list here, whatever the friends asset
                    // holds.
                    json = new JSONClass();
                    json["data"] = new JSONArray();
                }
                else if (path == "me/apprequests")
                {
                    json = new JSONClass();
                    json["data"] = JSON.Parse(ReceivedRequests.ToString());
                }
                else
                {
                    result = Error("Unsupported get request: " + query);
                    if (callback != null) callback(result);
                    return;
                }
                result = new FacebookLocalResult(json, false, null);
                JSONArray data = json["data"] as JSONArray;
                if (data != null)
                {
                    for (int i = 0; i < data.Count; i++) result.ResultList.Add(data[i].ToString());
                }
            }
            if (callback != null) callback(result);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            FacebookLocalResult result;
            if (!IsLoggedIn)
            {
                result = Error("Not logged in.");
            }
            else
            {
                // The message, filters, excludeIds, maxRecipients, data and title are ignored, and
                // no friend selector is shown as in the Facebook SDK. With no recipients the
                // request still succeeds with an empty "to" list.
                List<string> recipients = to == null ? new List<string>() : to.ToList();
                string requestId = NextId();
                JSONClass json = new JSONClass();
                json["request"] = requestId;
                JSONArray toJson = new JSONArray();
                foreach (string id in recipients) toJson.Add(id);
                json["to"] = toJson;
                result = new FacebookLocalResult(json, false, null);
                result.RequestID = requestId;
                result.To = recipients;
            }
            if (callback != null) callback(result);
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "",
            string linkDescription = "", Uri picture = null, string mediaSource = "",
            FacebookDelegate<IShareResult> callback = null)
        {
            FacebookLocalResult result;
            if (!IsLoggedIn)
            {
                result = Error("Not logged in.");
            }
            else
            {
                // The link, picture and captions are ignored and no share dialog is shown, unlike
                // the Facebook SDK. Nothing is posted; only an id is made from toId, or the local
                // id, and a counter.
                string postId = (string.IsNullOrEmpty(toId) ? LocalUserId : toId) + "_" + NextId();
                JSONClass json = new JSONClass();
                json["id"] = postId;
                json["posted"] = "true";
                result = new FacebookLocalResult(json, false, null);
                result.PostId = postId;
            }
            if (callback != null) callback(result);
        }

        /// <summary>
        /// LogAppEvent and LogPurchase are empty here, while the Facebook SDK sends them as
        /// analytics events.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) { }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) { }

        public sealed class Canvas
        {
            // Nothing is ever paid: every payment comes back cancelled by the user.
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null,
                int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null,
                FacebookDelegate<IPayResult> callback = null)
            {
                // Every argument of Pay is ignored.
                JSONClass json = new JSONClass();
                json["error_code"] = "1383010";
                json["error_message"] = "User canceled the order.";
                FacebookLocalResult result = new FacebookLocalResult(json, true, null);
                result.ErrorCode = 1383010;
                if (callback != null) callback(result);
            }
        }

        private static string NextId()
        {
            s_Counter++;
            return (DateTime.UtcNow.Ticks / 10000).ToString(CultureInfo.InvariantCulture) + s_Counter.ToString(CultureInfo.InvariantCulture);
        }

        private static FacebookLocalResult Error(string message)
        {
            // Every error here is typed OAuthException, whatever its cause.
            JSONClass json = new JSONClass();
            json["error"]["message"] = message;
            json["error"]["type"] = "OAuthException";
            return new FacebookLocalResult(json, false, message);
        }

        private static JSONClass Person(string id, string name, string pictureUrl)
        {
            JSONClass p = new JSONClass();
            p["id"] = id;
            p["name"] = name;
            p["picture"]["data"]["url"] = pictureUrl;
            return p;
        }

        // A list of Resources/Data/Friend ("data": the friends, "apprequests": their requests), or none.
        private static JSONArray FriendData(string key)
        {
            UnityEngine.TextAsset asset = UnityEngine.Resources.Load("Data/Friend") as UnityEngine.TextAsset;
            JSONNode file = asset == null ? null : JSONNode.Parse(asset.text);
            return (file == null ? null : file[key] as JSONArray) ?? new JSONArray();
        }

        // The friends of the local identity: the "data" list of Resources/Data/Friend, or none.
        private static JSONClass Friends()
        {
            JSONClass json = new JSONClass();
            JSONArray list = new JSONArray();
            JSONArray data = FriendData("data");
            for (int i = 0; i < data.Count; i++)
            {
                JSONNode f = data[i];
                if (f["id"].Value == LocalUserId) continue;
                list.Add(Person(f["id"].Value, f["name"].Value, f["picture"]["data"]["url"].Value));
            }
            json["data"] = list;
            json["summary"]["total_count"] = list.Count.ToString(CultureInfo.InvariantCulture);
            return json;
        }
    }
}
