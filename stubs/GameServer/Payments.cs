// Stand-in for the game's server: real-money purchases. No store is reached: a receipt is answered
// unpaid (denied, its transaction named so the client drops it), unless a test has declared it paid.
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using GenericServer;

public partial class GameServer
{
    // Test-only: payment ids the store would confirm, with the influence each buys.
    readonly Dictionary<string, int> paidReceipts = new Dictionary<string, int>();

    public void PayReceipt(string paymentId, int influence)
    {
        lock (gate) paidReceipts[paymentId] = influence;
    }

    // The client sends the payment id as the signature.
    Message Answer(PurchasedInfluenceMessage msg, Account account)
    {
        var reply = new PurchasedInfluenceReply { transactionIds = new List<string> { msg.signature }, errorCode = StoreError.RECEIPT_INVALID };
        int influence;
        if (msg.signature != null && paidReceipts.TryGetValue(msg.signature, out influence))
        {
            paidReceipts.Remove(msg.signature);
            account.Influence += influence;
            reply.errorCode = StoreError.OK;
        }
        return reply;
    }

    Message Answer(PurchasedInfluenceMunerisMessage msg, Account account)
    {
        return Refuse<PurchasedInfluenceMunerisReply>("Receipt not verified");
    }
}
