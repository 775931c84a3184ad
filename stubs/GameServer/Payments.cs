// Stand-in for the game's server: real-money purchases. No store is reached: every receipt is answered unpaid.
using GarbeRio.Extraordinaries.Server;
using GenericServer;

public partial class GameServer
{
    Message Answer(PurchasedInfluenceMessage msg, Account account)
    {
        var reply = Refuse<PurchasedInfluenceReply>("Receipt not verified");
        reply.errorCode = StoreError.RECEIPT_INVALID;
        return reply;
    }

    Message Answer(PurchasedInfluenceMunerisMessage msg, Account account)
    {
        return Refuse<PurchasedInfluenceMunerisReply>("Receipt not verified");
    }
}
