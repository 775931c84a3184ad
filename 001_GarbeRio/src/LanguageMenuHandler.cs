/*
 * Builds the language-selection menu. On start it refreshes the title and headers for the current
 * language. It then makes one button, laid out in a grid, for each translation file in the
 * Resources Translations folder whose name is a supported locale. Pressing a button switches the
 * language by the button object's name and refreshes the same texts.
 */
using UnityEngine;

public class LanguageMenuHandler : MonoBehaviour
{
    public GameObject buttonPrefab;
    // ------------------------ INSPECTOR EDITOR VARIABLES ------------------
  
    [SerializeField]
    private FontLoader _sceneTitle;
    
    [SerializeField]
    private SpriteText _sceneSubTitle;

    [SerializeField]
    private Transform _buttonLocationHelper;
    
    /// <summary>
    /// Grid cursor for the next button: the column within the row, and the row. CreateButton
    /// advances them.
    /// </summary>
    private int _button;
    private int _row;

    [SerializeField]
    private int _buttonsOnSameRow = 3;
    
    [SerializeField]
    private float _buttonPadding = 25;
    // ------------------------ RUNTIME CALLBACK ----------------------------

    void Start()
    {
       UpdateLanguageIndicator();

        // Load all the language files from the Resources "Translations" folder.
	    foreach(TextAsset language in Resources.LoadAll("Translations", typeof(TextAsset)))
            CreateButton(language.name);
    }

    // ----------------------------- CALLBACKS --------------------------------

	public void ChangeLanguage(IUIObject sender)
    {
		AudioManager._PlaySfx (SFX.ButtonPressed);
        // CreateButton names each button object after its locale string, so that name selects the
        // language.
        Translations.ChangeLanguage(sender.gameObject.name);
        UpdateLanguageIndicator();
    }
  
    // -------------------------------- METHODS ----------------------------------
  
    void UpdateLanguageIndicator()
    {
        _sceneSubTitle.Text = Translations.EnumToLanguage(Translations.CurrentLanguage);
        _sceneTitle.SetString();
        
        MenuHeader[] headers = FindObjectsOfType<MenuHeader>();
        foreach (MenuHeader header in headers)
        {
            header.UpdateFonts();
        }
    }
    
    void CreateButton(string language)
    {
        // Only these six locales get a button, and any other translation file is skipped.
        switch (language)
        {
	        case "en_US":
	        case "de_DE":
	        case "zh_CN":
	        case "fr_FR":
	        case "it_IT":
	        case "es_ES":
	          break;
	        default:
	          return;

        }
        
        GameObject buttonGO = Instantiate(buttonPrefab) as GameObject;
        buttonGO.name = language;
        LanguageButton newButton = buttonGO.GetComponent<LanguageButton>();
        
        newButton.Text = Translations.EnumToLanguage((Languages) System.Enum.Parse(typeof(Languages), language));
        newButton.Button.AddValueChangedDelegate(ChangeLanguage);

        buttonGO.transform.parent = transform;
        
        Vector3 loc = new Vector3(0, 0, 0);
        loc.y = _buttonLocationHelper.localPosition.y - (_row * _buttonPadding);
        // This centres an odd row count on x = 0. With 3 per row and padding 25, the integer 3/2 =
        // 1 gives x = -25, 0 and 25.
        loc.x = -_buttonPadding * (_buttonsOnSameRow / 2) + (_button * _buttonPadding);
        
        buttonGO.transform.localPosition = loc;

        _button++;
        if (_button == _buttonsOnSameRow)
        {
            _button = 0;
            _row++;
        }
    }
}
