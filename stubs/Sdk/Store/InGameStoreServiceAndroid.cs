// Stand-in for the platform billing service behind IInGameStoreService: answers unpaid unless a test's own call opens it.
using System.Collections.Generic;
using InGameStore.Protocol;
using UnityEngine;

public class InGameStoreServiceAndroid : MonoBehaviour, IInGameStoreService
{
	static bool testCanPay;
	static readonly List<RequestProductData.Response.Product> testProducts = new List<RequestProductData.Response.Product>();
	readonly List<GetPendingTransactions.Response.Transaction> pending = new List<GetPendingTransactions.Response.Transaction>();

	// Test hook only: lets a test's own call make the store take payments for the given products.
	public static void SetPaidForTest(bool canPay, params RequestProductData.Response.Product[] products)
	{
		testCanPay = canPay;
		testProducts.Clear();
		if(products != null)
		{
			testProducts.AddRange(products);
		}
	}

	public void CanMakePayments(CanMakePayments.Request request, AsyncCallback<CanMakePayments.Response> callback)
	{
		var response = new CanMakePayments.Response();
		response.canMakePayments = testCanPay;
		callback(response, AsyncRequestError.SUCCESS);
	}

	public void RequestProductData(RequestProductData.Request request, AsyncCallback<RequestProductData.Response> callback)
	{
		var response = new RequestProductData.Response();
		var ids = new HashSet<string>(request.productId ?? new string[0]);
		response.products = testProducts.FindAll(p => ids.Contains(p.productIdentifier)).ToArray();
		callback(response, AsyncRequestError.SUCCESS);
	}

	public void PurchaseProduct(PurchaseProduct.Request request, AsyncCallback<PurchaseProduct.Response> callback)
	{
		if(!testCanPay || !testProducts.Exists(p => p.productIdentifier == request.productIdentifier))
		{
			var failed = new PurchaseProduct.Response();
			failed.errorMessage = "payments are not available";
			failed.status = global::InGameStore.Protocol.PurchaseProduct.Response.Status.Cancel;
			callback(failed, AsyncRequestError.InGameStoreRequestPurchaseFailed);
			return;
		}
		var response = new PurchaseProduct.Response();
		response.status = global::InGameStore.Protocol.PurchaseProduct.Response.Status.Ok;
		response.productIdentifier = request.productIdentifier;
		// The receipt is a random 32-digit hex string, not one issued and signed by the platform
		// store; the request's payload comes back as the second receipt.
		response.transactionReceipt = System.Guid.NewGuid().ToString("N");
		response.transactionReceipt2 = request.payload;
		var transaction = new GetPendingTransactions.Response.Transaction();
		transaction.productIdentifier = response.productIdentifier;
		transaction.transactionReceipt = response.transactionReceipt;
		transaction.transactionReceipt2 = response.transactionReceipt2;
		pending.Add(transaction);
		callback(response, AsyncRequestError.SUCCESS);
	}

	public void FinishPendingTransaction(FinishPendingTransaction.Request request, AsyncCallback<FinishPendingTransaction.Response> callback)
	{
		var response = new FinishPendingTransaction.Response();
		int index = pending.FindIndex(t => t.transactionIdentifier == request.transactionIdentifier);
		if(index < 0)
		{
			response.errorMessage = "transaction not found";
			callback(response, AsyncRequestError.InGameSrorePendingTransactionTransactionIdentifierNotFound);
			return;
		}
		pending.RemoveAt(index);
		callback(response, AsyncRequestError.SUCCESS);
	}

	public void RestoreCompletedTransactions(RestoreCompletedTransactions.Request request, AsyncCallback<RestoreCompletedTransactions.Response> callback)
	{
		// No earlier purchase is restored here: the response is empty, while a real store reports
		// the account's past purchases.
		callback(new RestoreCompletedTransactions.Response(), AsyncRequestError.SUCCESS);
	}

	public void GetPendingTransactions(GetPendingTransactions.Request request, AsyncCallback<GetPendingTransactions.Response> callback)
	{
		var response = new GetPendingTransactions.Response();
		response.transactions = pending.ToArray();
		callback(response, AsyncRequestError.SUCCESS);
	}
}
