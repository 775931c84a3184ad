/*
 * Shows three example cards on a tutorial combat page, one card id for each of three parent
 * transforms set in the Inspector.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class TutorialCombatPage : MonoBehaviour 
{
    public Transform parentToughnessCard;
    public Transform parentFastAttackCard;
    public Transform parentSlowAttackCard;
    public int toughnessCardId;
    public int fastAttackCardId;
    public int slowAttackCardId;

    void Awake()
    {
        Card c;
        GameObject temp;
        // Each card is built as a menu mini-card under its parent, placed one unit along negative
        // z from that parent.
        c = CardManager.GetCopyOfCard(toughnessCardId);
        temp = CardToPrefab.GetMiniCardInstanceForMenus(c, false, true);
        temp.transform.parent = this.parentToughnessCard;
        temp.transform.localPosition = Vector3.back;

        c = CardManager.GetCopyOfCard(fastAttackCardId);
        temp = CardToPrefab.GetMiniCardInstanceForMenus(c, false, true);
        temp.transform.parent = this.parentFastAttackCard;
        temp.transform.localPosition = Vector3.back;

        c = CardManager.GetCopyOfCard(slowAttackCardId);
        temp = CardToPrefab.GetMiniCardInstanceForMenus(c, false, true);
        temp.transform.parent = this.parentSlowAttackCard;
        temp.transform.localPosition = Vector3.back;
    }
}
