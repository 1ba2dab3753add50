/*
 * Message shapes for the in-game store service, where each abstract holder class pairs a Request
 * and a Response for one operation. Every Response carries an errorMessage string. Product
 * listings, purchase results and pending transactions share productIdentifier, and the last two
 * also carry two receipt strings.
 */
using System;
using TALDAREN.Logic;
using TALDAREN;

namespace InGameStore.Protocol
{
public abstract class GetPendingTransactions
{
protected GetPendingTransactions()
{
}
public class Request
{
/// <summary>
/// NonSerialized keeps this field out of serializers that honour the attribute, unlike the
/// productId field of RequestProductData.Request.
/// </summary>
[NonSerialized]
public string[] productId;
}
public class Response
 {
    public string errorMessage;
    public global::InGameStore.Protocol.GetPendingTransactions.Response.Transaction[] transactions;

public class Transaction
 {
    public string productIdentifier;
    public string transactionReceipt;
    public string transactionReceipt2;
/// <summary>
/// Returns productIdentifier, so finishing a pending transaction sends its product identifier as
/// the transaction ID.
/// </summary>
public string transactionIdentifier
{
get{ return this.productIdentifier; }
}
}
}
}

public abstract class RestoreCompletedTransactions
{
protected RestoreCompletedTransactions()
{
}
public class Request
{
}
public class Response
 {
    public string errorMessage;
}
}

public abstract class CanMakePayments
{
protected CanMakePayments()
{
}
public class Request
{
}
public class Response
 {
    public string errorMessage;
    public bool canMakePayments;
}
}

public abstract class RequestProductData
{
protected RequestProductData()
{
}
public class Request
{
public string[] productId;
}
public class Response
 {
    public string errorMessage;
    public global::InGameStore.Protocol.RequestProductData.Response.Product[] products;
    public class Product
 {
    public string productIdentifier;
    public string title;
    public string description;
    public string currencyCode;
    public string formattedPrice;
}
}
}

public abstract class PurchaseProduct
{
protected PurchaseProduct()
{
}
public class Request
{
public string productIdentifier;
public int quantity;
public string payload;
}
public class Response
 {
    public string errorMessage;
    public global::InGameStore.Protocol.PurchaseProduct.Response.Status status;
/// <summary>
/// Also reads productIdentifier; InGameStoreProcess saves this value after a purchase and sends it
/// in FinishPendingTransaction.
/// </summary>
public string transactionIdentifier{
get{ return this.productIdentifier; }
}
    public string productIdentifier;
    public string transactionReceipt;
    public string transactionReceipt2;
/// <summary>
/// Cancel is 0, Ok 1 and Deferred 2; InGameStoreProcess continues only on Ok, maps Deferred to
/// WaitParentsAcceptance and anything else to Cancel.
/// </summary>
public enum Status
{
Cancel = 0,
Ok,
Deferred
}
}
}

public abstract class FinishPendingTransaction
{
protected FinishPendingTransaction()
{
}
public class Request
{
public string transactionIdentifier;
}
public class Response
 {
    public string errorMessage;
}
}

public abstract class ForceFinishPendingTransaction
{
protected ForceFinishPendingTransaction()
{
}
public class Request
{
}
public class Response
 {
    public string errorMessage;
}
}
}
