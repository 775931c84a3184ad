// Stand-in for the game's server: the tutorial. The free booster and the free elite card the shop
// tutorial gives (each once, into the account's pool), and what the account has skipped or completed.
using System.Collections.Generic;
using System.Linq;
using GarbeRio.Extraordinaries.Server;
using GenericServer;

public partial class GameServer
{
    public class TutorialRecord
    {
        public bool BoosterChosen;
        public int FreeElite = -1;
        public bool Skipped;
        public List<int> Done = new List<int>();
    }

    public const string AlreadyChosenError = "Already chosen";
    public const string NotAnEliteCardError = "Not an elite card";

    readonly Dictionary<Account, TutorialRecord> tutorials = new Dictionary<Account, TutorialRecord>();

    TutorialRecord TutorialOf(Account account)
    {
        TutorialRecord t;
        if (!tutorials.TryGetValue(account, out t)) tutorials[account] = t = new TutorialRecord();
        return t;
    }

    // What the tutorial has recorded for an account (the operators' view), by e-mail or user name.
    public TutorialRecord TutorialOf(string emailOrName)
    {
        lock (gate) return TutorialOf(Find(emailOrName));
    }

    // The free booster is the shop's first one, opened as if bought with influence given for it.
    Message Answer(ChooseBoosterMessage msg, Account account)
    {
        TutorialRecord t = TutorialOf(account);
        if (t.BoosterChosen) return Refuse<ChooseBoosterReply>(AlreadyChosenError);
        BoosterProduct booster = Boosters.First();
        account.Influence += booster.price;
        var opened = (PurchaseBoosterReply)Answer(new PurchaseBoosterMessage { productID = booster.productID }, account);
        t.BoosterChosen = opened.error == null;
        return t.BoosterChosen ? new ChooseBoosterReply { success = true } : Refuse<ChooseBoosterReply>(opened.error);
    }

    Message Answer(ChooseTutorialEliteMessage msg, Account account)
    {
        TutorialRecord t = TutorialOf(account);
        bool elite;
        if (t.FreeElite != -1) return Refuse<ChooseTutorialEliteReply>(AlreadyChosenError);
        if (CardOf(msg.cardID, out elite) == null || !elite) return Refuse<ChooseTutorialEliteReply>(NotAnEliteCardError);
        AddCard(account, msg.cardID, 1);
        t.FreeElite = msg.cardID;
        return new ChooseTutorialEliteReply { success = true };
    }

    Message Answer(SetUserSkippedTutorialMessage msg, Account account)
    {
        TutorialOf(account).Skipped = true;
        return new SetUserSkippedTutorialReply();
    }

    Message Answer(SetUserCompletedTutorialMessage msg, Account account)
    {
        TutorialRecord t = TutorialOf(account);
        if (!t.Done.Contains(msg.tutorialId)) t.Done.Add(msg.tutorialId);
        return new SetUserCompletedTutorialReply();
    }
}
