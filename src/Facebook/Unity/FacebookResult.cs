/*
 * Declares Facebook callback and visibility delegates, a platform enum, an HTTP verb enum, and
 * result interfaces that add read-only fields to IResult. FacebookDelegate<T> accepts only types
 * that implement IResult, so any of these result interfaces can be its argument. The interfaces
 * declare getters only, so callers can read results through them but cannot set them.
 */
using System.Collections;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T> (T result) where T : IResult;

	/// <summary>
	/// Internal, so only the same assembly sees it. Unknown = 0 is its default value.
	/// </summary>
	internal enum FacebookUnityPlatform 
	{
		Unknown = 0,
		Android = 1,
		IOS = 2,
		WebGL = 3,
		WebPlayer = 4
	}

    public delegate void HideUnityDelegate(bool isUnityShown);

    /// <summary>
    /// GET = 0 is the default, so an unassigned HttpMethod field reads as GET.
    /// </summary>
    public enum HttpMethod
    {
        GET = 0,
        POST = 1,
        DELETE = 2
    }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken
        {
            get;
        }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID
        {
            get;
        }

        IEnumerable<string> To
        {
            get;
        }
    }

    public interface IAppLinkResult : IResult
    {
        string Url
        {
            get;
        }

        string TargetUrl 
        {
            get;
        }

        string Ref 
        {
            get;
        }

        IDictionary<string, object> Extras 
        {
            get;
        }
    }
}
