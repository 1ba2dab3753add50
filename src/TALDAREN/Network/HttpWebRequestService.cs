/*
 * Runs queued HTTP requests from a Unity singleton by polling HttpWebRequest's Begin/End calls
 * each frame instead of using completion callbacks. Request only appends a WorkContext to a wait
 * list; Update moves at most one waiting item per frame into the running list, then advances every
 * running item through RequestWait (POST body upload) and ResponseWait until it reaches Finish and
 * is dropped. Caller callbacks are therefore invoked from inside Update. All requests share one
 * cookie container and the static client certificate list. The static trusted-server list only
 * takes effect once checkExtServerCertificateValidation installs the process-wide validation
 * callback.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using System.Collections.Generic;


using TALDAREN;

namespace TALDAREN.Network
{
	public class HttpWebRequestService : SingletonMonoBehaviour<HttpWebRequestService>
						,IAsyncRequest<HttpWebRequestService.RequestContext, HttpWebRequestService.ResultContext> {
		/// <summary>
		/// Measured once from webAccessBeginTime, so the request-stream and response waits share
		/// one budget; elapsed time is truncated to int before comparing, e.g. 15.9 s gives 15 and
		/// keeps waiting, while 16.0 s gives 16 and aborts.
		/// </summary>
		public const int timeoutSeconds = 15;

		/// <summary>
		/// Every request started here gets this container, and cookies from each successful
		/// response are added back, so later requests send them.
		/// </summary>
		private CookieContainer cookieContainer = new CookieContainer();
		/// <summary>
		/// Consumed in FIFO order from index 0, one item per Update, so even Parallel mode starts
		/// at most one request per frame.
		/// </summary>
		private List<WorkContext> requestExecWaitList	= new List<WorkContext>();
		/// <summary>
		/// Items still in flight; polled every frame and pruned of finished items after the loop in
		/// Update.
		/// </summary>
		private List<WorkContext> requestExecList		= new List<WorkContext>();

		/// <summary>
		/// Defaults to Serial, the first enum member; read on every Update, so changing it affects
		/// only items not yet started.
		/// </summary>
		public ExecOrder execOrder;

		public enum ExecOrder {
			Serial,
			Parallel,
		}

		public HttpWebRequestService() {
		}


		public enum RequestMethod {
			HEAD,
			GET,
			POST,
		}

		/// <summary>
		/// method defaults to GET; postData is used only for POST; customHeaders may be null and is
		/// copied header by header at start.
		/// </summary>
		public class RequestContext {
			public string url;
			public RequestMethod method = RequestMethod.GET;
			public string accept;
			public string contentType;
			public byte[] postData;
			public Dictionary<string, string> customHeaders = new Dictionary<string, string>();
		}

		/// <summary>
		/// Which fields are set depends on the path: success sets request and response, a
		/// WebException sets webException and possibly response, other failures set exception, and
		/// a timeout during the upload leaves everything null.
		/// </summary>
		public class ResultContext {
			public HttpWebResponse response;
			public HttpWebRequest request;
			public WebException webException;
			public Exception exception;
		}

		/// <summary>
		/// State starts at Idle, becomes RequestWait for POST or ResponseWait otherwise, and ends
		/// at Finish, which UpdateWorkContext ignores.
		/// </summary>
		private class WorkContext {
			public enum State {
				Idle,
				RequestWait,
				ResponseWait,
				Finish,
			}

			public State					state;
			public RequestContext			requestContext;

	// for web access
			public HttpWebRequest			httpWebRequest;
			/// <summary>
			/// Both async results are polled through IsCompleted, because the Begin calls pass no
			/// callback.
			/// </summary>
			public IAsyncResult				requestAsyncResult;
			public IAsyncResult				responseAsyncResult;
			public AsyncCallback<ResultContext> callback;
			public DateTime					webAccessBeginTime;
			/// <summary>
			/// Set when the timeout path calls Abort; it stops repeated aborts and lets the
			/// completion handlers report a timeout instead of a plain cancellation.
			/// </summary>
			public bool						timeOutAborting;

			public bool isFinished {
				get { return state == State.Finish; }
			}
		}

	// credential

		private static List<X509Certificate> clientCertList = new List<X509Certificate>();
		/// <summary>
		/// Compared by RSA modulus only inside OnRemoteCertificateValidationCallback; unused while
		/// that callback is not installed.
		/// </summary>
		private static List<X509Certificate> serverCertList = new List<X509Certificate>();

		/// <summary>
		/// Works on the ServicePointManager callback, which applies to every HttpWebRequest in the
		/// process. The getter is true for any installed callback, even one set elsewhere, and
		/// setting false clears whichever callback is present.
		/// </summary>
		public static bool checkExtServerCertificateValidation {
			get {
				return ServicePointManager.ServerCertificateValidationCallback != null;
			}
			set {
				if (value == true) {
					ServicePointManager.ServerCertificateValidationCallback = OnRemoteCertificateValidationCallback;
				} else {
					ServicePointManager.ServerCertificateValidationCallback = null;
				}
			}
		}

		/// <summary>
		/// Certificates are copied onto each request as it starts, so one added later affects only
		/// requests started after the add.
		/// </summary>
		public static void AddClientCertificate(X509Certificate2 cert) {
			clientCertList.Add(cert);
		}

		/// <summary>
		/// The X509Certificate2 constructor throws if the file or password cannot be used, and
		/// nothing is added in that case.
		/// </summary>
		public static void AddClientCertificate(string filePath, string securePass) {
			X509Certificate2 cert = new X509Certificate2(filePath, securePass);
			clientCertList.Add(cert);
		}

		public static void AddClientCertificate(byte [] rawData, string securePass) {
			X509Certificate2 cert = new X509Certificate2(rawData, securePass);
			clientCertList.Add(cert);
		}

		/// <summary>
		/// Storing a certificate here grants nothing unless checkExtServerCertificateValidation is
		/// set true.
		/// </summary>
		public static void AddTrustServerCertificate(X509Certificate2 cert) {
			serverCertList.Add(cert);
		}

		public static void AddTrustServerCertificate(string filePath) {
			X509Certificate2 cert = new X509Certificate2(filePath);
			serverCertList.Add(cert);
		}

		public static void AddTrustServerCertificate(byte [] rawData) {
			X509Certificate2 cert = new X509Certificate2(rawData);
			serverCertList.Add(cert);
		}

	// public functions

		public void Request(RequestContext request, AsyncCallback<ResultContext> callback) {
			// Only queues the work; nothing is sent until a later Update picks it up. callback may
			// be null, since every invocation checks for null.
			WorkContext work = new WorkContext();
			work.requestContext	= request;
			work.callback		= callback;
			this.requestExecWaitList.Add(work);
		}


	// --- unity functions

		void Awake() {
			// Keeps the service, its queues and its cookie container alive across scene loads.
			DontDestroyOnLoad(SingletonMonoBehaviour<HttpWebRequestService>.instance);
			// With no default proxy, every WebRequest created afterwards connects directly.
			WebRequest.DefaultWebProxy = null;
		}

		void Update() {
			// Example in Serial mode with A, B and C queued: A starts, then nothing starts until A
			// finishes and is removed at the end of that frame; B starts on the next frame.
			if (this.requestExecWaitList.Count > 0) {
				WorkContext work = this.requestExecWaitList[0];

				if (this.execOrder == ExecOrder.Serial) {
					if (this.requestExecList.Count <= 0) {
						this.requestExecList.Add(work);
						this.requestExecWaitList.Remove(work);
						StartWorkContext(work);
					}
				} else if (this.execOrder == ExecOrder.Parallel) {
					this.requestExecList.Add(work);
					this.requestExecWaitList.Remove(work);
					StartWorkContext(work);
				}
			}

			// Removal waits until after the loop, because changing a List during foreach throws.
			// Callbacks that call Request touch only the wait list.
			foreach (WorkContext work in this.requestExecList) {
				UpdateWorkContext(work);
			}
			this.requestExecList.RemoveAll(c => c.isFinished);
		}

		private void StartWorkContext(WorkContext workContext) {
			try {
				// A malformed URL, or a scheme that does not produce an HttpWebRequest so the cast
				// fails, lands in the general catch and is reported as Unknown.
				workContext.httpWebRequest = (HttpWebRequest)WebRequest.Create(workContext.requestContext.url);
				// This sets the shared ServicePoint for the host, so other requests to the same
				// host also send POST bodies without waiting for a 100 Continue reply.
				workContext.httpWebRequest.ServicePoint.Expect100Continue = false;
				workContext.httpWebRequest.KeepAlive = true;
				workContext.httpWebRequest.CookieContainer = this.cookieContainer;
				workContext.httpWebRequest.Accept = workContext.requestContext.accept; //"text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8"
				workContext.httpWebRequest.ContentType = workContext.requestContext.contentType;

				if (workContext.requestContext.customHeaders != null) {
					foreach (KeyValuePair<string, string> pair in workContext.requestContext.customHeaders) {
						// Restricted headers such as Content-Length throw here, which ends the
						// work through the general catch with Unknown.
						workContext.httpWebRequest.Headers[pair.Key] = pair.Value;
					}
				}

				switch (workContext.requestContext.method) {
				case RequestMethod.HEAD:
					workContext.httpWebRequest.Method = "HEAD";
					break;
				case RequestMethod.POST:
					workContext.httpWebRequest.Method = "POST";
					// A POST with null postData leaves ContentLength unset; the request stream is
					// still opened and closed empty.
					if (workContext.requestContext.postData == null) { break; }
					workContext.httpWebRequest.ContentLength = workContext.requestContext.postData.Length;
					break;
				case RequestMethod.GET:
					workContext.httpWebRequest.Method = "GET";
					break;
				default:
					break;
				}

				foreach (X509Certificate cert in clientCertList) {
					workContext.httpWebRequest.ClientCertificates.Add(cert);
				}

				workContext.httpWebRequest.UseDefaultCredentials = true;

				// The single start time for the timeout; it is not reset when the upload finishes.
				workContext.webAccessBeginTime = DateTime.UtcNow;

				// Only POST passes through RequestWait to upload the body first; HEAD and GET go
				// straight to waiting for the response.
				if (workContext.requestContext.method == RequestMethod.POST) {
					workContext.state = WorkContext.State.RequestWait;
					workContext.requestAsyncResult = workContext.httpWebRequest.BeginGetRequestStream(null, null);
				} else {
					workContext.state = WorkContext.State.ResponseWait;
					workContext.responseAsyncResult = workContext.httpWebRequest.BeginGetResponse(null, null);
				}
			} catch (WebException webException) {

				// Synchronous failures are reported immediately, and the Finish state makes Update
				// remove the item in the same frame.
				AsyncRequestError asyncRequestError = ConvertWebExceptionStatus( webException.Status);
				if (workContext.httpWebRequest != null) {	workContext.httpWebRequest.Abort(); }
				if (workContext.callback != null) {
					ResultContext result = new ResultContext();
					result.webException = webException;
					workContext.callback(result, asyncRequestError);
				}
				workContext.state = WorkContext.State.Finish;
			} catch (Exception exception) {
				if (workContext.callback != null) {
					ResultContext result = new ResultContext();
					result.exception = exception;
					workContext.callback(result, AsyncRequestError.Unknown);
				}
				workContext.state = WorkContext.State.Finish;
			}
		}

		private void UpdateWorkContextRequestWait(WorkContext workContext) {
			if (workContext.requestAsyncResult.IsCompleted == true) {
				try {
					// After a timeout Abort, the completed async result is not passed to
					// EndGetRequestStream, which would throw; the timeout is reported directly.
					if (workContext.timeOutAborting == true) {
						ResultContext result = new ResultContext();
						if (workContext.callback != null) { workContext.callback(result, AsyncRequestError.HttpWebRequestServiceRequestTimeout); }
						if (workContext.httpWebRequest != null) { workContext.httpWebRequest.Abort(); }
						workContext.state = WorkContext.State.Finish;
						return;
					}

					Stream requestStream = null;
					try {
						// The stream is closed in finally so it is released even when Write
						// throws, and it is closed before BeginGetResponse starts.
						requestStream = workContext.httpWebRequest.EndGetRequestStream(workContext.requestAsyncResult);
						if (workContext.requestContext.postData != null) {
							requestStream.Write(workContext.requestContext.postData, 0, workContext.requestContext.postData.Length);
						}
					}finally {
						if (requestStream != null) { requestStream.Close(); }
					}
					workContext.state = WorkContext.State.ResponseWait;
					workContext.responseAsyncResult = workContext.httpWebRequest.BeginGetResponse(null, null);
				} catch (WebException webException) {
					ResultContext result = new ResultContext();
					AsyncRequestError asyncRequestError = ConvertWebExceptionStatus( webException.Status);
					if (workContext.callback != null) {
						result.webException = webException;
						workContext.callback(result, asyncRequestError);
					}
					if (workContext.httpWebRequest != null) { workContext.httpWebRequest.Abort(); }
					workContext.state = WorkContext.State.Finish;
				} catch (Exception exception) {
					ResultContext result = new ResultContext();
					if (workContext.callback != null) {
						result.exception = exception;
						// Any failure that is not a WebException, such as a stream write error, is
						// reported as RequestStreamWriteError.
						workContext.callback(result, AsyncRequestError.HttpWebRequestServiceRequestStreamWriteError);
					}
					if (workContext.httpWebRequest != null) { workContext.httpWebRequest.Abort(); }
					workContext.state = WorkContext.State.Finish;
				}
			} else {
				// Abort runs at most once; its effect is picked up on a later frame through the
				// IsCompleted branch.
				if (workContext.timeOutAborting == false) {
					if ((int)(DateTime.UtcNow - workContext.webAccessBeginTime).TotalSeconds > timeoutSeconds) {
						workContext.httpWebRequest.Abort();
						workContext.timeOutAborting = true;
					}
				}
			}
		}

		private void UpdateWorkContextResponseWait(WorkContext workContext) {
			if (workContext.responseAsyncResult.IsCompleted == true) {
				ResultContext result = new ResultContext();
				try {
					result.request  = workContext.httpWebRequest;
					result.response = (HttpWebResponse) workContext.httpWebRequest.EndGetResponse(workContext.responseAsyncResult);
					// An exception thrown by the callback here falls into the general catch below
					// and invokes the callback a second time with Unknown.
					this.cookieContainer.Add(result.response.Cookies);
					if (workContext.callback != null) {
						workContext.callback(result, AsyncRequestError.Success);
					}
				} catch (WebException webException) {
					AsyncRequestError asyncRequestError = AsyncRequestError.Unknown;
					try {
						result.response = (HttpWebResponse) webException.Response;
					} catch (Exception) {}
					// An HTTP error reply is reported as Success with webException also set, so
					// callers must check response.StatusCode; for example, a 500 reply arrives as
					// Success with StatusCode 500.
					if (result.response != null) {	// ステータスコードが400とか500の場合はそっち優先
						asyncRequestError = AsyncRequestError.Success;
					} else if (webException.Status == WebExceptionStatus.RequestCanceled && workContext.timeOutAborting == true) {
						asyncRequestError = AsyncRequestError.HttpWebRequestServiceRequestTimeout;
					} else {
						asyncRequestError = ConvertWebExceptionStatus(webException.Status);
					}

					if (workContext.callback != null) {
						result.webException = webException;
						workContext.callback(result, asyncRequestError);
					}
				} catch (Exception exception) {
					if (workContext.callback != null) {
						result.exception = exception;
						workContext.callback(result, AsyncRequestError.Unknown);
					}
				} finally {
					// The response is closed after the callback returns, so the body must be read
					// inside the callback. Every path ends in Finish.
					if (result.response != null) { result.response.Close(); }
					if (workContext.httpWebRequest != null) { workContext.httpWebRequest.Abort(); }
					workContext.state = WorkContext.State.Finish;
				}
			} else {
				if (workContext.timeOutAborting == false) {
					if ((int)(DateTime.UtcNow - workContext.webAccessBeginTime).TotalSeconds > timeoutSeconds) {
						workContext.httpWebRequest.Abort();
						workContext.timeOutAborting = true;
					}
				}
			}
		}

		/// <summary>
		/// Idle and Finish items are skipped; only the two wait states are advanced.
		/// </summary>
		private void UpdateWorkContext(WorkContext workContext) {
			switch (workContext.state) {
			case WorkContext.State.RequestWait:
				UpdateWorkContextRequestWait(workContext);
				break;
			case WorkContext.State.ResponseWait:
				UpdateWorkContextResponseWait(workContext);
				break;
			}
		}

		/// <summary>
		/// Accepts when there are no policy errors. Otherwise it accepts only when the server key's
		/// RSA modulus equals that of a stored certificate, which overrides name and chain errors.
		/// A key that yields no modulus is rejected.
		/// </summary>
		private static bool OnRemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
			X509Certificate2 serverCert = certificate as X509Certificate2;
			if (sslPolicyErrors == SslPolicyErrors.None) {
				return true;
			}
			if (certificate == null) {
				return false;
			}
			if (serverCert == null) {
				serverCert = new X509Certificate2(certificate);
			}
			string serverCertModulus = GetCertModulus(serverCert);
			if (string.IsNullOrEmpty(serverCertModulus)) {
				return false;
			}
			foreach (X509Certificate cert in serverCertList) {
				// Every AddTrustServerCertificate overload stores an X509Certificate2, so this
				// cast does not produce null.
				string certModulus = GetCertModulus(cert as X509Certificate2);
				if (serverCertModulus == certModulus) {
					return true;
				}
			}
			return false;
		}

		private static string GetCertModulus(X509Certificate2 cert) {
			// Returns the modulus as hex without separators, e.g. bytes AB 01 become "AB-01" and
			// then "AB01". The result is empty when the key is not an RSACryptoServiceProvider.
			RSACryptoServiceProvider rsaCrypt = cert.PublicKey.Key as RSACryptoServiceProvider;
			if (rsaCrypt != null) {
				RSAParameters rsaParameters = rsaCrypt.ExportParameters(false);
				return System.BitConverter.ToString(rsaParameters.Modulus).Replace("-", string.Empty);
			}
			return string.Empty;
		}

		/// <summary>
		/// Maps each listed status to its own error code one-to-one; any status not listed becomes
		/// Unknown.
		/// </summary>
		private AsyncRequestError ConvertWebExceptionStatus(WebExceptionStatus status) {
			switch (status) {
			case WebExceptionStatus.CacheEntryNotFound:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusCacheEntryNotFound;
			case WebExceptionStatus.ConnectFailure:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusConnectFailure;
			case WebExceptionStatus.ConnectionClosed:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusConnectionClosed;
			case WebExceptionStatus.MessageLengthLimitExceeded:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusMessageLengthLimitExceeded;
			case WebExceptionStatus.NameResolutionFailure:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusNameResolutionFailure;
			case WebExceptionStatus.Pending:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusPending;
			case WebExceptionStatus.PipelineFailure:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusPipelineFailure;
			case WebExceptionStatus.ProtocolError:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusProtocolError;
			case WebExceptionStatus.ProxyNameResolutionFailure:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusProxyNameResolutionFailure;
			case WebExceptionStatus.ReceiveFailure:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusReceiveFailure;
			case WebExceptionStatus.RequestCanceled:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusRequestCanceled;
			case WebExceptionStatus.RequestProhibitedByCachePolicy:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusRequestProhibitedByCachePolicy;
			case WebExceptionStatus.RequestProhibitedByProxy:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusRequestRequestProhibitedByProxy;
			case WebExceptionStatus.SecureChannelFailure:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusSecureChannelFailure;
			case WebExceptionStatus.SendFailure:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusSendFailure;
			case WebExceptionStatus.ServerProtocolViolation:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusServerProtocolViolation;
			case WebExceptionStatus.KeepAliveFailure:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusServerKeepAliveFailure;
			case WebExceptionStatus.Success:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusSuccess;
			case WebExceptionStatus.Timeout:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusTimeout;
			case WebExceptionStatus.TrustFailure:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusTrustFailure;
			case WebExceptionStatus.UnknownError:
				return AsyncRequestError.HttpWebRequestServiceWebExceptionStatusUnknownError;
			}
			return AsyncRequestError.Unknown;
		}
	}
}
