/*
 * Drives one row of the quests scroll list, either as a category header filled by Set(QuestType)
 * or as a single quest filled by Set(Quest). QuestsMenu builds both kinds and later reads the
 * public _category and _quest fields to group and sort rows. Pressing the row's button hands the
 * row's category and the row itself back to the QuestsMenu found in Awake, which expands or
 * collapses that category. UpdateCount rewrites the "done / total" status text.
 */
using UnityEngine;

public class QuestListItem : MonoBehaviour
{
    [SerializeField]
    private SpriteText _categoryNameText;
    [SerializeField]
    private SpriteText _statusText;
    [SerializeField]
    private SpriteText _rewardText;
    [SerializeField]
    private UIButton _button;
    [SerializeField]
    private PackedSprite _line;
    [SerializeField]
    private NumberDisplay _influence;
    [SerializeField]
    private PackedSprite _card;
    [SerializeField]
    private PackedSprite _completeIcon;

    private QuestsMenu _questsMenu;
    public GarbeRio.Extraordinaries.Server.QuestType _category;
    public QuestManager.Quest _quest;

    void Awake()
    {
        // Takes the first QuestsMenu in the scene; ButtonPress depends on this reference being
        // set.
        _questsMenu = FindObjectOfType(typeof(QuestsMenu)) as QuestsMenu;
    }

    /// <summary>
    /// Header form. The "0 / 0" status is a placeholder that QuestsMenu.Initialize replaces through
    /// UpdateCount once it has counted the claimed quests of this type.
    /// </summary>
    public void Set(GarbeRio.Extraordinaries.Server.QuestType category)
    {
        _category = category;
        string name;
        switch(category)
        {
        case GarbeRio.Extraordinaries.Server.QuestType.BASIC:
            name = Translations.GetString(1992);
            break;
        case GarbeRio.Extraordinaries.Server.QuestType.DAILY:
            name = Translations.GetString(1991);
            break;
        default:
            name = "Not implemented";
            break;
        }
        // When the lookup returns null, the header keeps the text the prefab already had.
        if (name != null)
        {
            _categoryNameText.Text = name.ToUpper();
        }

        _statusText.Text = "0 / 0";
    }

    /// <summary>
    /// Quest form. Only questParts[0] is read, so the quest needs at least one part.
    /// </summary>
    public void Set(QuestManager.Quest quest)
    {
        _category = quest.questType;
        _categoryNameText.Text = quest.Name.ToUpper();

        string statusText;

        // Non-additive parts always show "0 / 1". Additive parts show progress, for example
        // currentCount 3 and requiredCount 5 give "3 / 5".
        if(quest.questParts[0].countType != QuestManager.QuestPart.CountType.ADDITIVE)
        {
            statusText = "0 / 1";
        }
        else
        {
            statusText = quest.questParts[0].currentCount + " / " + quest.questParts[0].requiredCount;
        }
        _statusText.Text = statusText;

        string rewardText = string.Empty;
        
        // Influence rewards show the number and hide the card. Other types leave both sprites as the
        // prefab has them.
        switch(quest.questReward.type)
        {
        case GarbeRio.Extraordinaries.Server.QuestRewardType.INFLUENCE:
            _card.gameObject.SetActive(false);
            _influence.SetNumber(quest.questReward.count);
            _influence.SetAppendedText(" ~");
            break;
        default:
            rewardText = "No reward set";
            break;
        }

        _quest = quest;

        //check if the quest title text is longer than two lines
        //in that case, the button should grow, and the other sprites should move down
        int lineCount = _categoryNameText.GetDisplayLineCount() - 2;
        // Every display line past the second adds one step of height. For example, with
        // lineSpacing 1 and characterSize 2 a step is 2.25, so a four-line title gives lineCount 2
        // and an offset of 4.5.
        if(lineCount > 0)
        {
            float newPosOffset = lineCount * (_categoryNameText.lineSpacing * 0.75f + _categoryNameText.characterSize * 0.75f);
            // The button grows by the full offset, and its centre moves down by half so the top
            // edge stays put. The separator line moves by the full offset to stay at the bottom,
            // and the other sprites move by half to stay centred.
            _button.SetSize(_button.width, _button.height + newPosOffset);
            _button.SetOffset(new Vector3(0,
                                          _button.offset.y - (newPosOffset / 2),
                                          0));
            _line.transform.position -= new Vector3(0, newPosOffset, 0);
            _influence.transform.position -= new Vector3(0, newPosOffset / 2, 0);
            _categoryNameText.transform.position -= new Vector3(0, newPosOffset / 2, 0);
            _statusText.transform.position -= new Vector3(0, newPosOffset / 2, 0);
            _card.transform.position -= new Vector3(0, newPosOffset / 2, 0);
        }

        //fix if quest is completed
        if(quest.status == GarbeRio.Extraordinaries.Server.QuestStatus.CLAIMED)
        {
            // Claimed quests hide the reward and progress, grey out the title and show the
            // complete icon. Every other status only hides that icon.
            _card.gameObject.SetActive(false);
            _influence.gameObject.SetActive(false);
            _statusText.gameObject.SetActive(false);
            _categoryNameText.SetColor(new Color(0.75f, 0.75f, 0.75f));
            _completeIcon.gameObject.SetActive(true);
        }
        else
        {
            _completeIcon.gameObject.SetActive(false);
        }
    }

    void ButtonPress()
    {
        // A second press on an expanded header collapses it inside SelectItem.
        _questsMenu.SelectItem(_category, this);
    }

    public void UpdateCount(int lh, int rh)
    {
        _statusText.Text = lh + " / " + rh;
    }
}
