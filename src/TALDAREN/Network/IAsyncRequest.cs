namespace TALDAREN.Network
{
	/// <summary>
	/// A service that sends a request and later answers it through an AsyncCallback.
	/// </summary>
	public interface IAsyncRequest<TRequest, TResult>
	{
		void Request(TRequest request, AsyncCallback<TResult> callback);
	}
}
