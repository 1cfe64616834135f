using Cyterix;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Cyterix
{

/// <summary>
/// 거래 검증 서비스
/// </summary>
public class TransactionVerifyService : InstanceService<TransactionVerifyService>
{
	#region fields

    public struct TransactionInfo
	{
        public string productId;
        public string orderId;
		public string price;
		public string receipt;	
	}

	/// <summary>
	/// 검증 정보를 담은 테이블 입니다.
	/// </summary>
	CyterixSTL.Dictionary<string, TransactionInfo> mTransactionInfoMap;	
		

	#endregion fields
	#region events

	/// <summary>
	/// 거래 검증이 끝나는 시점을 표시합니다.
	/// </summary>

    public delegate void OnTransactionFinishFunPtr(TransactionVerifyResponse response, TransactionInfo info);
    public OnTransactionFinishFunPtr OnTransactionFinish;

	#endregion events
	#region instance methods


	/// <summary>
	/// 유니티 엔진에서의 Awake와 같은 역활을 합니다. 서비스가 자신을 초기화 할 때 호출 됩니다.
	/// </summary>
	protected override void OnInit()
	{
		// 거래 검증 응답 메시지를 등록합니다.
		if( false == InstanceService<SmartFoxService>.IsNull() )
		{
			// The handler is registered only if SmartFoxService exists at init, and OnCompDestroy
			// unregisters under the same check.
			InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>( MessageType.EVENT_TRANSACTION_VERIFY_RECEIVE ), OnTransactionVerifyResponse);
		}

		mTransactionInfoMap = new CyterixSTL.Dictionary<string, TransactionInfo>();
	}

	/// <summary>
	/// 서비스가 파괴되기 직전에 호출됩니다. 이벤트 메시지 핸들러의 등록을 해제합니다.
	/// </summary>
	protected override void OnCompDestroy()
	{
		if( false == InstanceService<SmartFoxService>.IsNull() )
		{
			InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>( MessageType.EVENT_TRANSACTION_VERIFY_RECEIVE ), OnTransactionVerifyResponse);
		}
	}

    /// <summary>
    /// 인앱 상품 구매.
    /// </summary>
    /// <returns>The product.</returns>
    /// <param name="productId">상품명.</param>
    /// <param name="orderId">주문 번호.</param>	
    public IEnumerator BuyProduct(string productId, string orderId)
    {
        // An id of "-1" skips the purchase entirely, and no verification request is sent.
        if (productId != "-1" && orderId != "-1")
        {
            // This overload stores no transaction info, so OnTransactionFinish receives an empty
            // TransactionInfo for its orders.
            MobileSdkPlugin.BuyProduct (productId);

            //마켓에서 거래결과를 받을 때 까지기다림.
            while (MobileSdkPlugin.GetBuyState() == MobileSdkPlugin.SKPaymentTransactionState.SKPaymentTransactionStateUnKnow)
            {
                // Polls once per frame until the plugin reports a state other than unknown.
                yield return false;
            }

            string receipt = MobileSdkPlugin.GetReceipt();

            // A request is sent on failure too, with the fail result and a receipt that may be
            // empty. So every attempt that passes the id check reaches the server.
            if (MobileSdkPlugin.GetBuyState() != MobileSdkPlugin.SKPaymentTransactionState.SKPaymentTransactionStateFailed && !string.IsNullOrEmpty(receipt))
            {
                //서버에 검증요청함.
                SendTransactionVerify(orderId, receipt, TransactionResultType.success);
            }
            else
            {
                SendTransactionVerify(orderId, receipt, TransactionResultType.fail);
            }
        }
    }

    /// <summary>
    /// 인앱 상품 구매
    /// </summary>
    /// <returns>The product.</returns>
    /// <param name="money">구매 금액</param>
    /// <param name="order_id">주문 번호</param>
    /// <param name="product_id">상품 번호</param>
    public IEnumerator BuyProduct(int money, string order_id, string product_id, string api)
    {
        if (product_id != "-1" && order_id != "-1")
        {
            MobileSdkPlugin.BuyProduct (money, order_id, product_id);

            //마켓에서 거래결과를 받을 때 까지기다림.
            while (MobileSdkPlugin.GetBuyState() == MobileSdkPlugin.SKPaymentTransactionState.SKPaymentTransactionStateUnKnow)
            {
                yield return false;
            }

            string receipt = MobileSdkPlugin.GetReceipt();

            //거래에 대한 정보를 테이블에 삽입.
            PushTransactionInfo(money, order_id, product_id, receipt);

            if (MobileSdkPlugin.GetBuyState() != MobileSdkPlugin.SKPaymentTransactionState.SKPaymentTransactionStateFailed && !string.IsNullOrEmpty(receipt))
            {
                //서버에 검증요청함.
                SendTransactionVerify(order_id, receipt, TransactionResultType.success, api);
            }
            else
            {
                SendTransactionVerify(order_id, receipt, TransactionResultType.fail, api);
            }
        }
    }

    /// <summary>
    /// Skips the store entirely and sends a placeholder receipt with api "none".
    /// </summary>
    public void BuyProductForTest(int money, string productId, string orderId, TransactionResultType result = TransactionResultType.success)
    {
        PushTransactionInfo(money, orderId, productId, "{Test buy product}");
        SendTransactionVerify(orderId, "{Test buy product}", result, "none");
    }
	#endregion instance methods

	#region private methods

	/// <summary>
	/// 거래 검증 테이블에 정보를 삽입합니다.
	/// </summary>
	/// <param name="money">Money.</param>
	/// <param name="order_id">Order identifier.</param>
	/// <param name="product_id">Product identifier.</param>
	/// <param name="receipt">Receipt.</param>
	private void PushTransactionInfo(int money, string order_id, string product_id, string receipt)
	{
		// A duplicate order_id keeps the first entry and drops the new one. The verification
		// request is still sent.
		if (mTransactionInfoMap.ContainsKey (order_id)) 
		{
			CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Warning, "Same order_id you try to add!");
			return;
		}

        TransactionInfo info;
        info.orderId = order_id;
        info.productId = product_id;
        info.receipt = receipt;
        info.price = money.ToString("");

		mTransactionInfoMap.Add (order_id, info);	
	}
		 		
	/// <summary>
	/// 거래 검증 테이블에 정보를 제거합니다.
	/// </summary>
	/// <returns>The transaction info.</returns>
	/// <param name="order_id">Order identifier.</param>
	private TransactionInfo PopTransactionInfo(string order_id)
	{
		// An unknown order_id returns a default TransactionInfo whose fields are all null.
		if (!mTransactionInfoMap.ContainsKey (order_id)) 
		{
			CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Warning, "Same order_id you try to add!");
			return new TransactionInfo();
		}

		var info = mTransactionInfoMap [order_id];
		mTransactionInfoMap.Remove (order_id);

		return info;
	}

	/// <summary>
	/// 거래 검증을 요청 합니다.
	/// </summary>
	/// <param name="orderId">주문 번호</param>
	/// <param name="receipt">영수증.</param>
	/// <param name="type">결과 타입.</param>	
	private void SendTransactionVerify(string orderId, string receipt, TransactionResultType type, string api = null)
	{
		// 거래 검증을 요청 합니다.
		TransactionVerifyRequest request = new TransactionVerifyRequest();
		request.order_id = orderId;
		request.receipt = receipt;
		request.result_type = type;

        // A null or empty api becomes "google", which is always the case for the two-argument
        // BuyProduct.
        if (!string.IsNullOrEmpty(api))
        {
            request.api = api;
        }
        else
        {
            request.api = "google";
        }

		InstanceService<SmartFoxService>.Instance.SendServerMessage(request);
	}
		
		
	/// <summary>
	/// 거래 검증 응답 메시지 핸들러 입니다.
	/// </summary>
	/// <param name="mo">메시지 객체.</param>
	private void OnTransactionVerifyResponse(CyterixMessageObject mo)
	{
		TransactionVerifyResponse response = (TransactionVerifyResponse)mo;

		// The entry is popped only when a listener is set. Without one it stays in the map.
		if( null != OnTransactionFinish )
		{
			OnTransactionFinish(response, PopTransactionInfo(response.order_id));
		}
	}


	#endregion private methods
}

}
