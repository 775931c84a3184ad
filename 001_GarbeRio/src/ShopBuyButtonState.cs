/*
 * Keeps one shop button (buy, sell or convert, as set by type) in step with the shop. Enabling
 * subscribes it to the matching shop state event, and for sell and convert also to a tutorial
 * highlight event; disabling removes every subscription. State events enable or hide the button
 * and its sprite, while highlight events add or remove a particle effect as a child.
 */
using System;
using UnityEngine;


public class ShopBuyButtonState : MonoBehaviour
{
    private UIButton button;
    private PackedSprite image;

    /// <summary>
    /// Must be assigned before the object is enabled, since OnEnable and OnDisable dereference it.
    /// </summary>
    public Shop shop;

    /// <summary>
    /// Type of the current button
    /// </summary>
    public ShopBuyButtonState.Type type;

    public enum Type : int
    {
        BUY,
        SELL,
        CONVERT
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        button = GetComponent<UIButton>();

        // get packed sprite
        image = gameObject.GetComponentInChildren<PackedSprite>();
    }

    /// <summary>
    /// When the object becomes visible.
    /// </summary>
    private void OnEnable()
    {
        // A Type value with no case subscribes to nothing.
        switch (type)
        {
            case ShopBuyButtonState.Type.BUY:
                shop.BuyButtonStateChangedEvent += new Action<bool>(UpdateBuyButton);
                break;
            case ShopBuyButtonState.Type.SELL:
                shop.SellButtonStateChangedEvent += new Action<bool>(UpdateButtonState);
                TutorialUIController.SellButtonHighlight += UpdateButtonHighlightState;
                break;
            case ShopBuyButtonState.Type.CONVERT:
                shop.ConvertButtonStateChangedEvent += new Action<bool>(UpdateButtonState);
                TutorialUIController.UpgradeButtonHighlight += UpdateButtonHighlightState;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// When the object becomes invisible.
    /// </summary>
    private void OnDisable()
    {
        // Removing all handlers whatever the type is harmless, because C# ignores removal of a
        // delegate that was never added. The new delegates compare equal to the ones added, as
        // they share target and method.
        shop.BuyButtonStateChangedEvent -= new Action<bool>(UpdateBuyButton);
        shop.SellButtonStateChangedEvent -= new Action<bool>(UpdateButtonState);
        shop.ConvertButtonStateChangedEvent -= new Action<bool>(UpdateButtonState);

        TutorialUIController.SellButtonHighlight -= UpdateButtonHighlightState;
        TutorialUIController.UpgradeButtonHighlight -= UpdateButtonHighlightState;
    }

    /// <summary>
    /// Update the buy button.
    /// </summary>
    /// <param name="enabled">If the button shall bes enabled or not.</param>
    private void UpdateBuyButton(bool enabled)
    {
        // The incoming flag is overridden only when both conditions hold. With a price of 300, an
        // influence of 200 and IsActiveProductPurchasedHero true, the button is disabled even if
        // enabled is true.
        if (shop.ActiveProductPrice > shop.InfluenceCounter.GetInfluence() && shop.IsActiveProductPurchasedHero())
        {
            UpdateButtonState(false);
        }
        else
        {
            UpdateButtonState(enabled);
        }
    }

    /// <summary>
    /// Updates the button state.
    /// </summary>
    /// <param name="enabled">If the button shall be enabled or not.</param>
    private void UpdateButtonState(bool enabled)
    {
        // Disabling both blocks input and hides the button and its sprite; enabling undoes both.
        button.controlIsEnabled = enabled;
        button.Hide(!enabled);
        image.Hide(!enabled);
    }

    /// <summary>
    /// Updates the button highlight state.
    /// </summary>
    /// <param name="enabled">If the highlight shall be shown or not.</param>
    private void UpdateButtonHighlightState(bool enabled)
    {
        if (enabled)
        {
            Transform partclePrefab = null;
            if (transform != null)
            {
                // Unity names instantiated copies with a "(Clone)" suffix, so this finds an effect
                // created by an earlier call and prevents a second one.
                partclePrefab = transform.FindChild("TutorialParticles(Clone)");
            }
            if (partclePrefab == null)
            {
                var particlePrefabPrototype = (GameObject)Instantiate(Resources.Load("Support/TutorialParticles"));
                TutorialParticles.SetupParticles(particlePrefabPrototype.GetComponentInChildren<ParticleSystem>(), TutorialParticles.PARTICLE.SHOP_BUTTON);
                particlePrefabPrototype.transform.parent = transform;
                Vector3 pos = transform.position;
                // A small z offset puts the particles at a slightly different depth than the
                // button.
                pos.z += 0.1f;
                particlePrefabPrototype.transform.position = pos;
            }
        }
        else
        {
            Transform particlePrefab = null;
            if (transform != null)
            {
                particlePrefab = transform.FindChild("TutorialParticles(Clone)");
            }
            if (particlePrefab != null && particlePrefab.gameObject != null)
            {
                // The particles are stopped before their object is destroyed.
                particlePrefab.GetComponentInChildren<ParticleSystem>().Stop();
                Destroy(particlePrefab.gameObject);
            }
        }
    }
}
