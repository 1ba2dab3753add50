/*
 * Result interfaces and delegate types for a Facebook SDK layer. Every result interface extends
 * IResult, which carries the error text, the parsed dictionary, the raw result string and a
 * cancelled flag. Each derived interface adds the fields of one call, such as an access token, a
 * post id or a request id. FacebookDelegate<T> accepts only IResult types, so callbacks are typed
 * by the result they receive.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Internal to the assembly; zero makes Unknown the default value.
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
    /// Value 2 is DELETE here and HEAD in TALDAREN.Network.HttpMethod, so do not cast between the
    /// two.
    /// </summary>
    public enum HttpMethod
    {
        GET = 0,
        POST = 1,
        DELETE = 2
    }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }

        string TargetUrl { get; }

        string Ref { get; }

        IDictionary<string, object> Extras { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }

        IEnumerable<string> To { get; }
    }

    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }

        Texture2D Texture { get; }
    }

    public interface IGroupCreateResult : IResult
    {
        string GroupId { get; }
    }

    /// <summary>
    /// Internal, adding the CallbackId that the public result interfaces do not expose.
    /// </summary>
    internal interface IInternalResult : IResult
    {
        string CallbackId { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IPayResult : IResult
    {
        /// <summary>
        /// ErrorCode is a long, separate from the string Error inherited from IResult.
        /// </summary>
        long ErrorCode { get; }
    }

    public interface IResult
    {
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public delegate void InitDelegate();

    public enum OGActionType
    {
        SEND = 0,
        ASKFOR = 1,
        TURN = 2
    }

    public enum ShareDialogMode
    {
        AUTOMATIC = 0,
        NATIVE = 1,
        WEB = 2,
        FEED = 3
    }
}
