/*
 * Builds an expandable quest list with one header per quest type. A coroutine started in Awake
 * waits until QuestManager reports a non-empty quest list and then calls Initialize. Initialize
 * adds every header to the scroll list and creates each quest row inactive and outside the list,
 * storing the rows per type in questItems. SelectItem removes the rows of the currently expanded
 * header and inserts the chosen header's rows directly below it. Pressing the same header again
 * only collapses it. Start shifts the scroll list's viewport using the camera's adjustment.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;

public class QuestsMenu : MonoBehaviour {
    List<string> _category = new List<string>(new string[]{"STARTER",
                                                           "BASIC",
                                                           "DAILY",
                                                           "ARCHIVES"});

    [SerializeField]
    private UIScrollList _questsScrollList;
    [SerializeField]
    private GameObject _questCategoryListItem;
    [SerializeField]
    private GameObject _questListItem;

    /// <summary>
    /// Reference taken in Awake. Initialize reads this field, not QuestsList.
    /// </summary>
    private List<QuestManager.Quest> _quests;
    /// <summary>
    /// Holds the sorted rows of each non-NULL type, so rows stay available while they are removed
    /// from the scroll list and can be inserted again.
    /// </summary>
    private Dictionary<QuestType, List<QuestListItem>> questItems = new Dictionary<GarbeRio.Extraordinaries.Server.QuestType, List<QuestListItem>>();
    private QuestType[] questTypes;
    /// <summary>
    /// Header whose rows are currently inserted; null when no category is expanded.
    /// </summary>
    private QuestListItem selectedItem;

    void Awake()
    {
        _quests = QuestManager.Instance.QuestsList;
        // Includes NULL, which Initialize skips.
        questTypes = (QuestType[])System.Enum.GetValues(typeof(QuestType));
        StartCoroutine(WaitForQuestsReceived());
    }

    void Start()
    {
        //Set viewpoint so it scales on iPad correctly
        _questsScrollList.viewableArea -= new Vector2(0, Camera.main.transform.position.y - Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment());
                                                      
        // For example, a camera y of 10 and an adjustment of 2 shrink the viewable height by 8 and
        // lower the list by 2. UpdateCamera is called after both changes.
        _questsScrollList.transform.localPosition -= new Vector3(0, 
                                                                 Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment(), 
                                                                 0);

        _questsScrollList.UpdateCamera();
    }

    /// <summary>
    /// Builds one header per quest type, skipping NULL, and prepares hidden quest rows
    /// ordered by status then questId.
    /// </summary>
    private void Initialize()
    {
        //loop through each category
        foreach(var type in questTypes)
        {
            if(type == QuestType.NULL)
            {
                continue;
            }

            //instantiate the category for this list
            GameObject newItem = Instantiate(_questCategoryListItem) as GameObject;
            QuestListItem questItem = newItem.GetComponent<QuestListItem>();
            questItem.Set(type);
            // Only headers enter the scroll list here. Quest rows are deactivated and wait for
            // SelectItem.
            _questsScrollList.AddItem(newItem);

            //loop through all quests of this category
            List<QuestListItem> questItemList = new List<QuestListItem>();
            foreach(var quest in _quests)
            {
                if(quest.questType == type)
                {
                    newItem = Instantiate(_questListItem) as GameObject;
                    QuestListItem _item = newItem.GetComponent<QuestListItem>();
                    _item.Set(quest);
                    questItemList.Add(_item);
                    newItem.SetActive(false);
                }
            }

            // Sorting before storing sets the order in which SelectItem inserts the rows.
            questItemList = questItemList.JalririaOrderBy(x => x._quest.status, x => x._quest.questId);
            questItems.Add(type, questItemList);

            //update count
            int count = questItemList.FindAll(x => x._quest.status == QuestStatus.CLAIMED).Count;
            // For example, 2 claimed quests out of 5 give the header "2 / 5".
            questItem.UpdateCount(count, questItemList.Count);
        }    
    }



    IEnumerator WaitForQuestsReceived()
    {
        // Polls once per frame with no time limit, so Initialize runs only after quests arrive.
        while(QuestManager.Instance.QuestsList == null || QuestManager.Instance.QuestsList.Count == 0)
        {
            yield return null;
        }
        Initialize();
    }

    public void SelectItem(QuestType type, QuestListItem listItem)
    {
        if(selectedItem != null)
        {
            List<QuestListItem> _itemList;
            // Looks up rows by the expanded header's category, which may differ from the type just
            // clicked.
            questItems.TryGetValue(selectedItem._category, out _itemList);
            foreach(var item in _itemList)
            {
                _questsScrollList.RemoveItem(item.GetComponent<UIListItemContainer>(), false);
            }
        }

        //clicked same category, return after cleanup is complete
        if(selectedItem == listItem)
        {
            selectedItem = null;
            return;
        }

        //add quest listItems below the one clicked
        List<QuestListItem> itemList;
        // Starting at 1 places the first row right after the header. For example, a header at
        // index 3 gets its rows at 4, 5 and 6. The header's index does not change, because every
        // insert lands below it.
        int offset = 1;
        questItems.TryGetValue(type, out itemList);
        foreach(var item in itemList)
        {
            _questsScrollList.InsertItem(item.GetComponent<UIListItemContainer>(), listItem.GetComponent<UIListItemContainer>().Index + offset);
            // Rows were stored inactive, so they are shown only once they sit in the list.
            item.gameObject.SetActive(true);
            ++offset;
        }
        selectedItem = listItem;
    }

    public void ButtonQuestsInfo()
    {
        GlobalUIController.playSoundEffect();
        // Opens a small popup showing the translated quests info text.
        SimplePopup._PopupSmall().Initialize(null,
                                             string.Empty,
                                             Translations.GetString(2077),
                                             true,
                                             -40,
                                             false,
                                             false,
                                             true,
                                             true);
    }
}
