/// <summary>
/// Answer of an asynchronous request: the result (default when the request failed) and its error,
/// AsyncRequestError.None when it succeeded.
/// </summary>
public delegate void AsyncCallback<T>(T result, AsyncRequestError err);
