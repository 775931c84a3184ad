using UnityEngine;
using System;
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;


/// <summary>
/// Samsung store purchases are saved locally before server confirmation, so a failed confirmation
/// can be resent by handleUnfinishedPurchases.
/// </summary>
public class IABSamsungManager : MonoBehaviour
{
    public struct SamsungPurchaseTicket
    {
        public string paymentId;
        public string verifyUrl;
    }

    public static event Action<string> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;

    public static event Action<string> PurchaseEnded = delegate {};

    public void purchaseSucceeded(string purchaseInfo)
    {
        SamsungPurchaseTicket purchaseInfoVar = new SamsungPurchaseTicket();
        //split incoming string with paymentId and verifyUrl
        int index = purchaseInfo.IndexOf(",");
        purchaseInfoVar.paymentId = purchaseInfo.Substring(0, index);
        purchaseInfoVar.verifyUrl = purchaseInfo.Substring(index + 1);

        //add to save manager so if something fails we still have the info
        List<SamsungPurchaseTicket> purchases = SaveManager.GetUnfinishedSamsungPurchases();
        purchases.Add(purchaseInfoVar);
        SaveManager.SetUnfinishedSamsungPurchases(purchases);
        
        //tell the server about the purchase we just made
        MessageCreator._PurchasedInfluenceProduct(purchaseSucceededConfirmed,
                                                  purchaseInfoVar.verifyUrl,
                                                  purchaseInfoVar.paymentId);
    }

    /// <summary>
    /// A network error keeps the saved tickets for a retry; an unreachable store keeps
    /// them too; success and outright denial both remove them, as neither should be sent again.
    /// </summary>
    public void purchaseSucceededConfirmed(string error, StoreError errorCode, List<string> paymentIds)
    {
        if (error != null)
        {
            Debug.Log("purchaseSucceededConfirmed: \n" + error);
            PurchaseEnded("Lost network connection.\n Will auto retry later.");
        }
        else
        {
            //Server confirms the purchase, so remove the purchase info and continue with consumption from Samsung Store
            if (errorCode == StoreError.OK)
            {
                Debug.Log("Purchase confirmed by cabals server: " + paymentIds);
                PurchaseEnded(null);
                ConfirmPurchases(paymentIds);
            }
            else if (errorCode == StoreError.COULD_NOT_REACH_APPSTORE)
            {
                Debug.Log("Store error with transaction:" + paymentIds + " should retry");
                PurchaseEnded(errorCode.ToString());
            }
            //Denied, remove ticket
            else
            {
                Debug.Log("Purchase denied by cabals server: " + paymentIds);
                Debug.LogError(errorCode.ToString());
                PurchaseEnded(errorCode.ToString());
                ConfirmPurchases(paymentIds);
            }
        }
    }
    private void ConfirmPurchases(List<string> paymentIds)
    {
        List<SamsungPurchaseTicket> purchases = SaveManager.GetUnfinishedSamsungPurchases();
        // Walks backwards so RemoveAt does not shift the entries still to be checked.
        for (int i = purchases.Count - 1; i >= 0; i--)
        {
            foreach (string paymentId in paymentIds)
            {
                if (paymentId == purchases[i].paymentId)
                {
                    purchases.RemoveAt(i);
                    break;
                }
            }
        }
        SaveManager.SetUnfinishedSamsungPurchases(purchases);
    }

    public void purchaseFailed(string error)
    {
        PurchaseEnded(error);
    }

    /// <summary>
    /// Resends every saved ticket; each reply goes through purchaseSucceededConfirmed, which
    /// removes the ones the server settles.
    /// </summary>
    public void handleUnfinishedPurchases()
    {
        //check if there are any unfinished purchases from saveManager
        List<SamsungPurchaseTicket> purchases = SaveManager.GetUnfinishedSamsungPurchases();
        foreach(SamsungPurchaseTicket purchase in purchases)
        {
            MessageCreator._PurchasedInfluenceProduct(purchaseSucceededConfirmed,
                                                      purchase.verifyUrl,
                                                      purchase.paymentId);
        }
    }
}
