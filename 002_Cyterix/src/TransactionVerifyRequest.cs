/*
 * Message object carrying a purchase receipt and an order id, tagged for the transaction verify
 * service and the transaction-verify-receive event.
 */
using Cyterix;

public class TransactionVerifyRequest : CyterixMessageObject {

        public string receipt;
		public string order_id = "";
		public TransactionResultType result_type;
		public string api = "";
		protected override MessageType GetMessageType(){return CyterixConvert.ConvertCustomEnum<MessageType>(MessageType.EVENT_TRANSACTION_VERIFY_RECEIVE);}
		protected override SFSXtType GetXtType(){return CyterixConvert.ConvertCustomEnum<SFSXtType>(SFSXtType.TransactionVerifyService);}
}
