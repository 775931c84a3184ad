/*
 * Keeps the player's quest list in step with a game server and advances quest progress from
 * in-game events. A fetch reply builds Quest objects whose QuestParts each bind a handler method
 * on QuestsHandler by name, and each part takes its count rule and trigger lists from its
 * condition. Game code reports events through Trigger, which runs the handler of every part
 * listening for that event and passes a positive result to Success or Fail. At match end, and for
 * some quests as soon as they complete, parts are queued in questsProgressBuffer. A coroutine then
 * uploads them one request at a time, shows a popup when the server returns a reward, and at the
 * end shows rewards the player has not yet seen. The waitingForReply flag is shared by Init's
 * fetch and the uploads, so uploads wait while that fetch is pending and each upload waits for the
 * previous reply.
 */
using UnityEngine;
using GarbeRio.GameEngine;
using GarbeRio.Extraordinaries.Server;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Singleton reached through Instance; it lives on its own GameObject kept across scene loads, so
/// quest state and the upload coroutine survive scene changes.
/// </summary>
public class QuestManager : MonoBehaviour {

    /// <summary>
    /// Part conditions arrive from the server as integers and are cast straight to this enum, so
    /// each member's position is its wire value; inserting or reordering members changes which
    /// condition stored quest data means.
    /// </summary>
    public enum Conditions {
        NULL,
        PLAY_MATCH,
        WIN_MATCH,
        MODIFY_DECK,
        USE_HERO_ABILITY,
        DEPLOY_UNIT,
        UNLOCK_ONLINE_PLAY,
        PLAY_ONLINE_MATCH,
        WIN_ONLINE_MATCH,
        TOP_ANY,
        WIN_HIGHER_LEVEL_PLAYER,
        RAISE_RANK,
        GAIN_RATING,
        CONTROL_ALL_RESOURCE,
        CONTROL_ALL_DEPLOYMENT,
        CONTROL_ALL_NODES,
        KILL_AGAINST_FAST_ATTACK,
        KILL_WITH_SLOW_ATTACK,
        TOP_BRONZE,
        TOP_SILVER,
        TOP_GOLD,
        WIN_ON_TURN,
        KILL_STRONGER_WITH_WEAKER,
        KILL_ENEMY_AFTER_SPAWN,
        WIN_MATCH_DOMINATION,
        KILL_ENEMY_IN_SINGLE_TURN,
        KILL_ENEMY,
        KILL_ENEMY_MIN_5_POWER,
        KILL_ENEMY_MAX_1_POWER,
        HAVE_UNITS_ON_BOARD,
        WIN_WITH_NO_ENEMIES,
        KEEP_DEPLOYMENT_WHOLE_MATCH,
        BUFF_SINGLE_UNIT,
        KILL_ENEMY_SINGLE_MATCH,
        BUFF_ENEMY_UNIT,
        CHALLENGE_AND_WIN_FRIEND_MATCH,
        DESTROY_ONE_OF_YOUR_OWN_UNITS,
        CONTROL_PERCENT_OF_TILES,
        GAIN_DOMINATION_IN_MATCH,
        HAVE_RESOURCES_BEGINNING_OF_TURN,
        SPEND_RESOURCES_SINGLE_TURN,
        KEEP_FIRST_DEPLOYED_ALIVE_WHOLE_GAME,
        WIN_WITH_LESS_RESOURCES,
        ONLINE_MATCH_MIN_TURNS,
        DONT_DEPLOY_SINGLE_TURN,
        DEPLOY_IN_SINGLE_TURN,
        DEPLOY_UNIT_ON_NON_DEPLOYMENT,
        DENY_ENEMY_MOVEMENT,
        GAIN_TOUGHNESS,
        GAIN_STAMINA,
        MOVE_EXHAUSTED_UNIT,
        UNIT_WITH_X_STAMINA,
        BLOCK_WITH_BOG,
        STRIGA_X_POWER,
        UNIT_WITH_TOUGHNESS,
        FIGHT_1_POWER_AND_TOUGHNESS_WITH_EQUAL,
        PREVENT_DEATH_WITH_TOUGHNESS,
        END_TURN,
        GAME_OVER
    };

    public enum Triggers {
        NULL,
        GAME_OVER,
        MODIFY_DECK,
        BEFORE_ABILITY_USED,
        AFTER_ABILITY_USED,
        CREATURE_DEPLOYED,
        CREATURE_MOVED,
        GAIN_LEVEL,
        UNLOCKED_ONLINE_PLAY,
        RESULT_SCREEN,
        CONQUER_NODE,
        FIGHT,
        CREATURE_DESTROYED,
        APPLY_NODE_EFFECTS,
        APPLY_CREATURE_EFFECT,
        CHALLENGE,
        BEGINNING_OF_TURN,
        RESOURCES_GAINED,
        END_TURN,
        MATCH_END
    };

    /// <summary>
    /// Scratch state handed to a part's handler on every call; each QuestPart owns one instance for
    /// its whole life, so a handler can carry lists, counts and flags from one trigger to the next.
    /// </summary>
    public class QuestVariables {
        public List<Creature> creatureList;
        public List<Creature> creatureList2;
        public bool abilityOngoing;
        public int abilityKilled;
        public CreatureStats creatureStats;
        public List<Node> nodeList;
        public bool firstTime;
        public int count;
        public Creature creature;
        public Card card;
        public Ability ability;

        public QuestVariables() {
            creatureList = new List<Creature>();
            creatureList2 = new List<Creature>();
            abilityOngoing = false;
            abilityKilled = 0;
            creatureStats = new CreatureStats();
            nodeList = new List<Node>();
            firstTime = true;
            count = 0;
            creature = null;
            card = null;
            ability = null;
        }
    }

    /// <summary>
    /// Signature of the per-part handlers: they get the firing trigger, the part's QuestVariables
    /// and the trigger's payload, and return an amount; Trigger acts only on results above zero.
    /// </summary>
    public delegate int QuestDelegate(Triggers trigger, QuestVariables var, params object[] data);
    /// <summary>
    /// Reward attached to a quest, copied from server reward data; count carries the data's
    /// influence amount and the type is cast from its integer.
    /// </summary>
    public class QuestReward {
        public QuestRewardType type;
        public int count;
        public int cardId = -1;

        public QuestReward(QuestRewardData rewardData) {
            type = (QuestRewardType)rewardData.type;
            count = rewardData.influence;
            cardId = rewardData.cardId;
        }
    }

    /// <summary>
    /// One quest as known to the client: server id, translation key, status, type, reward and an
    /// ordered list of parts that progress independently.
    /// </summary>
    public class Quest {
        
        public string name;
        public int nameKey;
        public int questId;
        public QuestStatus status;
        public QuestType questType;
        public QuestReward questReward;
        public List<QuestPart> questParts = new List<QuestPart>();

        /// <summary>
        /// Parts passed here go through the QuestParts setter so each points back at this quest;
        /// callers in this class pass an empty list and assign the real parts afterwards.
        /// </summary>
        public Quest(int id, string name, int nameKey, QuestStatus status, QuestType questType, List<QuestPart> parts, QuestRewardData rewardData) {
            this.name = name;
            this.nameKey = nameKey;
            questId = id;
            QuestParts = parts;
            this.status = status;
            this.questType = questType;
            questReward = new QuestReward(rewardData);
        }
        /// <summary>
        /// Write-only; every assignment links each part's quest field to this quest before storing
        /// the list, which Success needs for logging and for the early completion check.
        /// </summary>
        public List<QuestPart> QuestParts { // set parts and assign this as a Quest
			set {
				foreach(QuestPart part in value) {
					part.quest = this;
				}
				questParts = value;
			}
		}

		/// <summary>
		/// Needs at least one part; with parts [done, open, open] it returns the second, and with
		/// all done it returns the last.
		/// </summary>
		public QuestPart CurrentPart { // return first untouched part or last part if all complete
			get {
				foreach(QuestPart part in questParts) {
					if(!part.isComplete) {
						return part;
					}
				}
				return questParts[questParts.Count-1];
			}
		}

        /// <summary>
        /// A "{0}" placeholder in the translation is filled with the first part's requiredCount, so
        /// "Win {0} matches" with 3 required gives "Win 3 matches"; a missing translation yields a
        /// fixed fallback text.
        /// </summary>
        public string Name {
            get {
                string result = Translations.GetString(nameKey);
                if (result != null) {
                    if (result.Contains("{0}")) {
                        result = string.Format(result, questParts[0].requiredCount);
                    }
                } else {
                    result = "NO TRANSLATION";
                }
                return result;
            }
        }
	}

	/// <summary>
	/// One countable goal of a quest. Its condition fixes which triggers it listens to and how
	/// reported amounts combine; progress lives in currentCount and is frozen once isComplete is
	/// set.
	/// </summary>
	public class QuestPart {
		public Quest quest;
		
        public int questPartId;
        /// <summary>
        /// Bound in the constructor to a QuestsHandler method chosen by name from the server data.
        /// </summary>
        public QuestDelegate del = null;

		/// <summary>
		/// Both lists are filled once in the constructor; Trigger checks successTriggers first, so
		/// a trigger present in both lists only ever counts as success.
		/// </summary>
		public List<Triggers> successTriggers = new List<Triggers>();
        public List<Triggers> failTriggers = new List<Triggers>();
		public int currentCount;
		/// <summary>
		/// -1 is only a default; the constructor always overwrites it with the server value.
		/// </summary>
		public int requiredCount = -1;
		public CountType countType;

		public QuestVariables var = new QuestVariables();

        public bool isComplete = false;
		public Conditions successCondition;

		/// <summary>
		/// How Success folds a reported amount into currentCount: ADDITIVE sums, REPLACE keeps only
		/// amounts that reach the target, DECREMENT_REPLACE keeps only amounts at or below it, and
		/// NULL changes nothing.
		/// </summary>
		public enum CountType  {
			NULL,
			ADDITIVE,
			REPLACE,
			DECREMENT_REPLACE
		};

		/// <summary>
		/// Reads QuestManager.Instance and QuestsHandler.Instance, so building a part also creates
		/// the manager if it does not exist yet.
		/// </summary>
		public QuestPart(int id, Conditions successCondition, string del, int requiredCount, int progression) {
			questPartId = id;
            this.successCondition = successCondition;
            this.del = GetDelegateByName(del);
            this.requiredCount = requiredCount;

			countType = GetCountTypeForCondition(successCondition);
            successTriggers.AddRange(QuestManager.Instance.GetTriggersForCondition(successCondition));
            failTriggers.AddRange(QuestManager.Instance.GetTriggersForCondition(successCondition, true));
            
            // Replays server-side progress through the same rules as live events. quest is still
            // null here, so no log line is written and the quest 3/6 upload is not reached; a
            // REPLACE part given progress below its target keeps currentCount at 0, e.g. target 3
            // with progression 2.
            Success(progression);
        }

        /// <summary>
        /// Delegate.CreateDelegate binds the instance method of QuestsHandler.Instance with this
        /// name and throws an ArgumentException if no method with a matching signature exists,
        /// which then propagates out of the constructor.
        /// </summary>
        QuestDelegate GetDelegateByName(string delName) {
            return (QuestDelegate)Delegate.CreateDelegate(typeof(QuestDelegate), QuestsHandler.Instance, delName);
        }

		/// <summary>
		/// Folds an amount into currentCount by countType, then checks completion; calls on a
		/// complete part do nothing.
		/// </summary>
		public void Success(int count) {
			if(!isComplete) {
				switch (countType) {
				case CountType.ADDITIVE:
					currentCount += count;
					break;
				case CountType.REPLACE:
					// Partial values are dropped: with requiredCount 4, a count of 3 leaves
					// currentCount unchanged while 5 replaces it.
					if(count >= requiredCount) {
	                    currentCount = count;
	                }
					break;
				case CountType.DECREMENT_REPLACE:
				    // Here smaller is better: with requiredCount 10, a count of 8 is stored and 12
				    // is ignored.
				    if(count <= requiredCount) {
                        currentCount = count;
                    }
				    break;
				}
				if(quest != null) {
					Debug.Log("Quest progress: " + quest.name + " " + currentCount + "/" + requiredCount);
				}


				// Example: ADDITIVE with requiredCount 5 and currentCount 3, Success(2) raises it
				// to 5 and completes the part.
				if(countType == CountType.ADDITIVE || countType == CountType.REPLACE) {
					if(currentCount >= requiredCount) {
                        isComplete = true;
						if(quest != null) {
                            Debug.Log("Quest complete: " + quest.name);
                            // Quests 3 and 6 are queued for upload right away, but only outside
                            // the MainGame state; during MainGame they wait for the match-end
                            // pass.
                            if (quest.questId == 3 || quest.questId == 6) {
                                if (StateMachine.currentState == STATES.MainGame) {
                                    return;
                                }
                                QuestManager.Instance.CheckForQuestDone(quest);
                            }
                        }
					}
				} else if(countType == CountType.DECREMENT_REPLACE) {
				    // currentCount starts at 0, so the != 0 check keeps a zero progression passed
				    // by the constructor from completing the part.
				    if(currentCount <= requiredCount && currentCount != 0) {
                        isComplete = true;
						if(quest != null) {
							Debug.Log("Quest complete: " + quest.name);
						}
                    }
				}
			}
		}

        /// <summary>
        /// Resets progress to zero unless the part is already complete; the amount only gates the
        /// call in Trigger and is not used here.
        /// </summary>
        public void Fail(int count) {
            if (!isComplete) {
                currentCount = 0;
            }
        }

		/// <summary>
		/// Maps a condition to its count rule; conditions not listed add up reported amounts.
		/// </summary>
		public CountType GetCountTypeForCondition(Conditions condition) {
			switch (condition) {
				case Conditions.HAVE_UNITS_ON_BOARD:
				case Conditions.BUFF_SINGLE_UNIT:
				case Conditions.CONTROL_PERCENT_OF_TILES:
				case Conditions.GAIN_DOMINATION_IN_MATCH:
				case Conditions.HAVE_RESOURCES_BEGINNING_OF_TURN:
				case Conditions.SPEND_RESOURCES_SINGLE_TURN:
                case Conditions.ONLINE_MATCH_MIN_TURNS:
				case Conditions.DEPLOY_IN_SINGLE_TURN:
				case Conditions.UNLOCK_ONLINE_PLAY:
				case Conditions.RAISE_RANK:
				case Conditions.GAIN_RATING:
					// These take each reported value as a whole and complete once a single report
					// reaches requiredCount.
					return CountType.REPLACE;
                case Conditions.WIN_WITH_LESS_RESOURCES:
				case Conditions.TOP_ANY:
				case Conditions.TOP_BRONZE:
				case Conditions.TOP_SILVER:
				case Conditions.TOP_GOLD:
				case Conditions.WIN_ON_TURN:
					// These complete when a reported value is at or below requiredCount.
					return CountType.DECREMENT_REPLACE;
				default:
					return CountType.ADDITIVE;
			}
		}

	}
    
    /// <summary>
    /// Set while questsProgressBufferHandler is in its upload loop; callers start a new handler
    /// only when it is clear. It is cleared before the handler's final waits and reward popup, so a
    /// second handler can start during that tail.
    /// </summary>
    private bool coroutineRunning = false;
    /// <summary>
    /// Set by Init and by each upload and cleared by the matching reply; the upload loop waits on
    /// it, and QuestsList and TimeToNewDailies do not start a fetch while it is set.
    /// </summary>
    private bool waitingForReply = false;
    QuestCompletePopup questCompletePopup;
    /// <summary>
    /// Created on first use from the "QuestCompletePopup" resource and parented under this manager,
    /// so it persists along with it across scenes.
    /// </summary>
    QuestCompletePopup CompletePopup {
        get {
            if (questCompletePopup == null) {
                GameObject go = Instantiate(Resources.Load("QuestCompletePopup")) as GameObject;
                go.transform.parent = transform;
                questCompletePopup = go.GetComponent<QuestCompletePopup>();
            }
            return questCompletePopup;
        }
    }

    static QuestManager _instance = null;
    /// <summary>
    /// FIFO of parts waiting for upload; index 0 is the one whose request is in flight and is
    /// removed by UpdateQuestProgressReply. The same part can be queued more than once.
    /// </summary>
    List<QuestPart> questsProgressBuffer = new List<QuestPart>();

    /// <summary>
    /// _quests holds every quest; _dailyQuests holds the DAILY ones and is used to spot already
    /// known dailies when a refresh arrives.
    /// </summary>
    List<Quest> _quests = new List<Quest>();
    List<Quest> _dailyQuests = new List<Quest>();
    /// <summary>
    /// Rewards reported by fetches that have not been shown; ShowUnseenRewards shows and clears
    /// them after the upload queue drains.
    /// </summary>
    List<QuestRewardData> _unseenRewards = new List<QuestRewardData>();

    /// <summary>
    /// Both read the buffer head at index 0, the part whose upload reply is being handled, and
    /// throw if the buffer is empty.
    /// </summary>
    public Quest LastQuestInBuffer { get { return LastQuestPartInBuffer.quest; } set { LastQuestPartInBuffer.quest = value; } }
    public QuestPart LastQuestPartInBuffer { get { return questsProgressBuffer[0]; } set { questsProgressBuffer[0] = value; } }
    /// <summary>
    /// True when any queued part belongs to a quest already marked COMPLETE.
    /// </summary>
    public bool BufferHasUnclaimedQuest { get { return questsProgressBuffer.Find(x => x.quest.status == QuestStatus.COMPLETE) != null; } }

    /// <summary>
    /// Starts a fetch when the list is empty and none is pending; the returned list stays empty
    /// until GetQuestsReply fills it.
    /// </summary>
    public List<Quest> QuestsList { get { if(_quests.Count == 0 && !waitingForReply) { Init(); } return _quests; } }

    /// <summary>
    /// Creates the manager on first access; DontDestroyOnLoad keeps its GameObject alive through
    /// scene loads.
    /// </summary>
    public static QuestManager Instance {
        get {
            if(_instance == null) {
                _instance = new GameObject("_QuestManager").AddComponent<QuestManager>();
                DontDestroyOnLoad(_instance);
            }
            return _instance;
        }
    }

    /// <summary>
    /// The flag set here is cleared at the end of GetQuestsReply, on success and on error.
    /// </summary>
    public void Init(){
		MessageCreator._GetQuests(GetQuestsReply);
        waitingForReply = true;
    }

    /// <summary>
    /// Both in whole minutes derived from Time.time: timeUntilNewDailies is the countdown given at
    /// the last fetch and getQuestsLastFetch the rounded minute of that fetch.
    /// </summary>
    int timeUntilNewDailies = 0, getQuestsLastFetch = 0;
    /// <summary>
    /// Returns minutes left until dailies change. Example: countdown 90 set at minute 10 and called
    /// at minute 40 gives 90 - 30 = 60; needsUpdate turns true once elapsed minutes exceed the
    /// countdown, i.e. once the result is below zero.
    /// </summary>
    public int TimeToNewDailies(out bool needsUpdate) {
        int result = timeUntilNewDailies - (Mathf.RoundToInt(Time.time/60) - getQuestsLastFetch);
        needsUpdate = timeUntilNewDailies < Mathf.RoundToInt(Time.time / 60) - getQuestsLastFetch;
        // The refresh replaces only the daily quests through GetDailiesReply and is skipped while
        // an upload handler runs or a reply is awaited.
        if (needsUpdate && !coroutineRunning && !waitingForReply) {
            LoaderIcon.Get().SetFeedbackText(Translations.GetString(1050), false);
            MessageCreator._GetQuests(GetDailiesReply);
        }
        return result;
    }
	
	/// <summary>
	/// Rebuilds both quest lists from scratch, restoring each part's progress through its
	/// constructor. The buffer is not cleared, so parts of COMPLETE quests are added after any
	/// entries already queued.
	/// </summary>
	void GetQuestsReply(string error, QuestData[] quests, int minutesToNewDailies, QuestRewardData[] unseenRewards) {
        if (string.IsNullOrEmpty(error)) {
            _quests.Clear();
            _dailyQuests.Clear();
			foreach(QuestData quest in quests){
                Quest q = new Quest(quest.id, quest.name, quest.translationKey, (QuestStatus)quest.status, (QuestType)quest.type, new List<QuestPart>(), quest.reward);
                List<QuestPart> parts = new List<QuestPart>();
                foreach(QuestPartData part in quest.parts) {
                    parts.Add(new QuestPart(part.id, (Conditions)part.successCondition, part.del, part.requiredCount, part.progression));
                }
                // Assigning through QuestParts links each part to q; only after this do Success
                // calls on these parts log and reach the quest 3/6 upload.
                q.QuestParts = parts;
                _quests.Add(q);
                if(q.questType == QuestType.DAILY) {
                    _dailyQuests.Add(q);
                }
			}
            // A non-positive countdown is wrapped into the next day: -30 gives 1410 minutes and 0
            // gives 1440.
            timeUntilNewDailies = minutesToNewDailies > 0 ? minutesToNewDailies : 24 * 60 + minutesToNewDailies;
            getQuestsLastFetch = Mathf.RoundToInt(Time.time / 60);
			// Quests the server reports as COMPLETE get their current part queued, so the handler
			// sends them and a returned reward brings up the claim popup.
			foreach(Quest q in _quests){
                if(q.status == QuestStatus.COMPLETE) {
                    questsProgressBuffer.Add(q.CurrentPart);
                }
			}
            if(unseenRewards != null)
                _unseenRewards.AddRange(unseenRewards);

            // waitingForReply is still true here, so the started handler holds its first upload
            // until this method clears the flag below.
            if (!coroutineRunning)
                StartCoroutine(questsProgressBufferHandler());
        } else {
            Debug.LogError(error);
        }
		waitingForReply = false;
	}

	/// <summary>
	/// data is passed unchanged to each listening part's handler; its meaning depends on the
	/// trigger.
	/// </summary>
	public void Trigger(Triggers trigger, params object[] data){ // takes trigger and vars used for each quest
        // The AI's search thread plays out moves that never happen.
        if (!AIExtensions.OkToFireEvents())
            return;
        if (_quests == null || _quests.Count == 0)
            return;

        // quickTest widens the quest filter below; it is true in REMOTE games and in LOCAL_AI
        // games not yet started.
        bool quickTest = false;
        // Tutorial games drop every event, MATCH_END included, because this check comes first.
        if (GarbeRio.GameEngine.Game.Instance != null) {
            if (GarbeRio.GameEngine.Game.Instance.Type == GarbeRio.GameEngine.Game.GameType.TUTORIAL) {
                return;
            }
            if (GarbeRio.GameEngine.Game.Instance.Type == GarbeRio.GameEngine.Game.GameType.REMOTE ||
                (GarbeRio.GameEngine.Game.Instance.Type == GarbeRio.GameEngine.Game.GameType.LOCAL_AI && !SinglePlayerGame.gameStarted)) {
                quickTest = true;
            }
        }

        // MATCH_END runs no handlers; it only queues completed and partly advanced parts for
        // upload.
        if (trigger == Triggers.MATCH_END) {
            CheckForQuestsDone();
            return;
        }

        int count;
        foreach (Quest quest in _quests) {
            // Outside remote games and unstarted AI games, only BASIC quests and quest 46 take
            // events from a match.
            if (quest.questType != QuestType.BASIC && !quickTest && quest.questId != 46) {
                continue;
            }
            foreach (QuestPart qp in quest.questParts) {
                if (qp.successTriggers.Contains(trigger)) {
                    // The handler sets the amount from the trigger, its data and the part's own
                    // QuestVariables; zero or less means the event did not count.
                    count = qp.del.Invoke(trigger, qp.var, data);
                    if (count > 0) {
                        qp.Success(count);
                    }
                } else if (qp.failTriggers.Contains(trigger)) {
                    count = qp.del.Invoke(trigger, qp.var, data);
                    if (count > 0) {
                        qp.Fail(count);
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// For a quest that is IN_PROGRESS or COMPLETE, queues each complete part and marks the quest
    /// COMPLETE if any part is done, then makes sure the upload handler is running.
    /// </summary>
    public void CheckForQuestDone(Quest quest) {
        if (quest.status == QuestStatus.IN_PROGRESS || quest.status == QuestStatus.COMPLETE) {
            foreach (QuestPart part in quest.questParts) {
                if (part.isComplete) {
                    quest.status = QuestStatus.COMPLETE;
                    questsProgressBuffer.Add(part);
                }
            }
        }
        if (!coroutineRunning)
            StartCoroutine(questsProgressBufferHandler());
    }

    /// <summary>
    /// Besides complete parts, this pass queues ADDITIVE parts with any progress, so partial sums
    /// are uploaded too; REPLACE and DECREMENT_REPLACE parts are queued only once complete.
    /// </summary>
    public void CheckForQuestsDone() {
        foreach (Quest quest in _quests) {
            if (quest.status == QuestStatus.IN_PROGRESS || quest.status == QuestStatus.COMPLETE) {
                foreach (QuestPart part in quest.questParts) {
                    if (part.isComplete) {
                        quest.status = QuestStatus.COMPLETE;
                    }
                    if (part.isComplete || (part.countType == QuestPart.CountType.ADDITIVE && part.currentCount > 0)) {
                        questsProgressBuffer.Add(part);
                    }
                }
            }
        }
        if(!coroutineRunning)
            StartCoroutine(questsProgressBufferHandler());
    }

    /// <summary>
    /// Uploads the buffer head, waits for its reply to remove it and repeats until the buffer is
    /// empty; then waits half a second, waits out any reply or newly queued parts, waits again and
    /// shows unseen rewards.
    /// </summary>
    IEnumerator questsProgressBufferHandler() { // sends quest progress one at a time
        coroutineRunning = true;
        // When any queued quest is complete, the loader text is set after one frame.
        if (questsProgressBuffer.Find(x => x.quest.status == QuestStatus.COMPLETE) != null) {
            yield return null;
            LoaderIcon.Get().SetFeedbackText(Translations.GetString(1050), false);
        }
        while(questsProgressBuffer.Count > 0) { // while there's something to handle
            while(waitingForReply) {
                yield return null;
            }
            // Rechecked because a reply handled during the wait can empty the buffer.
            if (questsProgressBuffer.Count > 0) {
                waitingForReply = true;
                MessageCreator._UpdateQuestProgress(UpdateQuestProgressReply, questsProgressBuffer[0].currentCount, (int)questsProgressBuffer[0].quest.status, questsProgressBuffer[0].questPartId, questsProgressBuffer[0].quest.questId);
            }
        }
        coroutineRunning = false;
        yield return new WaitForSeconds(0.5f);
        // ShowUnseenRewards runs only once the queue is empty and no reply is pending, even if
        // parts were queued during the first half-second wait.
        while (waitingForReply || questsProgressBuffer.Count > 0) {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        ShowUnseenRewards();
    }

    /// <summary>
    /// Merges all unseen rewards into one popup: positive influence amounts are summed and positive
    /// card ids listed, e.g. (50, card -1), (0, card 12), (25, card 7) give 75 influence and cards
    /// 12 and 7. A popup is created whenever the list is non-empty, even if nothing passes the
    /// filters.
    /// </summary>
    void ShowUnseenRewards() {
        if (_unseenRewards.Count > 0) {
            int influence = 0;
            List<int> cards = new List<int>();
            foreach (QuestRewardData reward in _unseenRewards) {
                if (reward.influence > 0) {
                    influence += reward.influence;
                }
                if (reward.cardId > 0) {
                    cards.Add(reward.cardId);
                }
            }
            RewardPopup showReward = RewardPopup._Create();
            if (influence > 0) {
                showReward.AddInfluence(influence);
            }
            foreach (int cardID in cards) {
                showReward.AddCard(cardID);
            }
            _unseenRewards.Clear();
        }
    }

    /// <summary>
    /// Builds only the DAILY quests from the reply and swaps them into _quests and _dailyQuests;
    /// other quest types in the reply are ignored, and a reply with no dailies removes every daily.
    /// </summary>
    public void GetDailiesReply(string error, QuestData[] quests, int minutesToNewDailies, QuestRewardData[] unseenRewards) {
        if (string.IsNullOrEmpty(error)) {
            List<Quest> newDailies = new List<Quest>();
            Quest q;
            List<QuestPart> parts;
            foreach(QuestData questData in quests) {
                if (questData.type == (int)QuestType.DAILY) {
                    // A daily that is already known ends the whole reply handling, so the list is
                    // left as it is; only the timer is refreshed and the loader icon hidden.
                    if(_dailyQuests.Find(x => x.questId == questData.id) != null) {
                        timeUntilNewDailies = minutesToNewDailies > 0 ? minutesToNewDailies : 24 * 60 + minutesToNewDailies;
                        getQuestsLastFetch = Mathf.RoundToInt(Time.time / 60);
                        LoaderIcon.Get().Hide(string.Empty, 0);
                        return;
                    }
																q = new Quest(questData.id, questData.name, questData.translationKey, (QuestStatus)questData.status, (QuestType)questData.type, new List<QuestPart>(), questData.reward);
                    parts = new List<QuestPart>();
																foreach(QuestPartData part in questData.parts) {
																				parts.Add(new QuestPart(part.id, (Conditions)part.successCondition, part.del, part.requiredCount, part.progression));
																}
																q.QuestParts = parts;
                    newDailies.Add(q);
                }
            }
            _quests.RemoveAll(x => x.questType == QuestType.DAILY);
            _quests.AddRange(newDailies);
            _dailyQuests = newDailies;

            // Same wrap-around as in GetQuestsReply.
            timeUntilNewDailies = minutesToNewDailies > 0 ? minutesToNewDailies : 24 * 60 + minutesToNewDailies;
            getQuestsLastFetch = Mathf.RoundToInt(Time.time / 60);
        } else {
            Debug.LogError(error);
        }
        // The loader is hidden on success and on error alike.
        LoaderIcon.Get().Hide(string.Empty, 0);
    }

    /// <summary>
    /// Without a reward, or on error, the head is removed and the next upload may go; progress
    /// whose upload failed is dropped rather than retried.
    /// </summary>
    public void UpdateQuestProgressReply(string error, QuestRewardData rewardData){
        LoaderIcon.Get().Disable();
		if(string.IsNullOrEmpty(error)){
            // A reward type above zero leaves the head in the buffer and waitingForReply set, so
            // the handler keeps waiting while the claim popup is shown.
            if (rewardData.type > 0) {
                ClaimQuest(rewardData);
            } else {
                questsProgressBuffer.RemoveAt(0);
                waitingForReply = false;
            }
		} else {
			Debug.LogError(error);
            questsProgressBuffer.RemoveAt(0);
            waitingForReply = false;
        }
	}

    /// <summary>
    /// Replaces the head quest's reward with the one the server returned and shows the completion
    /// popup for that quest.
    /// </summary>
    void ClaimQuest(QuestRewardData reward) {
        LastQuestInBuffer.questReward = new QuestReward(reward);
        CompletePopup.Show(LastQuestInBuffer);
    }

    /// <summary>
    /// Returns at most the first three DAILY quests in _quests order.
    /// </summary>
    public List<Quest> GetDailies() {
        List<Quest> result = new List<Quest>();
        foreach(Quest quest in _quests) {
            if (quest.questType == QuestType.DAILY) {
                result.Add(quest);
            }
            if (result.Count >= 3) {
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// With fail set, only KILL_ENEMY_IN_SINGLE_TURN gets a trigger, END_TURN, and every other
    /// condition gets an empty array.
    /// </summary>
    public Triggers[] GetTriggersForCondition(Conditions condition, bool fail = false) {
        // Defaults to one element holding Triggers.NULL, which NULL and any condition without a
        // case below return.
        Triggers[] result = new Triggers[1];
        if(fail) {
            switch (condition) {
            case Conditions.KILL_ENEMY_IN_SINGLE_TURN:
                return new Triggers[1] { Triggers.END_TURN };
            default:
                return new Triggers[0];
            }
        }
        switch (condition) {
        case Conditions.NULL:
            break;
        case Conditions.PLAY_MATCH:
        case Conditions.WIN_MATCH:
        case Conditions.PLAY_ONLINE_MATCH:
        case Conditions.WIN_ONLINE_MATCH:
        case Conditions.WIN_ON_TURN:
        case Conditions.WIN_MATCH_DOMINATION:
        case Conditions.WIN_WITH_NO_ENEMIES:
        case Conditions.WIN_WITH_LESS_RESOURCES:
        case Conditions.ONLINE_MATCH_MIN_TURNS:
            case Conditions.GAME_OVER:
            result = new Triggers[1] { Triggers.GAME_OVER };
            break;
        case Conditions.MODIFY_DECK:
            result = new Triggers[1] { Triggers.MODIFY_DECK };
            break;
        case Conditions.USE_HERO_ABILITY:
            result = new Triggers[2] { Triggers.BEFORE_ABILITY_USED, Triggers.AFTER_ABILITY_USED };
            break;
        case Conditions.DEPLOY_UNIT:
        case Conditions.HAVE_UNITS_ON_BOARD:
        case Conditions.DEPLOY_UNIT_ON_NON_DEPLOYMENT:
            result = new Triggers[1] { Triggers.CREATURE_DEPLOYED };
            break;
        case Conditions.UNLOCK_ONLINE_PLAY:
            result = new Triggers[2] { Triggers.GAIN_LEVEL, Triggers.UNLOCKED_ONLINE_PLAY };
            break;
        case Conditions.TOP_ANY:
        case Conditions.WIN_HIGHER_LEVEL_PLAYER:
        case Conditions.RAISE_RANK:
        case Conditions.GAIN_RATING:
        case Conditions.TOP_BRONZE:
        case Conditions.TOP_SILVER:
        case Conditions.TOP_GOLD:
            result = new Triggers[1] { Triggers.RESULT_SCREEN };
            break;
        case Conditions.CONTROL_ALL_RESOURCE:
        case Conditions.CONTROL_ALL_DEPLOYMENT:
        case Conditions.CONTROL_ALL_NODES:
        case Conditions.CONTROL_PERCENT_OF_TILES:
            result = new Triggers[2] { Triggers.CONQUER_NODE, Triggers.AFTER_ABILITY_USED };
            break;
        case Conditions.KILL_AGAINST_FAST_ATTACK:
        case Conditions.KILL_WITH_SLOW_ATTACK:
            result = new Triggers[1] { Triggers.FIGHT };
            break;
        case Conditions.KILL_STRONGER_WITH_WEAKER:
        case Conditions.KILL_ENEMY_IN_SINGLE_TURN:
            result = new Triggers[4] { Triggers.FIGHT, Triggers.BEFORE_ABILITY_USED, Triggers.CREATURE_DESTROYED, Triggers.AFTER_ABILITY_USED };
            break;
        case Conditions.KILL_ENEMY_AFTER_SPAWN:
            result = new Triggers[6] { Triggers.CREATURE_DEPLOYED, Triggers.FIGHT, Triggers.BEFORE_ABILITY_USED, Triggers.CREATURE_DESTROYED, Triggers.AFTER_ABILITY_USED, Triggers.END_TURN };
            break;
        case Conditions.DENY_ENEMY_MOVEMENT:
            result = new Triggers[3] { Triggers.BEFORE_ABILITY_USED, Triggers.AFTER_ABILITY_USED, Triggers.APPLY_NODE_EFFECTS };
            break;
        case Conditions.KILL_ENEMY:
        case Conditions.KILL_ENEMY_MIN_5_POWER:
        case Conditions.KILL_ENEMY_MAX_1_POWER:
        case Conditions.KILL_ENEMY_SINGLE_MATCH:
        case Conditions.DESTROY_ONE_OF_YOUR_OWN_UNITS:
            result = new Triggers[1] { Triggers.CREATURE_DESTROYED };
            break;
        case Conditions.KEEP_DEPLOYMENT_WHOLE_MATCH:
            result = new Triggers[2] { Triggers.END_TURN, Triggers.GAME_OVER };
            break;
        case Conditions.CHALLENGE_AND_WIN_FRIEND_MATCH:
            result = new Triggers[2] { Triggers.CHALLENGE, Triggers.GAME_OVER };
            break;
        case Conditions.GAIN_DOMINATION_IN_MATCH:
        case Conditions.HAVE_RESOURCES_BEGINNING_OF_TURN:
            result = new Triggers[1] { Triggers.END_TURN };
            break;
        case Conditions.SPEND_RESOURCES_SINGLE_TURN:
            result = new Triggers[2] { Triggers.END_TURN, Triggers.RESOURCES_GAINED };
            break;
        case Conditions.KEEP_FIRST_DEPLOYED_ALIVE_WHOLE_GAME:
            result = new Triggers[2] { Triggers.CREATURE_DEPLOYED, Triggers.GAME_OVER };
            break;
        case Conditions.DONT_DEPLOY_SINGLE_TURN:
        case Conditions.DEPLOY_IN_SINGLE_TURN:
            result = new Triggers[2] { Triggers.END_TURN, Triggers.CREATURE_DEPLOYED };
            break;
        case Conditions.BUFF_SINGLE_UNIT:
            result = new Triggers[2] { Triggers.APPLY_CREATURE_EFFECT, Triggers.GAME_OVER };
            break;
        case Conditions.BUFF_ENEMY_UNIT:
            result = new Triggers[1] { Triggers.APPLY_CREATURE_EFFECT };
            break;
        // Conditions with no case here, such as the toughness and stamina ones, log an error and
        // listen only to Triggers.NULL.
        default:
            Debug.LogError("QuestManager: No trigger found for condition");
            break;
        }
        return result;
    }
}
