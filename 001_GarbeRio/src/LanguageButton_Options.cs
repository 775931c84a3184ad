using UnityEngine;using System.Collections;

/// <summary>
/// Visual component for the indicator of Active language for the Option menu.
/// </summary>
public class LanguageButton_Options : MonoBehaviour
{
    [SerializeField]
    private SimpleSprite _flag;

    // ----------------------------- UNITY CALLBACKS -------------------------

    void Start()
    {
        // Material is looked up by language enum name under Resources/Flags; a missing asset
        // leaves the material null.
        _flag.renderer.material = Resources.Load("Flags/" + Translations.CurrentLanguage.ToString()) as Material;
        _flag.gameObject.AddComponent<TextureLoader>();
    }
}
