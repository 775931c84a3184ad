/*
 * Value records for a quest: its reward, an array of parts with per-part counters, a name, int
 * codes and ids, and optional start and completion dates.
 */
using GarbeRio.Extraordinaries;
using System;

namespace GarbeRio.Extraordinaries.Server
{
	public struct QuestPartData
	{
		public string del;
		public bool	  isComplete;
		public int	  successCondition;
		public int    requiredCount;
		/// <summary>
		/// progression and requiredCount are independent ints, and isComplete is stored apart from
		/// them; nothing here keeps the three in step.
		/// </summary>
		public int    progression;
		public int    questId;
		public int    id;
	}

	public struct QuestRewardData
	{
		public int influence;
		public int cardId;
		/// <summary>
		/// Plain int; nothing in this struct ties it to an enum.
		/// </summary>
		public int type;
	}

	public struct QuestData
	{
		public QuestRewardData reward;
		/// <summary>
		/// Null in a default QuestData, so callers must check before indexing.
		/// </summary>
		public QuestPartData[] parts;
		public string name;
		public int translationKey;
		public int preReq;
		public int status;
		public int type;
		public int id;
		/// <summary>
		/// Nullable, so an absent date is null rather than DateTime.MinValue.
		/// </summary>
		public DateTime? startDate;
		public DateTime? completionDate;
	}
}
