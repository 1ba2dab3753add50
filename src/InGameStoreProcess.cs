/*
 * Drives in-app purchases through the platform store and the game server, after a recovery pass
 * over store transactions still pending. OnShopOpened and Buy both first run
 * RunPendingTransaction, which loads product data for every in-app product and settles each
 * pending transaction through StoresBegin, StoresEnd and a store finish. OnShopOpened then checks
 * whether payments are allowed, while Buy runs StoresBefore, the store purchase, StoresBegin and
 * StoresEnd, then finishes the store transaction. Steps chain through asynchronous callbacks. Each
 * path ends in CloseProcess or ClosePendingTransaction, which record a code and report it.
 */
using TALDAREN;
using TALDAREN.Logic;
using GameServer.Protocol;
using InGameStore;
using InGameStore.Protocol;
using System;
using UnityEngine;

public class InGameStoreProcess : ConnectionProcessBase<InGameStoreProcess>
{
	/// <summary>
	/// Outcome handed to callers: state tells whether a flow is still running, and code stays None
	/// until a close step sets it.
	/// </summary>
	public class Result
	{
		public InGameStoreProcess.ProcessState state;
		public ErrorCode code = ErrorCode.None;
		public string errorMessage = string.Empty;
	}
	public enum ProcessState
	{
		Finished,
		Process
	}
	/// <summary>
	/// None (-1) is the value while a flow has not closed; Success is 1 and each later member is
	/// one more than the one before it.
	/// </summary>
	public enum ErrorCode
	{
		None = -1,
		Success = 1,
		Cancel,
		WaitParentsAcceptance,

		Error_Process_Working,
		Error_GameStore_PendingTransactionProcess,
		Error_RefusePayment,
		Error_ProductDataFaild,
		Error_GameServer_Before,
		Error_GameStore_Purchase,
		Error_GameServer_Begin,
		Error_GameServer_End,
		Error_GameStore_FinishTransaction,
		Error_Unknown,
	}
	/// <summary>
	/// Seconds between StoresEnd polls while the server answers PaymentStatus.Process.
	/// </summary>
	const float RETRY_DELAY_TIME = 1;
	/// <summary>
	/// Store transaction ID saved from a successful purchase and sent when finishing it;
	/// CloseProcess clears it.
	/// </summary>
	string transactionIdentifier;

	string productID = string.Empty;
	/// <summary>
	/// Reads the currency of productID from productDataResponse, so it needs the pending pass to
	/// have stored product data that lists productID.
	/// </summary>
	public string currencyCode{ get{
			var product = System.Array.Find( productDataResponse.products, (InGameStore.Protocol.RequestProductData.Response.Product product) =>
			                                {
				return product.productIdentifier == productID;
			} );
			return product.currencyCode;
		} }

	/// <summary>
	/// One Result instance serves every Buy and OnShopOpened flow and is handed to each callback,
	/// so a caller that keeps it sees the next flow overwrite state and code.
	/// </summary>
	Result result = new Result();

	/// <summary>
	/// Set by the product-data step of RunPendingTransaction and read for currency codes by both
	/// the purchase and the pending flows.
	/// </summary>
	public RequestProductData.Response productDataResponse;
	PurchaseProduct.Response purchaseProductResponse;
	
	int shopItemID;
	/// <summary>
	/// Looked up again from shopItemID on each read, and used to grant the item once StoresEnd
	/// succeeds.
	/// </summary>
	ShopItemInfo shopItemInfo
	{
		get{ return ShopDataHelper.FindItem( shopItemID, true ); }
	}

	/// <summary>
	/// pendingTransactionResult is kept apart from result, so the pending pass can run and report
	/// inside a Buy or OnShopOpened flow without touching that flow's state.
	/// </summary>
	System.Action<Result> pendingTransactionCallback;
	Result pendingTransactionResult = new Result();
	/// <summary>
	/// UI hooks: start gets the pending count, proceed gets (index, total) before each transaction,
	/// and finished gets the code, index, failed count and a continuation. CloseProcess drops all
	/// subscribers.
	/// </summary>
	public event Action<int> onPendingTransactionStart;
	public event Action<int,int> onPendingTransactionProceed;
	public event Action<ErrorCode,int,int,System.Action> onPendingTransactionFinished;
	[NonSerialized]  GetPendingTransactions.Response.Transaction[] pendingTransactions;
	/// <summary>
	/// Index of the pending transaction being settled, and the count of those left unfinished
	/// because the server answered FaildNotCloseTransaction.
	/// </summary>
	int processTransactionIndex;
	int faildProcessTransactionCount;
	/// <summary>
	/// Null before the pending array is stored, which happens one second after the list arrives,
	/// and null once the index runs past the end.
	/// </summary>
	GetPendingTransactions.Response.Transaction currentPendingTransaction{
		get{
			if(pendingTransactions==null)
			{
				return null;
			}
			if(pendingTransactions.Length > processTransactionIndex)
			{
				return pendingTransactions[processTransactionIndex];
			}
			return null;
		}
	}

	string _currentPendingTransactionCurrencyCode;
	/// <summary>
	/// Finds the current pending transaction's product in productDataResponse and keeps the code
	/// found on first read in the backing field.
	/// </summary>
	string currentPendingTransactionCurrencyCode{
		get{
			if(_currentPendingTransactionCurrencyCode==null)
			{
				var product = System.Array.Find( productDataResponse.products, (InGameStore.Protocol.RequestProductData.Response.Product product) =>
				                                {
					return product.productIdentifier == currentPendingTransaction.productIdentifier;
				} );
				_currentPendingTransactionCurrencyCode = product.currencyCode;
			}
			
			return _currentPendingTransactionCurrencyCode;
		}
	}

  System.Action<Result> callback;

	// A call while a flow runs ends with Error_Process_Working. The new caller gets its own
	// result, and the running flow keeps its callback, item and state.
	bool RefuseWhileWorking(System.Action<Result> callback)
	{
	if(result.state != ProcessState.Process)
	{
	return false;
	}
	if(callback!=null)
	{
	callback(new Result{ state = ProcessState.Finished, code = ErrorCode.Error_Process_Working });
	}
	return true;
	}

	public void OnShopOpened(System.Action<Result> callback)
	{
	if(RefuseWhileWorking(callback))
	{
	return;
	}
	this.callback = callback;
	// Marking the flow as running makes later calls fail in RefuseWhileWorking until CloseProcess
	// runs.
	this.result.state = ProcessState.Process;
	this.result.code = ErrorCode.None;
	// Pending transactions settle before the payment check, and any failure there ends the flow
	// with Error_GameStore_PendingTransactionProcess.
	RunPendingTransaction((Result result) =>
	{
	if(result.code == ErrorCode.Success)
	{
	RequestCanMakePayment();
	}
	else
	{
	CloseProcess(ErrorCode.Error_GameStore_PendingTransactionProcess);
	}
	});
	}

	public void Buy(int shopItemID, string productID, System.Action<Result> callback)
	{
	if(RefuseWhileWorking(callback))
	{
	return;
	}
	this.callback = callback;
	this.shopItemID = shopItemID;
	// Reached when canMakePayment is false, because RefuseWhileWorking has already checked the
	// state; the callback stored above receives Error_Process_Working. canMakePayment is the value
	// written by CallbackCanMakePaymentPacket.
	if((result.state == ProcessState.Process)||(!BrisanixShopManager.instance.canMakePayment))
	{
	CloseProcess(ErrorCode.Error_Process_Working);
	return;
	}
	this.productID = productID;
	this.result.state = ProcessState.Process;
	this.result.code = ErrorCode.None;
	// Only a Success from the pending pass lets the purchase start with StoresBefore.
	RunPendingTransaction((Result result) =>
	{
	if(result.code == ErrorCode.Success)
	{
	RequestGameServerStoresBefore();
	}
	else
	{
	CloseProcess(ErrorCode.Error_GameStore_PendingTransactionProcess);
	}
	});
	}


	
  void clearTransaction()
  {
  transactionIdentifier = null;
  }
	/// <summary>
	/// Sets Finished before the callback runs, so the callback may start another flow without being
	/// refused; releasing the send slot lets the next openSendPacket send.
	/// </summary>
	void CloseProcess(ErrorCode errorCode)
	{
	clearTransaction();
	closeSendPacket();

	result.state = ProcessState.Finished;
	result.code = errorCode;
	// Dropping the subscribers ties them to one flow, so a caller must subscribe again for the
	// next one.
	onPendingTransactionStart = null;
	onPendingTransactionFinished = null;
	onPendingTransactionProceed = null;
	if(callback!=null)
	{
	callback(result);
	}
	}

	void RequestCanMakePayment()
	{
		var request = new CanMakePayments.Request(
			);
		// openSendPacket sends only when no request holds the slot; the success callback releases
		// it with closeSendPacket.
		openSendPacket(request, SendCanMakePaymentPacket);
	}
	void SendCanMakePaymentPacket(CanMakePayments.Request request)
	{
	BrisanixServiceManager.service.inGameStore.CanMakePayments(
	request,
	CallbackCanMakePaymentPacket
	);
	}
	void CallbackCanMakePaymentPacket(CanMakePayments.Response response, AsyncRequestError err)
	{
	if(err == AsyncRequestError.SUCCESS)
	{
	closeSendPacket();
		// Stored on the shop manager, where Buy reads it to decide whether a purchase may start.
		BrisanixShopManager.instance.canMakePayment = response.canMakePayments;
		if(response.canMakePayments)
		{
			CloseProcess(ErrorCode.Success);
		}
		else
		{
		CloseProcess(ErrorCode.Error_RefusePayment);
		}
	}
	else
	{
	// GameStoreHandleRequestError runs the given action, so any transport error ends as
	// Error_RefusePayment.
	GameStoreHandleRequestError(err,()=>
				                       {
		CloseProcess(ErrorCode.Error_RefusePayment);
		});
	}
}
	void RequestGameServerStoresBefore()
	{
		var request = new GameServer.Protocol.StoresBefore.Request(
			);

		request.product_id = productID;
		request.currency_code = currencyCode;
		SendGameServerStoresBefore();
	}
	/// <summary>
	/// Sent directly rather than through openSendPacket; the server's developerPayload becomes the
	/// store purchase payload, with a quantity of 1.
	/// </summary>
	void SendGameServerStoresBefore()
	{
		var request = new GameServer.Protocol.StoresBefore.Request(
		);

		request.product_id = productID;
		request.currency_code = currencyCode;
	BrisanixServiceManager.service.gsConnection.StoresBefore(
	request,
	(GameServer.Protocol.StoresBefore.Response response, AsyncRequestError err)=>
		{
		if(err == AsyncRequestError.SUCCESS)
		{
		closeSendPacket();
		RequestGameStorePurchaseProduct(productID,1,response.developerPayload);
		}
		else
		{
		CloseProcess(ErrorCode.Error_GameServer_Before);
		}
		}
		);
	}
	void RequestGameStorePurchaseProduct(string productID, int quantity, string payload)
	{
		var request = new PurchaseProduct.Request(
			);

		request.productIdentifier = productID;
		request.quantity = quantity;
		request.payload = payload;

		openSendPacket(request, SendGameStorePurchaseProduct);
	}
	void SendGameStorePurchaseProduct(PurchaseProduct.Request request)
	{
		BrisanixServiceManager.service.inGameStore.PurchaseProduct(
			request,
			CallbackGameStorePurchaseProduct
		);
	}
	void CallbackGameStorePurchaseProduct(PurchaseProduct.Response response, AsyncRequestError err)
	{
		// The slot is released first, so every branch below can open new requests.
		closeSendPacket();
		// A SUCCESS reply is judged by its status; failed replies map to Cancel,
		// Error_GameStore_Purchase, or Error_Unknown for any other error.
		if (err == AsyncRequestError.SUCCESS)
		{
			if (response.status == PurchaseProduct.Response.Status.Ok) 
			{
				// The ID is kept for the final FinishPendingTransaction, and the response supplies
				// the receipt strings for StoresBegin.
				transactionIdentifier = response.transactionIdentifier;
	        purchaseProductResponse = response;
				RequestGameServerStoresBegin();
			}
			else if(response.status ==PurchaseProduct.Response.Status.Deferred)
			{
			CloseProcess(ErrorCode.WaitParentsAcceptance);
			}
			else
			{
			CloseProcess(ErrorCode.Cancel);
			}
		}
		else if(err == AsyncRequestError.InGameStoreRequestPurchaseCancel)
		{
		CloseProcess(ErrorCode.Cancel);
		}
	else if(err == AsyncRequestError.InGameStoreRequestPurchaseFailed)
		{
    	CloseProcess(ErrorCode.Error_GameStore_Purchase);
		}
	else
		{
    	CloseProcess(ErrorCode.Error_Unknown);
		}
	}
	void RequestGameServerStoresBegin()
	{
		var request = new GameServer.Protocol.StoresBegin.Request(
			);

		// The receipt strings go to the server as purchase_data and purchase_sign; a failure ends
		// as Error_GameServer_Begin without finishing the store transaction.
		request.product_id = purchaseProductResponse.productIdentifier;
		request.currency_code = currencyCode;
		request.purchase_data = purchaseProductResponse.transactionReceipt;
		request.purchase_sign = purchaseProductResponse.transactionReceipt2;
		BrisanixServiceManager.service.gsConnection.StoresBegin(
			request,
			(GameServer.Protocol.StoresBegin.Response response, AsyncRequestError err)=>
			{
			if(err == AsyncRequestError.SUCCESS)
			{
			closeSendPacket();
			RequestGameServerStoresEnd(response);
			}
			else
			{
			CloseProcess(ErrorCode.Error_GameServer_Begin);
			}
			}
		);
	}
	void RequestGameServerStoresEnd(GameServer.Protocol.StoresBegin.Response beginResponse)
	{
		var request = new GameServer.Protocol.StoresEnd.Request(
			);

		request.product_id = purchaseProductResponse.productIdentifier;
		request.currency_code = currencyCode;
		// Each poll reuses the same verify ID and key, because retries pass the same
		// beginResponse.
		request.verify_id = beginResponse.verify_id;
		request.verify_key = beginResponse.verify_key;
		BrisanixServiceManager.service.gsConnection.StoresEnd(
			request,
			(GameServer.Protocol.StoresEnd.Response response,AsyncRequestError err)=>
			{
			if(err == AsyncRequestError.SUCCESS)
			{
			switch((GameServer.Protocol.StoresEnd.PaymentStatus)response.payment_status)
			{
			// The server is still working. recordCurrentTime followed at once by
			// startRecordDelayExec waits the full second (elapsed is about 0, so the wait is about
			// 1), then asks again, and this repeats for as long as Process comes back.
			case GameServer.Protocol.StoresEnd.PaymentStatus.Process:
    			recordCurrentTime();
					startRecordDelayExec(RETRY_DELAY_TIME,()=>{

						RequestGameServerStoresEnd(beginResponse);
					});
				break;
			case GameServer.Protocol.StoresEnd.PaymentStatus.Success:
			closeSendPacket();
			// Items are granted from the server's reply before the store transaction is finished.
			ApplyReceivedResult(response, shopItemInfo);

			if(AdjustOptions.instance!=null)
			{
			// Revenue is reported in USD, priced by product ID, only when an AdjustOptions
			// instance exists.
			decimal price = AdjustOptions.instance.GetPriceUSD(request.product_id);
			AdjustOptions.instance.TrackRevenue(price,"USD",AdjustOptions.Event.Gem);

			}
			
			RequestGameStoreFinishTransaction();
				break;
			// The store transaction is finished without granting anything, and the flow still ends
			// as Success through CallbackGameStoreFinishTransaction.
			case GameServer.Protocol.StoresEnd.PaymentStatus.FaildCanCloseTransaction:
			closeSendPacket();
				RequestGameStoreFinishTransaction();
				break;
			// The store transaction is not finished, and the flow ends as Error_GameServer_End.
			case GameServer.Protocol.StoresEnd.PaymentStatus.FaildNotCloseTransaction:
			closeSendPacket();
			transactionIdentifier = null;
    			CloseProcess(ErrorCode.Error_GameServer_End);
				break;
			}
			}
			else
			{
			CloseProcess(ErrorCode.Error_GameServer_End);
			}
			}
		);
	}
	void RequestGameStoreFinishTransaction()
	{
		var request = new InGameStore.Protocol.FinishPendingTransaction.Request(
			);
		request.transactionIdentifier = transactionIdentifier;
		openSendPacket(request, SendGameStoreFinishTransaction);
	}
	void SendGameStoreFinishTransaction(InGameStore.Protocol.FinishPendingTransaction.Request request)
	{
	BrisanixServiceManager.service.inGameStore.FinishPendingTransaction(
	request,
	CallbackGameStoreFinishTransaction
	);
	}
	/// <summary>
	/// Every outcome ends as Success: a plain SUCCESS, a transaction ID the store does not find, or
	/// any other error once GameStoreHandleRequestError runs the close action.
	/// </summary>
	void CallbackGameStoreFinishTransaction(InGameStore.Protocol.FinishPendingTransaction.Response response, AsyncRequestError err)
	{
	if(err == AsyncRequestError.SUCCESS)
	{
    	CloseProcess(ErrorCode.Success);
	}
	else if(err == AsyncRequestError.InGameSrorePendingTransactionTransactionIdentifierNotFound)
	{
    	CloseProcess(ErrorCode.Success);
	}
	else
	{
		GameStoreHandleRequestError( err,()=>
		{
    	CloseProcess(ErrorCode.Success);
		});
	}
	}
void RequestGameStoreRestoreCompletedTransactions()
{
var request = new RestoreCompletedTransactions.Request(
);
openSendPacket(request, SendGameStoreRestoreCompletedTransactions);
}
void SendGameStoreRestoreCompletedTransactions(InGameStore.Protocol.RestoreCompletedTransactions.Request request)
{
BrisanixServiceManager.service.inGameStore.RestoreCompletedTransactions(
request,
CallbackGameStorRestoreCompletedTransactions
);
}
/// <summary>
/// Closes as Success whatever err holds.
/// </summary>
void CallbackGameStorRestoreCompletedTransactions(InGameStore.Protocol.RestoreCompletedTransactions.Response response, AsyncRequestError err)
	{
    CloseProcess(ErrorCode.Success);
	}

	/// <summary>
	/// Runs only when no pending pass is in progress; a call during one returns without invoking
	/// its callback, and the earlier callback stays in place.
	/// </summary>
	public void RunPendingTransaction(System.Action<Result> callback)
	{
		if(pendingTransactionResult.state == ProcessState.Process)
		{
			return;
		}
    	pendingTransactionResult.code = ErrorCode.None;
    	pendingTransactionResult.state = ProcessState.Process;
    	pendingTransactions = null;
		this.pendingTransactionCallback = callback;
		RequestGameStoreProductDataPendingTransactions();

	}

	void RequestGameStoreProductDataPendingTransactions()
	{
		var request = new InGameStore.Protocol.RequestProductData.Request(
			);
		// Product data for every in-app product is fetched first, because the pending loop and the
		// purchase flow look up currency codes in it.
		request.productId = BrisanixShopManager.instance.GetAllInAppPurchaseProductID();
		// This request holds the send slot until StoresBegin succeeds or ClosePendingTransaction
		// releases it; the pending-list request below is sent directly.
		openSendPacket(request, SendGameStoreProductDataPendingTransactions);
	}
	void SendGameStoreProductDataPendingTransactions(InGameStore.Protocol.RequestProductData.Request request)
	{
		BrisanixServiceManager.service.inGameStore.RequestProductData(
			request,
			CallbackGameStoreProductDataPendingTransactions
		);
	}
	void CallbackGameStoreProductDataPendingTransactions(InGameStore.Protocol.RequestProductData.Response response, AsyncRequestError err)
	{

		
		if(err == AsyncRequestError.SUCCESS)
		{
			// An empty product list counts as a product-data failure, as does
			// InGameStoreRequestProductDataFaild or any other error.
			if(response.products.Length >0 )
			{
				productDataResponse = response;
				RequestGetPendingTransactions();
			}
			else
			{
    			ClosePendingTransaction(ErrorCode.Error_ProductDataFaild);
			}
		}
		else if(err == AsyncRequestError.InGameStoreRequestProductDataFaild)
		{
    		ClosePendingTransaction(ErrorCode.Error_ProductDataFaild);
		}
		else
		{
			GameStoreHandleRequestError( err,()=>
			{
    		ClosePendingTransaction(ErrorCode.Error_ProductDataFaild);
			});
		}
	}
	void RequestGetPendingTransactions()
	{
		var request = new InGameStore.Protocol.GetPendingTransactions.Request(
		);
		request.productId = BrisanixShopManager.instance.GetAllInAppPurchaseProductID();
    	SendGameStoreGetPendingTransactions(request);
	}
	void SendGameStoreGetPendingTransactions(InGameStore.Protocol.GetPendingTransactions.Request request)
	{
		BrisanixServiceManager.service.inGameStore.GetPendingTransactions(
			request,
			CallbackGameStoreGetPendingTransactions
		);
	}
	void CallbackGameStoreGetPendingTransactions(InGameStore.Protocol.GetPendingTransactions.Response response, AsyncRequestError err)
	{

		
		if(err == AsyncRequestError.SUCCESS)
		{
			// With no pending transactions the pass succeeds at once.
			if(response.transactions.Length == 0)
			{
    				ClosePendingTransaction(ErrorCode.Success);
			}
			else
			{
				if(onPendingTransactionStart!=null)
				{
					onPendingTransactionStart(response.transactions.Length);
				}

				// The array, index and failure count are set only after a one-second delay that
				// follows onPendingTransactionStart.
				startDelayExec(1f,()=>{
				pendingTransactions = response.transactions;
				processTransactionIndex = 0;
				faildProcessTransactionCount = 0;
				RequestGameServerBeginPendingTransactions();
				});
			}
		}
		else
		{
			GameStoreHandleRequestError( err,()=>
			{
    		ClosePendingTransaction(ErrorCode.Error_GameStore_PendingTransactionProcess);
			});
		}
	}
	void RequestGameServerBeginPendingTransactions()
	{
		// Reports progress before each transaction; the second of three gives (1, 3).
		if(onPendingTransactionProceed!=null)
		{
			onPendingTransactionProceed(processTransactionIndex,pendingTransactions.Length);
		}
		var request = new GameServer.Protocol.StoresBegin.Request(
			);

		// Each pending transaction goes through StoresBegin with its own receipt strings, and a
		// failure ends the whole pass instead of moving to the next one.
		request.product_id = currentPendingTransaction.productIdentifier;
		request.currency_code = currentPendingTransactionCurrencyCode;
		request.purchase_data = currentPendingTransaction.transactionReceipt;
		request.purchase_sign = currentPendingTransaction.transactionReceipt2;
		BrisanixServiceManager.service.gsConnection.StoresBegin(
			request,
			(GameServer.Protocol.StoresBegin.Response response, AsyncRequestError err)=>
			{
			if(err == AsyncRequestError.SUCCESS)
			{
			closeSendPacket();
			RequestGameServerEndPendingTransactions(response);
			}
			else
			{
    			ClosePendingTransaction(ErrorCode.Error_GameStore_PendingTransactionProcess);
			}
			}
		);
	}
	void RequestGameServerEndPendingTransactions(GameServer.Protocol.StoresBegin.Response beginResponse)
	{
		var request = new GameServer.Protocol.StoresEnd.Request(
			);

		request.product_id = currentPendingTransaction.productIdentifier;
		request.currency_code = currentPendingTransactionCurrencyCode;
		request.verify_id = beginResponse.verify_id;
		request.verify_key = beginResponse.verify_key;
		BrisanixServiceManager.service.gsConnection.StoresEnd(
			request,
			(GameServer.Protocol.StoresEnd.Response response,AsyncRequestError err)=>
			{
			if(err == AsyncRequestError.SUCCESS)
			{
			switch((GameServer.Protocol.StoresEnd.PaymentStatus)response.payment_status)
			{
			case GameServer.Protocol.StoresEnd.PaymentStatus.Process:
    			recordCurrentTime();
					startRecordDelayExec(RETRY_DELAY_TIME,()=>{

						RequestGameServerEndPendingTransactions(beginResponse);
					});
				break;
			case GameServer.Protocol.StoresEnd.PaymentStatus.Success:
			closeSendPacket();
				// The item is found by product ID, since shopItemID is set by Buy and not by the
				// pending transaction.
				ShopItemInfo itemInfo = ShopDataHelper.FindItem((ShopItemInfo _itemInfo) =>{
					return (_itemInfo.productID == currentPendingTransaction.productIdentifier);
				}, true);
			ApplyReceivedResult(response, itemInfo);
			if(AdjustOptions.instance!=null)
			{
			decimal price = AdjustOptions.instance.GetPriceUSD(request.product_id);
			AdjustOptions.instance.TrackRevenue(price,"USD",AdjustOptions.Event.Gem);

			}
			RequestGameStoreFinishTransactionPendingTransactions();
				break;
			case GameServer.Protocol.StoresEnd.PaymentStatus.FaildCanCloseTransaction:
			closeSendPacket();
				RequestGameStoreFinishTransactionPendingTransactions();
				break;
			// The transaction is counted as failed, left unfinished and skipped; if it was the
			// last one, the pass ends with an error.
			case GameServer.Protocol.StoresEnd.PaymentStatus.FaildNotCloseTransaction:
			closeSendPacket();

				faildProcessTransactionCount++;
				processTransactionIndex++;
				if(processTransactionIndex < pendingTransactions.Length)
				{
					RequestGameServerBeginPendingTransactions();
				}
				else
				{
    					ClosePendingTransaction(ErrorCode.Error_GameStore_PendingTransactionProcess);
				}
				break;
			}
			}
			else
			{
    			ClosePendingTransaction(ErrorCode.Error_GameStore_PendingTransactionProcess);
			}
			}
		);
	}
	void RequestGameStoreFinishTransactionPendingTransactions()
	{
		var request = new InGameStore.Protocol.FinishPendingTransaction.Request(
			);
		// This identifier is the transaction's product identifier, through the
		// transactionIdentifier property of the protocol class.
		request.transactionIdentifier = currentPendingTransaction.transactionIdentifier;
		openSendPacket(request, SendGameStoreFinishTransactionPendingTransactions);
	}
	void SendGameStoreFinishTransactionPendingTransactions(InGameStore.Protocol.FinishPendingTransaction.Request request)
	{
	BrisanixServiceManager.service.inGameStore.FinishPendingTransaction(
	request,
	CallbackGameStoreFinishTransactionPendingTransactions
	);
	}
	void CallbackGameStoreFinishTransactionPendingTransactions(InGameStore.Protocol.FinishPendingTransaction.Response response, AsyncRequestError err)
	{
	if(err == AsyncRequestError.SUCCESS)
	{
			// Advances after a successful finish. With A, B and C where B answered
			// FaildNotCloseTransaction, the index is 3 after C finishes and the failure count is
			// 1, so the pass closes with Error_GameStore_PendingTransactionProcess.
			processTransactionIndex++;
			if(processTransactionIndex < pendingTransactions.Length)
			{
			closeSendPacket();
				RequestGameServerBeginPendingTransactions();
			}
			else
			{
				if(faildProcessTransactionCount>0)
				{
    					ClosePendingTransaction(ErrorCode.Error_GameStore_PendingTransactionProcess);
				}
				else
				{
    				ClosePendingTransaction(ErrorCode.Success);
				}
			}
	}
	else
	{
		// A finish error ends the loop, and the remaining transactions are not attempted.
		GameStoreHandleRequestError( err,()=>
		{
    		ClosePendingTransaction(ErrorCode.Error_GameStore_PendingTransactionProcess);
		});
	}
	}
	void ClosePendingTransaction(ErrorCode errorCode)
	{
	closeSendPacket();
	pendingTransactionResult.state = ProcessState.Finished;
	pendingTransactionResult.code = errorCode;

	// With a finished subscriber, pendingTransactionCallback runs only when that subscriber
	// invokes the continuation it is given; until then the calling Buy or OnShopOpened flow stays
	// in Process.
	if(onPendingTransactionFinished!=null)
	{
	onPendingTransactionFinished(errorCode,processTransactionIndex,faildProcessTransactionCount
	, ()=>{
	if(pendingTransactionCallback!=null)
	{
		pendingTransactionCallback(pendingTransactionResult);
	}
	});
	}
	else
	{
	if(pendingTransactionCallback!=null)
	{
		pendingTransactionCallback(pendingTransactionResult);
	}
	}
	}

	void ApplyReceivedResult(GameServer.Protocol.StoresEnd.Response response, ShopItemInfo itemInfo)
	{
		// The logic player data must be a BrisanixLogicPlayerData, or the cast through object
		// throws InvalidCastException.
		var logicPlayerData = LogicDataBase.instance.GetPlayerData();
		BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)(object)logicPlayerData;
		
		// Without a matching shop item nothing is granted, yet the caller still goes on to finish
		// the store transaction.
		if (itemInfo == null)
		{
			return;
		}
		
		switch (itemInfo.type)
		{
		// Bought and free gems are added as two separate amounts from the server reply; item types
		// other than GEM and BonusPass grant nothing here.
		case ShopItemType.GEM:
			playerData.AddGem(GemType.Buy, response.purchased_gem);
			playerData.AddGem(GemType.Free, response.purchased_free_gem);
			break;
		case ShopItemType.BonusPass:
		// Bonus pass days are replaced, not added, and the notice flag is saved to PlayerPrefs at
		// once.
		playerData.bonus_pass_days = response.bonus_pass_days;
		PlayerPrefs.SetInt("bonuspass_notice_flag",1);
		PlayerPrefs.Save();
			break;
		}
	}
}
