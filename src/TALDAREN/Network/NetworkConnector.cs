/*
 * Sends JSON POST requests to the game server and hands each reply back to the caller as a typed
 * object plus an error code. JsonRequest wraps the caller's message in a RequestPacket along with
 * the protocol version, token, login ID and request ID. It signs the serialized JSON with an MD5
 * digest that includes a fresh GUID nonce and the decoded request key, then passes the request to
 * HttpWebRequestService. For replies with status 200, 400, 500 or 503, it reads the body (gzip
 * bodies go through ReadCallbackGzip using shared instance fields), checks the response signature
 * on 200 replies, then parses a generic header packet and a typed packet. Other statuses map
 * through ConvertHttpProtocolError. After a 200 reply, the request counter in UserSetting is
 * incremented unless the path is on the exclusion list.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using GameServer;
using GameServer.Protocol;
using Newtonsoft.Json;


namespace TALDAREN.Network
{
    /// <summary>
    /// Scene-persistent singleton through which JSON API calls are made; callers use JsonRequest
    /// and get results only through the callback they pass.
    /// </summary>
    public class NetworkConnector : SingletonMonoBehaviour<NetworkConnector>
    {
        /// <summary>
        /// Stays null until first read or first request; JsonRequest clears it at the start of each
        /// call and fills it from a server header's error_message.
        /// </summary>
        private string _currentErrorMessage = null;

        /// <summary>
        /// Base64 text of the shared keys mixed into the request and response digests; both are
        /// decoded again on every request, so a new value takes effect on the next call.
        /// </summary>
        static public string base64_request_key  = string.Empty;
        static public string base64_response_key = string.Empty;

        public enum SERVERNAME
        {
            RELEASE = 0,
        }
        /// <summary>
        /// Used as an index into URLLIST, so each enum value needs a URL at the same array
        /// position; RELEASE (0) selects the first entry.
        /// </summary>
        public SERVERNAME APIURL = SERVERNAME.RELEASE;
        private string[] URLLIST = 
            {
            "https://production.taldaren.example/game_server/api",
            };

        /// <summary>
        /// Kept out of Unity serialization; when non-empty it replaces the URLLIST entry
        /// completely, and request paths are appended to it unchanged.
        /// </summary>
        [NonSerialized]
        public string overrideUrl = string.Empty;
        /// <summary>
        /// Request paths are concatenated directly onto this value, so paths passed to JsonRequest
        /// are expected to start with "/".
        /// </summary>
        private string baseUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(overrideUrl))
                {
                    return overrideUrl;
                }
                return URLLIST[(int)APIURL];
            }
        }
        /// <summary>
        /// Recomputed from the bundle version on every request and sent as proto_ver in each
        /// packet.
        /// </summary>
        private int protocolVersion
        {
            get
            {
                return ApplicationVersion.ToInt(BuildInfomation.bundleVersion);
            }
        }
        private string authenticityToken { get { return UserSetting.authenticityToken; } }
        private string loginID { get { return UserSetting.loginID.ToString(); } }
        /// <summary>
        /// Read when the packet is built; the counter behind it only advances after a 200 reply, in
        /// IncrementRequestID.
        /// </summary>
        private string requestID { get { return UserSetting.RequestID.ToString(); } }

		///////////////
		/// リクエストikのインクリメント処理を切り替え
		///////////////
		private string[] incrementURLExeption = new string[]
		{
			"/master/version",
			"/servertime",
			"/user_challenge_stages/detail_for_tutorial",
			"/app_versions/info"
		};

        private string[] ignoreLogURL = new string[]
        {
            "/global_chats/list"
        };

        /// <summary>
        /// Never returns null, so callers can show it directly; it is empty when the last request
        /// had no server error message.
        /// </summary>
        public string currentErrorMessage
        {
            get
            {
                if (_currentErrorMessage == null)
                {
                    _currentErrorMessage = string.Empty;
                }
                return _currentErrorMessage;
            }
        }

        // 改竄検知コール
        private bool isDetectedTampering = false;
        /// <summary>
        /// Only this class can invoke the handler; it may be left null, in which case tamper
        /// detection still sets the flag but nothing is called.
        /// </summary>
        public System.Action OnDetectedTampering { private get; set; }

        private void Awake()
        {
            // Keeps the connector alive across scene loads so the tamper flag and the gzip read
            // state survive them.
            DontDestroyOnLoad(SingletonMonoBehaviour<NetworkConnector>.instance);

            if (DevelopConfigure.instance != null) {
                APIURL = DevelopConfigure.instance.serverSelect;
            }

            APIURL = SERVERNAME.RELEASE;
        }

        /// <summary>
        /// Turns on the extra server-certificate check and registers the embedded certificate bytes
        /// as trusted before any request is sent.
        /// </summary>
        private void Start()
        {
            HttpWebRequestService.checkExtServerCertificateValidation = true;
            HttpWebRequestService.AddTrustServerCertificate(ServerCertDump.raw);
        }

        /// <summary>
        /// Builds, signs and sends one POST to baseUrl + urlPath; the response is delivered later
        /// through callback as (body, header, error), and body is default(Response) whenever
        /// parsing does not succeed.
        /// </summary>
        public void JsonRequest<Request, Response>(Request req, string urlPath, JsonRequestCallback<Response> callback)
        {
            // Cleared first so a message left over from an earlier request is not reported for
            // this one.
            _currentErrorMessage = string.Empty;

            var reqPacket = new RequestPacket<Request>();
            reqPacket.proto_ver = protocolVersion;
            reqPacket.authenticity_token = authenticityToken;
            reqPacket.login_id = loginID;
            reqPacket.request_id = requestID ;
            reqPacket.message = req;

            var context = new HttpWebRequestService.RequestContext();
            context.url = baseUrl + urlPath;
            context.accept = "application/json; charset=utf-8";
            context.contentType = "application/json; charset=utf-8";
            context.method = HttpWebRequestService.RequestMethod.POST;
            string manufacturer = "X-iNu-Application-Platform";
            string platform     = string.Empty;
            // The platform string goes into both a header and the signature; for example, in the
            // Windows editor it becomes "Unity WindowsEditor".
            switch (Application.platform) {
            case RuntimePlatform.IPhonePlayer:
                platform = "ios";
                break;
            case RuntimePlatform.Android:
                platform = "android";
                break;
            default:
                platform = "Unity " + Enum.GetName(typeof(RuntimePlatform), Application.platform);
                break;
            }
            context.customHeaders.Add(manufacturer, platform);
            context.customHeaders.Add("X-iNu-Application-Device-Model", SystemInfo.deviceModel);
            context.customHeaders.Add("X-iNu-Application-Os-Version", SystemInfo.operatingSystem);
            // Lets the server compress the reply; compressed replies are detected at the
            // Content-Encoding check and inflated through ReadCallbackGzip.
            context.customHeaders.Add("Accept-Encoding", "gzip");


            // Serialized once and used for both the digest and the POST body, so the signed text
            // matches the bytes sent exactly.
            string serializeJson = JsonConvert.SerializeObject (reqPacket);
            //毎回ユニークなリクエストIDとして生成
            string guid = Guid.NewGuid().ToString();

            // The server must rebuild this exact concatenation in this order: OS string, nonce,
            // JSON, decoded key, platform. With OS "Android OS 10", nonce "n1" and body "{}", the
            // hashed text is "Android OS 10n1{}" followed by the key and "android". An invalid
            // base64 key throws here, before anything is sent.
            string requestSignature = Md5Utility.Digest(SystemInfo.operatingSystem + guid + serializeJson + Base64toString(base64_request_key) + platform);
            string iNuHeaderKeyNonce = "X-iNu-Application-Nonce";
            // The nonce travels in a header so the server can rebuild the same digest; a new GUID
            // per call keeps each signature distinct.
            context.customHeaders.Add(iNuHeaderKeyNonce, guid);
            string iNuHeaderKeySignature = "X-iNu-Application-Signature";
            context.customHeaders.Add(iNuHeaderKeySignature, requestSignature);

            context.postData = Encoding.UTF8.GetBytes (serializeJson);

            Stopwatch sw = new Stopwatch();
            sw.Start();
            SingletonMonoBehaviour<HttpWebRequestService>.instance.Request(context, (HttpWebRequestService.ResultContext result, AsyncRequestError err) => {
                sw.Stop();

                // Transport-level failures skip all body handling and reach the callback unchanged
                // in the final else branch.
                if (err == AsyncRequestError.Success) {
                    try
                    {
                            // The counter advances on any 200 reply, before the signature check
                            // and parsing, so it moves even if later steps reject the body.
                            if (result.response.StatusCode == HttpStatusCode.OK)
                            {
                                IncrementRequestID(urlPath);
                            }
                            // These four statuses carry a server JSON envelope and are parsed;
                            // every other status is only converted to an error code.
                            if (result.response.StatusCode == HttpStatusCode.OK ||
                                result.response.StatusCode == HttpStatusCode.BadRequest ||
                                result.response.StatusCode == HttpStatusCode.InternalServerError ||
                                result.response.StatusCode == HttpStatusCode.ServiceUnavailable//GameServerで返された503はここにいる
                            )
                            {

                            string data = string.Empty;

                            AsyncRequestError responseError = AsyncRequestError.Success;
                            Stream resStream = result.response.GetResponseStream();

							const string contentEncodingKey = "Content-Encoding";
                            // Looked up first as "Content-Encoding" and, if that returns null,
                            // again as "CONTENT-ENCODING".
                            string encoding = result.response.Headers [contentEncodingKey];
							if (encoding == null)
							{
								encoding = result.response.Headers[contentEncodingKey.ToUpper()];
							}

                            // Resets the shared gzip fields, starts a chain of asynchronous reads,
                            // and spins until unZipCallback raises isDone. ReadCallbackGzip raises
                            // it on both success and failure, and Interlocked is used because the
                            // read callbacks can complete on another thread.
                            if (!string.IsNullOrEmpty(encoding) && encoding.Contains("gzip"))
                            {
                                long isDone = 0;
                                dataBytes = null;
                                memoryStream = new MemoryStream();
                                bufferData = new byte[1024];
                                unZipCallback = () =>
                                {
                                    System.Threading.Interlocked.Increment(ref isDone);
                                };
                                resStream.BeginRead(bufferData, 0, bufferData.Length,
                                  new AsyncCallback(ReadCallbackGzip), resStream);

                                while (true)
                                {
                                    if (System.Threading.Interlocked.Read(ref isDone) != 0) break;
                                }

                                // dataBytes was reset to null above, so it is null here unless
                                // ReadCallbackGzip decompressed the body.
                                if (dataBytes != null)
                                {
                                    data = Encoding.UTF8.GetString(dataBytes);
                                }
                                else
                                {
                                    // The exception is caught by the outer handler, which reports
                                    // BsPacketDecodeFaild to the callback.
                                    throw new IOException("gzip response could not be read");
                                }
                            }
                            else
                            {
                                StreamReader reader;
                                // UTF-8 without a BOM and without throwing on invalid bytes; bad
                                // sequences are replaced rather than failing the read.
                                reader = new StreamReader(resStream, new UTF8Encoding(false, false));
                                data = reader.ReadToEnd();
                                reader.Close();
                            }

                            result.request.Abort();

                            resStream.Close();

                            string nonce = ((System.Collections.Specialized.NameValueCollection)result.response.Headers)[iNuHeaderKeyNonce];
                            string responseSignature = ((System.Collections.Specialized.NameValueCollection)result.response.Headers)[iNuHeaderKeySignature];

                            // The response digest covers the nonce from the response header, the
                            // raw body text and the decoded response key. For nonce "r1" and body
                            // "{}", the hashed text is "r1{}" followed by the key. A decode
                            // failure here is caught below as BsPacketDecodeFaild.
                            string signatureResTest = Md5Utility.Digest(nonce + data + Base64toString(base64_response_key));

                            // Only 200 replies are verified; 400, 500 and 503 bodies go straight
                            // to parsing. On the first mismatch the handler runs and the callback
                            // is not called; later mismatches report BsPacketDecodeFaild. Nothing
                            // in this class clears the flag.
                            if (result.response.StatusCode == HttpStatusCode.OK &&
                                signatureResTest != responseSignature)
                            {
                                //改竄検知時のポップアップは同セッション内で複数回ださないようにする。
                                //エラーの制御で短いスパンで複数回リクエストがでてしまうなど
                                if (!isDetectedTampering)
                                {
                                    if (OnDetectedTampering != null)
                                    {
                                        OnDetectedTampering();
                                    }
                                    isDetectedTampering = true;
                                }
                                else if (callback != null) {
                                    callback(default(Response), null, AsyncRequestError.BsPacketDecodeFaild);
                                }
                                return;
                            }

                            // The envelope is parsed first with an untyped dictionary message, so
                            // error_id and error_message can be read whatever shape Response has.
                            ResponsePacket<Dictionary<string, object>> header = null;
                            Response body = default(Response);
                            try
                            {
                                header = JsonConvert.DeserializeObject<ResponsePacket<Dictionary<string, object>>>(data);
                            }     
                            catch (Exception) {
                                responseError = AsyncRequestError.BsPacketHeaderDecodeFaild;
                                header = null;
                            }
                            if (header != null)
                            {
                                bool isOk = true;
                                //GameServer、CMSからのエラーがreaponse_headerに返却される場合の処理
                                if (header.error_id != 0)
                                {
                                    _currentErrorMessage = header.error_message;
                                    // Server errors are offset from ServerError; for example,
                                    // error_id 3 gives ServerError + 3. The typed body is still
                                    // parsed afterwards unless the content type rules it out.
                                    responseError = (AsyncRequestError)((int)AsyncRequestError.ServerError + header.error_id);                                    
                                    
                                    //CMSのリターンがエラーハンドリングされないものならここでパースを打ち切る 
                                    const string contentTypeKey = "Content-Type";
                                    string contentType = result.response.Headers [contentTypeKey];
                                    // A missing Content-Type header leaves isOk true, so only an
                                    // explicit non-JSON type stops typed parsing.
                                    if (contentType != null && !contentType.Contains("application/json"))
                                    {
                                        isOk = false;
                                    }
                                }
                                if (isOk)
                                {
                                    ResponsePacket<Response> packet = null;
                                    try
                                    {
                                        // The same text is deserialized a second time into the
                                        // caller's type. On failure, body stays default and
                                        // BsPacketDecodeFaild replaces any server error code set
                                        // above.
                                        packet = JsonConvert.DeserializeObject<ResponsePacket<Response>>(data);
                                        body = packet.message;
                                    }
                                    catch (Exception) {
                                        responseError = AsyncRequestError.BsPacketDecodeFaild;
                                    }
                                }
                                if (callback != null)
                                {
                                    // On this path the header is always non-null, so callers can
                                    // inspect error_id even when the error code reports a failure.
                                    callback(body, header, responseError);
                                }
                            }
                            else if (callback != null)
                            {
                                callback(default(Response), null, AsyncRequestError.BsPacketHeaderDecodeFaild);
                            }

                        }
                        else if (callback != null) {

                            // Statuses outside the four parsed ones get a per-status code with no
                            // body or header.
                            callback(default(Response), null, ConvertHttpProtocolError(result.response.StatusCode));
                        }
                    }
                    catch (Exception)
                    {
                        if (callback != null)
                        {
                            callback(default(Response), null, AsyncRequestError.BsPacketDecodeFaild);
                        }
                    }
                }
                else if (callback != null) {
                    callback(default(Response), null, err);
                }
            });
        }

        /// <summary>
        /// Per-instance state for the gzip read chain: compressed bytes accumulate in memoryStream
        /// in 1024-byte chunks via bufferData, the inflated result lands in dataBytes, and
        /// unZipCallback signals the waiting caller. JsonRequest reassigns all four before each
        /// gzip read.
        /// </summary>
        private MemoryStream memoryStream;
        private byte[] bufferData;
        private byte[] dataBytes;
        private Action unZipCallback;
        /// <summary>
        /// Each completed read writes its chunk and starts the next read with itself as the
        /// callback. A read of zero bytes marks the end of the stream, at which point all collected
        /// bytes are decompressed in one call. Both the finishing branch and the exception branch
        /// call unZipCallback, so the caller's wait loop ends either way.
        /// </summary>
        private void ReadCallbackGzip(IAsyncResult ar)
        {
            Stream responseStream = null;

            try
            {
                responseStream = (Stream)ar.AsyncState;

                // asynchronously read a portion of the file  
                int numBytes = responseStream.EndRead(ar);

                if (numBytes > 0)
                {
                    // write what has been read to the output stream  
                    memoryStream.Write(bufferData, 0, numBytes);
                    // asynchronously read more data from the stream  
                    responseStream.BeginRead(bufferData, 0, bufferData.Length,
                      new AsyncCallback(ReadCallbackGzip), responseStream);
                }
                else
                {
                    // Decompression happens only once the whole compressed body is buffered, so
                    // GZipManager receives a complete gzip stream.
                    dataBytes = GZipManager.Decompress(memoryStream.ToArray());
                    bufferData = null;
                    responseStream.EndRead(ar);
                    responseStream.Close();
                    memoryStream.Close();
                    unZipCallback();
                }

            }
            catch (Exception)
            {
                // On failure, the streams are closed with each step's own errors swallowed.
                // dataBytes keeps whatever value it held, which is null unless decompression had
                // already completed.
                if (responseStream != null)
                {
                    try
                    {
                        responseStream.EndRead(ar);
                        responseStream.Close();
                        responseStream.Dispose();
                    }
                    catch (Exception) { }
                }
                if (memoryStream != null)
                {
                    try
                    {
                        memoryStream.Close();
                        memoryStream.Dispose();
                    }
                    catch (Exception) { }
                }
                if (unZipCallback != null)
                {
                    unZipCallback();
                }
            }
        }

        /// <summary>
        /// Translates an HTTP status into the matching named error; any status not listed falls
        /// through to Unknown. JsonRequest only calls it for statuses other than 200, 400, 500 and
        /// 503, so those four cases are not reached from there.
        /// </summary>
        private AsyncRequestError ConvertHttpProtocolError(HttpStatusCode status)
        {
            switch (status)
            {
                case HttpStatusCode.Continue:
                    return AsyncRequestError.HttpProtocolContinue;
                case HttpStatusCode.SwitchingProtocols:
                    return AsyncRequestError.HttpProtocolSwitchingProtocols;
                case HttpStatusCode.OK:
                    return AsyncRequestError.HttpProtocolOK;


                case HttpStatusCode.Created:
                    return AsyncRequestError.HttpProtocolCreated;
                case HttpStatusCode.Accepted:
                    return AsyncRequestError.HttpProtocolAccepted;
                case HttpStatusCode.NonAuthoritativeInformation:
                    return AsyncRequestError.HttpProtocolNonAuthoritativeInformation;
                case HttpStatusCode.NoContent:
                    return AsyncRequestError.HttpProtocolNoContent;
                case HttpStatusCode.ResetContent:
                    return AsyncRequestError.HttpProtocolResetContent;
                case HttpStatusCode.PartialContent:
                    return AsyncRequestError.HttpProtocolPartialContent;
                case HttpStatusCode.MultipleChoices:
                    return AsyncRequestError.HttpProtocolMultipleChoices;
                case HttpStatusCode.MovedPermanently:
                    return AsyncRequestError.HttpProtocolMovedPermanently;
                case HttpStatusCode.Found:
                    return AsyncRequestError.HttpProtocolFound;
                case HttpStatusCode.SeeOther:
                    return AsyncRequestError.HttpProtocolSeeOther;
                case HttpStatusCode.NotModified:
                    return AsyncRequestError.HttpProtocolNotModified;
                case HttpStatusCode.UseProxy:
                    return AsyncRequestError.HttpProtocolUseProxy;
                // Status 306, which has no defined meaning in HTTP/1.1, still gets its own code
                // here.
                case HttpStatusCode.Unused:
                    return AsyncRequestError.HttpProtocolUnused;
                case HttpStatusCode.TemporaryRedirect:
                    return AsyncRequestError.HttpProtocolTemporaryRedirect;

                case HttpStatusCode.BadRequest:
                    return AsyncRequestError.HttpProtocolBadRequest;
                case HttpStatusCode.Unauthorized:
                    return AsyncRequestError.HttpProtocolUnauthorized;
                case HttpStatusCode.PaymentRequired:
                    return AsyncRequestError.HttpProtocolPaymentRequired;
                case HttpStatusCode.Forbidden:
                    return AsyncRequestError.HttpProtocolForbidden;
                case HttpStatusCode.NotFound:
                    return AsyncRequestError.HttpProtocolNotFound;
                case HttpStatusCode.MethodNotAllowed:
                    return AsyncRequestError.HttpProtocolMethodNotAllowed;
                case HttpStatusCode.NotAcceptable:
                    return AsyncRequestError.HttpProtocolNotAcceptable;
                case HttpStatusCode.ProxyAuthenticationRequired:
                    return AsyncRequestError.HttpProtocolProxyAuthenticationRequired;
                case HttpStatusCode.RequestTimeout:
                    return AsyncRequestError.HttpProtocolRequestTimeout;
                case HttpStatusCode.Conflict:
                    return AsyncRequestError.HttpProtocolConflict;
                case HttpStatusCode.Gone:
                    return AsyncRequestError.HttpProtocolGone;
                case HttpStatusCode.LengthRequired:
                    return AsyncRequestError.HttpProtocolLengthRequired;
                case HttpStatusCode.PreconditionFailed:
                    return AsyncRequestError.HttpProtocolPreconditionFailed;
                case HttpStatusCode.RequestEntityTooLarge:
                    return AsyncRequestError.HttpProtocolRequestEntityTooLarge;
                case HttpStatusCode.RequestUriTooLong:
                    return AsyncRequestError.HttpProtocolRequestUriTooLong;
                case HttpStatusCode.UnsupportedMediaType:
                    return AsyncRequestError.HttpProtocolUnsupportedMediaType;
                case HttpStatusCode.RequestedRangeNotSatisfiable:
                    return AsyncRequestError.HttpProtocolRequestedRangeNotSatisfiable;
                case HttpStatusCode.ExpectationFailed:
                    return AsyncRequestError.HttpProtocolExpectationFailed;

                case HttpStatusCode.InternalServerError:
                    return AsyncRequestError.HttpProtocolInternalServerError;
                case HttpStatusCode.NotImplemented:
                    return AsyncRequestError.HttpProtocolNotImplemented;
                case HttpStatusCode.BadGateway:
                    return AsyncRequestError.HttpProtocolBadGateway;
                case HttpStatusCode.ServiceUnavailable:
                    return AsyncRequestError.HttpProtocolServiceUnavailable;
                case HttpStatusCode.GatewayTimeout:
                    return AsyncRequestError.HttpProtocolGatewayTimeout;
                case HttpStatusCode.HttpVersionNotSupported:
                    return AsyncRequestError.HttpProtocolHttpVersionNotSupported;


                default:
                    return AsyncRequestError.Unknown;
            }
        }

		// カウンタのインクリメント
		private void IncrementRequestID(string url)
		{
			// Only paths not on the exclusion list advance the counter; the match is on the exact
			// urlPath string, so "/servertime" is excluded but "/servertime?x=1" is not.
			if (!CheckExceptionURL(url))
			{
				UserSetting.RequestID++;
			}
		}

		// 除外urlかどうかのチェック
		private bool CheckExceptionURL(string url)
		{
			// Linear, case-sensitive comparison against each excluded path.
			foreach ( var exeption in incrementURLExeption)
			{
				if (exeption == url)
				{
					return true;
				}
			}

			return false;
		}


        /// <summary>
        /// Signing helper shared by the request and response digests.
        /// </summary>
        public class Md5Utility
        {
            public static string Digest(string text)
            {
                // Hashes the UTF-8 bytes of the text and returns 32 lowercase hex characters, two
                // per byte, with byte 0x0A becoming "0a". Both sides of the signature must use the
                // same lowercase format.
                return ToHexString(System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)));
            }

            private static string ToHexString(byte[] bs)
            {
                StringBuilder result = new StringBuilder();
                foreach (byte b in bs)
                {
                    result.Append(b.ToString("x2"));
                }
                return result.ToString();
            }
        }

        /// <summary>
        /// Converts a base64 key into the text mixed into digests; input that is not valid base64
        /// makes Convert.FromBase64String throw FormatException.
        /// </summary>
        static private string Base64toString(string st)
        {
            byte[] byteArray = Convert.FromBase64String(st);
            return Encoding.UTF8.GetString(byteArray);

        }
    }
}
