// Stand-in for the game's server: quests (their parts, the progress the client sends, the daily ones,
// the rewards a claim gives), single-player experience and its multiplier, and the reward cards of each
// level gained (a locked slot unlocked, a slot redrawn once, the cards accepted into the pool).
using System;
using System.Collections.Generic;
using System.Linq;
using GarbeRio.Extraordinaries.Server;
using GenericServer;

public partial class GameServer
{
    // What an account has gained here: quests, experience, open level rewards (influence and cards go
    // to the account and its pool).
    public class Progress
    {
        public List<QuestData> Quests;
        public int Experience;
        public List<RewardCards> OpenRewardCards = new List<RewardCards>();
        public HashSet<string> Redrawn = new HashSet<string>();
    }

    public const string AlreadyRedrawnError = "Reward card already redrawn";
    public const string NoRewardCardsError = "No reward cards for that level";

    // The experience multiplier the server gives (an event doubles it, say).
    public float ExperienceMultiplier = 1;
    // Minutes until the next daily quests.
    public int MinutesToNewDailies = 600;

    readonly Dictionary<Account, Progress> progress = new Dictionary<Account, Progress>();

    // Reward card draws by rarity (1 common, 2 uncommon, 3 rare): cards of cards.xml.
    static readonly int[][] rewardDraws = { new int[0], new[] { 16, 32, 33 }, new[] { 34, 35, 36 }, new[] { 15, 37, 11 } };

    static QuestData NewQuest(int id, QuestType type, int translationKey, string del, int condition, int required, QuestRewardData reward)
    {
        return new QuestData
        {
            id = id, type = (int)type, status = (int)QuestStatus.IN_PROGRESS, translationKey = translationKey, name = del, reward = reward,
            parts = new[] { new QuestPartData { id = id * 10 + 1, questId = id, del = del, successCondition = condition, requiredCount = required } },
        };
    }

    // Every account starts with these (the conditions are QuestManager.Conditions: 5 DEPLOY_UNIT,
    // 2 WIN_MATCH, 1 PLAY_MATCH, 26 KILL_ENEMY).
    static List<QuestData> StartingQuests()
    {
        return new List<QuestData>
        {
            NewQuest(1, QuestType.BASIC, 2100, "DeployUnit", 5, 3, new QuestRewardData { type = (int)QuestRewardType.INFLUENCE, influence = 100, cardId = -1 }),
            NewQuest(2, QuestType.BASIC, 2101, "WinMatch", 2, 1, new QuestRewardData { type = (int)QuestRewardType.CARD, influence = 0, cardId = 35 }),
            NewQuest(11, QuestType.DAILY, 2102, "PlayMatch", 1, 1, new QuestRewardData { type = (int)QuestRewardType.INFLUENCE, influence = 50, cardId = -1 }),
            NewQuest(12, QuestType.DAILY, 2103, "KillEnemy", 26, 5, new QuestRewardData { type = (int)QuestRewardType.INFLUENCE, influence = 25, cardId = -1 }),
        };
    }

    Progress ProgressOf(Account account)
    {
        Progress p;
        if (!progress.TryGetValue(account, out p))
            progress[account] = p = new Progress { Quests = StartingQuests() };
        return p;
    }

    // The operators' view of an account's progress.
    public Progress ProgressOf(string emailOrName)
    {
        lock (gate) return ProgressOf(Find(emailOrName));
    }

    Message Answer(GetQuestsMessage msg, Account account)
    {
        return new GetQuestsReply { quests = ProgressOf(account).Quests.ToArray(), minutesToNewDailies = MinutesToNewDailies, unseenRewards = new QuestRewardData[0] };
    }

    // Progress is stored as sent; a complete quest is claimed with status CLAIMED, which gives its
    // reward (the reply's reward type is above zero only then).
    Message Answer(UpdateQuestProgressMessage msg, Account account)
    {
        Progress p = ProgressOf(account);
        int i = p.Quests.FindIndex(q => q.id == msg.questId);
        if (i < 0) return Refuse<UpdateQuestProgressReply>("No such quest");
        QuestData quest = p.Quests[i];
        var reply = new UpdateQuestProgressReply { reward = new QuestRewardData { type = 0, cardId = -1 } };
        if (quest.status == (int)QuestStatus.CLAIMED) return Refuse<UpdateQuestProgressReply>("Quest already claimed");
        foreach (int j in Enumerable.Range(0, quest.parts.Length).Where(j => quest.parts[j].id == msg.partId))
        {
            quest.parts[j].progression = msg.progression;
            quest.parts[j].isComplete = msg.progression >= quest.parts[j].requiredCount;
        }
        if (msg.status == (int)QuestStatus.CLAIMED)
        {
            if (quest.status != (int)QuestStatus.COMPLETE) return Refuse<UpdateQuestProgressReply>("Quest not complete");
            quest.status = (int)QuestStatus.CLAIMED;
            quest.completionDate = DateTime.UtcNow;
            if (quest.reward.influence > 0) account.Influence += quest.reward.influence;
            if (quest.reward.cardId > 0) AddCard(account, quest.reward.cardId, 1);
            reply.reward = quest.reward;
        }
        else if (msg.status == (int)QuestStatus.COMPLETE && quest.parts.All(part => part.isComplete))
        {
            quest.status = (int)QuestStatus.COMPLETE;
            // The client shows the claim popup for a reward of type above zero.
            reply.reward = quest.reward;
        }
        p.Quests[i] = quest;
        return reply;
    }

    Message Answer(GetExperienceMultiplierMessage msg, Account account)
    {
        return new GetExperienceMultiplierReply { multiplier = ExperienceMultiplier, timeLeft = TimeSpan.Zero };
    }

    static int XPRequirement(int level) { return (level + 1) * 500 * level; }
    static int LevelWithXP(int xp) { int level = 1; while (level < 150 && xp >= XPRequirement(level)) level++; return level; }

    int Draw(int rarity, int level, int notThis)
    {
        int[] cards = rewardDraws[rarity];
        int at = (level + rarity) % cards.Length;
        return cards[at] == notThis ? cards[(at + 1) % cards.Length] : cards[at];
    }

    // The new total is stored (times the multiplier, which the client applies to its own total); each
    // level crossed opens a reward: a common and an uncommon card, the rare slot locked.
    Message Answer(SetPlayerExperience msg, Account account)
    {
        Progress p = ProgressOf(account);
        int oldLevel = LevelWithXP(p.Experience);
        p.Experience = Math.Max(p.Experience, msg.oldExperience + (int)((msg.newExperience - msg.oldExperience) * ExperienceMultiplier));
        var gained = new List<RewardCards>();
        for (int level = oldLevel + 1; level <= LevelWithXP(p.Experience); level++)
            gained.Add(new RewardCards { level = level, common = Draw(1, level, 0), uncommon = Draw(2, level, 0) });
        p.OpenRewardCards.AddRange(gained);
        return new SetPlayerExperienceReply { rewardCards = gained };
    }

    Message Answer(RewardCardProductPricesMessage msg, Account account)
    {
        return new RewardCardProductPricesReply { prices = new RewardCardProductPrices { unlockUncommon = 50, unlockRare = 100, redrawCommon = 10, redrawUncommon = 20, redrawRare = 40 } };
    }

    static int? Slot(RewardCards r, int rarity) { return rarity == 1 ? r.common : rarity == 2 ? r.uncommon : r.rare; }
    static void SetSlot(ref RewardCards r, int rarity, int card) { if (rarity == 1) r.common = card; else if (rarity == 2) r.uncommon = card; else r.rare = card; }

    Message Answer(UnlockRewardCardMessage msg, Account account)
    {
        Progress p = ProgressOf(account);
        int i = p.OpenRewardCards.FindIndex(r => r.level == msg.level);
        if (i < 0 || msg.rarity < 1 || msg.rarity > 3) return Refuse<UnlockRewardCardReply>(NoRewardCardsError);
        RewardCards r = p.OpenRewardCards[i];
        if (Slot(r, msg.rarity).HasValue) return new UnlockRewardCardReply { cardclass = Slot(r, msg.rarity).Value };
        SetSlot(ref r, msg.rarity, Draw(msg.rarity, msg.level, 0));
        p.OpenRewardCards[i] = r;
        return new UnlockRewardCardReply { cardclass = Slot(r, msg.rarity).Value };
    }

    // A slot may be redrawn once per level.
    Message Answer(RedrawRewardCardMessage msg, Account account)
    {
        Progress p = ProgressOf(account);
        int i = p.OpenRewardCards.FindIndex(r => r.level == msg.level);
        if (i < 0 || msg.rarity < 1 || msg.rarity > 3 || !Slot(p.OpenRewardCards[i], msg.rarity).HasValue) return Refuse<RedrawRewardCardReply>(NoRewardCardsError);
        if (!p.Redrawn.Add(msg.level + "/" + msg.rarity)) return Refuse<RedrawRewardCardReply>(AlreadyRedrawnError);
        RewardCards r = p.OpenRewardCards[i];
        SetSlot(ref r, msg.rarity, Draw(msg.rarity, msg.level, Slot(r, msg.rarity).Value));
        p.OpenRewardCards[i] = r;
        return new RedrawRewardCardReply { cardclass = Slot(r, msg.rarity).Value };
    }

    // The cards of that level go into the pool; the reward closes.
    Message Answer(AcceptRewardCardsMessage msg, Account account)
    {
        Progress p = ProgressOf(account);
        int i = p.OpenRewardCards.FindIndex(r => r.level == msg.level);
        if (i < 0) return Refuse<AcceptRewardCardsReply>(NoRewardCardsError);
        RewardCards r = p.OpenRewardCards[i];
        p.OpenRewardCards.RemoveAt(i);
        foreach (int? card in new[] { r.common, r.uncommon, r.rare })
            if (card.HasValue) AddCard(account, card.Value, 1);
        return new AcceptRewardCardsReply { rewardCards = r };
    }
}
