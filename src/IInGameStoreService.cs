using InGameStore.Protocol;

/// <summary>
/// The platform store the in-game shop talks to through BrisanixServiceManager.service.inGameStore
/// (InGameStoreProcess): each call answers once through its callback.
/// </summary>
public interface IInGameStoreService
{
	void CanMakePayments(CanMakePayments.Request request, AsyncCallback<CanMakePayments.Response> callback);
	void RequestProductData(RequestProductData.Request request, AsyncCallback<RequestProductData.Response> callback);
	void PurchaseProduct(PurchaseProduct.Request request, AsyncCallback<PurchaseProduct.Response> callback);
	void FinishPendingTransaction(FinishPendingTransaction.Request request, AsyncCallback<FinishPendingTransaction.Response> callback);
	void RestoreCompletedTransactions(RestoreCompletedTransactions.Request request, AsyncCallback<RestoreCompletedTransactions.Response> callback);
	void GetPendingTransactions(GetPendingTransactions.Request request, AsyncCallback<GetPendingTransactions.Response> callback);
}
