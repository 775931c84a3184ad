/*
 * Opens the zoomed card view for the card this object sits under when it is clicked, but only
 * while the UI is in standard or card-inspect mode.
 */
using GarbeRio.GameEngine;
using UnityEngine;

public class IfAbility : MonoBehaviour
{
    public IfAbility()
    {
    }
    
    public void click()
    {
        if (MainGameUIController.Instance.UIMode == MainGameUIController.UI_MODE.STANDARD ||
            MainGameUIController.Instance.UIMode == MainGameUIController.UI_MODE.CARD_INSPECT)
        {
            MainGameUIController.Instance.ShowZoomedViewOfNonBatched(GetCard());
        }
    }

    private Card GetCard()
    {
        // Relies on the direct parent carrying an IfCard component whose Card is the card to zoom.
        GameObject parentObj = this.gameObject.transform.parent.gameObject;
        IfCard cardComponent = parentObj.GetComponent<IfCard>();
        return cardComponent.Card;
    }
}
