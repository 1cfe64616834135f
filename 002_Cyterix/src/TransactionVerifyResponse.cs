/*
 * Message object for a transaction verification result; the inventory and item ids default to -1,
 * and no service type is set.
 */
using Cyterix;

public class TransactionVerifyResponse : CyterixMessageObject {
        public TransactionResultType result_type;
        public int count;
        public int custom_value;
		public int player_inventory_id = -1;
		public int item_id = -1;
        public string order_id = "";
		protected override MessageType GetMessageType(){return CyterixConvert.ConvertCustomEnum<MessageType>(MessageType.EVENT_TRANSACTION_VERIFY_RECEIVE);}
		protected override SFSXtType GetXtType(){return SFSXtType.None;}
}
